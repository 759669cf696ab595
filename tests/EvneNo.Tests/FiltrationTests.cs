using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using EvneNo.Filtration;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// The filtration window and the wave statistics window on a data file of five channels at
    /// 10 Hz: a sine s of period 2 s on a line, s with a spike, a step of 5 under 0.1 s, the sum of
    /// sines of 0.2 Hz and 3 Hz, and s whose amplitude doubles halfway.
    /// </summary>
    [Collection("EvneNo")]
    public class FiltrationTests
    {
        const int N = 1000;

        static double S(int i)
        {
            return Math.Sin(Math.PI * i / 10.0 + 0.3);
        }

        static ChannelList Open()
        {
            var text = new StringBuilder("# freq = 10\n# names = trend; spike; step; two; waves\n");
            for (int i = 0; i < N; i++)
            {
                double t = i / 10.0;
                double[] row = { 3 + 0.5 * t + S(i), S(i) + (i == 300 ? 20 : 0), 0.1 * S(i) + (i >= 500 ? 5 : 0),
                    Math.Sin(0.4 * Math.PI * t) + Math.Sin(6 * Math.PI * t), (i < 500 ? 1 : 2) * S(i) };
                text.AppendLine(string.Join(" ", row.Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
            }
            string path = Path.Combine(Path.GetTempPath(), "evneno-filtration.txt");
            File.WriteAllText(path, text.ToString());
            var header = new DataFileHeader();
            Assert.Equal(0, DataFile.LoadFileHeader(path, ref header));
            var list = new ChannelList(DataFile.OpenDataFile(path, path, ref header), header);
            ChannelList.Current = list;
            ChannelList.m_fileName = path;
            string[] names = header.GetChannelNames();
            for (int i = 0; i < header.nchan; i++)
                list.Add(new Channel(names[i], i, list));
            list.ChangeRange(0, N - 1);
            return list;
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        static float[] Data(Channel c)
        {
            var x = new float[N];
            Assert.True(DataFile.GetPoints(c.id, 0, N - 1, N, x, null));
            return x;
        }

        /// <summary>
        /// Fills the page of the window for the channel and presses Apply; returns the new channel.
        /// </summary>
        static Channel Apply(FiltrationForm form, Channel c, int page, Action<FiltrationForm> fill)
        {
            form.SetChannel(c);
            Find<TabControl>(form, "tabControl1").SelectedIndex = page;
            fill(form);
            int count = ChannelList.Current.Count;
            Find<Button>(form, "btnApply").PerformClick();
            Assert.Equal(count + 1, ChannelList.Current.Count);
            return ChannelList.Current[count];
        }

        static void Type(Form form, string box, string text)
        {
            Find<TextBox>(form, box).Text = text;
        }

        [Fact]
        public void TrendSpikeAndStepFiltersMakeCleanedChannels()
        {
            ChannelList list = Open();
            using (var form = new FiltrationForm())
            {
                float[] removed = Data(Apply(form, list[0], 0, f => Type(f, "tbDegree", "1")));
                float[] trend = Data(Apply(form, list[0], 0, f => Find<RadioButton>(f, "rbExtractTrend").Checked = true));
                for (int i = 0; i < N; i++)
                {
                    Assert.InRange(removed[i] - S(i), -0.05, 0.05);
                    Assert.InRange(trend[i] - (3 + 0.05 * i), -0.05, 0.05);
                }

                // Each way of filling the gap puts the spike's sample back on the sine.
                for (int fill = 0; fill < 3; fill++)
                {
                    float[] x = Data(Apply(form, list[1], 1, f => Find<ComboBox>(f, "cmbInterpolation").SelectedIndex = fill));
                    Assert.InRange(x[300] - S(300), -0.06, 0.06);
                    Assert.Equal((float)S(299), x[299]);
                }

                float[] flat = Data(Apply(form, list[2], 2, f => Type(f, "tbHeight", "1")));
                Assert.InRange(flat.Max() - flat.Min(), 0, 0.25);
                Assert.Equal((float)(0.1 * S(10)), flat[10]);
            }
        }

        [Fact]
        public void ABandDraggedOnASpectrumIsFilteredByTheWindow()
        {
            ChannelList list = Open();
            var main = new MainForm();
            main.m_filtrationForm = new FiltrationForm { MdiParent = main };
            main.Show();
            var settings = new SpectrumViewSettings();
            settings.LoadSettings();
            settings.displayParam.xlog = false;
            var spectra = new ViewForm(ContentType.Spectrum, ChannelList.m_header, list, ChannelList.m_dataFile, settings) { MdiParent = main };
            spectra.AddView(list[3]);
            spectra.Show();
            spectra.IsInBandSelectionMode = true;
            var view = (SpectrumView)spectra[3];
            Rectangle r = view.PlotRectangle;
            // From zero to a fifth of the Nyquist frequency: a low-pass band up to 1 Hz.
            foreach (var step in new[] { Tuple.Create("OnMouseDown", r.Left), Tuple.Create("OnMouseMove", r.Left + r.Width / 5) })
                typeof(Control).GetMethod(step.Item1, BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, step.Item2, r.Top + 10, 0) });

            FiltrationForm form = main.m_filtrationForm;
            Assert.Equal((int)FrequencyFilterTypes.ffLP, Find<ComboBox>(form, "cmbFFType").SelectedIndex);
            Assert.InRange(double.Parse(Find<TextBox>(form, "tbF2").Text, CultureInfo.InvariantCulture), 0.95, 1.05);
            Type(form, "tbOrder", "4");
            float[] x = Data(Apply(form, list[3], 3, f => { }));
            for (int i = 100; i < N - 100; i++)
                Assert.InRange(x[i] - Math.Sin(0.04 * Math.PI * i), -0.05, 0.05);
            main.Close();
        }

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr NewScalogram(IntPtr df);

        [Fact]
        public void ABandChosenOnAScalogramIsFilteredByTheWindow()
        {
            ChannelList list = Open();
            using (var form = new FiltrationForm())
            {
                var p = new WaveletParam { Wavelet = WaveletParam.Wavelets.Morlet, ExtMethod = WaveletParam.ExtentionMethod.None,
                                           Modulus = false, LogarithmicScale = true };
                using (var view = new WaveletView(NewScalogram(ChannelList.m_dataFile), ChannelList.m_dataFile, list[3], N, p))
                {
                    view.Show();
                    view.PlotWidth = 500;
                    view.PlotHeight = 200;
                    view.Initialized = true;
                    view.SetFiltrationControl(form.WaveletControl);
                    // scales 10..300 samples: the period of 50 samples (0.2 Hz), not that of 3.3
                    typeof(WaveletView).GetMethod("ProcessSelection", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(view, new object[] { p.ScaleToY(10), p.ScaleToY(300) });
                }
                Assert.InRange(form.WaveletControl.LowerScale, 9, 11);
                Assert.Equal(DataPaddingMethod.Constant, form.WaveletControl.PaddingMethod);
                // away from the ends, which the largest scales reach
                float[] x = Data(Apply(form, list[3], 4, f => { }));
                for (int i = N / 4; i < 3 * N / 4; i++)
                    Assert.InRange(x[i] - Math.Sin(0.04 * Math.PI * i), -0.05, 0.05);
            }
        }

        [Fact]
        public void QuantizedChannelLogsEveryStepFromItsSource()
        {
            ChannelList list = Open();
            using (var form = new FiltrationForm())
            {
                string added = null;
                FilterAppliedArgs applied = null;
                form.ChannelsAdded += (names, ids, update) => added = names[0];
                form.FilterApplied += (s, e) => applied = e;
                Channel clean = Apply(form, list[1], 1, f => { });
                Channel quantized = Apply(form, clean, 5, f => Type(f, "tbStep", "0.5"));
                float[] x = Data(quantized);
                for (int i = 0; i < N; i++)
                {
                    Assert.Equal(0, x[i] % 0.5f);
                    Assert.InRange(x[i] - S(i), -0.3, 0.3);
                }
                Assert.Same(list[1], quantized.sourceChannel);
                Assert.Equal(quantized.Name, added);
                Assert.Equal(FilterTypes.Quantization, applied.Type);
                Assert.Same(clean, applied.Source);

                string[] log = Find<TextBox>(new LogViewForm(quantized.logFileName, quantized), "tbLog").Lines;
                Assert.Equal(new[] { "Исходный канал: spike", "Удаление выбросов: порог 3 СКО, заполнение линейное; заменено отсчетов: 1",
                    "Квантование: шаг 0.5", "" }, log);
            }
        }

        [Fact]
        public void EmptyOrImpossibleParametersAreRefusedWithAMessage()
        {
            ChannelList list = Open();
            using (var form = new FiltrationForm())
            {
                form.SetChannel(list[0]);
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
                    fill(form);
                    string message = null;
                    var timer = new Timer { Interval = 50 };
                    timer.Tick += (s, e) =>
                    {
                        Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
                        if (box == null)
                            return;
                        message = box.Text;
                        box.Close();
                    };
                    timer.Start();
                    Find<Button>(form, "btnApply").PerformClick();
                    timer.Dispose();
                    Assert.Equal("Фильтрация", message);
                    Assert.Equal(5, list.Count);
                }
            }
        }

        [Fact]
        public void WaveStatisticsGiveTheHeightsAndPeriodsOfKnownWaves()
        {
            ChannelList list = Open();
            using (var form = new WaveStatisticsForm(list[4]))
            {
                form.Show();
                WaveStatistics stat = form.waveStat;
                Assert.Equal(49, stat.WavesCount);
                Assert.InRange(stat.MinWave, 1.95, 2.0);
                Assert.InRange(stat.MaxWave, 3.9, 4.0);
                Assert.InRange(stat.MinPeriod, 1.99, 2.01);
                Assert.InRange(stat.MaxPeriod, 1.99, 2.01);
                Assert.Equal(49, stat.HeightHist.Sum());
                Assert.Equal("Число целых волн = 49", Find<TextBox>(form, "tbHeights").Lines[0]);
            }
        }
    }
}
