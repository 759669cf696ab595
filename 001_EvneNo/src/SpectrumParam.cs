/*
 * Defines the spectral-estimation parameter types: the taper window with its shape factor, the
 * periodogram options, the spectrum display options, and SpectrumViewSettings, which combines them
 * with Welch parameters and the Sp* application settings. The load methods clamp stored values
 * into valid ranges instead of rejecting them. SpectrumViewSettings also derives chi-square
 * confidence-interval multipliers from the number of averaged segments or from the smoothing
 * window.
 */
namespace EvneNo
{
    public struct WindowingParam
    {
        public enum Window
        {
            Rectangular,
            Hann,
            Hamming,
            Tukey,
            Gaussian,
            Blackman
        };

        public double winFactor;
        public Window winType;
        public static string[] Windows
        {
            get
            {
                return new string[] 
                {
                    "Ханна",
                    "Хемминга",
                    "Тьюки",
                    "Гаусса",
                    "Блэкмана"
                };

            }
        }
        /// <summary>
        /// Holds one flag per Window in enum order; only Tukey and Gaussian take winFactor.
        /// </summary>
        public static bool[] AcceptParameter
        {
            get
            {
                return new bool[] { false, false, false, true, true, false };
            }
        }
        /// <summary>
        /// Checks winFactor for the windows that use it: Tukey needs [0, 1] and Gaussian needs (0,
        /// 0.5], while other windows always pass. A Tukey factor of exactly 1 or 0 also switches
        /// winType to Hann or Rectangular and still returns true. As a struct method, it changes
        /// the value it is called on.
        /// </summary>
        public bool ValidateParameter(out string errorText)
        {
            errorText = "";
            switch (winType)
            {
                case Window.Tukey:
                    if (winFactor == 1)
                    {
                        winType = Window.Hann;
                    }
                    if (winFactor == 0)
                    {
                        winType = Window.Rectangular;
                    }
                    if (winFactor >= 0 && winFactor <= 1)
                    {
                        return true;
                    }
                    else
                    {
                        errorText = "Параметр должен лежать в интервале [0, 1]";
                        return false;
                    }
                case Window.Gaussian:
                    if (winFactor > 0 && winFactor <= 0.5)
                    {
                        return true;
                    }
                    else
                    {
                        errorText = "Параметр должен лежать в интервале (0, 0.5]";
                        return false;
                    }
                default:
                    return true;
            }
        }

        /// <summary>
        /// Out-of-range types fall back to Rectangular, and any factor outside the open interval
        /// (0, 1) becomes 0.9. Example: a stored factor of 1 loads as 0.9.
        /// </summary>
        public void LoadParam(int type, double factor)
        {
            winFactor = factor;
            if (type >= 0 && type <= 5)
            {
                winType = (Window)type;
            }
            else
            {
                winType = Window.Rectangular;
            }
            if (winFactor >= 1 || winFactor <= 0)
            {
                winFactor = 0.9;
            }
        }

        /// <summary>
        /// Only Tukey has a tooltip; every other window gets an empty string.
        /// </summary>
        public static string ParameterToolTip(WindowingParam.Window window)
        {
            if (window == Window.Tukey)
            {
                return "r - действительное число от 0 до 1. При r ≤ 0 получается прямоугольное окно. При r = 1 - окно Ханна";
            }
            return "";
        }
    }

    public struct PeriodogramParam
    {
        /// <summary>
        /// Sets how the zero-frequency bin is treated; stored values 0, 1 and 2 map to Keep, Null
        /// and Extrapolate.
        /// </summary>
        public enum ZeroFrequencyOption
        {
            Keep, Null, Extrapolate
        };

        public int polyfitDegree;
        public WindowingParam winParam;
        public ZeroFrequencyOption zeroOption;
        public int smoothingWindow;
        /// <summary>
        /// The defaults are no smoothing (window 1), Hamming with factor 0.5, an extrapolated zero
        /// bin and polyfit degree 0.
        /// </summary>
        public void Default()
        {
            smoothingWindow = 1;
            winParam.winFactor = 0.5;
            winParam.winType = WindowingParam.Window.Hamming;
            zeroOption = ZeroFrequencyOption.Extrapolate;
            polyfitDegree = 0;
        }

        /// <summary>
        /// Clamps the loaded values. A zero option outside 0..2 becomes Extrapolate, the polyfit
        /// degree is held in −1..100, and the smoothing window is raised to at least 1 and made
        /// odd. Example: sw = 4 becomes 5, and sw = 0 becomes 1.
        /// </summary>
        public void LoadSettings(int winType, double winFactor, int zeroOption, int pf, int sw)
        {
            winParam.LoadParam(winType, winFactor);
            if (zeroOption >= 0 && zeroOption <= 2)
            {
                this.zeroOption = (ZeroFrequencyOption)zeroOption;
            }
            else
            {
                this.zeroOption = ZeroFrequencyOption.Extrapolate;
            }
            if (pf < -1)
            {
                pf = -1;
            }
            if (pf > 100)
            {
                pf = 100;
            }
            polyfitDegree = pf;
            if (sw < 1)
            {
                sw = 1;
            }
            if (sw % 2 == 0)
            {
                sw++;
            }
            smoothingWindow = sw;
        }
    }

    public struct SpectrumDisplayParam
    {
        public enum SpectrumMethod
        {
            Amplitude, PSD
        }

        public SpectrumMethod spectrumMethod;
        public bool dB;
        public bool xlog;
        public float max;
        public float min;

        public static string[] SpectrumMethodString
        {
            get
            {
                return new string[]
                {
                     "Амплитуда",
                     "СПМ"
                };
            }
        }

        public void Default()
        {
            spectrumMethod = SpectrumMethod.PSD;
            dB = true;
            xlog = true;
        }

        public void LoadSettings()
        {
            Properties.Settings s = Properties.Settings.Default;
            // The method is stored as a bool, true for PSD.
            spectrumMethod = s.SpDensity ? SpectrumMethod.PSD : SpectrumMethod.Amplitude;
            dB = s.SpScaleLog;
            xlog = s.SpXLog;
        }

        public void SaveSettings()
        {
            Properties.Settings s = Properties.Settings.Default;
            s.SpDensity = (spectrumMethod == SpectrumMethod.PSD);
            s.SpScaleLog = dB;
            s.SpXLog = xlog;
            s.Save();
        }
    }

    public class SpectrumViewSettings: FrequencyDomainSettings
    {

        public WelchParamExt welchParam;

        public PeriodogramParam periodogramParam;

        public bool useWelch;

        public SpectrumDisplayParam displayParam;

        public bool showConfidenceInterval;

        public double confidenceLevel;

        public SpectrumViewSettings()
        {
            welchParam = new WelchParamExt();
        }

        /// <summary>
        /// Resets view state that LoadSettings does not read from storage: grid on, no
        /// interpolation, and a displayed range from 0 to 0.5.
        /// </summary>
        public override void NotStoredDefault()
        {
            Grid = true;
            Interpolation = false;
            lowDisplayedFrequency = 0;
            highDisplayedFrequency = 0.5;
	    }

        public override void Default()
        {
            Grid = true;
            Interpolation = false;
            periodogramParam.Default();
            displayParam.Default();
        }

        public override void LoadSettings()
        {
            // The unstored fields are reset first, then the base settings and the stored Sp*
            // values are loaded. The Welch parameters always start from their defaults.
            NotStoredDefault();
            Properties.Settings s = Properties.Settings.Default;
            base.LoadSettings();
            welchParam.Default();
            displayParam.LoadSettings();
            periodogramParam.LoadSettings(s.SpApType, s.SpApFactor, s.SpZeroOption, s.SpPolyfitDegree, s.SpSmoothing);
            useWelch = s.SpUseWelch;
            showConfidenceInterval = s.SpShowConfidenceInterval;
            confidenceLevel = s.SpConfidenceLevel;
        }

        public override void SaveSettings()
        {
            base.SaveSettings();
            displayParam.SaveSettings();
            Properties.Settings s = Properties.Settings.Default;
            s.SpConfidenceLevel = confidenceLevel;
            s.SpShowConfidenceInterval = showConfidenceInterval;
            s.SpSmoothing = periodogramParam.smoothingWindow;
            s.SpPolyfitDegree = periodogramParam.polyfitDegree;
            s.SpZeroOption = (int)periodogramParam.zeroOption;
            s.SpApType = (int)periodogramParam.winParam.winType;
            s.SpApFactor = periodogramParam.winParam.winFactor;
            s.SpUseWelch = useWelch;
            s.Save();
        }

        /// <summary>
        /// Multiplier for the lower confidence bound. With p = (1 − confidenceLevel)/2 and n
        /// averaged estimates, it is 2n divided by InvCDF at 1 − p with 2n degrees of freedom.
        /// Taking that as the chi-square quantile, confidence 0.95 and n = 1 give 2 / 7.38 ≈ 0.27.
        /// </summary>
        public double ConfIntLowCoeff
        {
            get
            {
                double p = (1 - confidenceLevel) / 2;
                int n;
                if (useWelch)
                {
                    // Welch counts the segments that fit the clamped layout that WelchParam
                    // produces.
                    n = welchParam.FinalNumberOfSegments;
                }
                else
                {
                    n = periodogramParam.smoothingWindow;
                }
                return 2 * n / Maths.ChiSqr.InvCDF(2 * n, 1 - p);
            }
        }
        /// <summary>
        /// Multiplier for the upper bound, using the same formula with the quantile at p. For n = 1
        /// and confidence 0.95, the 0.025 quantile is about 0.0506, giving about 39.5.
        /// </summary>
        public double ConfIntHighCoeff
        {
            get
            {
                double p = (1 - confidenceLevel) / 2;
                int n;
                if (useWelch)
                {
                    n = welchParam.FinalNumberOfSegments;
                }
                else
                {
                    n = periodogramParam.smoothingWindow;
                }
                return 2 * n / Maths.ChiSqr.InvCDF(2 * n, p);
            }
        }

        public override object Clone()
        {
            // Shallow copy; welchParam is shared with the original.
            return (SpectrumViewSettings)this.MemberwiseClone();
        }
    }
}
