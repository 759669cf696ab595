/*
 * Tests the filtration window by building a channel through each of its pages and comparing the
 * result with the known signal. Apply opens the window from a channel's strip, selects a page by
 * index, fills it and presses Apply. Each Apply appends one channel, which is returned and read
 * back sample by sample with Data. Two tests instead start from a view, with a band dragged on a
 * spectrum or chosen on a scalogram, and check that Apply uses that band. Refused parameters show
 * a message and add no channel, and the last test reads wave heights and periods from the
 * statistics window.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using EvneNo.Filtration;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// The main window's filtration window and the wave statistics window, opened from the channel
    /// menu, on a data file of five channels at 10 Hz: a sine s of period 2 s on a line, s with a
    /// spike, a step of 5 under 0.1 s, the sum of sines of 0.2 Hz and 3 Hz, and s whose amplitude
    /// doubles halfway.
    /// </summary>
    [Collection("EvneNo")]
    public class FiltrationTests : EvneNoTest
    {
        /// <summary>
        /// 1000 samples at 10 Hz make 100 s of data.
        /// </summary>
        const int N = 1000;
        readonly ChannelList list;

        static double S(int i)
        {
            // The period is 20 samples, 2 s at 10 Hz; the 0.3 phase keeps every sample off the
            // zero crossings, since sin is zero only at i = 10k − 3/π.
            return Math.Sin(Math.PI * i / 10.0 + 0.3);
        }

        public FiltrationTests()
        {
            // Channel 2 is a sine of amplitude 0.1 plus a step of 5 from sample 500; channel 3
            // sums 0.2 Hz (50 samples per period) and 3 Hz (about 3.3 samples); channel 4 doubles
            // its amplitude at sample 500.
            list = Open("# freq = 10\n# names = trend; spike; step; two; waves\n", N, i => new[] {
                3 + 0.05 * i + S(i), S(i) + (i == 300 ? 20 : 0), 0.1 * S(i) + (i >= 500 ? 5 : 0),
                Math.Sin(0.04 * Math.PI * i) + Math.Sin(0.6 * Math.PI * i), (i < 500 ? 1 : 2) * S(i) });
        }

        FiltrationForm Window
        {
            get { return m_form.m_filtrationForm; }
        }

        static float[] Data(Channel c)
        {
            var x = new float[N];
            // N pixels for N samples give one sample per pixel, that is, the samples themselves.
            Assert.True(DataFile.GetPoints(c.id, 0, N - 1, N, x, null));
            return x;
        }

        /// <summary>
        /// Opens the window for the channel from its strip, fills the page and presses Apply;
        /// returns the new channel.
        /// </summary>
        Channel Apply(Channel c, int page, Action<FiltrationForm> fill)
        {
            ChannelMenu(c.id, "tsmiFiltration");
            Assert.True(Window.Visible);
            // The page indices used here are 0 trend, 1 spikes, 2 steps, 3 frequency band, 4
            // wavelet band and 5 quantization.
            Find<TabControl>(Window, "tabControl1").SelectedIndex = page;
            fill(Window);
            int count = list.Count;
            Find<Button>(Window, "btnApply").PerformClick();
            Assert.Equal(count + 1, list.Count);
            // The new channel is appended, so it sits at the old count.
            return list[count];
        }

        [Fact]
        public void TrendSpikeAndStepFiltersMakeCleanedChannels()
        {
            float[] removed = Data(Apply(list[0], 0, f => Type(f, "tbDegree", "1")));
            float[] trend = Data(Apply(list[0], 0, f => Find<RadioButton>(f, "rbExtractTrend").Checked = true));
            for (int i = 0; i < N; i++)
            {
                Assert.InRange(removed[i] - S(i), -0.05, 0.05);
                Assert.InRange(trend[i] - (3 + 0.05 * i), -0.05, 0.05);
            }

            // Each way of filling the gap puts the spike's sample back on the sine.
            for (int fill = 0; fill < 3; fill++)
            {
                float[] x = Data(Apply(list[1], 1, f => Find<ComboBox>(f, "cmbInterpolation").SelectedIndex = fill));
                Assert.InRange(x[300] - S(300), -0.06, 0.06);
                // The spike sample is put back within 0.06 of the sine, and its neighbour 299
                // comes through exactly.
                Assert.Equal((float)S(299), x[299]);
            }

            float[] flat = Data(Apply(list[2], 2, f => Type(f, "tbHeight", "1")));
            // With a step height of 1 the jump of 5 is taken out, leaving about the 0.2
            // peak-to-peak of the small sine.
            Assert.InRange(flat.Max() - flat.Min(), 0, 0.25);
            // Sample 10, well before the step, is unchanged.
            Assert.Equal((float)(0.1 * S(10)), flat[10]);
        }

        [Fact]
        public void ABandDraggedOnASpectrumIsFilteredByTheWindow()
        {
            ChannelMenu(3, "tsmiSpectrum");
            var view = (SpectrumView)View("Спектр Фурье")[3];
            var settings = (SpectrumViewSettings)View("Спектр Фурье").Settings.Clone();
            // A linear frequency axis makes pixels proportional to frequency, so a fifth of the
            // width ends at a fifth of the 5 Hz Nyquist frequency.
            settings.displayParam.xlog = false;
            view.SetSpectrumParam(settings);
            // From zero to a fifth of the Nyquist frequency: a low-pass band up to 1 Hz.
            DragBand(view, 0, view.PlotRectangle.Width / 5);

            Assert.Equal((int)FrequencyFilterTypes.ffLP, Find<ComboBox>(Window, "cmbFFType").SelectedIndex);
            // The dragged band has already set the window's filter type and upper frequency.
            Assert.InRange(double.Parse(Find<TextBox>(Window, "tbF2").Text, CultureInfo.InvariantCulture), 0.95, 1.05);
            Type(Window, "tbOrder", "4");
            // Apply opens the window for the channel the band was dragged on, with the band kept.
            float[] x = Data(Apply(list[3], 3, f => { }));
            // The first and last 100 samples are not checked; between them only the 0.2 Hz sine
            // remains, within 0.05.
            for (int i = 100; i < N - 100; i++)
                Assert.InRange(x[i] - Math.Sin(0.04 * Math.PI * i), -0.05, 0.05);
        }

        [Fact]
        public void ABandChosenOnAScalogramIsFilteredByTheWindow()
        {
            ChannelMenu(3, "tsmiWavelet");
            var view = m_form.MdiChildren.OfType<WaveletView>().Single();
            WaveletParam p = view.Parameters;
            p.Wavelet = WaveletParam.Wavelets.Morlet;
            p.ExtMethod = WaveletParam.ExtentionMethod.None;
            p.Modulus = false;
            p.LogarithmicScale = true;
            view.PlotWidth = 500;
            view.PlotHeight = 200;
            view.Initialized = true;
            // scales 10..300 samples: the period of 50 samples (0.2 Hz), not that of 3.3
            Call(view, "ProcessSelection", p.ScaleToY(10), p.ScaleToY(300));
            view.Close();

            // The selection gives the window a lower scale of about 10 samples and constant
            // padding.
            Assert.InRange(Window.WaveletControl.LowerScale, 9, 11);
            Assert.Equal(DataPaddingMethod.Constant, Window.WaveletControl.PaddingMethod);
            // away from the ends, which the largest scales reach
            float[] x = Data(Apply(list[3], 4, f => { }));
            // Only the middle half of the samples is compared.
            for (int i = N / 4; i < 3 * N / 4; i++)
                Assert.InRange(x[i] - Math.Sin(0.04 * Math.PI * i), -0.05, 0.05);
        }

        [Fact]
        public void AFilteredChannelIsFilteredAgainAndItsLogShowsEveryStepFromItsSource()
        {
            string added = null;
            FilterAppliedArgs applied = null;
            Window.ChannelsAdded += (names, ids, update) => added = names[0];
            Window.FilterApplied += (s, e) => applied = e;
            Channel clean = Apply(list[1], 1, f => { });
            // The second filter runs on the cleaned channel, not on the spike channel.
            Channel quantized = Apply(clean, 5, f => Type(f, "tbStep", "0.5"));
            float[] x = Data(quantized);
            for (int i = 0; i < N; i++)
            {
                // Every value is a multiple of 0.5 and lies within 0.3 of the sine.
                Assert.Equal(0, x[i] % 0.5f);
                Assert.InRange(x[i] - S(i), -0.3, 0.3);
            }
            // The new channel's source is the spike channel from the file, while the event names
            // the cleaned channel as the source of this step.
            Assert.Same(list[1], quantized.sourceChannel);
            Assert.Equal(quantized.Name, added);
            Assert.Equal(FilterTypes.Quantization, applied.Type);
            Assert.Same(clean, applied.Source);

            ChannelMenu(quantized.id, "tsmiShowStatistics");
            string[] log = Find<TextBox>(m_form.MdiChildren.OfType<LogViewForm>().Single(), "tbLog").Lines;
            // The log gives the file channel, the spike removal with its defaults (a threshold of
            // 3 SD, linear fill, one sample replaced), then the quantization step.
            Assert.Equal(new[] { "Исходный канал: spike", "Удаление выбросов: порог 3 СКО, заполнение линейное; заменено отсчетов: 1",
                "Квантование: шаг 0.5", "" }, log);
        }

        [Fact]
        public void EmptyOrImpossibleParametersAreRefusedWithAMessage()
        {
            ChannelMenu(0, "tsmiFiltration");
            // The cases are a degree equal to the number of samples, an empty step height, a band
            // with F1 above F2, a lower wavelet scale of 0 and a quantization step of 0.
            var cases = new Action<FiltrationForm>[]
            {
                f => { Find<TabControl>(f, "tabControl1").SelectedIndex = 0; Type(f, "tbDegree", N.ToString()); },
                f => { Find<TabControl>(f, "tabControl1").SelectedIndex = 2; Type(f, "tbHeight", ""); },
                f => { Find<TabControl>(f, "tabControl1").SelectedIndex = 3; Find<ComboBox>(f, "cmbFFType").SelectedIndex = 2; Type(f, "tbF1", "2"); Type(f, "tbF2", "1"); },
                f => { Find<TabControl>(f, "tabControl1").SelectedIndex = 4; f.WaveletControl.LowerScale = 0; },
                f => { Find<TabControl>(f, "tabControl1").SelectedIndex = 5; Type(f, "tbStep", "0"); },
            };
            foreach (var fill in cases)
            {
                fill(Window);
                string message = null;
                // The message box is the one window that is neither the filtration window, the
                // main window nor an MDI child; the handler records its title and closes it.
                WhenShown(f => f != Window && f != m_form && !f.IsMdiChild, box => { message = box.Text; box.Close(); });
                Find<Button>(Window, "btnApply").PerformClick();
                Assert.Equal("Фильтрация", message);
                // The list keeps its five file channels after each refusal.
                Assert.Equal(5, list.Count);
            }
        }

        [Fact]
        public void WaveStatisticsGiveTheHeightsAndPeriodsOfKnownWaves()
        {
            ChannelMenu(4, "tsmiWaveStatistics");
            var form = m_form.MdiChildren.OfType<WaveStatisticsForm>().Single();
            WaveStatistics stat = form.waveStat;
            // Of the 50 periods in 1000 samples, 49 count as whole waves.
            Assert.Equal(49, stat.WavesCount);
            // Heights are twice the amplitude, 2 in the first half and 4 in the second, or
            // slightly less where the samples miss the crests; every period is 20 samples, or 2 s.
            Assert.InRange(stat.MinWave, 1.95, 2.0);
            Assert.InRange(stat.MaxWave, 3.9, 4.0);
            Assert.InRange(stat.MinPeriod, 1.99, 2.01);
            Assert.InRange(stat.MaxPeriod, 1.99, 2.01);
            // Each whole wave is counted once in the height histogram.
            Assert.Equal(49, stat.HeightHist.Sum());
            Assert.Equal("Число целых волн = 49", Find<TextBox>(form, "tbHeights").Lines[0]);
        }
    }
}
