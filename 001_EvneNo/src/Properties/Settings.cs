/*
 * Holds the program's persisted user preferences as typed properties over ApplicationSettingsBase,
 * read and written through one shared, synchronized instance. Each property stores its value under
 * a string key that must equal the property's own name, and its attribute gives the default as
 * text that the property type's converter parses. Setters change values in memory only; they reach
 * the user's settings file when Save runs, which first re-assigns every setting so that none is
 * written out as an empty default.
 */
using System.Configuration;
using System.Drawing;

namespace EvneNo.Properties
{
    /// <summary>
    /// The user settings, kept by ApplicationSettingsBase in the user's user.config. The defaults
    /// are those that the Default() methods of the reading classes set, or their fall-back values.
    /// </summary>
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// SettingsBase.Synchronized flags this instance so that access to its values is locked and
        /// returns the same object, which is why the cast back to Settings holds; the static
        /// initializer runs once, so every user of Default shares this one instance.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Mono's provider writes every setting, and one still at its default goes out empty, which
        /// turns a colour or a string into an empty value on the next start. So each is set first.
        /// </summary>
        public override void Save()
        {
            // Reading this[name] yields the effective value, the stored one or else the parsed
            // default, and writing it back marks it as explicitly set, so the provider serializes
            // that value; an untouched GraphBackColor, for example, goes out as White.
            foreach (SettingsProperty property in Properties)
            {
                this[property.Name] = this[property.Name];
            }
            // The loop has to run before base.Save, because the provider reads each property's
            // value and whether it is still at its default only at this point.
            base.Save();
        }

        // MainSettings
        [UserScopedSetting, DefaultSettingValue("1")]
        public int GraphThickness { get { return (int)this["GraphThickness"]; } set { this["GraphThickness"] = value; } }
        /// <summary>
        /// Each getter casts this[key] straight to the declared type, so the key must equal the
        /// property name and the stored value must be of exactly that type; an unknown key throws
        /// SettingsPropertyNotFoundException, a wrong type InvalidCastException.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("White")]
        public Color GraphBackColor { get { return (Color)this["GraphBackColor"]; } set { this["GraphBackColor"] = value; } }
        /// <summary>
        /// Colour defaults are colour names that ColorConverter turns into Color values, so "Black"
        /// becomes Color.Black; a name the converter does not know fails when the setting is first
        /// read.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Black")]
        public Color GraphColor0 { get { return (Color)this["GraphColor0"]; } set { this["GraphColor0"] = value; } }
        /// <summary>
        /// GraphColor0 to GraphColor5 are six separate settings defaulting to Black, Red, Blue,
        /// Green, Magenta and Cyan in that order, so a seventh colour needs a new property and key
        /// of its own.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Red")]
        public Color GraphColor1 { get { return (Color)this["GraphColor1"]; } set { this["GraphColor1"] = value; } }
        [UserScopedSetting, DefaultSettingValue("Blue")]
        public Color GraphColor2 { get { return (Color)this["GraphColor2"]; } set { this["GraphColor2"] = value; } }
        [UserScopedSetting, DefaultSettingValue("Green")]
        public Color GraphColor3 { get { return (Color)this["GraphColor3"]; } set { this["GraphColor3"] = value; } }
        [UserScopedSetting, DefaultSettingValue("Magenta")]
        public Color GraphColor4 { get { return (Color)this["GraphColor4"]; } set { this["GraphColor4"] = value; } }
        [UserScopedSetting, DefaultSettingValue("Cyan")]
        public Color GraphColor5 { get { return (Color)this["GraphColor5"]; } set { this["GraphColor5"] = value; } }
        [UserScopedSetting, DefaultSettingValue("Black")]
        public Color GraphAxisColor { get { return (Color)this["GraphAxisColor"]; } set { this["GraphAxisColor"] = value; } }
        [UserScopedSetting, DefaultSettingValue("Gray")]
        public Color GraphAuxColor1 { get { return (Color)this["GraphAuxColor1"]; } set { this["GraphAuxColor1"] = value; } }
        [UserScopedSetting, DefaultSettingValue("LightGray")]
        public Color GraphAuxColor2 { get { return (Color)this["GraphAuxColor2"]; } set { this["GraphAuxColor2"] = value; } }
        /// <summary>
        /// FileTimeZoneOption and the other int options in this class store a bare integer with no
        /// range check, so any int, including one that matches no choice, is kept and returned as
        /// it is.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int FileTimeZoneOption { get { return (int)this["FileTimeZoneOption"]; } set { this["FileTimeZoneOption"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int ShowTimeZoneOption { get { return (int)this["ShowTimeZoneOption"]; } set { this["ShowTimeZoneOption"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string FileTimeZoneInfo { get { return (string)this["FileTimeZoneInfo"]; } set { this["FileTimeZoneInfo"] = value; } }
        [UserScopedSetting, DefaultSettingValue("")]
        public string ShowTimeZoneInfo { get { return (string)this["ShowTimeZoneInfo"]; } set { this["ShowTimeZoneInfo"] = value; } }
        /// <summary>
        /// The default is a single Cyrillic letter that looks like the Latin c but is a different
        /// character, so it does not compare equal to a Latin "c".
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("с")]
        public string ArgString { get { return (string)this["ArgString"]; } set { this["ArgString"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int TimeDisplayType { get { return (int)this["TimeDisplayType"]; } set { this["TimeDisplayType"] = value; } }
        /// <summary>
        /// fpPrecision keeps its lower-case name; because key and property name must match exactly,
        /// renaming only one breaks the lookup, and renaming both leaves the value saved under the
        /// old name unread.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public int fpPrecision { get { return (int)this["fpPrecision"]; } set { this["fpPrecision"] = value; } }

        // SpectrumViewSettings
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SpDensity { get { return (bool)this["SpDensity"]; } set { this["SpDensity"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SpScaleLog { get { return (bool)this["SpScaleLog"]; } set { this["SpScaleLog"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SpXLog { get { return (bool)this["SpXLog"]; } set { this["SpXLog"] = value; } }
        [UserScopedSetting, DefaultSettingValue("2")]
        public int SpApType { get { return (int)this["SpApType"]; } set { this["SpApType"] = value; } }
        /// <summary>
        /// Double defaults such as 0.5 here and 0.95 below are parsed from text independently of
        /// the current culture, so they are written with a dot.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0.5")]
        public double SpApFactor { get { return (double)this["SpApFactor"]; } set { this["SpApFactor"] = value; } }
        [UserScopedSetting, DefaultSettingValue("2")]
        public int SpZeroOption { get { return (int)this["SpZeroOption"]; } set { this["SpZeroOption"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpPolyfitDegree { get { return (int)this["SpPolyfitDegree"]; } set { this["SpPolyfitDegree"] = value; } }
        [UserScopedSetting, DefaultSettingValue("1")]
        public int SpSmoothing { get { return (int)this["SpSmoothing"]; } set { this["SpSmoothing"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SpUseWelch { get { return (bool)this["SpUseWelch"]; } set { this["SpUseWelch"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SpShowConfidenceInterval { get { return (bool)this["SpShowConfidenceInterval"]; } set { this["SpShowConfidenceInterval"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0.95")]
        public double SpConfidenceLevel { get { return (double)this["SpConfidenceLevel"]; } set { this["SpConfidenceLevel"] = value; } }

        // CrossSpectrumViewSettings
        [UserScopedSetting, DefaultSettingValue("0")]
        public int XpDisplayMode { get { return (int)this["XpDisplayMode"]; } set { this["XpDisplayMode"] = value; } }
        /// <summary>
        /// The cross-spectrum settings mostly repeat the spectrum defaults under other names, such
        /// as XpApWindow 2 for SpApType 2 and XpSmoothingWindow 1 for SpSmoothing 1, but XpXLog
        /// starts False where SpXLog starts True; each group has its own keys, so editing one
        /// leaves the other as it was.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool XpXLog { get { return (bool)this["XpXLog"]; } set { this["XpXLog"] = value; } }
        [UserScopedSetting, DefaultSettingValue("2")]
        public int XpApWindow { get { return (int)this["XpApWindow"]; } set { this["XpApWindow"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0.5")]
        public double XpApFactor { get { return (double)this["XpApFactor"]; } set { this["XpApFactor"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int XpPolyfitDegree { get { return (int)this["XpPolyfitDegree"]; } set { this["XpPolyfitDegree"] = value; } }
        [UserScopedSetting, DefaultSettingValue("1")]
        public int XpSmoothingWindow { get { return (int)this["XpSmoothingWindow"]; } set { this["XpSmoothingWindow"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool XpUseWelch { get { return (bool)this["XpUseWelch"]; } set { this["XpUseWelch"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool XpShowSignificantLevel { get { return (bool)this["XpShowSignificantLevel"]; } set { this["XpShowSignificantLevel"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0.95")]
        public double XpSignificantLevel { get { return (double)this["XpSignificantLevel"]; } set { this["XpSignificantLevel"] = value; } }

        // CorrelationViewSettings, SpeedDirectionSettings
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool CorrRegression { get { return (bool)this["CorrRegression"]; } set { this["CorrRegression"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpDirUnits { get { return (int)this["SpDirUnits"]; } set { this["SpDirUnits"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpDirInterpretation { get { return (int)this["SpDirInterpretation"]; } set { this["SpDirInterpretation"] = value; } }

        // SpectrogramParam
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SpgAutoscale { get { return (bool)this["SpgAutoscale"]; } set { this["SpgAutoscale"] = value; } }
        /// <summary>
        /// SpgPalette defaults to 2, while WvgPalette and RosePalette default to 0; the three are
        /// independent settings, so changing one palette leaves the others as they were.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("2")]
        public int SpgPalette { get { return (int)this["SpgPalette"]; } set { this["SpgPalette"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SpgShowLegend { get { return (bool)this["SpgShowLegend"]; } set { this["SpgShowLegend"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool SpgLog { get { return (bool)this["SpgLog"]; } set { this["SpgLog"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpgPolyfitDegree { get { return (int)this["SpgPolyfitDegree"]; } set { this["SpgPolyfitDegree"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SpgReverseOyScale { get { return (bool)this["SpgReverseOyScale"]; } set { this["SpgReverseOyScale"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool SpgEnableDerivativeView { get { return (bool)this["SpgEnableDerivativeView"]; } set { this["SpgEnableDerivativeView"] = value; } }
        [UserScopedSetting, DefaultSettingValue("0")]
        public int SpgDerivativeViewContent { get { return (int)this["SpgDerivativeViewContent"]; } set { this["SpgDerivativeViewContent"] = value; } }

        // WaveletParam, XwtParam
        [UserScopedSetting, DefaultSettingValue("0")]
        public int WvgPalette { get { return (int)this["WvgPalette"]; } set { this["WvgPalette"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool WvgAutoscale { get { return (bool)this["WvgAutoscale"]; } set { this["WvgAutoscale"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool WvgShowLegend { get { return (bool)this["WvgShowLegend"]; } set { this["WvgShowLegend"] = value; } }
        [UserScopedSetting, DefaultSettingValue("True")]
        public bool WvgLogScale { get { return (bool)this["WvgLogScale"]; } set { this["WvgLogScale"] = value; } }
        [UserScopedSetting, DefaultSettingValue("1")]
        public int WvgExtMethod { get { return (int)this["WvgExtMethod"]; } set { this["WvgExtMethod"] = value; } }
        [UserScopedSetting, DefaultSettingValue("2")]
        public int WvgWavelet { get { return (int)this["WvgWavelet"]; } set { this["WvgWavelet"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool WvgModulus { get { return (bool)this["WvgModulus"]; } set { this["WvgModulus"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool WvgShowCOI { get { return (bool)this["WvgShowCOI"]; } set { this["WvgShowCOI"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool WvgShowSignificance { get { return (bool)this["WvgShowSignificance"]; } set { this["WvgShowSignificance"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool WvgLogPalette { get { return (bool)this["WvgLogPalette"]; } set { this["WvgLogPalette"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool WvgEnableDerivativeView { get { return (bool)this["WvgEnableDerivativeView"]; } set { this["WvgEnableDerivativeView"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool XwtShowArg { get { return (bool)this["XwtShowArg"]; } set { this["XwtShowArg"] = value; } }
        /// <summary>
        /// XwtArgStep is an int defaulting to 20, and nothing in this class bounds it, so a zero or
        /// negative value set by a caller is stored and returned unchanged.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("20")]
        public int XwtArgStep { get { return (int)this["XwtArgStep"]; } set { this["XwtArgStep"] = value; } }

        // RoseForm, ChannelStatisticsForm (bound to check boxes)
        [UserScopedSetting, DefaultSettingValue("0")]
        public int RosePalette { get { return (int)this["RosePalette"]; } set { this["RosePalette"] = value; } }
        /// <summary>
        /// RoseSpeedBins and RoseDirBins both default to 8 and, like every int setting here, accept
        /// any value, including 0.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("8")]
        public int RoseSpeedBins { get { return (int)this["RoseSpeedBins"]; } set { this["RoseSpeedBins"] = value; } }
        [UserScopedSetting, DefaultSettingValue("8")]
        public int RoseDirBins { get { return (int)this["RoseDirBins"]; } set { this["RoseDirBins"] = value; } }
        /// <summary>
        /// These two flags are bound to check boxes, so a change made through a box reaches the
        /// user's settings file only when Save runs.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool chanStatSelectedInterval { get { return (bool)this["chanStatSelectedInterval"]; } set { this["chanStatSelectedInterval"] = value; } }
        [UserScopedSetting, DefaultSettingValue("False")]
        public bool waveStatSelectedInterval { get { return (bool)this["waveStatSelectedInterval"]; } set { this["waveStatSelectedInterval"] = value; } }
    }
}
