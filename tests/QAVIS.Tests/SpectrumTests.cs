using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QAVIS.Tests
{
    /// <summary>
    /// The 2-D spectrum of MainForm's rectangle selector (128 x 128 pixels) over stripes across
    /// the direction (1, 2): along x + 2y, 8 pixels at 64 and 8 at 192. That is 8 periods across the
    /// rectangle and 16 down it; the stripes' normal points 116.6° (and 296.6°) counter-clockwise
    /// with y up, and their period is 16/√5 = 7.16 pixels. Spectrum bins: zero at (64, 64), the
    /// stripes at (56, 48) and (72, 80), odd harmonics further out on the same line.
    /// </summary>
    [Collection("QAVIS")]
    public class SpectrumTests : PictureTest
    {
        SpectrumView view;
        Spectrum2d sp;
        Rectangle area;

        static int Stripes(int x, int y)
        {
            return (x + 2 * y) / 8 % 2 == 0 ? 64 : 192;
        }

        public SpectrumTests() : base(7)
        {
            view = Click<SpectrumView>(main, "Пространственный спектр");
            sp = (Spectrum2d)view.GetModel();
            sp.Windowing = false;
            area = ((RectSelector)sp.GetSelector()).SelectedRectangle;
            Show(area, (x, y) => Grey(Stripes(x, y)));
        }

        /// <summary>
        /// Calculates with the maximum searched for in the rectangle over the spectrum's top half.
        /// </summary>
        void SearchTopHalf()
        {
            sp.SearchAreaShape = SpectrumSettings.SearchAreaShapes.Rectangle;
            sp.MaxRectangle = new Rectangle(0, 0, 128, 60);
            sp.FindMax = true;
            sp.Calculate();
        }

        [Fact]
        public void SpectrumPeaksAtTheStripesFrequencyAndDirectionWhereBothSearchesFindIt()
        {
            SearchTopHalf();
            Assert.Equal(new[] { 56, 48 }, new[] { sp.XMax, sp.YMax });
            Assert.Equal(116.57, sp.Angle(56, 48), 2);
            Assert.Equal(16 / Math.Sqrt(5), sp.Period(56, 48), 4);
            // Half the fundamental of a ±64 square wave of 16 samples, 8/sin(π/16), and its phase
            // with the origin at the rectangle's corner, where the wave steps up at u = 8.
            Assert.Equal(8 / Math.Sin(Math.PI / 16), sp.SMax, 3);
            Assert.Equal(9 * Math.PI / 16, sp.Phase(72, 80), 4);
            Assert.Contains("φ=116", Shown(view));

            sp.SearchAreaShape = SpectrumSettings.SearchAreaShapes.Ring;
            sp.MaxRing = new CenteredRing(10, 20);
            sp.FindMax = true;
            sp.Calculate();
            Assert.Equal(new[] { 56, 48 }, new[] { sp.XMax, sp.YMax });
            // The stripes lie at radius 17.9 and their third harmonic at 53.7: nothing in between.
            sp.MaxRing = new CenteredRing(18, 50);
            sp.Calculate();
            Assert.True(sp.SMax < 0.01);

            // Zoomed twice the spectrum is 256 pixels a side, and the search ring grows with it.
            sp.MaxRing = new CenteredRing(10, 20);
            sp.ZoomFactor = 2;
            sp.Calculate();
            Assert.Equal(new[] { 20, 40, 112, 96 }, new[] { sp.MaxRing.InnerRadius, sp.MaxRing.OuterRadius, sp.XMax, sp.YMax });
            Assert.Equal(16 / Math.Sqrt(5), sp.Period(112, 96), 4);
            Assert.Equal(8 / Math.Sin(Math.PI / 16), sp.SMax, 3);
            sp.ZoomFactor = 1;
            Click(view, "логарифмическая");
            sp.Calculate();
            Assert.Equal(10 * Math.Log10(8 / Math.Sin(Math.PI / 16)), sp.SMax, 3);
        }

        /// <summary>
        /// The selector dragged by its circle 100 pixels to the right, onto the stripes mirrored.
        /// </summary>
        [Fact]
        public void SelectorDraggedOntoAnotherPictureTakesItsSpectrumAndKeepsTheSearchArea()
        {
            SearchTopHalf();
            Rectangle moved = new Rectangle(area.X + 100, area.Y, 128, 128);
            Show(moved, (x, y) => Grey(Stripes(127 - x, y)));
            Selector selector = sp.GetSelector();
            Pointer(string.Format("mousemove {0} {1} mousedown 1 mousemove {2} {1} mouseup 1",
                selector.Left + 15, selector.Top + 15, selector.Left + 115), () => ((RectSelector)selector).SelectedRectangle == moved);
            sp.Calculate();
            Assert.Equal(new Rectangle(0, 0, 128, 60), sp.MaxRectangle);
            Assert.Equal(new[] { 72, 48 }, new[] { sp.XMax, sp.YMax });
        }

        /// <summary>
        /// With the information panel hidden, a drag on the spectrum from (20, 20) to (60, 50) is
        /// framed while it goes on and then searched; a click releases the search area.
        /// </summary>
        [Fact]
        public void SearchAreaDraggedOnTheSpectrumIsFramedAndSearchedAndAClickReleasesIt()
        {
            sp.SearchAreaShape = SpectrumSettings.SearchAreaShapes.Rectangle;
            var dlg = Click<SpectrumViewOptions>(view, "Настройки");
            All(dlg).OfType<CheckBox>().First(c => c.Text == "Информационная панель").Checked = false;
            Press(dlg, "OK");
            sp.Calculate();
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            Rectangle plot = (Rectangle)typeof(SpectrumView).GetField("m_plotRectangle", flags).GetValue(view);
            Point a = view.PointToScreen(new Point(plot.X + 20, plot.Y + 20)), b = new Point(a.X + 40, a.Y + 30);
            Point moved = Point.Empty;
            int ups = 0;
            view.MouseMove += (s, e) => moved = view.PointToScreen(e.Location);
            view.MouseUp += (s, e) => ups++;
            Func<Color> frame = () => ((Bitmap)typeof(SpectrumView).GetField("m_bmp", flags).GetValue(view)).GetPixel(30, 20);
            Pointer(string.Format("mousemove {0} {1} mousedown 1 mousemove {2} {3}", a.X, a.Y, b.X, b.Y), () => moved == b);
            Assert.Equal(AppSettings.FramePen.Color.ToArgb(), frame().ToArgb());
            Pointer("mouseup 1", () => ups == 1);
            Assert.True(sp.FindMax);
            Assert.Equal(new Rectangle(20, 20, 40, 30), sp.MaxRectangle);

            Pointer("click 1", () => ups == 2);
            Assert.False(sp.FindMax);
            // Where the next test's views open, the pointer would give their readouts.
            Cursor.Position = Point.Empty;
        }

        [Fact]
        public void StatisticsWindowGetsTheStatisticsAndHistogramOfThePicture()
        {
            StatisticsForm form = Click<StatisticsForm>(view, "Статистика");
            sp.Calculate();
            // Mean, variance (N - 1), deviation, skewness, excess kurtosis, maximum, minimum.
            Assert.Equal(new[] { 128, 4096.25, 64, 0, -2, 192, 64 }, sp.Statistics.Select(v => Math.Round(v, 2)));
            Assert.Equal(new[] { 8192, 8192, 16384 }, new[] { sp.Histogram[64], sp.Histogram[192], sp.Histogram.Sum() });

            // 58 bars in 252 - 20 pixels: bar 14, bins 62-66 (i * 58 / 256 = 14), holds the dark pixels.
            form.ClientSize = new Size(252, 219);
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
            var split = (SplitContainer)typeof(StatisticsForm).GetField("splitContainer1", flags).GetValue(form);
            Cursor.Position = split.Panel2.PointToScreen(new Point(10 + (int)(14.5 * (split.Panel2.Width - 20) / 58), split.Panel2.Height - 12));
            sp.Calculate();
            Assert.Equal("62-66", ((ToolTip)typeof(StatisticsForm).GetField("tt", flags).GetValue(form)).GetToolTip(split.Panel2));
            Cursor.Position = Point.Empty;
            // Exposed again, the panels show the statistics and histogram drawn before.
            foreach (Control panel in new[] { split.Panel1, split.Panel2 })
            {
                panel.Invalidate();
                panel.Update();
                using (Bitmap shown = new Bitmap(panel.Width - 20, panel.Height - 20))
                {
                    using (Graphics g = Graphics.FromImage(shown))
                        g.CopyFromScreen(panel.PointToScreen(new Point(10, 10)), Point.Empty, shown.Size);
                    Assert.Contains(Enumerable.Range(0, shown.Width).SelectMany(x => Enumerable.Range(0, shown.Height).Select(y => shown.GetPixel(x, y))), c => c.G < 200);
                }
            }
            form.Close();
            sp.Calculate();
            Assert.Null(sp.Statistics);
        }

        [Fact]
        public void IscPeaksInTheStripesDirectionAndIfcAtTheirFrequencyInTheChosenSector()
        {
            Isc isc = (Isc)Click<IscView>(view, "ВЗК").GetModel();
            Ifc ifc = (Ifc)Click<IfcView>(view, "ФВ").GetModel();
            sp.Calculate();
            // Sectors of 7.5° centred on i * 7.5°: 16 holds 116.6°, 40 holds 296.6°.
            int sector = Array.IndexOf(isc.Result, isc.Result.Max());
            Assert.Contains(sector, new[] { 16, 40 });
            Assert.Equal(isc.Result[16], isc.Result[40], 3);
            // 25 rings of 64/25 pixels: radius 17.9 falls in ring 6.
            Assert.Equal(6, Array.IndexOf(ifc.Result, ifc.Result.Max()));

            float[] ring6 = new float[3];
            int[][] sectors = { new[] { 300, 20, 0 }, new[] { 300, 20, 1 }, new[] { 210, 20, 1 } };
            for (int i = 0; i < sectors.Length; i++)
            {
                ifc.ParamX = new IfcParamX(new IfcParam { angle1 = sectors[i][0], angle2 = sectors[i][1], N = 25, radius2 = 64, full = sectors[i][2] == 1 }, 64);
                sp.Calculate();
                ring6[i] = ifc.Result[6];
            }
            // 290°..310° holds one of the stripes' two bins, with the opposite sector both, and
            // 200°..220° (with 20°..40°) none.
            Assert.Equal(2 * ring6[0], ring6[1], 3);
            Assert.Equal(8 / Math.Sin(Math.PI / 16), ring6[0], 3);
            Assert.True(ring6[2] < 0.01);
        }

        [Fact]
        public void IscReadsOutAndRecordsTheDirectionsOfItsSectors()
        {
            IscView iscView = Click<IscView>(view, "ВЗК");
            Rectangle plot = (Rectangle)typeof(IscView).GetProperty("DrawingRectangle", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(iscView);
            // The pointer at 120° from the plot's centre, on sector 16 of 48, the stripes' lobe.
            Point centre = new Point(plot.Left + plot.Width / 2, plot.Top + plot.Height / 2);
            Cursor.Position = iscView.PointToScreen(new Point(centre.X - 20, centre.Y - 35));
            sp.Calculate();
            Assert.Contains("Fi=120", Shown(iscView));

            Click(iscView, "Начать запись");
            sp.Calculate();
            Click(iscView, "Остановить запись");
            Assert.Contains(string.Join(";", Enumerable.Range(0, 48).Select(i => (7.5 * i).ToString(CultureInfo.InvariantCulture))) + ";", Written("ИПХ", "ИПХ2*"));
        }

        [Fact]
        public void SourceImageIsSavedWithTheStripesAndIscAndIfcSaveAndRecordTheirCurves()
        {
            Click(view, "Исходное изображение");
            sp.Calculate();
            Click(view, "Сохранить результат");
            using (Bitmap saved = new Bitmap(Directory.GetFiles(Path.Combine(directory, "Спектр 2d")).Single()))
            {
                Assert.Equal(area.Size, saved.Size);
                Color dark = saved.GetPixel(0, 0), light = saved.GetPixel(8, 0);
                Assert.NotEqual(dark, light);
                for (int y = 0; y < area.Height; y++)
                    for (int x = 0; x < area.Width; x++)
                        Assert.Equal(Stripes(x, y) == 64 ? dark : light, saved.GetPixel(x, y));
            }

            IscView iscView = Click<IscView>(view, "ВЗК");
            IfcView ifcView = Click<IfcView>(view, "ФВ");
            Click(iscView, "Начать запись");
            Click(ifcView, "Начать запись");
            sp.Calculate();
            sp.Calculate();
            foreach (Form v in new Form[] { iscView, ifcView })
            {
                Click(v, "Остановить запись");
                Click(v, "Сохранить результат");
            }
            foreach (var c in new[] { Tuple.Create("ИПХ", ((Isc)iscView.GetModel()).Result), Tuple.Create("ФВ", ((Ifc)ifcView.GetModel()).Result) })
            {
                string[] values = c.Item2.Select(v => Math.Round(v, 2).ToString(CultureInfo.InvariantCulture)).ToArray();
                string[] saved = Written(c.Item1, c.Item1 + " 2*"), record = Written(c.Item1, c.Item1 + "2*");
                Assert.Equal(values, saved.Skip(saved.Length - values.Length));
                Assert.Equal("1", saved[Array.IndexOf(saved, "# Количество каналов") + 1]);
                Assert.Equal("2", record[Array.IndexOf(record, "# samples number") + 1].Trim());
                Assert.Equal(Enumerable.Repeat(string.Join(" ", values) + " ", 2), record.Skip(record.Length - 2));
            }
        }

        [Fact]
        public void MagnifierShowsThePixelsAroundTheCursorEnlargedAndItsIntensity()
        {
            MagnifierView magnifier = Click<MagnifierView>(main, "Увеличение");
            Magnifier model = (Magnifier)magnifier.GetModel();
            // x + 2y = 23: the last dark pixel before light ones to the right and below.
            Cursor.Position = new Point(area.X + 7, area.Y + 8);
            model.Calculate();
            using (Bitmap shown = Image.FromHbitmap(model.Bitmap))
            {
                Assert.Equal(new Size(100, 100), shown.Size);
                // Five screen pixels a side, the cursor's from (50, 50).
                Assert.Equal(new[] { 64, 64, 192, 192, 64 }, new[] { shown.GetPixel(50, 50), shown.GetPixel(54, 54), shown.GetPixel(55, 50), shown.GetPixel(50, 55), shown.GetPixel(49, 49) }.Select(c => (int)c.G));
            }
            Assert.Contains("I = 64", Shown(magnifier));

            Click(magnifier, "Увеличить (Ctrl+I)");
            model.Calculate();
            using (Bitmap shown = Image.FromHbitmap(model.Bitmap))
                Assert.Equal(new[] { 64, 192 }, new[] { shown.GetPixel(55, 50).G, shown.GetPixel(56, 50).G }.Select(g => (int)g));
        }

        /// <summary>
        /// A palette of 256 colours of one intensity, (255 - i, i, 128), and the stripes in the colours
        /// of indices 64 and 192; indices 0..245 span the values 0..24.5, so each index reads i/10.
        /// </summary>
        [Fact]
        public void PaletteFileOrScreenAreaMapsItsColoursToTheValueRangeAndAnUnreadableFileIsReported()
        {
            Func<int, Color> colour = i => Color.FromArgb(255 - i, i, 128);
            string file = Path.Combine(directory, "palette.txt");
            File.WriteAllLines(file, Enumerable.Range(0, 256).Select(i => colour(i).R + " " + colour(i).G + " " + colour(i).B));
            // The same colours as a bar below the rectangle, index i at x = i.
            Show(new Rectangle(area.X, area.Y, 246, 140), (x, y) => y < 128 ? (x < 128 ? colour(Stripes(x, y)) : Color.Black) : colour(x));
            Click<StatisticsForm>(view, "Статистика");
            string reported = null;
            Timer answer = new Timer { Interval = 100, Enabled = true };
            answer.Tick += (s, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                if (box == null)
                    return;
                reported = (string)box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(box);
                box.Close();
            };
            try
            {
                foreach (var source in new[] { Tuple.Create(1, file), Tuple.Create(1, file + ".absent"), Tuple.Create(2, file) })
                {
                    reported = null;
                    MainOptions dlg = Click<MainOptions>(main, "Настройки");
                    Field<ComboBox>(dlg, "Палитра:").SelectedIndex = source.Item1;
                    Type(dlg, "Файл палитры:", source.Item2);
                    Type(dlg, "Наименьшее значение:", "0");
                    Type(dlg, "Наибольшее значение:", "24.5");
                    Field<NumericUpDown>(dlg, "Первый индекс палитры:").Value = 0;
                    Field<NumericUpDown>(dlg, "Последний индекс палитры:").Value = 245;
                    Field<NumericUpDown>(dlg, "Палитра на экране, X:").Value = area.X;
                    Field<NumericUpDown>(dlg, "Y:").Value = area.Bottom + 5;
                    Field<NumericUpDown>(dlg, "Ширина:").Value = 246;
                    Field<NumericUpDown>(dlg, "Высота:").Value = 7;
                    Press(dlg, "OK");
                    // MainForm has recalculated the spectrum; a file it cannot read leaves the last palette.
                    Assert.Equal(new[] { 12.8, 19.2, 6.4 }, new[] { sp.Statistics[0], sp.Statistics[5], sp.Statistics[6] }.Select(v => Math.Round(v, 2)));
                    // 256 bins over 0..24.5: 6.4 in bin 66, 19.2 in bin 200.
                    Assert.Equal(new[] { 8192, 8192 }, new[] { sp.Histogram[66], sp.Histogram[200] });
                    Assert.Equal(source.Item2 == file ? null : "Палитра не может быть загружена", reported);
                }
            }
            finally
            {
                answer.Dispose();
                MainOptions dlg = Click<MainOptions>(main, "Настройки");
                Field<ComboBox>(dlg, "Палитра:").SelectedIndex = 0;
                Press(dlg, "OK");
            }
            // Back to the intensity, the same for every colour of the palette.
            sp.Calculate();
            Assert.Equal(new[] { 127.67, 0 }, new[] { sp.Statistics[0], sp.Statistics[1] }.Select(v => Math.Round(v, 2)));
        }
    }
}
