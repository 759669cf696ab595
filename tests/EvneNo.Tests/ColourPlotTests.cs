/*
 * Each test opens one or two colour views on a shared six-channel record through the channel menu,
 * re-sizes and recalculates them, then checks the numbers against values worked out from the known
 * test signals. The record, the main window m_form and ChannelList.Current are shared state; the
 * xUnit collection keeps these tests from running in parallel. One test swaps MainForm's static
 * progress callback and restores it in a finally block, so a failed assertion cannot leave later
 * tests cancelling.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// The wavelet and spectrogram views on a record the test writes, opened from the channel menu
    /// on the native objects the main window creates, resized and recalculated with the test's
    /// parameters; their results are read back through the native getters their tooltips use, and
    /// through their own buffers.
    /// </summary>
    [Collection("EvneNo")]
    public class ColourPlotTests : EvneNoTest
    {
        /// <summary>
        /// With a 512-column plot, each column covers N / W = 4096 / 512 = 8 samples, the figure
        /// the spectrogram and reconstruction checks rely on.
        /// </summary>
        const int N = 4096;       // samples at 2 Hz
        /// <summary>
        /// At period 64 this delay is a phase of 2π·8/64 = π/4 ≈ 0.785 rad, the value the coherence
        /// arrows must show.
        /// </summary>
        const double Delay = 8;   // of channel 2 behind channel 1, in samples

        // 0: a sinusoid of period 64; 1: the same with noise; 2: channel 1 delayed; 3: periods 16
        // and 256; 4: a chirp, 0.04 to 0.64 Hz; 5: period 64 in the second half only.
        static double Chirp(double t) => 2 * (0.02 + 0.3 * t / N);

        public ColourPlotTests()
        {
            // A fixed seed keeps the noise the same on every run, so the thresholds stay
            // repeatable.
            var random = new Random(1);
            double[] noise = Enumerable.Range(0, N).Select(i => random.NextDouble() - 0.5).ToArray();
            // For negative t the noise is read at -t, so the delayed channel's first 8 samples are
            // noise only; from t = 8 on it is an exact copy of channel 1 shifted by 8 samples.
            Func<int, double> noisy = t => t < 0 ? noise[-t] : Math.Sin(2 * Math.PI * t / 64) + noise[t];
            // The header sets 2 Hz. For the chirp, the phase derivative 0.02 + 0.3t/N cycles per
            // sample times 2 Hz gives Chirp(t), from 0.04 Hz at t = 0 to 0.64 Hz at t = N.
            Open("# freq = 2\n", N, t => new[] {
                Math.Sin(2 * Math.PI * t / 64), noisy(t), noisy(t - (int)Delay),
                Math.Sin(2 * Math.PI * t / 16) + Math.Sin(2 * Math.PI * t / 256),
                Math.Sin(2 * Math.PI * (0.02 * t + 0.15 * t * t / N)),
                t < N / 2 ? 0 : 3 * Math.Sin(2 * Math.PI * t / 64) });
        }

        /// <summary>
        /// The view the channel menu opened, given a 512 x 200 plot and recalculated with the
        /// parameters set changes to.
        /// </summary>
        T Plot<T>(string title, Action<T> set) where T : BaseCPView
        {
            // Single requires exactly one open window with the title, so a test that opens the
            // same view twice must close the first one.
            T view = m_form.MdiChildren.OfType<T>().Single(v => v.Text == title);
            // The menu must already have calculated the view once before its size is changed.
            Assert.True(view.Initialized);
            view.PlotWidth = 512;
            view.PlotHeight = 200;
            set(view);
            // Setting Initialized again is what recalculates the view with the new size and
            // parameters.
            view.Initialized = true;
            return view;
        }

        /// <summary>
        /// Channels are 0-based here and 1-based in titles: chan 0 opens "ch1 - Вейвлетограмма".
        /// </summary>
        WaveletView Wavelet(int chan, Action<WaveletParam> set)
        {
            ChannelMenu(chan, "tsmiWavelet");
            return Plot<WaveletView>("ch" + (chan + 1) + " - Вейвлетограмма", v => set(v.Parameters));
        }

        static float Value(WaveletView view, int x, int y)
        {
            return (float)CallStatic(typeof(WaveletView), "GetScalogramValue", Field(view, "m_ptr"), x, y);
        }

        static float Value(SpectrogramView view, int x, int y)
        {
            return (float)CallStatic(typeof(SpectrogramView), "GetSpectrogramValue", view.PSpectrogram, x, y);
        }

        static Size BitmapSize(BaseCPView view)
        {
            // FromHbitmap makes a GDI+ copy that the using block disposes; the HBITMAP itself
            // stays owned by the view.
            using (Bitmap b = Image.FromHbitmap((IntPtr)Field(view, "m_bmp")))
                return b.Size;
        }

        // The lower panel's values, one per plot column.
        static float[] Panel(BaseCPView view)
        {
            return ((ChannelBuffer)Field(Field(view, "m_drvView"), "view")).m_v;
        }

        static double Mean(float[] v, int from, int to)
        {
            // Averages v[from..to), so Mean(v, 128, 384) takes 256 values; an empty range throws
            // InvalidOperationException.
            return v.Skip(from).Take(to - from).Average(x => (double)x);
        }

        /// <summary>
        /// The row where the summed squared values over the middle half of the plot peak.
        /// </summary>
        static int Ridge(Func<int, int, float> value, int width, int height)
        {
            // For W = 512 the sum runs over columns 128..383; squaring keeps signed real parts
            // from cancelling, and the stable sort returns the lowest row on a tie.
            return Enumerable.Range(0, height).OrderByDescending(
                y => Enumerable.Range(width / 4, width / 2).Sum(x => Math.Pow(value(x, y), 2))).First();
        }

        [Fact]
        public void ScalogramRidgeLiesAtThePeriodForEachWaveletAndTheConeGreysTheEdges()
        {
            foreach (WaveletParam.Wavelets wavelet in Enum.GetValues(typeof(WaveletParam.Wavelets)))
            {
                var view = Wavelet(0, p =>
                {
                    p.Wavelet = wavelet; p.ExtMethod = WaveletParam.ExtentionMethod.Channel; p.Modulus = true;
                    p.LogPalette = false; p.LogarithmicScale = true; p.ShowCOI = true; p.ShowSignificance = false;
                });
                WaveletParam param = view.Parameters;
                int W = view.PlotWidth, H = view.PlotHeight, ridge = Ridge((x, y) => Value(view, x, y), W, H);
                // The ridge period must lie between 64/1.06 ≈ 60.4 and 64·1.06 ≈ 67.8 samples.
                Assert.InRange(param.ScaleToPeriod(param.YToScale(ridge)), 64 / 1.06, 64 * 1.06);
                Assert.Equal(new Size(W, H), BitmapSize(view));

                // Copied before the recalculation, because m_bmp is read again afterwards to get
                // the image without the cone.
                Bitmap withCone = Image.FromHbitmap((IntPtr)Field(view, "m_bmp"));
                param.ShowCOI = false;
                view.Initialized = true;
                Bitmap without = Image.FromHbitmap((IntPtr)Field(view, "m_bmp"));
                // The corner pixel must change while the ridge pixel at mid-width must not, so the
                // cone alters the edges only.
                Assert.NotEqual(without.GetPixel(0, H - 1), withCone.GetPixel(0, H - 1));
                Assert.Equal(without.GetPixel(W / 2, ridge), withCone.GetPixel(W / 2, ridge));
                // Closed so that the next wavelet's Plot call finds a single window with this
                // title.
                view.Close();
            }
        }

        [Fact]
        public void ALegendRangeTheUserSetsIsKeptByTheScalogram()
        {
            var view = Wavelet(0, p => { p.Modulus = true; p.LogPalette = false; });
            // Registered before the click that opens the ScaleForm; ok() must report that the form
            // was answered.
            var ok = AnswerOK<ScaleForm>(f => { Type(f, "tbMax", "0.5"); Type(f, "tbMin", "0.1"); });
            Click(view, "tsmiLegendRange");
            Assert.True(ok());
            var legend = (ColorLegend)Field(view, "colorLegend1");
            Assert.Equal(new[] { 0.5f, 0.1f }, new[] { legend.MaxValue, legend.MinValue });
        }

        [Fact]
        public void CoherenceOfAChannelAndItsDelayedCopyIsOneAndItsArrowsShowTheDelay()
        {
            // Opens the cross-wavelet view of channel 1 with channel 2, which is titled "ch2 -
            // ch3".
            ChannelMenu(1, "tsmiXWT", 2);
            var view = Plot<WaveletView>("ch2 - ch3", v => { var p = (XwtParam)v.Parameters; p.ShowArg = true; p.ArgStep = 20; });
            WaveletParam param = view.Parameters;
            int W = view.PlotWidth, y = param.ScaleToY(64 / 1.03304f);
            // Coherence averaged over the middle half of the columns must be at least 0.9.
            Assert.InRange(Enumerable.Range(W / 4, W / 2).Average(x => Value(view, x, y)), 0.9, 1);

            var arg = (float[])Field(view, "argAR");
            // The arrow row is taken as if arrows were spaced ArgStep = 20 pixels apart starting
            // 10 in: for y = 97, round(4.35) = 4.
            int nx = (int)Field(view, "argNX"), row = (int)Math.Round((y - 10) / 20.0);
            for (int x = nx / 4; x < 3 * nx / 4; x++)
                Assert.InRange(arg[row * nx + x], 2 * Math.PI * Delay / 64 - 0.1, 2 * Math.PI * Delay / 64 + 0.1);
        }

        /// <summary>
        /// A band dragged on the scalogram fills the lower panel: SAWP of the modulus, the
        /// reconstruction of the real part.
        /// </summary>
        WaveletView SelectBand(int chan, bool modulus, float s1, float s2)
        {
            var view = Wavelet(chan, p =>
            {
                p.Wavelet = WaveletParam.Wavelets.Morlet; p.ExtMethod = WaveletParam.ExtentionMethod.Channel;
                p.Modulus = modulus; p.LogPalette = modulus; p.LogarithmicScale = true; p.EnableDerivativeView = true;
            });
            // Passes the rows of scales s1 and s2 the way a mouse drag over that band would.
            Call(view, "ProcessSelection", view.Parameters.ScaleToY(s1), view.Parameters.ScaleToY(s2));
            return view;
        }

        [Fact]
        public void SawpOfABandRisesWhereItsPeriodIsPresent()
        {
            // Channel 5 has period 64 only from N/2 on, and the band 40..90 covers it; 40 columns
            // on either side of the switch are skipped, because the wavelet smears the onset.
            float[] sawp = Panel(SelectBand(5, true, 40, 90));
            int W = sawp.Length;
            Assert.InRange(sawp.Take(W / 2 - 40).Max(), 0, 0.05);
            Assert.InRange(Mean(sawp, W / 2 + 40, W), 0.9, 1);
        }

        [Fact]
        public void ReconstructionKeepsTheSinusoidWhosePeriodLiesInTheBandAndDropsTheOther()
        {
            // Channel 3 has periods 16 and 256; only 256 lies in the band 150..400.
            float[] rec = Panel(SelectBand(3, false, 150, 400));
            int W = rec.Length;
            // each column shows the mean of its samples
            double rms = Math.Sqrt(Enumerable.Range(0, W).Average(x => Math.Pow(rec[x] - Enumerable.Range(x * N / W, N / W)
                                                                                        .Average(t => Math.Sin(2 * Math.PI * t / 256)), 2)));
            Assert.InRange(rms, 0, 0.2);
        }

        [Fact]
        public void TheOscillogramReadsOutAndKeepsTheReconstructionOfTheChannelThatHasIt()
        {
            ChannelMenu(3, "tsmiSource");
            var plot = (SingleChannelView)View("осциллограмма")[3];
            // Drops channel 1 onto channel 3's oscillogram, so the plot holds two channels that
            // each get a reconstruction below, channel 3's last.
            Call(plot, "OnDragDrop", new DragEventArgs(new DataObject(ChannelList.Current[1]), 0, 0, 0, DragDropEffects.All, DragDropEffects.Move));
            WaveletView other = SelectBand(1, false, 150, 400);
            SelectBand(3, false, 150, 400);
            var rec = (ChannelBuffer)Field(plot, "m_recView");
            Assert.Same(ChannelList.Current[3], rec.m_channel);
            for (int x = 0; x < plot.PlotRectangle.Width; x += 50)
                Assert.EndsWith("Vw = " + NeatValue.Round((float)Call(plot, "Value", x, rec), 2).ToString(MainSettings.m_nfi),
                    (string)Call(plot, "GetToolTipInfo", plot.PlotRectangle.Left + x));
            // Cancelling the other channel's reconstruction leaves channel 3's.
            Call(other, "tsmiCancel_Click", null, EventArgs.Empty);
            // Same compares references: the plot must keep the very buffer it had.
            Assert.Same(rec, Field(plot, "m_recView"));
        }

        [Fact]
        public void AReconstructionBandBeyondTheScalesOfAShorterRangeIsTurnedOff()
        {
            SelectBand(3, false, 150, 400);
            Assert.True(ChannelList.Current[3].rec.ReconstructionEnabled);
            // Shortens the range far below the band's 150–400-sample scales, which must switch the
            // reconstruction off.
            ChannelList.Current.ChangeRange(0, 31);
            Assert.False(ChannelList.Current[3].rec.ReconstructionEnabled);
        }

        SpectrogramView Spectrogram(int chan, bool log)
        {
            ChannelMenu(chan, "tsmiSpectrogram");
            return Plot<SpectrogramView>("ch" + (chan + 1) + " - Спектрограмма", v =>
            {
                SpectrogramParam p = v.Parameters;
                p.log = log; p.reverseOYScale = false; p.compromizeValue = 0.5; p.polyfitDegree = 0;
                // The lower panel shows the zeroth moment of the selected band, which Panel reads.
                p.EnableDerivativeView = true; p.DerivativeViewContent = SpectrogramDerivedView.Content.ZerothMoment;
                p.winParam.winType = WindowingParam.Window.Hann;
            });
        }

        [Fact]
        public void SpectrogramOfAChirpFollowsItsFrequency()
        {
            var view = Spectrogram(4, true);
            int W = view.PlotWidth, H = view.PlotHeight;
            for (int x = 20; x < W - 20; x += 40)
            {
                int row = Enumerable.Range(0, H).OrderByDescending(y => Value(view, x, y)).First();
                // Column x centres on sample (x + 0.5)·8; for x = 20, t = 164, so Chirp = 2·(0.02
                // + 0.3·164/4096) ≈ 0.064 Hz, and the peak row must lie within 0.015 Hz of it.
                Assert.InRange(view.Parameters.PixToFreq(row) - Chirp((x + 0.5) * N / W), -0.015, 0.015);
            }
            Assert.Equal(new Size(W, H), BitmapSize(view));
            // One scroll step equals the 8 samples a column covers.
            Assert.Equal(N / W, ChannelList.Current.ScrollStep);
        }

        [Fact]
        public void ZerothMomentOfABandAndHm0AreShownAndSaved()
        {
            var view = Spectrogram(0, false);
            SpectrogramParam p = view.Parameters;
            // The band 0..0.1 Hz holds channel 0's line at 2/64 = 0.03125 Hz.
            Call(view, "ProcessSelection", p.FreqToPix(0.1), p.FreqToPix(0));
            float[] m0 = Panel(view);
            int W = m0.Length;
            Assert.InRange(Mean(m0, W / 4, 3 * W / 4), 0.49, 0.51); // a unit sinusoid's variance

            string saved = WriteFile("m0 файл.txt", "");
            ((SpectrogramDerivedView)Field(view, "m_drvView")).SaveData(saved);
            string[] lines = File.ReadAllLines(saved);
            Assert.Equal(W, lines.Count(l => !l.StartsWith("#")));
            string[] middle = lines.Where(l => !l.StartsWith("#")).ElementAt(W / 2).Split('\t');
            // The first field is the column centre in seconds: 256.5·8/2 = 1026 for W = 512.
            Assert.Equal((W / 2 + 0.5) * N / W / 2, double.Parse(middle[0], MainSettings.m_nfi), 6);
            Assert.Equal(m0[W / 2], float.Parse(middle[1], MainSettings.m_nfi), 4);

            Call(view, "TsmiOption2_Click", null, EventArgs.Empty);
            // Option 2 switches the panel to Hm0 = 4√m0, so 4√0.49 = 2.8 up to 4√0.51 ≈ 2.857.
            Assert.InRange(Mean(Panel(view), W / 4, 3 * W / 4), 4 * Math.Sqrt(0.49), 4 * Math.Sqrt(0.51));

            Call(view, "TsmiOption1_Click", null, EventArgs.Empty);
            // The band 0.3..0.5 Hz misses the 0.03125 Hz line, so m0 must be nearly 0.
            Call(view, "ProcessSelection", p.FreqToPix(0.5), p.FreqToPix(0.3));
            Assert.InRange(Mean(Panel(view), W / 4, 3 * W / 4), 0, 0.01);
        }

        static MouseEventArgs Mouse(Point p) => new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);

        // A drag with a selector button down, in plot pixels.
        static void Drag(SpectrogramView view, string selector, Point from, Point to)
        {
            Rectangle plot = view.PlotRectangle;
            ((ToolStripButton)Field(view, selector)).Checked = true;
            // Plot pixels are shifted into the panel's coordinates before the handlers see them.
            from.Offset(plot.Location);
            to.Offset(plot.Location);
            Call(view, "panelPlot_MouseDown", null, Mouse(from));
            Call(view, "panelPlot_MouseMove", null, Mouse(to));
            Call(view, "panelPlot_MouseUp", null, Mouse(to));
        }

        [Fact]
        public void TrailRegressionFollowsALineDrawnAlongTheChirpAndFindsNoneInAClick()
        {
            var view = Spectrogram(4, true);
            int W = view.PlotWidth, H = view.PlotHeight;
            Func<int, Point> onChirp = x => new Point(x, view.Parameters.FreqToPix(Chirp((x + 0.5) * N / W)));
            Drag(view, "tsbEllipticSelector", onChirp(W / 8), onChirp(7 * W / 8));
            // The frequency rises 0.6/W Hz per column over H − 1 rows spanning 1 Hz, with rows
            // counting down as frequency rises: −0.6/512·199 ≈ −0.233. Since the slope is
            // negative, slope·1.05 is the lower bound.
            double slope = -2 * 0.3 * N / W / N * (H - 1); // rows per column
            Assert.InRange((double)Field(view, "elSlope"), slope * 1.05, slope * 0.95);
            Assert.Contains("km", ((TextBox)Field(view, "m_InfoTextBox")).Lines.Last(l => l.StartsWith("Расстояние")));

            // A click with from = to draws no line: the slope is NaN and the distance reads 0 km.
            Drag(view, "tsbEllipticSelector", onChirp(W / 2), onChirp(W / 2));
            Assert.True(double.IsNaN((double)Field(view, "elSlope")));
            Assert.Equal("S = 0km", ((TextBox)Field(view, "m_InfoTextBox")).Text);
        }

        [Fact]
        public void RectangleSelectorDrawsTheEdgesInBlackAndWhite()
        {
            var view = Spectrogram(4, true);
            Drag(view, "tsbRectSelector", new Point(100, 130), new Point(164, 178));
            var image = (Bitmap)Field(view, "m_memoryBitmap");
            Rectangle plot = view.PlotRectangle;
            // Every pixel of the dragged 64×48 area is gathered; ordered by ARGB, black
            // (0xFF000000, negative) comes before white (−1), and both must occur with no third
            // colour.
            var colours = (from x in Enumerable.Range(plot.Left + 100, 64) from y in Enumerable.Range(plot.Top + 130, 48)
                           select image.GetPixel(x, y).ToArgb()).Distinct().OrderBy(c => c).ToArray();
            Assert.Equal(new[] { Color.Black.ToArgb(), Color.White.ToArgb() }, colours);
        }

        /// <summary>
        /// Returns 1 on every call, which makes a calculation stop once it is installed as
        /// MainForm's progress callback.
        /// </summary>
        static readonly ProgressProc cancel = p => 1;

        [Fact]
        public void CancelledCalculationsLeaveNoScalogramAndTheLastSpectrogram()
        {
            var view = Spectrogram(4, true);
            float before = Value(view, 100, 100);
            view.Parameters.log = false;
            CallStatic(typeof(MainForm), "SetProgressProc", cancel);
            try
            {
                // The cancelled recalculation must leave the previous spectrogram values in place.
                view.Initialized = true;
                Assert.Equal(before, Value(view, 100, 100));
                view.Close();

                var scalogram = Wavelet(0, p => { });
                // A scalogram whose first calculation was cancelled has no bitmap.
                Assert.Equal(IntPtr.Zero, (IntPtr)Field(scalogram, "m_bmp"));
            }
            finally
            {
                CallStatic(typeof(MainForm), "SetProgressProc", MainForm.m_displayProgressProc);
            }
        }
    }
}
