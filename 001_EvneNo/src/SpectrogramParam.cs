/*
 * Holds the spectrogram display settings: the frequency range f0..f1 laid over the image rows,
 * window parameters, axis direction, the polynomial degree removed from rows, and the derived view
 * options. The constructor sets the range to 0..Nyquist and a rectangular window, then
 * LoadSettings overwrites the persisted fields from application settings. SaveSettings writes the
 * same fields back, while f0, f1, winParam and compromizeValue are never persisted. PixToFreq and
 * FreqToPix share FreqStep and both depend on reverseOYScale.
 */
using System;
using EvneNo.Properties;

namespace EvneNo
{
    public class SpectrogramParam : ColorPlotParam, ICloneable
    {
        public double compromizeValue;
        public WindowingParam winParam;
        public double f0;
        public double f1;
        public bool log;
        public bool reverseOYScale;

        //Производное представление
        public bool EnableDerivativeView;
        public SpectrogramDerivedView.Content DerivativeViewContent;
        /// <summary>
        /// Степень полинома для его удаления из каждой строки спектрограммы. 
        /// 0 - центрирование, 1 - удаление линейного тренда и т.д.
        /// </summary>
        public int polyfitDegree;

        public SpectrogramParam()
        {
            f0 = 0;
            f1 = ChannelList.NyquistFrequency;
            winParam = new WindowingParam();
            winParam.winType = WindowingParam.Window.Rectangular;
            LoadSettings();
        }

        /// <summary>
        /// Leaves f0, f1, winParam and the derived view fields untouched.
        /// </summary>
        public void Defaults()
        {
            Autoscale = true;
            Palette = P_HOT;
            ShowLegend = true;
            log = true;
            reverseOYScale = false;
            compromizeValue = 0.5;
            polyfitDegree = 0;
        }

        public void LoadSettings()
        {
            EvneNo.Properties.Settings settings = EvneNo.Properties.Settings.Default;
            Autoscale = settings.SpgAutoscale;
            Palette = settings.SpgPalette;
            ShowLegend = settings.SpgShowLegend;
            log = settings.SpgLog;
            polyfitDegree = settings.SpgPolyfitDegree;
            // A stored palette index outside 0..4 falls back to P_HOT.
            if (Palette < 0 || Palette > 4)
                Palette = P_HOT;

            reverseOYScale = settings.SpgReverseOyScale;
            EnableDerivativeView = settings.SpgEnableDerivativeView;
            DerivativeViewContent = (SpectrogramDerivedView.Content)settings.SpgDerivativeViewContent;
        }

        public void SaveSettings()
        {
            EvneNo.Properties.Settings settings = EvneNo.Properties.Settings.Default;
            settings.SpgAutoscale = Autoscale;
            settings.SpgPalette = Palette;
            settings.SpgShowLegend = ShowLegend;
            settings.SpgLog = log;
            settings.SpgPolyfitDegree = polyfitDegree;

            settings.SpgReverseOyScale = reverseOYScale;
            settings.SpgEnableDerivativeView = EnableDerivativeView;
            settings.SpgDerivativeViewContent = (int)DerivativeViewContent;

            settings.Save();
        }

        /// <summary>
        /// Шаг по оси ОY
        /// </summary>
        public double FreqStep
        {
            // ImageHeight rows span f0..f1 end to end: f0 0, f1 50 and ImageHeight 101 give 0.5
            // per row. An ImageHeight of 1 makes the double divisor zero, giving an infinite or
            // NaN step instead of an exception.
            get { return (f1 - f0) / (this.ImageHeight - 1); }
        }

        /// <summary>
        /// Преобразует координату точки в частоту
        /// </summary>
        /// <param name="y">Координата точки</param>
        public double PixToFreq(int y)
        {
            double step = FreqStep;
            // Row 0 is f0 when reversed and f1 otherwise; with a 0.5 step, f0 0 and f1 50, row 10
            // gives 5 reversed and 45 normally.
            if (reverseOYScale)
                return (y * step + f0);
            return (f1 - y * step);
        }

        public int FreqToPix(double f)
        {
            double step = FreqStep;
            // Inverse of PixToFreq, truncated toward zero and not clamped: 44.8 with f1 50 and
            // step 0.5 gives row 10, and frequencies outside f0..f1 give rows outside the image.
            if (reverseOYScale)
                return (int)((f - f0) / step);
            return (int)((f1 - f) / step);
        }

        public object Clone()
        {
            // The copy is shallow, so winParam is the same object in both copies.
            return MemberwiseClone();
        }
    }
}
