using System;
using System.Linq;
using System.Reflection;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// 256 samples at 4 Hz: a sinusoid of amplitude 2 at 0.5 Hz (bin 32), white noise, and the
    /// noise delayed by 2 samples, halved and raised by 1.
    /// </summary>
    [Collection("EvneNo")]
    public class SpectrumTests
    {
        const int N = 256, Delay = 2;
        static readonly Random Random = new Random(1);
        static readonly double[] Noise = Enumerable.Range(0, N + Delay).Select(i => Random.NextDouble() - 0.5).ToArray();
        static readonly string Record = "# freq = 4\n# names = Волна; Шум; Копия\n" + string.Join("\n", Enumerable.Range(0, N).Select(i =>
            FormattableString.Invariant($"{2 * Math.Sin(Math.PI * i / 4)} {Noise[i + Delay]} {0.5 * Noise[i] + 1}")));

        static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        static SpectrumViewSettings Settings(SpectrumDisplayParam.SpectrumMethod method)
        {
            var s = new SpectrumViewSettings { periodogramParam = { smoothingWindow = 1 }, displayParam = { spectrumMethod = method } };
            s.NotStoredDefault();
            s.welchParam.Default();
            return s;
        }

        [Fact]
        public void SinusoidPeaksAtItsFrequencyWithItsAmplitudeAndItsPsdSumsToTheVariance()
        {
            var list = DataFileTests.Open(Record);
            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude);
            var view = new SpectrumView(settings);
            view.AddChannel(list[0]);
            float[] a = view[0].m_v;
            Assert.Equal(N / 2 + 1, a.Length);
            Assert.Equal(32, Array.IndexOf(a, a.Max()));
            Assert.Equal(2f, a[32], 4);

            settings.displayParam.spectrumMethod = SpectrumDisplayParam.SpectrumMethod.PSD;
            view.SetSpectrumParam(settings);
            Assert.Equal(2.0, view[0].m_v.Sum() * 4.0 / N, 4);
        }

        [Fact]
        public void WelchSpectrumAgreesWithThePeriodogram()
        {
            var list = DataFileTests.Open(Record);
            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude);
            settings.useWelch = true;
            settings.welchParam.SetFixedFFTSize(64, 32);
            settings.welchParam.winParam.winType = WindowingParam.Window.Hann;
            var view = new SpectrumView(settings);
            view.AddChannel(list[0]);
            float[] a = view[0].m_v;
            Assert.Equal(33, a.Length);
            Assert.Equal(8, Array.IndexOf(a, a.Max()));
            Assert.Equal(2f, a[8], 2);

            settings.displayParam.spectrumMethod = SpectrumDisplayParam.SpectrumMethod.PSD;
            view.SetSpectrumParam(settings);
            Assert.Equal(2.0, view[0].m_v.Sum() * 4.0 / 64, 2);
        }

        [Fact]
        public void BandDraggedOnTheSpectrumShowsItsButterworthMaskHalfPowerAtTheCutoffs()
        {
            var list = DataFileTests.Open(Record);
            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude);
            settings.Interpolation = true;
            var form = new ViewForm(ContentType.Spectrum, ChannelList.m_header, list, ChannelList.m_dataFile, settings)
            {
                MdiParent = new MainForm { m_filtrationForm = new Filtration.FiltrationForm() }
            };
            form.AddView(list[0]);
            form.IsInBandSelectionMode = true;
            var view = (SpectrumView)form[0];
            var r = view.PlotRectangle;
            Action<string, int, int> mouse = (e, x, delta) => view.GetType().GetMethod(e, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(view, new object[] { new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, r.Left + x, r.Top, delta) });
            // Pixels W/4 and W/2 are bins 32 and 64 of 0..128: a band-pass from 0.5 to 1 Hz, then
            // two wheel notches raise its order from 1 to 3.
            mouse("OnMouseDown", r.Width / 4, 0);
            mouse("OnMouseMove", r.Width / 2, 0);
            Func<float[]> mask = () => ((OneDBuffer)Field(view, "m_filterMaskView")).m_v;
            // The mask is drawn from its foot (f = 0 here) to the top of the axis.
            Func<int, double> level = i => (mask()[i] - mask()[0]) / (mask().Max() - mask()[0]);
            Assert.Equal(1 / (1 + 3.5 * 3.5), level(r.Width - 1), 2); // order 1 at 2 Hz
            mouse("OnMouseWheel", r.Width / 2, 240);
            Assert.Equal(0.5, level(r.Width / 4), 2);
            Assert.Equal(0.5, level(r.Width / 2), 2);
            Assert.Equal(1, level((int)(r.Width * Math.Sqrt(0.5) / 2)), 2);
            Assert.Equal(0, level(r.Width - 1), 2);
        }

        [Fact]
        public void DelayedScaledCopyIsCoherentWithTheDelaysPhase()
        {
            var list = DataFileTests.Open(Record);
            var settings = new CrossSpectrumViewSettings { periodogramParam = { smoothingWindow = 9 }, displayParam = { displayMode = CrossSpectrumDisplayParam.DisplayMode.Coherency } };
            settings.NotStoredDefault();
            var view = new CrossSpectrumView(list[1], list[2], settings);
            Assert.All(view[0].m_v.Skip(1), c => Assert.InRange(c, 0.85f, 1f));
            Assert.InRange(view[0].m_v.Average(), 0.9f, 1f);

            settings = (CrossSpectrumViewSettings)settings.Clone();
            settings.displayParam.displayMode = CrossSpectrumDisplayParam.DisplayMode.Phase;
            view.Parameters = settings;
            // The phase falls by 2 pi f times the delay: -pi/2 at 0.5 Hz.
            Assert.InRange(Enumerable.Range(1, 60).Average(k => Math.Abs(view[0].m_v[k] + 2 * Math.PI * k * Delay / N)), 0, 0.1);
        }

        [Fact]
        public void CorrelationOfTheCopyPeaksAtTheDelayAndTheFitGivesTheScale()
        {
            var list = DataFileTests.Open(Record);
            var view = new CorrelationView(list[1], list[2], new CorrelationViewSettings { ShowRegression = false });
            Assert.Equal(N + Delay, (int)Field(view, "m_maxI"));
            Assert.InRange((float)Field(view, "m_B"), 0.98f, 1f);

            var fit = new object[] { ChannelList.m_dataFile, 1, 2, 0, N - 1, Delay, 0.0, 0.0, 0.0, 0.0 };
            DataFileTests.Call(typeof(CorrelationView), "LinearFit", fit);
            Assert.Equal(0.5, (double)fit[6], 5);
            Assert.Equal(1, (double)fit[7], 5);
            Assert.Equal(0, (double)fit[8], 5);
        }

        [Fact]
        public void RangeShorterThanTheFftIsRefused()
        {
            var list = DataFileTests.Open(Record);
            var pp = new PeriodogramParam { smoothingWindow = 1 };
            var dp = new SpectrumDisplayParam();
            Assert.Equal(N / 2 + 1, DataFile.CalculateSpectrum(0, false, 0, N - 1, ref pp));
            list.ChangeRange(0, 9);
            Assert.Equal(0, DataFile.CalculateSpectrum(0, false, 0, 9, ref pp));
            Assert.False(DataFile.GetSpectrumPoints(0, false, 0, 5, 6, new float[6], null, null, ref pp, ref dp));

            var settings = Settings(SpectrumDisplayParam.SpectrumMethod.Amplitude);
            settings.useWelch = true;
            var view = new SpectrumView(settings);
            view.AddChannel(list[0]);
            Assert.Equal(float.MinValue, view.FragmentSignalMax);

            var cross = new object[] { ChannelList.m_dataFile, 1, 2, false, 0, 9, 0, 5, 6, new float[6], null, pp, new CrossSpectrumDisplayParam() };
            Assert.False((bool)DataFileTests.Call(typeof(CrossSpectrumView), "GetCrossSpectrumPoints", cross));
        }
    }
}
