/*
 * MainSettings holds the chart display settings: the background brush, six curve pens, the axis
 * and grid pens, the argument unit, the time display mode, the time zone options and the float
 * precision. The static constructor makes "." the decimal separator, both in the shared m_nfi and
 * in the current thread's culture, and then builds Current. LoadSettings and SaveSettings move
 * values between Properties.Settings.Default and the fields. Clone and CopyTo give an instance its
 * own GDI+ objects holding the same values, and CompareTo returns 0 only when the compared fields
 * match. The format methods turn argument values into labels, GetArgumentScale picks the axis
 * scale that uses them, and ApplyTimeZone turns seconds since 1970 into a DateTime.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;
using System.IO;

namespace EvneNo
{
    /// <summary>
    /// Класс содержит параметры отображения графика
    /// </summary>
    public class MainSettings : IDisposable, ICloneable, IComparable
    {
        /// <summary>
        /// глобальные настройки
        /// </summary>
        public static MainSettings Current;
        /// <summary>
        /// Минимальная длина массива, при которой возможен спектральный/корреляционный анализ
        /// </summary>
        public static int MinimalFFTLength = 16;
        /// <summary>
        /// Минимальное количество точек на графике, при котором еще возможно установить границы просмотра графика в определенные границы
        /// </summary>
        public static int MinimalSelectableRange = 16;

        /// <summary>
        /// Static field initializers run before this body, and Current is built last, so by then
        /// m_nfi and the thread culture are already set.
        /// </summary>
        static MainSettings()
        {
            m_nfi = new NumberFormatInfo();
            m_nfi.NumberDecimalSeparator = ".";
            // A CultureInfo built from a name is writable, while CurrentCulture may not be. The
            // changed copy is assigned back, so parsing and formatting on this thread only now use
            // "." (for example "1.5" rather than "1,5").
            CultureInfo ci = new CultureInfo(Thread.CurrentThread.CurrentCulture.Name);
            if (ci.NumberFormat.NumberDecimalSeparator != ".")
            {
                ci.NumberFormat.NumberDecimalSeparator = ".";
                Thread.CurrentThread.CurrentCulture = ci;
            }
            Current = new MainSettings();
        }

        /// <summary>
        /// The pen array has MaxGraphsPerControl (6) slots, and LoadSettings fills indexes 0 to 5
        /// one by one, so the constant and those six lines must change together.
        /// </summary>
        public MainSettings() 
        {
            m_Graph = new Pen[MaxGraphsPerControl];
            m_zonesExtensions = new Dictionary<string, string>();
            LoadSettings();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="skipLoad"></param>
        private MainSettings(bool skipLoad)
        {
            // With skipLoad true, LoadSettings is skipped and m_Graph and m_zonesExtensions stay
            // null. Clone fills the pens itself, and m_zonesExtensions stays null in the clone.
            if(!skipLoad)
                LoadSettings();
        }

        #region IDisposable Members

        /// <summary>
        /// Runs Dispose(false) when Dispose was never called, so the brush and pens are still
        /// released.
        /// </summary>
        ~MainSettings()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Releases the background brush and every pen. The loop expects every m_Graph slot to be
        /// filled, which LoadSettings and Clone both do.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (m_Back != null)
                m_Back.Dispose();
            if (m_Graph != null)
            {
                foreach (Pen p in m_Graph)
                    p.Dispose();
            }
            if (m_Axis != null)
                m_Axis.Dispose();
            if (m_Aux1 != null)
                m_Aux1.Dispose();
            if (m_Aux2 != null)
                m_Aux2.Dispose(); 
            // Only an explicit Dispose call suppresses the finalizer, so the objects are not
            // released a second time.
            if (bDisposing) GC.SuppressFinalize(this);
        }
        #endregion

        /// <summary>
        /// Значения графических настроек по умолчанию
        /// </summary>
        public void GraphicDefaults()
        {
            // Resets only the graphics and the precision to fixed defaults (white background, six
            // distinct curve colors, pens of width 1). The argument and time zone fields keep
            // their values.
            m_Back = new SolidBrush(m_BackColor = Color.White);
            m_Graph[0] = new Pen(Color.Black);
            m_Graph[1] = new Pen(Color.Red);
            m_Graph[2] = new Pen(Color.Blue);
            m_Graph[3] = new Pen(Color.Green);
            m_Graph[4] = new Pen(Color.Magenta);
            m_Graph[5] = new Pen(Color.Cyan);
            m_Axis = new Pen(Color.Black);
            m_Aux1 = new Pen(Color.Gray);
            m_Aux2 = new Pen(Color.LightGray);
            m_precision = FPPrecision.Single;
        }

        /// <summary>
        /// загрузка параметров из файла
        /// </summary>
        public void LoadSettings()
        {
            Properties.Settings settings=Properties.Settings.Default;

            // The stored thickness is kept only within 1 to 3: a stored 5 or 0 becomes 1, a stored
            // 2 stays 2. Only the curve pens get this width; the axis and grid pens use the
            // default width.
            int width=settings.GraphThickness;
            if (width > 3 || width < 1) width = 1;

            m_Back = new SolidBrush(m_BackColor = settings.GraphBackColor);
            m_Graph[0] = new Pen(settings.GraphColor0, width);
            m_Graph[1] = new Pen(settings.GraphColor1, width);
            m_Graph[2] = new Pen(settings.GraphColor2, width);
            m_Graph[3] = new Pen(settings.GraphColor3, width);
            m_Graph[4] = new Pen(settings.GraphColor4, width);
            m_Graph[5] = new Pen(settings.GraphColor5, width);
            m_Axis = new Pen(settings.GraphAxisColor);
            m_Aux1 = new Pen(settings.GraphAuxColor1);
            m_Aux2 = new Pen(settings.GraphAuxColor2);

            // Any stored option outside 0 to 3 falls back to 0, which is AlwaysUTC for both enums.
            int tz = settings.FileTimeZoneOption;
            if (tz > 3 || tz < 0) tz = 0;
            m_fileTimeZoneOption = (FileTimeZoneOptions)tz;
            tz = settings.ShowTimeZoneOption;
            if (tz > 3 || tz < 0) tz = 0;
            m_showTimeZoneOption = (ShowTimeZoneOptions)tz;

            // A null id gives the local zone. An id that FindSystemTimeZoneById rejects for any
            // reason also falls back to the local zone, so both zone fields are never null after
            // loading.
            string tzi = settings.FileTimeZoneInfo;
            if (tzi != null)
            {
                try
                {
                    m_fileTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(tzi);
                }
                catch
                {
                    m_fileTimeZoneInfo = TimeZoneInfo.Local;
                }
            }
            else
            {
                m_fileTimeZoneInfo = TimeZoneInfo.Local;
            }
            tzi = settings.ShowTimeZoneInfo;
            if (tzi != null)
            {
                try
                {
                    m_showTimeZoneInfo = TimeZoneInfo.FindSystemTimeZoneById(tzi);
                }
                catch
                {
                    m_showTimeZoneInfo = TimeZoneInfo.Local;
                }
            }
            else
            {
                m_showTimeZoneInfo = TimeZoneInfo.Local;
            }

            m_argument = settings.ArgString;
            // The argument counts as time only when it equals DefaultArgumentList[0], which is
            // StrSeconds. The ArgumentString setter applies the same rule.
            m_ArgumentType = (m_argument == DefaultArgumentList[0]) ? ArgumentTypes.StandardTime : ArgumentTypes.Other;

            // A stored value outside 0 to 2 becomes DateTime.
            m_timeDisplayType = settings.TimeDisplayType >= 0 && settings.TimeDisplayType <= 2 ? (TimeDisplayTypes)settings.TimeDisplayType : TimeDisplayTypes.DateTime;

            // A stored 0 means Single, and any other number means Double.
            m_precision = settings.fpPrecision == 0 ? FPPrecision.Single : FPPrecision.Double;
        }

        /// <summary>
        /// сохранение параметров в файл
        /// </summary>		      
        public void SaveSettings()
        {
            // Writes every persisted field back and calls Save. A change made in memory is not
            // kept until this runs.
            Properties.Settings settings = Properties.Settings.Default;
            settings.GraphBackColor=m_BackColor;
            settings.GraphColor0 = GetGraphColor(0); 
            settings.GraphColor1 = GetGraphColor(1);
            settings.GraphColor2 = GetGraphColor(2);
            settings.GraphColor3 = GetGraphColor(3);
            settings.GraphColor4 = GetGraphColor(4);
            settings.GraphColor5 = GetGraphColor(5);
            settings.GraphAxisColor = AxisColor;
            settings.GraphAuxColor1 = AuxColor1;
            settings.GraphAuxColor2 = AuxColor2;
            // Only pen 0's width is stored, and the cast truncates it: 2.7 is saved as 2.
            settings.GraphThickness = (int)GraphWidth;
            settings.FileTimeZoneOption = (int)m_fileTimeZoneOption;
            settings.FileTimeZoneInfo = m_fileTimeZoneInfo.Id;
            settings.ShowTimeZoneOption = (int)m_showTimeZoneOption;
            settings.ShowTimeZoneInfo = m_showTimeZoneInfo.Id;
            settings.ArgString = m_argument;
            settings.TimeDisplayType = (int)m_timeDisplayType;
            settings.fpPrecision = (int)m_precision;
            settings.Save();
        }

        /// <summary>
        /// цвет фона
        /// </summary>
        public Color BackColor
        {
            get { return m_BackColor; }
            // The old brush is disposed before the new one is made, so a Brush obtained earlier
            // from Back must not be used after the color changes.
            set
            {
                m_Back.Dispose();
                m_Back = new SolidBrush(m_BackColor = value);
            }
        }

        /// <summary>
        /// цвет графика
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public Color GetGraphColor(int i)
        {
            return m_Graph[i].Color;
        }

        /// <summary>
        /// задать цвет графика
        /// </summary>
        /// <param name="i"></param>
        /// <param name="c"></param>
        public void SetGraphColor(int i, Color c)
        {
            // Changes the shared pen in place, so anyone already holding it from GetGraph sees the
            // new color. i must be 0 to 5.
            m_Graph[i].Color = c;
        }

        /// <summary>
        /// цвет осей
        /// </summary>
        public Color AxisColor
        {
            get { return m_Axis.Color; }
            set { m_Axis.Color = value; }
        }

        /// <summary>
        /// цвет первой вспомогательной линии
        /// </summary>
        public Color AuxColor1
        {
            get { return m_Aux1.Color; }
            set { m_Aux1.Color = value; }
        }

        /// <summary>
        /// цвет второй вспомогательной линии
        /// </summary>
        public Color AuxColor2
        {
            get { return m_Aux2.Color; }
            set { m_Aux2.Color = value; }
        }

        /// <summary>
        /// ширина кривих графиков
        /// </summary>
        public float GraphWidth
        {
            get { return m_Graph[0].Width; }
            set
            {
                // Only pen 0 is compared: if it already has the value, the other pens are left as
                // they are. The setter changes the six curve pens only.
                if (m_Graph[0].Width == value)
                    return;

                foreach (Pen p in m_Graph)
                    p.Width = value;
            }
        }

        /// <summary>
        /// кисть задника графика
        /// </summary>
        public Brush Back
        {
            get { return m_Back; }
        }

        /// <summary>
        /// перо для заданной кприви графика
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public Pen GetGraph(int i)
        {
            return m_Graph[i];
        }

        /// <summary>
        /// Returns the live pen, so later AxisColor changes show up in it.
        /// </summary>
        public Pen Axis
        {
            get { return m_Axis; }
        }

        /// <summary>
        /// перо для вертикальной вспомогательной линии
        /// </summary>
        public Pen Aux1
        {
            get { return m_Aux1; }
        }

        /// <summary>
        /// Перо для горизонтальной пунктирной вспомогательной линии
        /// </summary>
        public Pen Aux2
        {
            get { return m_Aux2; }
        }

        /// <summary>
        /// Типы аргументов по умаолчанию
        /// </summary>
        public string[] DefaultArgumentList
        {
            get
            {
                // A new array is built on each call. Only entry 0 matters to the type logic,
                // because it marks the time argument.
                return new string[] { StrSeconds, "Kyr", "мм", "см", "м" };
            }
        }

        /// <summary>
        /// задание аргумента
        /// </summary>
        public string ArgumentString
        {
            get { return m_argument; }
            set
            {
                m_argument = value;
                // The type is recomputed on each assignment, so m_argument and m_ArgumentType stay
                // in step.
                m_ArgumentType = (value == DefaultArgumentList[0]) ? ArgumentTypes.StandardTime : ArgumentTypes.Other;
            }
        }

        /// <summary>
        /// Строка обозначающая единицу измерения частоты
        /// </summary>
        public string FrequencyString
        {
            // For time arguments this returns StrHerz. For any other unit it builds a reciprocal:
            // the unit "м" gives "1/м".
            get
            {
                if (ArgumentType == ArgumentTypes.StandardTime)
                    return StrHerz;
                else
                    return "1/" + ArgumentString;
            }
        }

        public ArgumentTypes ArgumentType
        {
            get
            {
                return m_ArgumentType;
            }
        }

        /// <summary>
        /// The short form without the unit suffix. GetArgumentScale installs it as the label
        /// formatter of the scale it returns.
        /// </summary>
        public string FormatArgumentBrief(double x)
        {
            if (m_ArgumentType == ArgumentTypes.StandardTime)
            {
                return FormatSeconds(x, true);
            }
            else
            {
                return x.ToString(m_nfi);
            }
        }

        /// <summary>
        /// Форматирование строки для аргумента (секунды, минуты, километры и пр)
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public string FormatArgument(double x)
        {
            // The full form. For a non-time unit the number gets the unit after a space: 2.5 with
            // "мм" gives "2.5 мм".
            if (m_ArgumentType == ArgumentTypes.StandardTime)
            {
                return FormatSeconds(x, false);
            }
            else
            {
                return x.ToString(m_nfi) + " " + m_argument;
            }
        }

        /// <summary>
        /// Форматирование строки для времени
        /// </summary>
        /// <param name="sec"></param>
        /// <param name="brief"></param>
        /// <returns></returns>
        public string FormatSeconds(double sec, bool brief)
        {
            // NaN, infinities and anything outside the int range return "". Such values could not
            // go through the int conversion of wholeSeconds below.
            if (double.IsInfinity(sec) || double.IsNaN(sec) || sec >= int.MaxValue || sec <= int.MinValue)
                return "";

            // The rest of the method works on the absolute value, and the sign is added back at
            // the end. For 0 the sign is 0, so sec stays 0 and the seconds branch prints "0".
            double sign=Math.Sign(sec);
            sec *= sign;
            // The decimal holds the fractional seconds kept in "fraction" and added back to the
            // whole-second part.
            decimal decSec = (decimal)sec;
            int wholeSeconds = (int)decSec;

            decimal fraction = decSec - wholeSeconds;
            
            // Seconds mode, or any value under a minute, prints plain seconds: -12.5 gives "-12.5
            // с", or "-12.5" when brief. In this branch brief only drops the suffix.
            if (m_timeDisplayType == TimeDisplayTypes.Seconds || sec < 60)
                return ((decimal)sign * decSec).ToString(m_nfi) + (brief ? "" : " " + StrSeconds);

            // Trace for 3725.5: ts is 1 h 2 min 5 s, res is first "2:5.5", then "1:2:5.5". Fields
            // are not zero-padded. 90061 gives "1 д 1:1:1". brief has no effect here.
            TimeSpan ts = new TimeSpan(wholeSeconds * TimeSpan.TicksPerSecond);
            string res = ts.Minutes + ":" + (ts.Seconds + fraction).ToString(m_nfi);
            if (ts.Hours > 0)
                res = ts.Hours + ":" + res;
            if (ts.Days > 0)
                res = ts.Days + " " + StrDays + " " + res;
            if (sign < 0)
                res = "-" + res;  
            return res;
        }

        /// <summary>
        /// Time arguments in Standard mode get StandardTimeScale, and in DateTime mode DateScale.
        /// Seconds mode and non-time arguments get a plain NeatScale. Every result formats its
        /// labels through this instance's FormatArgumentBrief.
        /// </summary>
        public NeatScale GetArgumentScale()
        {
            NeatScale scale;
            if (ArgumentType == ArgumentTypes.StandardTime && m_timeDisplayType == TimeDisplayTypes.Standard)
                scale = new StandardTimeScale();
            else if (ArgumentType == ArgumentTypes.StandardTime && m_timeDisplayType == TimeDisplayTypes.DateTime)
                scale = new DateScale();
            else
                scale = new NeatScale();
            scale.format = new NeatScale.FormatArgument(FormatArgumentBrief);
            return scale;
        }

        #region ICloneable Members

        /// <summary>
        /// The private constructor skips LoadSettings, so nothing is read from the settings store.
        /// The clone gets its own brush and pens, so disposing it leaves the original's GDI+
        /// objects intact.
        /// </summary>
        public object Clone()
        {
            MainSettings gs = new MainSettings(true);
            // A brush must exist before CopyTo runs, because CopyTo assigns BackColor and that
            // setter disposes the current brush.
            gs.m_Back = new SolidBrush(gs.m_BackColor = m_BackColor);
            gs.m_Graph = new Pen[m_Graph.Length];
            for (int i = 0; i < m_Graph.Length; ++i)
                gs.m_Graph[i] = (Pen)m_Graph[i].Clone();
            // The axis and grid pens get the color only, which is all CopyTo and CompareTo use for
            // them. m_zonesExtensions is not copied and stays null in the clone.
            gs.m_Axis = new Pen(m_Axis.Color);
            gs.m_Aux1 = new Pen(m_Aux1.Color);
            gs.m_Aux2 = new Pen(m_Aux2.Color);
            CopyTo(gs);
            return gs;
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Serves only as an equality test: it returns 0 when all compared fields match and 1
        /// otherwise, never -1. obj must be a MainSettings. Width is compared for pen 0 only, and
        /// the time zones are compared with ==.
        /// </summary>
        public int CompareTo(object obj)
        {
            MainSettings gs = (MainSettings)obj;
            bool equal = true;
            for (int i = 0; i < m_Graph.Length; ++i)
                equal = equal && m_Graph[i].Color == gs.m_Graph[i].Color;
            equal = equal && gs.m_Axis.Color == m_Axis.Color;
            equal = equal && gs.m_Aux1.Color == m_Aux1.Color;
            equal = equal && gs.m_Aux2.Color == m_Aux2.Color;
            equal = equal && gs.m_Graph[0].Width == m_Graph[0].Width;
            equal = equal && (gs.m_BackColor == m_BackColor);
            equal = equal && (gs.m_argument == m_argument);
            equal = equal && (gs.m_timeDisplayType == m_timeDisplayType);
            equal = equal && (gs.m_fileTimeZoneOption == m_fileTimeZoneOption);
            equal = equal && (gs.m_showTimeZoneOption == m_showTimeZoneOption);
            equal = equal && (gs.m_fileTimeZoneInfo == m_fileTimeZoneInfo);
            equal = equal && (gs.m_showTimeZoneInfo == m_showTimeZoneInfo);
            equal = equal && (gs.m_precision == m_precision);
            if (equal)
                return 0;
            return 1;
        }
        #endregion

        #region Graphical Specs Section
        /// <summary>
        /// цвет фона графика
        /// </summary>
        private Color m_BackColor;
        /// <summary>
        /// перо осей
        /// </summary>
        private Pen m_Axis;
        /// <summary>
        /// перо сетки1
        /// </summary>
        private Pen m_Aux1;
        /// <summary>
        /// перо сетки2
        /// </summary>
        private Pen m_Aux2;
        /// <summary>
        /// перья для кривых графиков
        /// </summary>
        private Pen[] m_Graph;
        /// <summary>
        /// кисть заднего фона
        /// </summary>
        private Brush m_Back;

        #endregion

        #region Argument Section

        /// <summary>
        /// The argument type is derived from m_argument, so it is set through ArgumentString or
        /// LoadSettings rather than on its own.
        /// </summary>
        public enum ArgumentTypes { StandardTime = 0, Other = 1 };

        private string m_argument;
        private ArgumentTypes m_ArgumentType;

        #endregion

        #region Time Display Section

        public enum TimeDisplayTypes { DateTime = 0, Standard = 1, Seconds = 2 };
        /// <summary>
        /// Read by FormatSeconds and GetArgumentScale. The numeric values match the integer stored
        /// in the settings.
        /// </summary>
        public TimeDisplayTypes m_timeDisplayType;

        #endregion

        #region String constant section

        /// <summary>
        /// StrSeconds is both the time unit label and the marker that makes an argument a time
        /// argument.
        /// </summary>
        public const string StrSeconds = "с";
        public const string StrMinutes = "м";
        public const string StrHours = "ч";
        public const string StrDays = "д";
        public const string StrHerz = "Гц";

        #endregion

        #region FPPrecision section

        /// <summary>
        /// The numeric values match the integer that LoadSettings and SaveSettings exchange with
        /// the settings store.
        /// </summary>
        public enum FPPrecision { Single=0, Double=1 };
        public FPPrecision m_precision;
        #endregion

        #region TimeZones section
        /// <summary>
        /// The setters never raise this event. Callers must call InvokeSettingsChanged after they
        /// finish changing settings.
        /// </summary>
        public event EventHandler SettingsChanged;

        /// <summary>
        /// Максимальное количество графиков на одном лдисплее диаграммы
        /// </summary>
        public const int MaxGraphsPerControl = 6;
        /// <summary>
        /// Shared by every instance and set once in the static constructor. All the number
        /// formatting in this class uses it, so labels always use "." whatever the culture.
        /// </summary>
        public static NumberFormatInfo m_nfi;

        /// <summary>
        /// Values 0 to 3 are the stored integers that LoadSettings accepts; anything else is mapped
        /// to 0.
        /// </summary>
        public enum FileTimeZoneOptions { AlwaysUTC = 0, AlwaysLocal = 1, SpecificTimeZone = 2, ByFileExtension = 3 };
        public enum ShowTimeZoneOptions { AlwaysUTC = 0, AlwaysLocal = 1, SpecificTimeZone = 2, AsInTheFile = 3 };
        public FileTimeZoneOptions m_fileTimeZoneOption;
        public ShowTimeZoneOptions m_showTimeZoneOption;
        public TimeZoneInfo m_fileTimeZoneInfo;
        public TimeZoneInfo m_showTimeZoneInfo;

        /// <summary>
        /// Created empty by the public constructor. Clone and CopyTo do not copy it.
        /// </summary>
        public Dictionary<string, string> m_zonesExtensions;
        #endregion
        /// <summary>
        /// Копирует параметры в другой экземпляр настроек
        /// </summary>
        /// <param name="gs"></param>
        public void CopyTo(MainSettings gs)
        {
            // The target must already own its pens and brush, because values are copied into the
            // target's own objects rather than sharing them. The time zone objects, however, are
            // shared by reference.
            gs.AuxColor1 = AuxColor1;
            gs.AuxColor2 = AuxColor2;
            for (int i = 0; i < m_Graph.Length; ++i)
            {
                gs.m_Graph[i].Color = m_Graph[i].Color;
                gs.m_Graph[i].Width = m_Graph[i].Width;
            }
            gs.AxisColor = AxisColor;
            gs.BackColor = BackColor;
            gs.m_argument = m_argument;
            gs.m_ArgumentType = m_ArgumentType;
            gs.m_timeDisplayType = m_timeDisplayType;
            gs.m_fileTimeZoneOption = m_fileTimeZoneOption;
            gs.m_fileTimeZoneInfo = m_fileTimeZoneInfo;
            gs.m_showTimeZoneOption = m_showTimeZoneOption;
            gs.m_showTimeZoneInfo = m_showTimeZoneInfo;
            gs.m_precision = m_precision;
        }

        /// <summary>
        /// With no subscribers the null-conditional call does nothing.
        /// </summary>
        public void InvokeSettingsChanged()
        {
            SettingsChanged?.Invoke(this, new EventArgs());
        }

        #region Time source zone selecting

        /// <summary>
        /// Получает часовой пояс файла
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public TimeZoneInfo GetFileTimeZone(string extension)
        {
            // extension is not consulted. ByFileExtension reaches the default branch and yields
            // UTC, the same as AlwaysUTC.
            switch (m_fileTimeZoneOption)
            {
                case FileTimeZoneOptions.AlwaysUTC:
                    return TimeZoneInfo.Utc;
                case FileTimeZoneOptions.AlwaysLocal:
                    return TimeZoneInfo.Local;
                case FileTimeZoneOptions.SpecificTimeZone:
                    return m_fileTimeZoneInfo;
                default:
                    return TimeZoneInfo.Utc;
            }
        }

        /// <summary>
        /// Получает часовой пояс для отображения временных меток
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public TimeZoneInfo GetShowTimeZone(string extension)
        {
            // AsInTheFile defers to the file zone. SpecificTimeZone takes the default branch and
            // returns m_showTimeZoneInfo.
            switch (m_showTimeZoneOption)
            {
                case ShowTimeZoneOptions.AlwaysUTC:
                    return TimeZoneInfo.Utc;
                case ShowTimeZoneOptions.AlwaysLocal:
                    return TimeZoneInfo.Local;
                case ShowTimeZoneOptions.AsInTheFile:
                    return GetFileTimeZone(extension);
                default:
                    return m_showTimeZoneInfo;
            }
        }

        /// <summary>
        /// Takes the text after the last dot, without the dot: "a.2020.dat" gives "dat". A name
        /// with no dot is returned whole, and an empty name gives "".
        /// </summary>
        public TimeZoneInfo GetTimeZoneF(string fileName)
        {
            char[] sep = { '.' };
            string[] parts = fileName.Split(sep, StringSplitOptions.RemoveEmptyEntries);
            string ext = "";
            if (parts.Length != 0)
                ext = parts[parts.Length - 1];
            return GetFileTimeZone(ext);
        }
        #endregion

        /// <summary>
        /// Starts at midnight on 1 January 1970 with an unspecified Kind. It adds the display
        /// zone's offset read at that instant, then adds the seconds, then subtracts the file
        /// zone's offset read at the shifted result. For example, 3600 seconds with a +3 h display
        /// zone and a UTC file zone gives 04:00 on that day.
        /// </summary>
        public DateTime ApplyTimeZone(long seconds, string fileName)
        {

            // Path.GetExtension keeps the leading dot (".dat"), unlike GetTimeZoneF, but
            // GetFileTimeZone does not look at the extension either way.
            string ext = Path.GetExtension(fileName);
            TimeZoneInfo fzone = GetFileTimeZone(ext);
            TimeZoneInfo szone = GetShowTimeZone(ext);
            DateTime dt = new DateTime(1970, 1, 1);
            dt = dt.Add(szone.GetUtcOffset(dt));
            DateTime res = dt.AddSeconds(seconds);
            res = res.Subtract(fzone.GetUtcOffset(res));
            return res;
        }
     }
}
