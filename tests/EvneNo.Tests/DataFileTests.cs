/*
 * Checks the record reader and what the program builds on it, starting from a text file with a "#"
 * header and rows of values. Most tests open the 100-row record of Header and Row through the base
 * class, which also selects the whole range. They then call the static DataFile functions
 * directly, or go through the channel menus and read back the views, statistics forms and rose.
 * Values are read per pixel: n samples in p pixels give p values, each the max, min or mean of its
 * share, and NaN where the whole share is in a gap or a mask. Channel ids are the column positions
 * 0 to 3, and mask channels added by a cut take the next ids.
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
    /// A record of 100 samples at 4 Hz: a ramp with a gap (rows 40..44), a constant speed, a
    /// direction turning between 0 and 90 degrees, and i % 7 with a negative spike at row 70.
    /// </summary>
    [Collection("EvneNo")]
    public class DataFileTests : EvneNoTest
    {
        /// <summary>
        /// The start has a fraction of a second, which the reader keeps apart as milliseconds;
        /// names and units each give one entry per column, separated by semicolons.
        /// </summary>
        const string Header = "# EvneNo text 1\n# freq = 4\n# start = 2024-05-01 12:00:00.250\n" +
            "# names = Уровень; Скорость; Направление; Давление\n# units = м; м/с; °; гПа\n";

        static double[] Row(int i)
        {
            // Channel 0 is NaN in rows 40..44 and equals the row number elsewhere; channel 2
            // alternates 0 and 90; channel 3 cycles 0..6 except for -50 at row 70.
            return new double[] { i >= 40 && i < 45 ? double.NaN : i, 2, i % 2 * 90, i == 70 ? -50 : i % 7 };
        }

        ChannelList Open()
        {
            return Open(Header, 100, Row);
        }

        [Fact]
        public void HeaderGivesCountLengthRateStartNamesAndUnits()
        {
            string path = WriteDataFile(Header, 100, Row);
            var header = new DataFileHeader();
            // Zero is the success code; the negative codes are checked in
            // UnreadableFilesAreRefused.
            Assert.Equal(0, DataFile.LoadFileHeader(path, ref header));
            // The narrow name is read when the wide one is empty.
            IntPtr narrow = DataFile.OpenDataFile("", path, ref header);
            Assert.NotEqual(IntPtr.Zero, narrow);
            DataFile.CloseDataFile(narrow);
            Assert.Equal(4, header.nchan);
            Assert.Equal(100, header.npoints);
            Assert.Equal(4.0, header.freq);
            // The start is read as UTC whole seconds since the Unix epoch, with the .250 going to
            // milliseconds.
            Assert.Equal(new DateTimeOffset(2024, 5, 1, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds(), header.start);
            Assert.Equal(250, header.milliseconds);
            Assert.Equal(new[] { "Уровень", "Скорость", "Направление", "Давление" }, header.GetChannelNames());
            Assert.Equal(new[] { "м", "м/с", "°", "гПа" }, header.GetUnits());

            Assert.Equal(header.GetChannelNames(), Open().Select(c => c.Name));
            // The span is 100 samples over 4 Hz, that is n / freq = 25 s, not (n - 1) / freq =
            // 24.75 s.
            Assert.Equal(25.0, (ChannelList.End - ChannelList.Beginning).TotalSeconds);

            // Without freq or names the rate defaults to 1 Hz, a start in whole seconds gives 0
            // milliseconds, and the channels are named ch1..ch3 after the three columns of the
            // row.
            DataFile.LoadFileHeader(WriteFile("seconds.txt", "# start = 1714564800\n1 2 3\n"), ref header);
            Assert.Equal(new[] { 1714564800L, 0, 1 }, new[] { header.start, header.milliseconds, (long)header.freq });
            Assert.Equal(new[] { "ch1", "ch2", "ch3" }, header.GetChannelNames());
            DataFile.LoadFileHeader(WriteFile("names.txt", "# names = a; b\n1 2 3\n"), ref header);
            // Two names for three columns: the third channel keeps its default name.
            Assert.Equal(new[] { "a", "b", "ch3" }, header.GetChannelNames());
        }

        [Fact]
        public void TheSpectrumOfOneChannelNamesItsUnits()
        {
            Open();
            ChannelMenu(3, "tsmiSpectrum");
            // The spectrum's vertical axis title joins the fourth channel's name and unit with " -
            // ".
            Assert.Equal("Давление - гПа", View("Спектр Фурье")[3].OYText);
        }

        [Fact]
        public void UnreadableFilesAreRefused()
        {
            var header = new DataFileHeader();
            string missing = Path.Combine(Path.GetTempPath(), "no such record.txt");
            // A missing file gives -2.
            Assert.Equal(-2, DataFile.LoadFileHeader(missing, ref header));
            Assert.Equal(IntPtr.Zero, DataFile.OpenDataFile(missing, null, ref header));
            // A short second row, a non-numeric value and a zero rate each give -3, and a header
            // with no rows gives -4; OpenDataFile returns no handle for any of them.
            foreach (var (text, code) in new[] { ("# freq = 4\n1 2\n3\n", -3), ("1 2\nabc 4\n", -3), ("# freq = 0\n1\n", -3), ("# freq = 4\n", -4) })
            {
                string path = WriteFile("bad.txt", text);
                Assert.Equal(code, DataFile.LoadFileHeader(path, ref header));
                Assert.Equal(IntPtr.Zero, DataFile.OpenDataFile(path, null, ref header));
            }
        }

        [Fact]
        public void RangeIsDecimatedIntoPixelsSkippingTheGap()
        {
            Open();
            float[] max = new float[8], min = new float[8], mean = new float[8];
            // Samples 10..49 are 40 samples in 8 pixels, 5 each, so pixel p holds samples
            // 10+5p..14+5p; pixel 6 holds 40..44, which are all NaN.
            Assert.True(DataFile.GetPoints(0, 10, 49, 8, max, min));
            // Pixel 6 is the gap: nothing to show.
            Assert.Equal(Enumerable.Range(0, 8).Select(p => p == 6 ? float.NaN : 14f + 5 * p), max);
            Assert.Equal(Enumerable.Range(0, 8).Select(p => p == 6 ? float.NaN : 10f + 5 * p), min);
            // With a null min array, the one array receives each pixel's mean, which for the ramp
            // is the middle sample 12 + 5p.
            DataFile.GetPoints(0, 10, 49, 8, mean, null);
            Assert.Equal(Enumerable.Range(0, 8).Select(p => p == 6 ? float.NaN : 12f + 5 * p), mean);

            // 38..47 in two pixels: the gap leaves 38, 39 in the first and 45..47 in the second.
            DataFile.GetPoints(0, 38, 47, 2, max, min);
            // The ten samples split into 38..42 and 43..47, so pixel 0 has max 39 and min 38, and
            // pixel 1 has max 47 and min 45.
            Assert.Equal(new[] { 39f, 38, 47, 45 }, new[] { max[0], min[0], max[1], min[1] });
            // The record has channels 0..3 only, so id 9 gives false.
            Assert.False(DataFile.GetPoints(9, 0, 99, 8, max, min));
        }

        [Fact]
        public void StatisticsOfTheRampWithItsGapBridgedAreItsMomentsExtremesAndQuantiles()
        {
            Open();
            ChannelMenu(0, "tsmiChannelStats");
            // With the gap bridged, the channel holds each of 0..99 once, and every expected value
            // below is that of this set.
            Statistics s = m_form.MdiChildren.OfType<ChannelStatisticsForm>().Single().channelStat.Calculate(false);
            Assert.Equal(49.5f, s.Average);
            // 100·101/12 ≈ 841.67 is the variance of 0..99 with the n − 1 divisor; the divisor n
            // would give 833.25.
            Assert.Equal(100 * 101 / 12f, s.Variance, 2);
            Assert.Equal(Math.Sqrt(100 * 101 / 12.0), s.StdDev, 3);
            Assert.Equal(0f, s.Asymmetry, 4);
            // This is the excess kurtosis of n equally spaced values, −6(n²+1)/(5(n²−1)) with n =
            // 100, about −1.2.
            Assert.Equal(-6 * (1e4 + 1) / (5 * (1e4 - 1)), s.ExcessKurtosis, 4);
            // The sorted values are 0..99, so each rank below is also its value; 0.999 gives
            // (int)99.9 = 99, the same as 0.99.
            Assert.Equal(new[] { 99f, 0f }, new[] { s.Max, s.Min });
            // The samples of zero-based rank (int)(100 * ks), ks = 0.001, 0.01, 0.05, 0.95, 0.99, 0.999.
            Assert.Equal(new[] { 0f, 1, 5, 95, 99, 99 }, s.kstats);
        }

        [Fact]
        public void HistogramsOfAConstantChannelAndOfEqualWavesArePaintedOnAScaleAroundTheirValue()
        {
            // Channel 0 is the constant 1.5; channel 1 is a sine of 20 samples per period, shifted
            // half a sample so that no sample is exactly zero.
            Open("# freq = 4\n", 300, i => new[] { 1.5, Math.Sin(Math.PI * (i + 0.5) / 10) });
            ChannelMenu(0, "tsmiChannelStats");
            var stats = m_form.MdiChildren.OfType<ChannelStatisticsForm>().Single();
            // Drawing the histogram of a constant channel only has to finish without throwing.
            Call(stats, "DrawHistogram");
            // The first maximum and the first minimum are the first sample.
            Statistics s = stats.channelStat.Calculate(false);
            // In a constant channel every sample is both a maximum and a minimum, so both reported
            // times are that of sample 0.
            Assert.Equal(new[] { " " + ChannelList.Beginning, " " + ChannelList.Beginning }, new[] { s.statUnits[5], s.statUnits[6] });
            ChannelMenu(1, "tsmiWaveStatistics");
            var waves = m_form.MdiChildren.OfType<WaveStatisticsForm>().Single();
            var panel = (Panel)Field(waves, "panelHist");
            // The paint handler draws onto a bitmap of the panel's size, so no window painting
            // takes part.
            using (var image = new Bitmap(panel.Width, panel.Height))
            using (var g = Graphics.FromImage(image))
                Call(waves, "panelHist_Paint", panel, new PaintEventArgs(g, panel.ClientRectangle));
            var scale = new NeatScale();
            // Equal ends of 1.5 give labels in steps of 0.5, from 0.5 to 2.5, around the value.
            scale.Create(1.5, 1.5, false);
            Assert.Equal(new[] { 0.5, 1, 1.5, 2, 2.5 }, scale.labels);
        }

        [Fact]
        public void AGapInMoreSamplesThanPixelsIsLeftOutOfTheOscillogram()
        {
            // 4000 samples, NaN in 1000..1499 and 5 + sin(i/50) elsewhere, so every value lies
            // between 4 and 6.
            Open("# freq = 4\n", 4000, i => new[] { i >= 1000 && i < 1500 ? double.NaN : 5 + Math.Sin(i / 50.0) });
            ChannelMenu(0, "tsmiSource");
            ViewControl view = View("осциллограмма")[0];
            float[] max = view[0].m_vmax, min = view[0].m_vmin;
            // Sample 1250, the middle of the gap, falls at pixel 1250·width/4000; with a width
            // below 4000 each pixel covers more than one sample, and the gap spans about width/8
            // pixels.
            int width = view.PlotRectangle.Width, gap = 1250 * width / 4000;
            Assert.True(width < 4000);
            Assert.Equal(new[] { float.NaN, float.NaN }, new[] { max[gap], min[gap] });
            Assert.All(max.Concat(min).Where(v => !float.IsNaN(v)), v => Assert.InRange(v, 4f, 6f));
            // The lowest label is within 1 of 4.
            Assert.Equal(4, view.OYScale.labels.Min(), 1);
            // A range that starts in the gap is scaled to the values after it.
            ChannelList.Current.ChangeRange(1000, 2999);
            // Samples 1000..1499 of this range are NaN, so only 1500..2999 set the scale, whose
            // labels run from 4 to 6.
            Assert.Equal(new[] { 4.0, 6 }, new[] { view.OYScale.labels.Min(), view.OYScale.labels.Max() });
        }

        [Fact]
        public void LimitsPointAtTheLargestMagnitude()
        {
            Open();
            float max = float.MinValue, min = float.MaxValue;
            int maxi = -1;
            // Channel 3's extremes are 6 and -50, and maxi is 70, the row of -50, the value of
            // largest magnitude, not the row of the maximum 6.
            Assert.True(DataFile.GetLimits(3, ref max, ref min, ref maxi));
            Assert.Equal(new[] { 6f, -50f }, new[] { max, min });
            Assert.Equal(70, maxi);
        }

        /// <summary>
        /// A range cut from the oscillogram in select-range mode, the dialog answered with fill.
        /// </summary>
        bool CutRange(int chan, int left, int right, Action<Form> fill)
        {
            // The oscillogram is opened first so that View can find it, and the answer is armed
            // before OnSelection opens the dialog.
            ChannelMenu(chan, "tsmiSource");
            var ok = AnswerOK<DeleteRangeForm>(fill);
            // left and right are sample indices handed straight to the view's selection handler.
            Call(View("осциллограмма")[chan], "OnSelection", left, right);
            return ok();
        }

        [Fact]
        public void ACutRangeGoesToANewOrAnExistingMaskChannelOrIsBridgedAndAnAddedChannelIsRemoved()
        {
            var list = Open();
            ChannelMenu(0, "tsmiSource");
            Click(View("осциллограмма"), "tsbSelectRange");
            Assert.True(CutRange(0, 20, 29, dlg => Type(dlg, "tbName", "Маска")));
            Channel mask = list.Last();
            // The new mask takes id 4, the next after channels 0..3, and the list grows to 5.
            Assert.Equal(new[] { 4, 5 }, new[] { mask.id, list.Count });
            float[] m = new float[10], v = new float[20];
            DataFile.GetMaskPoints(mask.id, 0, 99, 10, m);
            // Ten pixels of 10 samples each: only pixel 2, samples 20..29, is masked.
            Assert.Equal(new float[] { 0, 0, 1, 0, 0, 0, 0, 0, 0, 0 }, m);
            Assert.True(mask.IsBinaryChannel(out float zero, out float one));
            Assert.Equal(new[] { 0f, 1f }, new[] { zero, one });
            // With the mask given, 20 pixels of 5 samples: pixel 3 (15..19) averages 17, pixels 4
            // and 5 (20..29) are masked out, and pixel 6 (30..34) averages 32.
            DataFile.GetPoints(0, 0, 99, 20, v, null, mask.id);
            Assert.Equal(new[] { 17f, float.NaN, float.NaN, 32f }, v.Skip(3).Take(4));
            DataFile.GetPoints(0, 20, 29, 10, v, null);
            // Read without the mask, the cut samples keep their values, so the cut only marked
            // them.
            Assert.Equal(20f, v[0]);

            // A binary channel is offered as the existing mask; a new one needs a name.
            Assert.True(CutRange(1, 90, 99, dlg =>
            {
                Find<RadioButton>(dlg, "rbExistingChannel").Checked = true;
                Find<ComboBox>(dlg, "cmbChannels").SelectedItem = mask;
            }));
            // The second cut, made on channel 1, sets pixel 9 (samples 90..99) of the same mask.
            DataFile.GetMaskPoints(mask.id, 0, 99, 10, m);
            Assert.Equal(new float[] { 0, 0, 1, 0, 0, 0, 0, 0, 0, 1 }, m);
            // A blank name is refused and the dialog is cancelled, so no channel is added.
            Assert.False(CutRange(1, 50, 59, dlg => Type(dlg, "tbName", " ")));
            Assert.Equal(5, list.Count);

            // Without a mask the range is bridged from sample 60 (4) to sample 80 (3).
            Assert.True(CutRange(3, 61, 79, dlg => Find<RadioButton>(dlg, "rbNoMask").Checked = true));
            DataFile.GetPoints(3, 70, 70, 1, v, null);
            Assert.Equal(3.5f, v[0]);

            Channel removing = null;
            // The handler records which channel the list reports as it removes one.
            list.ChannelRemoving += (sender, c) => removing = c;
            ChannelMenu(mask.id, "tsmiHideRemove");
            Assert.Same(mask, removing);
            Assert.Equal(4, list.Count);
            // The removed mask's id no longer reads.
            Assert.False(DataFile.GetPoints(mask.id, 0, 99, 10, new float[10], null));
            // A mask made after the removal gets id 5, not the freed id 4.
            Assert.Equal(5, DataFile.NewMaskChannel("Маска 2").id);
        }

        [Fact]
        public void SpeedAndDirectionOfTheChosenChannelsAreVectorAveragedAndTheRoseCountsThem()
        {
            var list = Open();
            Action<Form> choose = dlg =>
            {
                // Index 1 is the constant speed of 2, and index 2 is the direction alternating
                // between 0 and 90.
                Find<ComboBox>(dlg, "cbSpeed").SelectedIndex = 1;
                Find<ComboBox>(dlg, "cbDirection").SelectedIndex = 2;
            };
            var ok = AnswerOK<SpeedDirectionForm>(choose);
            MainMenu("tsmiSpeedDirection");
            Assert.True(ok());
            // The arrows start from the zero line across the middle of the plot.
            ViewControl view = View("Скорость и направление")[1, 2];
            var image = (Bitmap)Field(view, "m_memoryBitmap");
            Rectangle plot = view.PlotRectangle;
            // One of the three rows around the plot's middle must be painted entirely in the
            // colour of graph 0.
            Assert.Contains(Enumerable.Range(-1, 3), d => Enumerable.Range(plot.Left, plot.Width)
                .All(x => image.GetPixel(x, plot.Top + plot.Height / 2 + d).ToArgb() == MainSettings.Current.GetGraph(0).Color.ToArgb()));
            float[] speed = new float[50], dir = new float[50];
            // 100 samples in 50 pixels give each pixel one sample at 0° and one at 90°, both of
            // speed 2; their vector mean is (1, 1), with magnitude √2 and direction 45°.
            DataFile.GetSpeedDirectionPoints(ChannelList.m_dataFile, 1, 2, 0, 99, 50, speed, dir, true, true, -1);
            Assert.All(speed, s => Assert.Equal(Math.Sqrt(2), s, 5));
            Assert.All(dir, d => Assert.Equal(45, d, 4));

            ok = AnswerOK<SpeedDirectionForm>(choose);
            MainMenu("tsmiRose");
            Assert.True(ok());
            RoseForm roseForm = m_form.MdiChildren.OfType<RoseForm>().Single();
            Assert.Same(list[1], roseForm.SpeedChannel);
            var rose = (Rose)Field(roseForm, "rose");
            // With eight sectors of 45°, the 0° and 90° samples fall half in sector 0 and half in
            // sector 2.
            rose.CalculateRose(8, new[] { 1f, 3f }, false);
            Assert.Equal(new[] { 0.5f, 0, 0.5f, 0 }, Enumerable.Range(0, 4).Select(rose.DirectionPortion));
            // Every speed is 2, so with bounds 1 and 3 only the middle class gets a share.
            Assert.Equal(new[] { 0f, 1, 0 }, rose.SpeedPortions(2));
        }

        [Fact]
        public void QuantileIgnoresTheGapAndPalettesRunFromTheirLowToTheirHighEnd()
        {
            Open();
            // Without the gap's five samples the ramp's 0.9 quantile is 89.6, not 89.1.
            Assert.Equal(89.6f, RoseForm.GetQuantile(ChannelList.m_dataFile, 0, 0.9f), 4);

            var legend = new ColorLegend();
            // The palette table is read from a private field; entries 0 and 255 are its low and
            // high ends.
            var rgb = (RGBQUAD[])Field(legend, "m_paletteRGB");
            Func<RGBQUAD, int[]> colour = c => new int[] { c.rgbRed, c.rgbGreen, c.rgbBlue };
            legend.PaletteId = ColorPlotParam.P_GREY;
            // Grey runs from black to white.
            Assert.Equal(new[] { 0, 0, 0, 255, 255, 255 }, colour(rgb[0]).Concat(colour(rgb[255])));
            legend.PaletteId = ColorPlotParam.P_JET;
            // Jet runs from (0, 0, 128) to (128, 0, 0).
            Assert.Equal(new[] { 0, 0, 128, 128, 0, 0 }, colour(rgb[0]).Concat(colour(rgb[255])));
        }
    }
}
