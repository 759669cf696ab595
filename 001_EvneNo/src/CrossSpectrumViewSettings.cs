/*
 * Holds the cross-spectrum view options: a display struct stored in the Xp* application settings,
 * and a settings class that combines Welch and smoothed-periodogram parameters with a coherence
 * significance level. LoadSettings resets the Welch parameters to their defaults and reads only
 * the periodogram, display and significance fields. SaveSettings writes those same fields back and
 * saves them. SignificantLevel turns the averaging count of the chosen method into a coherence
 * threshold.
 */
using System.Windows.Forms;

namespace EvneNo
{
    public struct CrossSpectrumDisplayParam
    {
        public enum DisplayMode
        {
            Real, Im, Module, Phase, Coherency, FilterAFC
        }

        public DisplayMode displayMode;
        public bool xlog;
        public float max;
        public float min;

        public static string[] DisplayModeString
        {
            get
            {
                // The order matches DisplayMode, so (int)displayMode indexes this list; a new
                // array is built on each call.
                return new string[]
                {
                    "Реальная часть",
                    "Мнимая часть",
                    "Модуль",
                    "Фаза",
                    "Квадрат функции когерентности",
                    "АЧХ фильтра"
                };
            }
        }

        /// <summary>
        /// Only the mode is reset; xlog, max and min keep their values.
        /// </summary>
        public void Default()
        {
            displayMode = DisplayMode.Real;
        }

        public void LoadSettings()
        {
            Properties.Settings s = Properties.Settings.Default;
            displayMode = (DisplayMode)s.XpDisplayMode;
            xlog = s.XpXLog;
        }

        public void SaveSettings()
        {
            Properties.Settings s = Properties.Settings.Default;
            s.XpDisplayMode = (int)displayMode;
            s.XpXLog = xlog;
            // Persists the whole settings store immediately.
            s.Save();
        }
    }

    public class CrossSpectrumViewSettings : FrequencyDomainSettings
    {
        public WelchParamExt welchParam;
        public PeriodogramParam periodogramParam;

        public bool useWelch;

        public CrossSpectrumDisplayParam displayParam;

        public bool showSignificantLevel;

        public double significantLevel;

        public CrossSpectrumViewSettings()
        {
            welchParam = new WelchParamExt();
        }

        public override void NotStoredDefault()
        {
            base.NotStoredDefault();
            lowDisplayedFrequency = 0;
            highDisplayedFrequency = 0.5;
        }

        public override void Default()
        {
            base.Default();
            welchParam.Default();
            periodogramParam.Default();
            displayParam.Default();
        }

        public override void LoadSettings()
        {
            welchParam.Default();
            displayParam.LoadSettings();
            NotStoredDefault();
            Properties.Settings s = Properties.Settings.Default;
            // The zero-frequency option is not stored for cross spectra and is passed as 0, which
            // loads as Keep.
            periodogramParam.LoadSettings(s.XpApWindow, s.XpApFactor, 0,
                s.XpPolyfitDegree, s.XpSmoothingWindow);
            useWelch = s.XpUseWelch;
            showSignificantLevel = s.XpShowSignificantLevel;
            significantLevel = s.XpSignificantLevel;
        }

        public override void SaveSettings()
        {
            displayParam.SaveSettings();
            Properties.Settings s = Properties.Settings.Default;
            s.XpUseWelch = useWelch;
            s.XpApFactor = periodogramParam.winParam.winFactor;
            s.XpApWindow = (int)periodogramParam.winParam.winType;
            s.XpSmoothingWindow = periodogramParam.smoothingWindow;
            s.XpPolyfitDegree = periodogramParam.polyfitDegree;
            s.XpSignificantLevel = significantLevel;
            s.XpShowSignificantLevel = showSignificantLevel;
            s.Save();
        }

        public override object Clone()
        {
            // Shallow copy: the struct fields are copied, but welchParam is a class instance and
            // is shared with the original.
            return (CrossSpectrumViewSettings)this.MemberwiseClone();
        }

        /// <summary>
        /// The coherence significance threshold from the F distribution with (2, 2n−2) degrees of
        /// freedom, computed as F/(n−1+F). With n = 8 this gives F(2, 14). Below n = 2 the second
        /// degree of freedom is not positive, and there is no threshold (NaN, a line not drawn).
        /// </summary>
        public double SignificantLevel()
        {
            int degreesOfFreedom;
            if (useWelch)
            {
                // Welch uses NumberOfSegments from the current layout, and the periodogram uses
                // the smoothing window. Example: a smoothing window of 5 gives 10 degrees of
                // freedom and F(2, 8).
                degreesOfFreedom = welchParam.NumberOfSegments * 2;
            }
            else
            {
                degreesOfFreedom = periodogramParam.smoothingWindow*2;
            }
            // A fixed Welch segment length on a range shorter than two segments gives n < 2.
            if (degreesOfFreedom < 4)
                return double.NaN;
            double p = MathNet.Numerics.Distributions.FisherSnedecor.InvCDF(2, degreesOfFreedom - 2, significantLevel);
            return p / ((degreesOfFreedom / 2) - 1 + p);
        }
    }
}
