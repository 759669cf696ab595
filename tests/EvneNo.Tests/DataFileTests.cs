using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// A record of 100 samples at 4 Hz: a ramp with a gap (rows 40..44), a constant speed, a
    /// direction turning between 0 and 90 degrees, and i % 7 with a negative spike at row 70.
    /// </summary>
    [Collection("EvneNo")]
    public class DataFileTests
    {
        const string Header = "# EvneNo text 1\n# freq = 4\n# start = 2024-05-01 12:00:00.250\n" +
            "# names = Уровень; Скорость; Направление; Давление\n# units = м; м/с; °; гПа\n";

        static string Rows(int n, Func<int, FormattableString> row)
        {
            return string.Join("\n", Enumerable.Range(0, n).Select(i => FormattableString.Invariant(row(i))));
        }

        static readonly string Record = Header + Rows(100, i => $"{(i >= 40 && i < 45 ? "NaN" : i.ToString())} 2 {i % 2 * 90} {(i == 70 ? -50 : i % 7)}");

        static string Write(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Opens the file as the main window does: the handle and header go to a new current
        /// channel list, which gets one channel a column and the whole record as its range.
        /// </summary>
        internal static ChannelList Open(string text)
        {
            string path = Write(text);
            var header = new DataFileHeader();
            IntPtr df = DataFile.OpenDataFile(path, null, ref header);
            File.Delete(path);
            Assert.NotEqual(IntPtr.Zero, df);
            var list = ChannelList.Current = new ChannelList(df, header);
            ChannelList.m_fileName = path;
            string[] names = header.GetChannelNames();
            for (int i = 0; i < header.nchan; i++)
                list.Add(new Channel(names[i], i, list));
            list.ChangeRange(0, header.npoints - 1);
            return list;
        }

        internal static object Call(Type type, string name, params object[] args)
        {
            return type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
        }

        [Fact]
        public void HeaderGivesCountLengthRateStartNamesAndUnits()
        {
            string path = Write(Record);
            var header = new DataFileHeader();
            Assert.Equal(0, DataFile.LoadFileHeader(path, ref header));
            // The narrow name is read when the wide one is empty.
            IntPtr narrow = DataFile.OpenDataFile("", path, ref header);
            Assert.NotEqual(IntPtr.Zero, narrow);
            DataFile.CloseDataFile(narrow);
            File.Delete(path);
            Assert.Equal(4, header.nchan);
            Assert.Equal(100, header.npoints);
            Assert.Equal(4.0, header.freq);
            Assert.Equal(new DateTimeOffset(2024, 5, 1, 12, 0, 0, TimeSpan.Zero).ToUnixTimeSeconds(), header.start);
            Assert.Equal(250, header.milliseconds);
            Assert.Equal(new[] { "Уровень", "Скорость", "Направление", "Давление" }, header.GetChannelNames());
            Assert.Equal(new[] { "м", "м/с", "°", "гПа" }, header.GetUnits());

            Assert.Equal(header.GetChannelNames(), Open(Record).Select(c => c.Name));
            Assert.Equal(25.0, (ChannelList.End - ChannelList.Beginning).TotalSeconds);

            path = Write("# start = 1714564800\n1\n");
            DataFile.LoadFileHeader(path, ref header);
            File.Delete(path);
            Assert.Equal(new[] { 1714564800L, 0, 1 }, new[] { header.start, header.milliseconds, (long)header.freq });
        }

        [Fact]
        public void UnreadableFilesAreRefused()
        {
            var header = new DataFileHeader();
            string missing = Path.Combine(Path.GetTempPath(), "no such record.txt");
            Assert.Equal(-2, DataFile.LoadFileHeader(missing, ref header));
            Assert.Equal(IntPtr.Zero, DataFile.OpenDataFile(missing, null, ref header));
            foreach (var (text, code) in new[] { ("# freq = 4\n1 2\n3\n", -3), ("1 2\nabc 4\n", -3), ("# freq = 0\n1\n", -3), ("# freq = 4\n", -4) })
            {
                string path = Write(text);
                Assert.Equal(code, DataFile.LoadFileHeader(path, ref header));
                Assert.Equal(IntPtr.Zero, DataFile.OpenDataFile(path, null, ref header));
                File.Delete(path);
            }
        }

        [Fact]
        public void RangeIsDecimatedIntoPixelsSkippingTheGap()
        {
            Open(Record);
            float[] max = new float[8], min = new float[8], mean = new float[8];
            Assert.True(DataFile.GetPoints(0, 10, 49, 8, max, min));
            // Pixel 6 is the gap: nothing to show.
            Assert.Equal(Enumerable.Range(0, 8).Select(p => p == 6 ? 0 : 14f + 5 * p), max);
            Assert.Equal(Enumerable.Range(0, 8).Select(p => p == 6 ? 0 : 10f + 5 * p), min);
            DataFile.GetPoints(0, 10, 49, 8, mean, null);
            Assert.Equal(Enumerable.Range(0, 8).Select(p => p == 6 ? 0 : 12f + 5 * p), mean);

            // 38..47 in two pixels: the gap leaves 38, 39 in the first and 45..47 in the second.
            DataFile.GetPoints(0, 38, 47, 2, max, min);
            Assert.Equal(new[] { 39f, 38, 47, 45 }, new[] { max[0], min[0], max[1], min[1] });
            Assert.False(DataFile.GetPoints(9, 0, 99, 8, max, min));
        }

        [Fact]
        public void StatisticsOfTheRampWithItsGapBridgedAreItsMomentsExtremesAndQuantiles()
        {
            var list = Open(Record);
            Statistics s = new ChannelStatistics(list[0]).Calculate(false);
            Assert.Equal(49.5f, s.Average);
            Assert.Equal(100 * 101 / 12f, s.Variance, 2);
            Assert.Equal(Math.Sqrt(100 * 101 / 12.0), s.StdDev, 3);
            Assert.Equal(0f, s.Assymentry, 4);
            Assert.Equal(-6 * (1e4 + 1) / (5 * (1e4 - 1)), s.ExcessKurtosis, 4);
            Assert.Equal(new[] { 99f, 0f }, new[] { s.Max, s.Min });
            Assert.Equal(new[] { 4f, 94f }, new[] { s.kstats[2], s.kstats[3] });
        }

        [Fact]
        public void LimitsPointAtTheLargestMagnitude()
        {
            Open(Record);
            float max = float.MinValue, min = float.MaxValue;
            int maxi = -1;
            Assert.True(DataFile.GetLimits(3, ref max, ref min, ref maxi));
            Assert.Equal(new[] { 6f, -50f }, new[] { max, min });
            Assert.Equal(70, maxi);
        }

        [Fact]
        public void DeletedRangeGoesToANewMaskChannelOrIsBridged()
        {
            var list = Open(Record);
            Channel mask = DataFile.NewMaskChannel("Маска");
            Assert.Equal(4, mask.id);
            Call(typeof(OscView), "DeleteRange", ChannelList.m_dataFile, 0, 20, 29, 0, mask.id);
            float[] m = new float[10], v = new float[20];
            DataFile.GetMaskPoints(mask.id, 0, 99, 10, m);
            Assert.Equal(new float[] { 0, 0, 1, 0, 0, 0, 0, 0, 0, 0 }, m);
            Assert.True(mask.IsBinaryChannel(out float zero, out float one));
            Assert.Equal(new[] { 0f, 1f }, new[] { zero, one });
            DataFile.GetPoints(0, 0, 99, 20, v, null, mask.id);
            Assert.Equal(new[] { 17f, 0f, 0f, 32f }, v.Skip(3).Take(4));
            DataFile.GetPoints(0, 20, 29, 10, v, null);
            Assert.Equal(20f, v[0]);

            // Without a mask the range is bridged from sample 60 (4) to sample 80 (3).
            Call(typeof(OscView), "DeleteRange", ChannelList.m_dataFile, 3, 61, 79, 0, -1);
            DataFile.GetPoints(3, 70, 70, 1, v, null);
            Assert.Equal(3.5f, v[0]);
        }

        [Fact]
        public void RemovingAnAddedChannelDropsItFromListAndFile()
        {
            var list = Open(Record);
            Channel mask = DataFile.NewMaskChannel("Маска");
            list.Add(mask);
            Channel removing = null;
            list.ChannelRemoving += (sender, c) => removing = c;
            list.Remove(mask);
            Assert.Same(mask, removing);
            Assert.Equal(4, list.Count);
            Assert.False(DataFile.GetPoints(mask.id, 0, 99, 10, new float[10], null));
            Assert.Equal(5, DataFile.NewMaskChannel("Маска 2").id);
        }

        [Fact]
        public void SpeedAndDirectionAreVectorAveragedAndTheRoseCountsThem()
        {
            var list = Open(Record);
            float[] speed = new float[50], dir = new float[50];
            DataFile.GetSpeedDirectionPoints(ChannelList.m_dataFile, 1, 2, 0, 99, 50, speed, dir, true, true, -1);
            Assert.All(speed, s => Assert.Equal(Math.Sqrt(2), s, 5));
            Assert.All(dir, d => Assert.Equal(45, d, 4));

            var rose = new Rose(list[1], list[2], new SpeedDirectionSettings { dirUnits = DirectionUnits.Degrees });
            rose.CalculateRose(8, new[] { 1f, 3f }, false);
            Assert.Equal(new[] { 0.5f, 0, 0.5f, 0 }, Enumerable.Range(0, 4).Select(rose.DirectionPortion));
            Assert.Equal(new[] { 0f, 1, 0 }, rose.SpeedPortions(2));
        }

        [Fact]
        public void QuantileIgnoresTheGapAndPalettesRunFromTheirLowToTheirHighEnd()
        {
            Open(Record);
            // Without the gap's five samples the ramp's 0.9 quantile is 89.6, not 89.1.
            Assert.Equal(89.6f, RoseForm.GetQuantile(ChannelList.m_dataFile, 0, 0.9f), 4);

            var legend = new ColorLegend();
            var rgb = (RGBQUAD[])typeof(ColorLegend).GetField("m_paletteRGB", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(legend);
            Func<RGBQUAD, int[]> colour = c => new int[] { c.rgbRed, c.rgbGreen, c.rgbBlue };
            legend.PaletteId = ColorPlotParam.P_GREY;
            Assert.Equal(new[] { 0, 0, 0, 255, 255, 255 }, colour(rgb[0]).Concat(colour(rgb[255])));
            legend.PaletteId = ColorPlotParam.P_JET;
            Assert.Equal(new[] { 0, 0, 128, 128, 0, 0 }, colour(rgb[0]).Concat(colour(rgb[255])));
        }
    }
}
