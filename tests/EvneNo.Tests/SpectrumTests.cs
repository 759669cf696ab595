/*
 * Checks the spectrum, cross-spectrum and correlation views against a record whose answers are
 * known. The constructor writes and opens the record before each test. Each test opens a view from
 * the channel menu and sets its parameters directly (SetSpectrumParam, Parameters) or through its
 * options dialog, then reads the computed buffers (m_v) and private fields. The noise comes from a
 * fixed seed and is drawn once, so every test and run sees the same samples.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// 256 samples at 4 Hz: a sinusoid of amplitude 2 at 0.5 Hz (bin 32), white noise, and the
    /// noise delayed by 2 samples, halved and raised by 1. The views open from the channel menu and
    /// take their parameters as their options dialogs hand them on.
    /// </summary>
    [Collection("EvneNo")]
    public class SpectrumTests : EvneNoTest
    {
        const int N = 256, Delay = 2;
        static readonly Random Random = new Random(1);
        /// <summary>
        /// N + Delay values, so that Noise[i + Delay] stays in bounds up to i = N - 1.
        /// </summary>
        static readonly double[] Noise = Enumerable.Range(0, N + Delay).Select(i => Random.NextDouble() - 0.5).ToArray();

        public SpectrumTests()
        {
            // 2·sin(πi/4) repeats every 8 samples, which is 0.5 Hz at 4 Hz, or bin 256·0.5/4 = 32.
            // Channel 2 at sample i equals half of channel 1 at sample i - 2, plus 1.
            Open("# freq = 4\n# names = Волна; Шум; Копия\n", N, i => new[] { 2 * Math.Sin(Math.PI * i / 4), Noise[i + Delay], 0.5 * Noise[i] + 1 });
        }

        static SpectrumViewSettings Settings(SpectrumDisplayParam.SpectrumMethod method, bool welch = false)
        {
            var s = new SpectrumViewSettings { periodogramParam = { smoothingWindow = 1 }, displayParam = { spectrumMethod = method }, useWelch = welch };
            s.NotStoredDefault();
            s.welchParam.Default();
            return s;
        }

        SpectrumView Spectrum(int chan, SpectrumViewSettings settings)
        {
            ChannelMenu(chan, "tsmiSpectrum");
            var view = (SpectrumView)View("Спектр Фурье")[chan];
            // The view is opened with its default parameters first, and the test's settings
            // replace them.
            view.SetSpectrumParam(settings);
            return view;
        }

        [Fact]
        public void SinusoidPeaksAtItsFrequencyWithItsAmplitudeAndItsPsdSumsToTheVariance()
        {
            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude);
            var view = Spectrum(0, settings);
            float[] a = view[0].m_v;
            // 129 bins run from 0 to the 2 Hz Nyquist frequency.
            Assert.Equal(N / 2 + 1, a.Length);
            Assert.Equal(32, Array.IndexOf(a, a.Max()));
            Assert.Equal(2f, a[32], 4);

            settings.displayParam.spectrumMethod = SpectrumDisplayParam.SpectrumMethod.PSD;
            view.SetSpectrumParam(settings);
            // The PSD bins times the bin width 4/256 add up to the variance; for 2·sin that is
            // 2²/2 = 2.
            Assert.Equal(2.0, view[0].m_v.Sum() * 4.0 / N, 4);
        }

        [Fact]
        public void WelchSpectrumAgreesWithThePeriodogram()
        {
            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude, true);
            settings.welchParam.SetFixedFFTSize(64, 32);
            settings.welchParam.winParam.winType = WindowingParam.Window.Hann;
            var view = Spectrum(0, settings);
            float[] a = view[0].m_v;
            // 64-point segments give 64/2 + 1 = 33 bins, and 0.5 Hz falls in bin 64·0.5/4 = 8.
            Assert.Equal(33, a.Length);
            Assert.Equal(8, Array.IndexOf(a, a.Max()));
            Assert.Equal(2f, a[8], 2);
            Assert.EndsWith("= 256 (" + MainSettings.Current.FormatArgument(64) + ").", view.LegendInfo);

            settings.displayParam.spectrumMethod = SpectrumDisplayParam.SpectrumMethod.PSD;
            view.SetSpectrumParam(settings);
            // With 64-point segments the bin width is 4/64, and the sum still gives the variance
            // 2.
            Assert.Equal(2.0, view[0].m_v.Sum() * 4.0 / 64, 2);
        }

        [Fact]
        public void ReadOutOfAWelchSpectrumGivesTheConfidenceBoundsOfTheBinItShowsInLinearUnits()
        {
            ChannelMenu(1, "tsmiSpectrum");
            // The dialog asks for Welch with 4 segments, a linear frequency axis, confidence
            // bounds at 0.95 and linear units.
            var ok = AnswerOK<SpectrumViewOptions>(f =>
            {
                Find<RadioButton>(f, "rbWelch").Checked = true;
                Type(f, "tbSegments", "4");
                Find<CheckBox>(f, "cbXLog").Checked = false;
                Find<CheckBox>(f, "cbLevel").Checked = true;
                Type(f, "tbLevel", "0.95");
                Find<CheckBox>(f, "cbDB").Checked = false;
            });
            Click(View("Спектр Фурье"), "tsbViewOptions");
            Assert.True(ok());
            // The next spectrum view opens with these settings.
            View("Спектр Фурье").Close();
            ChannelMenu(1, "tsmiSpectrum");
            var view = (SpectrumView)View("Спектр Фурье")[1];
            var settings = (SpectrumViewSettings)View("Спектр Фурье").Settings;
            // With fewer bins than pixels and no interpolation, every pixel shows the value of a
            // single bin.
            Assert.True(view.NoInterpolation && view[0].m_v.Length < view.PlotRectangle.Width);
            foreach (bool dB in new[] { false, true })
            {
                if (dB)
                {
                    settings.displayParam.dB = true;
                    view.SetSpectrumParam(settings);
                }
                for (int x = 0; x < view.PlotRectangle.Width; x++)
                {
                    // The tooltip reads "S = value (low, high)". Each bound divided by the value
                    // must match the confidence coefficient within 2%, in both linear and dB
                    // modes.
                    string text = (string)Call(view, "GetToolTipInfo", view.PlotRectangle.Left + x);
                    var m = System.Text.RegularExpressions.Regex.Match(text, @"S = (\S+) \((\S+), (\S+)\)");
                    Func<int, double> value = g => double.Parse(m.Groups[g].Value, MainSettings.m_nfi);
                    // The read-out rounds to three digits.
                    Assert.InRange(value(2) / value(1) / settings.ConfIntLowCoeff, 0.98, 1.02);
                    Assert.InRange(value(3) / value(1) / settings.ConfIntHighCoeff, 0.98, 1.02);
                }
            }
        }

        [Fact]
        public void BandDraggedOnTheSpectrumShowsItsButterworthMaskHalfPowerAtTheCutoffs()
        {
            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude);
            settings.displayParam.xlog = false;
            var view = Spectrum(0, settings);
            // The spline button is pressed only when interpolation is off, so that the mask is
            // drawn on the pixel scale the test reads.
            if (view.NoInterpolation)
                Click(View("Спектр Фурье"), "tsbSpline");
            int W = view.PlotRectangle.Width;
            // Pixels W/4 and W/2 are bins 32 and 64 of 0..128: a band-pass from 0.5 to 1 Hz, then
            // two wheel notches raise its order from 1 to 3.
            DragBand(view, W / 4, W / 2);
            Func<float[]> mask = () => ((OneDBuffer)Field(view, "m_filterMaskView")).m_v;
            // The mask is drawn from its foot (f = 0 here) to the top of the axis.
            Func<int, double> level = i => (mask()[i] - mask()[0]) / (mask().Max() - mask()[0]);
            // The centre is √(0.5·1) ≈ 0.707 Hz and the width 0.5 Hz. At 2 Hz, (4 − 0.5)/(2·0.5) =
            // 3.5, so order 1 gives 1/(1 + 3.5²) ≈ 0.075.
            Assert.Equal(1 / (1 + 3.5 * 3.5), level(W - 1), 2); // order 1 at 2 Hz
            // A wheel delta of 240 is two notches of 120.
            Call(view, "OnMouseWheel", new MouseEventArgs(MouseButtons.Left, 1, view.PlotRectangle.Left + W / 2, 0, 240));
            Assert.Equal(0.5, level(W / 4), 2);
            Assert.Equal(0.5, level(W / 2), 2);
            // This pixel is 0.707 Hz on the 0..2 Hz axis, the band's geometric centre, where the
            // mask reaches 1.
            Assert.Equal(1, level((int)(W * Math.Sqrt(0.5) / 2)), 2);
            // At order 3, 3.5⁶ drives the level at 2 Hz to about 0.
            Assert.Equal(0, level(W - 1), 2);
        }

        [Fact]
        public void AWelchSpectrumWithConfidenceBoundsIsLeftEmptyOnARangeShorterThanASegment()
        {
            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.PSD, true);
            settings.showConfidenceInterval = true;
            settings.confidenceLevel = 0.95;
            var view = Spectrum(0, settings);
            // Ten samples are fewer than one Welch segment, and the view stays empty:
            // FragmentSignalMax remains float.MinValue.
            Assert.Null(Thrown(() => ChannelList.Current.ChangeRange(0, 9)));
            Assert.Equal(float.MinValue, view.FragmentSignalMax);
        }

        [Fact]
        public void ACrossSpectrumWindowHasNoDecibelButtonAndClosesThePlotsOfAChannel()
        {
            ChannelMenu(1, "tsmiCrossSpectrum", 2);
            ViewForm cross = View("Кросс-спектр");
            // The cross-spectrum window hides its decibel button.
            Assert.False(((ToolStripItem)Field(cross, "tsbLog")).Available);
            // Closing the plots of channel 2 removes the only plot, and the window goes with it.
            cross.CloseView(2);
            Assert.Null(View("Кросс-спектр"));
        }

        [Fact]
        public void DelayedScaledCopyIsCoherentWithTheDelaysPhase()
        {
            // An unsmoothed single periodogram has a coherency of 1 at every bin, so nine bins are
            // smoothed to make the check meaningful.
            var settings = new CrossSpectrumViewSettings { periodogramParam = { smoothingWindow = 9 }, displayParam = { displayMode = CrossSpectrumDisplayParam.DisplayMode.Coherency } };
            settings.NotStoredDefault();
            ChannelMenu(1, "tsmiCrossSpectrum", 2);
            var view = (CrossSpectrumView)View("Кросс-спектр")[1, 2];
            view.Parameters = settings;
            Assert.All(view[0].m_v.Skip(1), c => Assert.InRange(c, 0.85f, 1f));
            Assert.InRange(view[0].m_v.Average(), 0.9f, 1f);

            settings = (CrossSpectrumViewSettings)settings.Clone();
            settings.displayParam.displayMode = CrossSpectrumDisplayParam.DisplayMode.Phase;
            view.Parameters = settings;
            // The phase falls by 2 pi f times the delay: -pi/2 at 0.5 Hz.
            Assert.InRange(Enumerable.Range(1, 60).Average(k => Math.Abs(view[0].m_v[k] + 2 * Math.PI * k * Delay / N)), 0, 0.1);
        }

        [Fact]
        public void ACrossSpectrumKeepsItsChannelScaleOnAFragmentAndShowsTheSignificanceInCoherencyOnly()
        {
            ChannelMenu(1, "tsmiCrossSpectrum", 2);
            var view = (CrossSpectrumView)View("Кросс-спектр")[1, 2];
            float max = view.ChannelMax, min = view.ChannelMin;
            // Selecting bins 100..128 must not rescale the channel axis.
            Call(view, "OnSelection", 100, 128);
            Assert.Equal(max, view.ChannelMax, 4);
            Assert.Equal(min, view.ChannelMin, 4);

            var settings = (CrossSpectrumViewSettings)view.Parameters.Clone();
            settings.periodogramParam.smoothingWindow = 9;
            settings.showSignificantLevel = true;
            settings.significantLevel = 0.95;
            settings.displayParam.displayMode = CrossSpectrumDisplayParam.DisplayMode.Coherency;
            view.Parameters = settings;
            // Coherency with a significance level shows one line; switching the combo to Phase
            // must clear the list.
            var lines = (System.Collections.IList)Field(view, "m_confIntViewList");
            Assert.Single(lines);
            ((ToolStripComboBox)Field(View("Кросс-спектр"), "tscbDisplayOption")).SelectedIndex = (int)CrossSpectrumDisplayParam.DisplayMode.Phase;
            Assert.Empty(lines);
        }

        [Fact]
        public void ACoherencyOfARangeShorterThanTwoWelchSegmentsHasNoSignificanceLevel()
        {
            ChannelMenu(1, "tsmiCrossSpectrum", 2);
            var view = (CrossSpectrumView)View("Кросс-спектр")[1, 2];
            var settings = (CrossSpectrumViewSettings)view.Parameters.Clone();
            settings.useWelch = true;
            settings.welchParam.SetFixedFFTSize(64, 32);
            settings.showSignificantLevel = true;
            settings.significantLevel = 0.95;
            settings.displayParam.displayMode = CrossSpectrumDisplayParam.DisplayMode.Coherency;
            view.Parameters = settings;
            // Samples 0..60 are 61 samples against 64-point segments. The view must not throw, and
            // it fills the significance buffer with NaN only.
            Assert.Null(Thrown(() => ChannelList.Current.ChangeRange(0, 60)));
            Assert.All(((OneDBuffer)Field(view, "m_significanceLevelView")).m_v, v => Assert.True(float.IsNaN(v)));
        }

        [Fact]
        public void ALogFrequencyAxisWithinOneDecadeIsLabelledWithItsMultiples()
        {
            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude);
            settings.displayParam.xlog = true;
            var view = Spectrum(0, settings);
            // bins 10..30 of 0..128: 0.16 to 0.48 Hz
            Call(view, "OnSelection", 10, 30);
            NeatScale scale = view.OXScale;
            Assert.Equal(new[] { "0.2", "0.3", "0.4" }, scale.labels.Select(x => scale.format(x)));
        }

        [Fact]
        public void CorrelationOfTheCopyPeaksAtTheDelayAndTheFitGivesTheScale()
        {
            ChannelMenu(1, "tsmiCorrelation", 2);
            var view = (CorrelationView)View("Корреляционная функция")[1, 2];
            view.Parameters = new CorrelationViewSettings { ShowRegression = false };
            // The peak index is N plus the delay, so lag 0 sits at index N.
            Assert.Equal(N + Delay, (int)Field(view, "m_maxI"));
            Assert.InRange((float)Field(view, "m_B"), 0.98f, 1f);

            // Slots 6 to 9 are output arguments that reflection writes back into the array.
            // Fitting the copy 0.5·x + 1 at the delay gives 0.5 in slot 6, 1 in slot 7 and 0 in
            // slot 8.
            var fit = new object[] { ChannelList.m_dataFile, 1, 2, 0, N - 1, Delay, 0.0, 0.0, 0.0, 0.0 };
            CallStatic(typeof(CorrelationView), "LinearFit", fit);
            Assert.Equal(0.5, (double)fit[6], 5);
            Assert.Equal(1, (double)fit[7], 5);
            Assert.Equal(0, (double)fit[8], 5);
        }

        [Fact]
        public void RangeShorterThanTheFftIsRefused()
        {
            var pp = new PeriodogramParam { smoothingWindow = 1 };
            var dp = new SpectrumDisplayParam();
            // The full range gives 129 points, while 0..9 is too short for the spectrum: 0 points,
            // and GetSpectrumPoints returns false.
            Assert.Equal(N / 2 + 1, DataFile.CalculateSpectrum(0, false, 0, N - 1, ref pp));
            ChannelList.Current.ChangeRange(0, 9);
            Assert.Equal(0, DataFile.CalculateSpectrum(0, false, 0, 9, ref pp));
            Assert.False(DataFile.GetSpectrumPoints(0, false, 0, 5, 6, new float[6], null, null, ref pp, ref dp));

            // A Welch view opened on that short range stays empty, and the cross-spectrum points
            // are refused in the same way.
            Assert.Equal(float.MinValue, Spectrum(0, Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude, true)).FragmentSignalMax);

            var cross = new object[] { ChannelList.m_dataFile, 1, 2, false, 0, 9, 0, 5, 6, new float[6], null, pp, new CrossSpectrumDisplayParam() };
            Assert.False((bool)CallStatic(typeof(CrossSpectrumView), "GetCrossSpectrumPoints", cross));
        }
    }
}
