/*
 * Drives the correlation, section-correlation and scaleogram views through MainForm's toolbar and
 * checks their models against grey pictures of known content. Each test opens a view with Click
 * and pauses MainForm, so the test's own Calculate calls are the only samples. It puts up a 300 x
 * 200 picture with Show, moves or replaces it between calls, then reads the model's maxima,
 * results and panel texts. The noise picture comes from a fixed seed, so every run samples the
 * same pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace QAVIS.Tests
{
    /// <summary>
    /// The correlation and scaleogram jobs: a view is opened from the main toolbar, the main window
    /// is paused so that each Calculate is one sample, and the models sample a picture the test puts
    /// up around the centre of the screen, under the selectors.
    /// </summary>
    [Collection("QAVIS")]
    public class CorrelationScaleogramTests : PictureTest
    {
        /// <summary>
        /// Grey levels 0 to 255. Picture reseeds its Random with 1, so this field holds the same
        /// pixels in every test and every run. A shifted copy therefore matches it exactly where
        /// the two overlap.
        /// </summary>
        Bitmap noise = Picture((x, y, r) => r.Next(256));

        /// <summary>
        /// Per the base class this is the 1 s interval; the correlation test overrides the interval
        /// it uses for speed anyway.
        /// </summary>
        public CorrelationScaleogramTests() : base(7)
        {
            // With one мм per pixel, a shift in pixels reads directly as мм in the view's speed
            // text.
            AppSettings.SetPixelSize(1, "мм");
        }

        /// <summary>
        /// Builds a 300 x 200 bitmap whose grey at (x, y) is grey's result. grey must stay within 0
        /// to 255, or Color.FromArgb throws. A fresh Random seeded 1 on each call makes any random
        /// picture repeatable.
        /// </summary>
        static Bitmap Picture(Func<int, int, Random, int> grey)
        {
            Random random = new Random(1);
            Bitmap bmp = new Bitmap(300, 200);
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                {
                    int v = grey(x, y, random);
                    bmp.SetPixel(x, y, Color.FromArgb(v, v, v));
                }
            return bmp;
        }

        /// <summary>
        /// Shows the picture 300 x 200 around the centre of the screen, moved by (dx, dy).
        /// </summary>
        void Show(Bitmap bmp, int dx, int dy)
        {
            Size screen = SystemInformation.PrimaryMonitorSize;
            // The top left is the screen centre less half the picture, (150, 100), plus the shift,
            // so (0, 0) centres it under the selector. The colour callback gets coordinates
            // relative to the area.
            Show(new Rectangle(screen.Width / 2 - 150 + dx, screen.Height / 2 - 100 + dy, 300, 200), (x, y) => bmp.GetPixel(x, y));
        }

        [Fact]
        public void FrameCorrelationGivesTheShiftAndVelocityOfAMovedPictureAndAutocorrelationPeaksAtZeroShift()
        {
            var view = Click<CorrelationView>(main, "Корреляция");
            var model = (Correlation)view.GetModel();
            Click(main, "Пауза");
            model.NumberOfSamples = 3;
            model.SetUpdateMode(true);
            AppSettings.CurrentFrequency.actualInterval = 500; // 3 samples span 1 s
            Show(noise, 0, 0);
            // Two samples see the picture in place and the third sees it moved by (4, -3); the
            // asserted peak offset is that move.
            model.Calculate();
            model.Calculate();
            Show(noise, 4, -3);
            model.Calculate();
            Size size = ((RectSelector)view.GetSelector()).SelectedRectangle.Size;
            // Zero shift sits at the centre of the selected rectangle, so a move of (4, -3) shows
            // as the peak at centre + (4, -3).
            Assert.Equal(new Point(size.Width / 2 + 4, size.Height / 2 - 3), model.Maximum);
            Assert.InRange(model.GetResult(model.Maximum.X, model.Maximum.Y), 0.8f, 1f);
            // The shift length is √(4² + 3²) = 5 pixels, which is 5 мм over 1 s. B is matched as
            // any text without spaces.
            Assert.Matches(@"^B=\S+ Fi=36 V=5мм/c$", Shown(view));

            // Correlating the frame with itself puts the peak at the centre with value 1. For
            // uncorrelated noise, one pixel off gives about 0.
            Click(view, "Автокорреляция");
            Assert.Equal(new Point(size.Width / 2, size.Height / 2), model.Maximum);
            Assert.Equal(1f, model.GetResult(size.Width / 2, size.Height / 2), 4);
            Assert.InRange(model.GetResult(size.Width / 2 + 1, size.Height / 2), -0.2f, 0.2f);
            Assert.Equal("B=1 Fi= R=0", Shown(view));
            // x = size.Width with y = 0 is expected to give NaN, not an exception.
            Assert.True(float.IsNaN(model.GetResult(size.Width, 0)));
        }

        [Fact]
        public void CorrelationOptionsApplyAFilterAndTheNumberOfSamplesAndRefuseAnInvertedBand()
        {
            var view = Click<CorrelationView>(main, "Корреляция");
            var model = (Correlation)view.GetModel();
            Click(main, "Пауза");
            Show(noise, 0, 0);
            Click(view, "Автокорреляция");
            // The autocorrelation peak, taken before any filter, is the zero-shift point used at
            // the end.
            Point zero = model.Maximum;
            var dlg = Click<CorrelationParam>(view, "Настройки");
            Field<ComboBox>(dlg, "Фильтр:").SelectedIndex = 2;
            Field<TextBox>(dlg, "Частота среза 1:").Text = "0.5";
            // Cut-off 1 above cut-off 2 is an inverted band. OK is refused: the dialog stays
            // visible and the filter stays None.
            Field<TextBox>(dlg, "Частота среза 2:").Text = "0.2";
            Press(dlg, "OK");
            Assert.True(dlg.Visible);
            Assert.Equal(FilterType.None, model.m_filter.type);

            // A low-pass leaves neighbouring pixels of the noise alike.
            Field<ComboBox>(dlg, "Фильтр:").SelectedIndex = 1;
            Field<NumericUpDown>(dlg, "Порядок фильтра:").Value = 4;
            Field<NumericUpDown>(dlg, "Отсчётов между кадрами:").Value = 10;
            Press(dlg, "OK");
            Assert.True(dlg.IsDisposed);
            Assert.Equal(10, model.NumberOfSamples);
            Assert.Equal(FilterType.Lowpass, model.m_filter.type);
            // Raw noise gave about 0 one pixel from zero shift in the test above. After the
            // order-4 low-pass, the value there must reach 0.8.
            Assert.InRange(model.GetResult(zero.X + 1, zero.Y), 0.8f, 1f);
        }

        [Fact]
        public void SectionCorrelationPeaksAtTheShiftOfAMovedPattern()
        {
            var view = Click<SectionView>(main, "Сечение");
            var sp = (Spectrum1d)view.GetModel();
            Click(main, "Пауза");
            Show(noise, 0, 0);
            Click(view, "Спектр");
            Click(view, "Корреляционная функция");
            view.SetUpdateMode(true);
            // The correlation model is a private field of Generic1dView, read by reflection.
            // GetModel returns the spectrum model, whose Calculate the test drives.
            var corr = (Correlation1d)typeof(Generic1dView).GetField("m_corr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
            // Runs NumberOfSamples - 1 calculations on the unmoved picture, then one after a move
            // of 6 pixels right; the peak must sit 6 past ZeroIndex.
            for (int i = 1; i < corr.NumberOfSamples; i++)
                sp.Calculate();
            Show(noise, 6, 0);
            sp.Calculate();
            Assert.Equal(corr.ZeroIndex + 6, corr.MaximumIndex);
            Assert.InRange(corr.Result[corr.MaximumIndex], 0.8f, 1f);
        }

        /// <summary>
        /// The RMS of a - b, each less its mean.
        /// </summary>
        static double Deviation(float[] a, float[] b)
        {
            // Subtracting each mean ignores a constant offset. For example, a = {1, 3} and b =
            // {11, 13} give (1-2-11+12) = 0 and (3-2-13+12) = 0, so the result is 0. Zip stops at
            // the shorter array.
            double ma = a.Average(), mb = b.Average();
            return Math.Sqrt(a.Zip(b, (x, y) => (x - ma - y + mb) * (x - ma - y + mb)).Average());
        }

        [Fact]
        public void ScaleogramOfASectionAcrossStripesShowsTheirPeriodAndItsBandRestoresThem()
        {
            var view = Click<ScaleogramView>(main, "Сечение со скейлограммой");
            var model = (Scaleogram)view.GetModel();
            var sp = (Spectrum1d)model.Source;
            Click(main, "Пауза");
            // Stripes along x with a period of 16 pixels and grey from 28 to 228.
            Show(Picture((x, y, r) => 128 + (int)(100 * Math.Sin(2 * Math.PI * x / 16))), 0, 0);
            // The view reads a period off the scale by a factor of its wavelet.
            var factors = new Dictionary<WaveletType, double> { { WaveletType.Sombrero, 3.9738 }, { WaveletType.Morlet, 1.03304 } };
            foreach (var wavelet in factors)
            {
                model.Wavelet = (int)wavelet.Key;
                sp.Calculate();
                // The row with the largest sum over columns 50 to 149 is the scale picked. That
                // scale times the wavelet's factor must fall within 8 % of 16.
                int row = Enumerable.Range(0, model.ImageHeight).OrderByDescending(y => Enumerable.Range(50, 100).Sum(x => model.GetResult(x, y))).First();
                Assert.InRange(model.YToScale(row) * wavelet.Value, 16 * 0.92, 16 * 1.08);
            }

            // The band of scales around the stripes' keeps them; a band of the smallest scales
            // leaves almost nothing but the mean.
            float[] source = sp.Result[0];
            // Keeps rows whose scale, times the Morlet factor, lies within a factor e^0.4 (about
            // 1.49) of 16.
            var rows = Enumerable.Range(0, model.ImageHeight).Where(y => Math.Abs(Math.Log(model.YToScale(y) * 1.03304 / 16)) < 0.4);
            model.m_recY1 = rows.Min();
            model.m_recY2 = rows.Max();
            model.ReconstructionEnabled = true;
            sp.Calculate();
            // Only samples 30 to 169 are compared. Against a stripe amplitude of 100, the
            // reconstruction must stay within RMS 5.
            Assert.InRange(Deviation(source.Skip(30).Take(140).ToArray(), model.ReconstructedSignal.Skip(30).Take(140).ToArray()), 0, 5);
            model.m_recY1 = 0;
            model.m_recY2 = 3;
            sp.Calculate();
            Assert.InRange(Math.Abs(model.ReconstructedSignal.Average() - source.Average()), 0, 1);
            // Deviation against zeros is the RMS about the signal's own mean, so what remains is
            // within 3 of flat.
            Assert.InRange(Deviation(model.ReconstructedSignal, new float[source.Length]), 0, 3);

            // A point's series is NaN where the buffer is not filled yet: no NaN reaches the image.
            var pointView = Click<PointView>(main, "Длительность озвучивания");
            var scaleogram = Click<ScaleogramView>(pointView, "Скейлограмма");
            var pointModel = (Scaleogram)scaleogram.GetModel();
            // A non-zero handle shows the image was created, even though the buffer is only partly
            // filled.
            Assert.NotEqual(IntPtr.Zero, pointModel.Bitmap);
            Assert.DoesNotContain(Enumerable.Range(0, pointModel.ImageHeight).SelectMany(y => Enumerable.Range(0, pointModel.ImageWidth).Select(x => pointModel.GetResult(x, y))), float.IsNaN);
        }
    }
}
