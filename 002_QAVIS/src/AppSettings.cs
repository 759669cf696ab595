/*
 * Holds the program-wide settings in static fields and keeps them in step with the user settings
 * store. The static constructor builds the frequency table and then calls Default, which loads
 * every value and replaces out-of-range ones. Save writes the values back. Pixel size and the
 * marker flags raise their events only when a value actually changes. Pens and brushes are built
 * lazily from the colours and thickness, and the setters that change those inputs dispose them and
 * set them to null so the next getter rebuilds them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QAVIS
{
    public class AppSettings
    {
        #region static members
        /// <summary>
        /// Raised by SetPixelSize with a null sender and null arguments.
        /// </summary>
        public static event EventHandler PixelSizeChanged;
        private static double m_pixelLength;
        private static string m_pixelUnits;
        public static void SetPixelSize(double pixelLength, string pixelUnits)
        {
            // Storing and raising happen only when the length or the units differ, so setting the
            // same pair twice raises the event once.
            if (m_pixelLength != pixelLength || m_pixelUnits != pixelUnits)
            {
                m_pixelLength = pixelLength;
                m_pixelUnits = pixelUnits;
                if(PixelSizeChanged!=null) PixelSizeChanged(null, null);
            }
        }
        public static double PixelLength { get { return m_pixelLength; } }
        public static string PixelUnits
        {
            get
            {
                string str =  m_pixelUnits;
                // Empty or null units fall back to a label: the pixels text when the length is 0,
                // and the undefined-units text otherwise.
                if (str == "" || str == null)
                {
                    if (m_pixelLength == 0)
                    {
                        str = Strings.StrUnitsPixels;
                    }
                    else
                    {
                        str = Strings.StrUnitsUndef;
                    }
                }
                return str;
            }
        }

        /// <summary>
        /// Filled by the static constructor with eight entries in ascending interval order, from 15
        /// ms to 1000 ms.
        /// </summary>
        public static SamplingFrequency[] Frequencies;
        /// <summary>
        /// Index into Frequencies that is never range-checked here; CurrentFrequency throws unless
        /// it stays within 0..7.
        /// </summary>
        public static int m_curFreqIndex;



        private static bool m_useSpM;
        private static bool m_useCorrM;
        private static bool m_useSecM;

        /// <summary>
        /// Raised once for each real change to any of the three marker flags, so one call to
        /// Default can raise it up to three times.
        /// </summary>
        public static event EventHandler MarkerSettingChanged;
        public static bool UseSpectrumMarkers
        {
            get
            {
                return m_useSpM;
            }
            set
            {
                // An unchanged value returns early, so listeners are not notified.
                if (value == m_useSpM) return;
                m_useSpM = value;
                if (MarkerSettingChanged != null) MarkerSettingChanged(null, null);
            }
        }

        public static bool UseCorrelationMarkers
        {
            get
            {
                return m_useCorrM;
            }
            set
            {
                if (value == m_useCorrM) return;
                m_useCorrM = value;
                if (MarkerSettingChanged != null) MarkerSettingChanged(null, null);
            }
        }

        public static bool UseSectionMarkers
        {
            get
            {
                return m_useSecM;
            }
            set
            {
                if (value == m_useSecM) return;
                m_useSecM = value;
                if (MarkerSettingChanged != null) MarkerSettingChanged(null, null);
            }
        }

        private static Color m_markerColor;
        private static Color m_frameColor;
        private static Pen m_markerPen;
        private static Pen m_framePen;
        private static Pen m_contrastPen;
        private static Brush m_frameBrush;
        private static int m_frameThickness;

        /// <summary>
        /// Reads the entry picked by m_curFreqIndex, which Default loads unchecked from the stored
        /// settings.
        /// </summary>
        public static SamplingFrequency CurrentFrequency { get { return Frequencies[m_curFreqIndex]; } }

        /// <summary>
        /// True only when the reported OS major version is below 10; otherwise Default turns every
        /// marker flag off.
        /// </summary>
        public static bool IsOktoUseMarkers { get { return Environment.OSVersion.Version.Major < 10; } }

        /// <summary>
        /// DefSpectrumS must exist before Default runs, because Default calls DefSpectrumS.Default.
        /// </summary>
        static AppSettings()
        {
            Frequencies = new SamplingFrequency[8];
            Frequencies[0] = new SamplingFrequency(15, 66);
            Frequencies[1] = new SamplingFrequency(31, 32);
            Frequencies[2] = new SamplingFrequency(46, 21);
            Frequencies[3] = new SamplingFrequency(62, 16);
            Frequencies[4] = new SamplingFrequency(109, 9);
            Frequencies[5] = new SamplingFrequency(200, 5);
            Frequencies[6] = new SamplingFrequency(500, 2);
            Frequencies[7] = new SamplingFrequency(1000, 1);
            
            DefSpectrumS = new SpectrumSettings();
            Default();
        }

        public static void Default()
        {
            var set = Properties.Settings.Default;

            m_curFreqIndex = set.appCurFreqIndex;

            // Stored empty units are replaced with the pixels text before SetPixelSize compares
            // and stores them.
            SetPixelSize(set.appPixelLength, set.appPixelUnits==""?Strings.StrUnitsPixels: set.appPixelUnits);

            if (IsOktoUseMarkers)
            {
                UseSpectrumMarkers = set.appUseSpMarkers;
                UseCorrelationMarkers = set.appUseCorrMarkers;
                UseSectionMarkers = set.appUseSecMarkers;
            } else
            {
                UseSpectrumMarkers = false;
                UseCorrelationMarkers = false;
                UseSectionMarkers = false;
            }

            // DefSpectrumS is a field, not a property, so this call fills the stored struct itself
            // rather than a copy.
            DefSpectrumS.Default();
            // Assigned through the properties, which drop the pens and brushes cached from earlier
            // values.
            MarkerColor = set.appMarkerColor;
            FrameColor = set.appFrameColor;
            FrameContrast = set.appFrameContrast;
            FrameThickness = set.appFrameThickness;
            ArrowStretchFactor = set.appArrowStretchFactor;

            if (set.appUsePalette)
                paletteOption = PaletteOptions.FilePalette;
            else
                paletteOption = PaletteOptions.NoPalette;
            paletteFileName = set.appPaletteFileName;
            maxValue = set.appMaxValue;
            minValue = set.appMinValue;
            // An empty or inverted value range is reset to 0..1. For example, a stored min and max
            // both of 2 become 0 and 1.
            if (maxValue <= minValue)
            {
                maxValue = 1;
                minValue = 0;
            }
            maxPaletteInd = set.appMaxPaletteInd;
            minPaletteInd = set.appMinPaletteInd;
            // The palette index range must satisfy 0 <= min <= max <= 255; otherwise it becomes
            // 0..245. For example, min 10 and max 5 are reset.
            if (maxPaletteInd < minPaletteInd || minPaletteInd < 0 || maxPaletteInd > 255)
            {
                maxPaletteInd = 245;
                minPaletteInd = 0;
            }
        }


        /// <summary>
        /// Spectrum settings are not written here; SpectrumSettings.Save persists them.
        /// screenPaletteRect is neither loaded nor saved.
        /// </summary>
        public static void Save()
        {

            var set = Properties.Settings.Default;

            set.appCurFreqIndex = m_curFreqIndex;
            set.appPixelLength = PixelLength;
            // The PixelUnits getter is used, so its fallback label is stored when the units are
            // empty.
            set.appPixelUnits = PixelUnits;
            set.appUseSpMarkers = UseSpectrumMarkers;
            set.appUseCorrMarkers = UseCorrelationMarkers;
            set.appUseSecMarkers = UseSectionMarkers;
            set.appMarkerColor = MarkerColor;
            set.appFrameColor = FrameColor;
            set.appFrameContrast = FrameContrast;
            set.appFrameThickness = FrameThickness;
            set.appArrowStretchFactor = ArrowStretchFactor;
            set.appPaletteFileName = paletteFileName;
            set.appMinValue = minValue;
            set.appMaxValue = maxValue;
            set.appUsePalette = (paletteOption == PaletteOptions.FilePalette);
            set.appMinPaletteInd = minPaletteInd;
            set.appMaxPaletteInd = maxPaletteInd;
            set.Save();
        }

        /// <summary>
        /// The cached marker pen is disposed even when the colour does not change, and MarkerPen
        /// creates a new one on next use.
        /// </summary>
        public static Color MarkerColor
        {
            get { return m_markerColor; }
            set
            {
                m_markerColor=value;
                if (m_markerPen != null) m_markerPen.Dispose();
                m_markerPen = null;
            }
        }

        /// <summary>
        /// The frame pen, the contrast pen and the frame brush all depend on the frame colour, so
        /// all three are dropped.
        /// </summary>
        public static Color FrameColor
        {
            get { return m_frameColor; }
            set
            {
                m_frameColor=value;
                if (m_framePen != null) m_framePen.Dispose();
                if (m_contrastPen != null) m_contrastPen.Dispose();
                if (m_frameBrush != null) m_frameBrush.Dispose();
                m_contrastPen = null;
                m_framePen = null;
                m_frameBrush = null;
            }
        }

        /// <summary>
        /// Thickness sets the width of the frame and marker pens only; the contrast pen is always 1
        /// wide and is kept.
        /// </summary>
        public static int FrameThickness
        {
            get { return m_frameThickness; }
            set
            {
                m_frameThickness = value;
                if (m_framePen != null) m_framePen.Dispose();
                if (m_markerPen != null) m_markerPen.Dispose();
                m_markerPen = null;
                m_framePen = null;
            }
        }

        /// <summary>
        /// A dark frame gets white contrast and a light frame gets near-black. For example, RGB
        /// (100,100,40) sums to 240 and gives white, while (100,100,50) sums to 250 and gives
        /// (25,25,25).
        /// </summary>
        public static Color ContrastColor { get { return FrameColor.R + FrameColor.G + FrameColor.B < 250 ? Color.White : Color.FromArgb(25, 25, 25); } }
        /// <summary>
        /// Pens returned by these getters are disposed by a later setter call, so callers should
        /// fetch them again instead of keeping them.
        /// </summary>
        public static Pen FramePen { get { return m_framePen ?? (m_framePen = new Pen(m_frameColor, m_frameThickness)); } }
        public static Pen ContrastPen { get { return m_contrastPen ?? (m_contrastPen = new Pen(ContrastColor, 1)); } }
        public static Pen MarkerPen { get { return m_markerPen ?? (m_markerPen = new Pen(m_markerColor, m_frameThickness)); } }
        public static Brush FrameBrush { get { return m_frameBrush ?? (m_frameBrush = new SolidBrush(FrameColor)); } }
        /// <summary>
        /// A plain field: changing it does not reset any cached pen.
        /// </summary>
        public static bool FrameContrast;
        #endregion

        public static SpectrumSettings DefSpectrumS;
        public static PaletteOptions paletteOption;
        public static string paletteFileName;
        public static float maxValue;
        public static float minValue;
        public static int minPaletteInd;
        public static int maxPaletteInd;
        public static Rectangle screenPaletteRect;
        public static double ArrowStretchFactor;

    }

    /// <summary>
    /// A value type, so a copy taken from AppSettings.DefSpectrumS does not change the stored
    /// settings.
    /// </summary>
    public struct SpectrumSettings
    {
        public enum SearchAreaShapes { Rectangle, Ring }
        public bool AutoAdjust;
        public bool Windowing;
        public bool Square;
        public int Palette;
        public SearchAreaShapes SearchAreaShape;
        public bool UseFindMax;
        public bool MoveMaxRect;


        public void Default()
        {
            var set = Properties.Settings.Default;
            AutoAdjust = set.spAutoAdjust;
            Windowing= set.spApodization;
            Square= set.spSquare;
            // The stored int maps 0 to Rectangle and 1 to Ring; any other number is kept as an
            // undefined enum value without error.
            SearchAreaShape = (SearchAreaShapes)set.spSearchAreaShape;
            UseFindMax= set.spUseFindMax;
            MoveMaxRect= set.spMoveMaxRect;
            Palette= set.spPalette;
        }


        /// <summary>
        /// Calls the store's own Save, so it persists without needing AppSettings.Save.
        /// </summary>
        public void Save()
        {
            var set = Properties.Settings.Default;
            set.spAutoAdjust=AutoAdjust;
            set.spApodization= Windowing;
            set.spSquare= Square;
            set.spSearchAreaShape =(int)SearchAreaShape;
            set.spUseFindMax= UseFindMax;
            set.spMoveMaxRect= MoveMaxRect;
            set.spPalette= Palette;
            set.Save();
        }
    }

    /// <summary>
    /// Pairs a sampling interval in milliseconds with its display text. The hertz value is used
    /// only in that text.
    /// </summary>
    public class SamplingFrequency
    {
        public int interval;
        public string representation;
        public double actualInterval;
        public SamplingFrequency(int ms, int Hz)
        {
            interval = ms;
            // Built once. For (31, 32) it joins 31, the milliseconds label, then 32 and the hertz
            // label in parentheses.
            representation = ms.ToString() + " " + Strings.Strms + ". (" + Hz.ToString() + " " + Strings.StrHz + ")";
            actualInterval = interval;
        }
        public override string ToString()
        {
            return representation;
        }
    }
}
