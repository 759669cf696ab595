using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QAVIS.Tests
{
    /// <summary>
    /// MainForm's section (a line of 200 pixels, 9 wide) across columns 10 pixels dark (64) and
    /// 10 light (192), and its point (a disk of radius 9) on a picture that changes with every tick
    /// of MainForm's 15 ms timer.
    /// </summary>
    [Collection("QAVIS")]
    public class SectionPointTests : PictureTest
    {
        public SectionPointTests() : base(0)
        {
        }

        static int Columns(int x)
        {
            return x / 10 % 2 == 0 ? 64 : 192;
        }

        SectionView OpenSection()
        {
            SectionView view = Click<SectionView>(main, "Сечение");
            LineSelector line = (LineSelector)view.GetSelector();
            Show(new Rectangle(line.SelectedVertex1.X, line.SelectedVertex1.Y - 10, line.Length + 1, 21), (x, y) => Grey(Columns(x)));
            return view;
        }

        [Fact]
        public void SectionShowsTheColumnsProfileAndItsSpectrumPeaksAtTheirPeriodSmoothedLoggedAndZoomed()
        {
            SectionView view = OpenSection();
            Spectrum1d sp = (Spectrum1d)view.GetModel();
            NumericUpDown smoothing = All(view).OfType<NumericUpDown>().Single();
            sp.Calculate();
            Assert.Equal(Enumerable.Range(0, 200).Select(k => (float)Columns(k)), sp.Result[0]);
            // The triangular window of 5 weighs 1, 2, 3, 2, 1: where the light columns begin,
            // (64 + 2 * 64 + 3 * 192 + 2 * 192 + 192) / 9.
            smoothing.Value = 5;
            sp.Calculate();
            Assert.Equal(1344 / 9f, sp.Result[0][10], 3);
            smoothing.Value = 1;

            Click(view, "Спектр");
            sp.Calculate();
            // Half the fundamental of a ±64 square wave of 20 samples, 64 * 2 / (20 sin(π/20)).
            double peak = 6.4 / Math.Sin(Math.PI / 20);
            Assert.Equal(20, Math.Abs(sp.Period(sp.MaximumIndex)), 6);
            Assert.Equal(peak, sp.Maximum, 3);
            // The phase at the corner of a wave that steps up at x = 10, as the frequency marker takes it.
            Assert.Equal(11 * Math.PI / 20, sp.Phase(110), 4);
            smoothing.Value = 5;
            sp.Calculate();
            Assert.Equal(peak / 3, sp.Maximum, 3);
            smoothing.Value = 1;
            Click(view, "Логарифмическая шкала");
            sp.Calculate();
            Assert.Equal(10 * Math.Log10(peak), sp.Maximum, 3);
            // A drag over bins 100 (zero frequency) to 120 draws them over 201 points.
            sp.SetInterpolationParam(100, 120, 201);
            sp.Calculate();
            Assert.Equal(201, sp.Result[0].Length);
            Assert.Equal(100, sp.MaximumIndex);
            Assert.Equal(20, sp.Period(100), 6);
            Assert.Equal(10 * Math.Log10(peak), sp.Maximum, 3);
            Click(view, "Убрать увеличение");
            sp.ShowPhase();
            sp.Calculate();
            Assert.Equal(200, sp.Result[0].Length);
            Assert.Equal(11 * Math.PI / 20, sp.Result[0][110], 4);
        }

        [Fact]
        public void SectionSavesItsProfileAndDebugImages()
        {
            SectionView view = OpenSection();
            Spectrum1d sp = (Spectrum1d)view.GetModel();
            sp.Calculate();
            Click(view, "Сохранить результат");
            string[] saved = Written("Сечение", "*");
            Assert.Equal("200", saved[Array.IndexOf(saved, "# Количество точек") + 1]);
            Assert.Equal(Enumerable.Range(0, 200).Select(k => Columns(k).ToString()), saved.Skip(saved.Length - 200));

            // Shift+D: the captured box around the band and the band straightened, 200 x 9.
            view.GetType().GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(view, new object[] { new KeyEventArgs(Keys.Shift | Keys.D) });
            using (Bitmap source = new Bitmap(Directory.GetFiles(Path.Combine(directory, "Debug"), "source*").Single()))
            using (Bitmap used = new Bitmap(Directory.GetFiles(Path.Combine(directory, "Debug"), "used*").Single()))
            {
                Assert.Equal(new Size(200, 9), used.Size);
                for (int k = 0; k < 200; k++)
                    Assert.Equal(new[] { Columns(k), Columns(k) }, new[] { used.GetPixel(k, 0).G, used.GetPixel(k, 8).G }.Select(g => (int)g));
                Assert.Equal(new[] { 64, 192 }, new[] { source.GetPixel(1, 5).G, source.GetPixel(11, 5).G }.Select(g => (int)g));
            }
        }

        /// <summary>
        /// A sediment of 50 points on the section of 200 pixels takes one point per 4 pixels: 12
        /// arrow key steps of one pixel move its start by 3. Of 70 points, point 3 (samples 8-10)
        /// is (2 * 64 + 192) / 3, saved with a decimal point in a comma locale too.
        /// </summary>
        [Fact]
        public void SedimentFollowsTheSectionMovedByArrowKeysAndIsSavedWithADecimalPoint()
        {
            SectionView view = OpenSection();
            Spectrum1d sp = (Spectrum1d)view.GetModel();
            LineSelector line = (LineSelector)view.GetSelector();
            SectionViewOptions dlg = Click<SectionViewOptions>(view, "Настройки");
            Field<NumericUpDown>(dlg, "Точек осадка:").Value = 50;
            Press(dlg, "OK");
            Message msg = new Message();
            for (int i = 0; i < 12; i++)
                typeof(Selector).GetMethod("ProcessCmdKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(line, new object[] { msg, Keys.Right });
            Assert.Equal(3, sp.m_sedLeft);

            dlg = Click<SectionViewOptions>(view, "Настройки");
            Field<NumericUpDown>(dlg, "Точек осадка:").Value = 70;
            Press(dlg, "OK");
            Show(new Rectangle(line.SelectedVertex1.X, line.SelectedVertex1.Y - 10, line.Length + 1, 21), (x, y) => Grey(Columns(x)));
            sp.Calculate();
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ru-RU");
            try
            {
                Click(view, "Сохранить результат");
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Contains("6 106.6667", Written("Sediment color", "* 3-72.txt"));
        }

        /// <summary>
        /// Columns of one pixel alternately 20 above and 20 below a level that follows a sine of 13
        /// ticks, 128 + 60 sin(2πn/13), n counting the point's calculations; over the disk 122
        /// pixels are above and 131 below, so its mean is the level - 20 * 9/253 and its RMSD
        /// 20 √(1 - (9/253)²). The buffer of 195 samples holds 15 periods.
        /// </summary>
        [Fact]
        public void PointOnAPictureChangingEveryTickGivesItsAverageAndRmsdSeriesAndSpectrumPeakAtThatRate()
        {
            PointView view = Click<PointView>(main, "Длительность озвучивания");
            Spectrum0d sp = (Spectrum0d)view.GetModel();
            Point c = ((PointSelector)view.GetSelector()).SelectedPoint;
            sp.BufferLength = 195;
            sp.ShowRmsd = true;
            int n = 0;
            Rectangle area = new Rectangle(c.X - 15, c.Y - 15, 31, 31);
            Func<int, int, Color> level = (x, y) => Grey(128 + (int)Math.Round(60 * Math.Sin(2 * Math.PI * n / 13)) + (x % 2 == 0 ? 20 : -20));
            sp.Calculated += (s, e) =>
            {
                n++;
                Paint(area, level);
            };
            Show(area, level);
            Tick(ref n, 200);
            float[] average = sp.Result[0].ToArray(), rmsd = sp.Result[1];
            Assert.Equal(average.Skip(13), average.Take(195 - 13));
            Assert.Equal(128 - 20 * 9 / 253.0, average.Average(), 3);
            Assert.Equal(120, average.Max() - average.Min(), 3);
            Assert.All(rmsd, v => Assert.Equal(20 * Math.Sqrt(1 - 81 / 253.0 / 253), v, 3));

            Click(view, "Начать запись");
            Tick(ref n, 13);
            Click(view, "Остановить запись");
            Click(view, "Сохранить результат");
            average = sp.Result[0].ToArray();
            Func<float, string> text = v => Math.Round(v, 2).ToString(CultureInfo.InvariantCulture);
            string[] record = Written("Временная развертка", "2*");
            Assert.Equal("13", record[Array.IndexOf(record, "# samples number") + 1].Trim());
            Assert.Equal(average.Skip(195 - 13).Select(text), record.Skip(record.Length - 13).Select(r => r.Split(' ')[0]));
            string[] saved = Written("Временная развертка", "Временная развертка *");
            Assert.Equal(average.Select(text), saved.Skip(saved.Length - 195));
            double rate = double.Parse(saved[Array.IndexOf(saved, "# Частота дискретизации") + 1], CultureInfo.InvariantCulture);
            Assert.InRange(rate, 1, 1000 / 15.0);

            // Paused, a calculation puts the picture in place of the newest sample only.
            Click(main, "Пауза");
            n = 100;
            Paint(area, level);
            sp.Calculate();
            Assert.Equal(average.Take(194), sp.Result[0].Take(194));
            Assert.Equal(128 + Math.Round(60 * Math.Sin(2 * Math.PI * 100 / 13)) - 20 * 9 / 253.0, sp.Result[0][194], 3);
            // Shown, the spectrum is calculated again, with the picture that calculation painted
            // (n = 101) in place of the newest sample: its peak is that series' amplitude at period
            // 13.
            float[] series = average.Take(194).Concat(new[] { (float)(128 + Math.Round(60 * Math.Sin(2 * Math.PI * 101 / 13)) - 20 * 9 / 253.0) }).ToArray();
            double re = series.Select((v, k) => v * Math.Cos(2 * Math.PI * k / 13)).Sum(), im = series.Select((v, k) => v * Math.Sin(2 * Math.PI * k / 13)).Sum();
            Click(view, "Спектр");
            Assert.Equal(13, Math.Abs(sp.Period(sp.MaximumIndex)), 6);
            Assert.Equal(Math.Sqrt(re * re + im * im) / 195, sp.Maximum, 3);
        }

        /// <summary>
        /// The section's end handle dragged 20 pixels further; the point's buffer resized under a
        /// picture of 100 for five ticks, then of 200.
        /// </summary>
        [Fact]
        public void SectionAndPointKeepTheirSmoothingWhenResized()
        {
            SectionView section = Click<SectionView>(main, "Сечение");
            LineSelector line = (LineSelector)section.GetSelector();
            All(section).OfType<NumericUpDown>().Single().Value = 5;
            Region handle = (Region)typeof(LineSelector).GetField("m_tr1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(line);
            Point[] inside = Enumerable.Range(0, line.Width * line.Height).Select(i => new Point(i % line.Width, i / line.Width)).Where(p => handle.IsVisible(p)).ToArray();
            Point end = line.PointToScreen(new Point((int)inside.Average(p => p.X), (int)inside.Average(p => p.Y)));
            // The handle is looked for where the pointer is when the press is handled.
            bool down = false;
            line.MouseDown += (s, e) => down = true;
            Pointer(string.Format("mousemove {0} {1} mousedown 1", end.X, end.Y), () => down);
            Pointer(string.Format("mousemove {0} {1} mouseup 1", end.X + 20, end.Y), () => line.Length == 220);
            Cursor.Position = Point.Empty;
            Show(new Rectangle(line.SelectedVertex1.X, line.SelectedVertex1.Y - 10, line.Length + 1, 21), (x, y) => Grey(Columns(x)));
            Spectrum1d sectionModel = (Spectrum1d)section.GetModel();
            sectionModel.Calculate();
            Assert.Equal(220, sectionModel.Result[0].Length);
            Assert.Equal(1344 / 9f, sectionModel.Result[0][10], 3);

            PointView view = Click<PointView>(main, "Длительность озвучивания");
            Spectrum0d sp = (Spectrum0d)view.GetModel();
            Point c = ((PointSelector)view.GetSelector()).SelectedPoint;
            Rectangle area = new Rectangle(c.X - 15, c.Y - 15, 31, 31);
            Show(area, (x, y) => Grey(100));
            All(view).OfType<NumericUpDown>().Single().Value = 5;
            PointViewOptions dlg = Click<PointViewOptions>(view, "Настройки");
            Field<NumericUpDown>(dlg, "Длина развёртки, отсчётов:").Value = 100;
            Press(dlg, "OK");
            int n = 0;
            float newest = 0;
            sp.Calculated += (s, e) =>
            {
                if (++n == 5)
                    Paint(area, (x, y) => Grey(200));
                else if (n == 6)
                    newest = sp.Result[0][99];
            };
            Tick(ref n, 6);
            // The triangular window of 5 weighs the newest sample and the two before it 3, 2, 1.
            Assert.Equal((3 * 200 + 2 * 100 + 100) / 6f, newest, 3);
        }

        [Fact]
        public void PointRecordStartedAtOnceHoldsTheSamplesTaken()
        {
            PointView view = Click<PointView>(main, "Длительность озвучивания");
            Spectrum0d sp = (Spectrum0d)view.GetModel();
            Point c = ((PointSelector)view.GetSelector()).SelectedPoint;
            Show(new Rectangle(c.X - 15, c.Y - 15, 31, 31), (x, y) => Grey(100));
            int n = 0;
            sp.Calculated += (s, e) => n++;
            Click(view, "Начать запись");
            Tick(ref n, 5);
            Click(view, "Остановить запись");
            string[] record = Written("Временная развертка", "2*");
            int count = int.Parse(record[Array.IndexOf(record, "# samples number") + 1].Trim());
            Assert.InRange(count, 5, 195);
            Assert.All(record.Skip(record.Length - count), r => Assert.Equal("100", r.Split(' ')[0]));
        }

        /// <summary>
        /// Lets MainForm's timer calculate count more times and stops it there, as one DoEvents can
        /// run several ticks; the next Tick starts it again.
        /// </summary>
        void Tick(ref int n, int count)
        {
            System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)typeof(MainForm)
                .GetField("m_timer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(main);
            int ticks = count;
            EventHandler stop = (s, e) =>
            {
                if (--ticks == 0)
                    timer.Stop();
            };
            timer.Tick += stop;
            timer.Start();
            for (int end = n + count; n < end; Thread.Sleep(1))
                Application.DoEvents();
            timer.Tick -= stop;
        }
    }
}
