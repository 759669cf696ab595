/*
 * Computes zero-down-crossing wave statistics for one channel. Calculate reads the samples of the
 * whole record or of the selected range and splits them into waves between successive steps from
 * non-negative to negative. For each wave it records the height and an interpolated period. It
 * then fills heightStats and periodStats, whose slots the named properties map to and whose labels
 * sit at the same index in the name arrays, and builds Sturges histograms of heights and periods.
 * After a call the waves list is left sorted by period.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvneNo
{
    class WaveStatistics
    {
        public const int MaxHistogramLength = 50;

        Channel channel;

        public List<Wave> waves;

        /// <summary>
        /// These labels line up by index with heightStats, and periodStatNames with periodStats.
        /// The properties below read and write those fixed slots, and WavesCount stores the count
        /// as a float in slot 0.
        /// </summary>
        public readonly string[] heightStatNames = new string[]
        {
            "Число целых волн", "Максимальная высота", "Минимальная высота", "Средняя высота 1/3 высоких волн", "Средняя высота всех волн"
        };

        public readonly string[] periodStatNames = new string[]
        {
            "Максимальный период", "Минимальный период", "Период самой высокой волны", "Средний период 1/3 самых высоких волн", "Средний период 1/3 самых длинных волн", "Средний период всех волн"
        };

        public float[] heightStats;
        public float[] periodStats;

        public int[] HeightHist;
        public int[] PeriodHist;

        public WaveStatistics(Channel c)
        {
            channel = c;
            waves = new List<Wave>();
            heightStats = new float[heightStatNames.Length];
            periodStats = new float[periodStatNames.Length];
        }

        public int WavesCount { get { return (int)heightStats[0]; } set { heightStats[0] = value; } }
        public float MaxWave { get { return heightStats[1]; } set { heightStats[1] = value; } }
        public float MinWave { get { return heightStats[2]; } set { heightStats[2] = value; } }
        public float H1_3 { get { return heightStats[3]; } set { heightStats[3] = value; } }
        public float AverageWaveHeight { get { return heightStats[4]; } set { heightStats[4] = value; } }

        public float MaxPeriod { get { return periodStats[0]; } set { periodStats[0] = value; } }
        public float MinPeriod { get { return periodStats[1]; } set { periodStats[1] = value; } }
        public float MaxWavePeriod { get { return periodStats[2]; } set { periodStats[2] = value; } }
        public float TH1_3 { get { return periodStats[3]; } set { periodStats[3] = value; } }
        public float T1_3 { get { return periodStats[4]; } set { periodStats[4] = value; } }
        public float AveragePeriod { get { return periodStats[5]; } set { periodStats[5] = value; } }

        public void Calculate(bool selectedRangeOnly)
        {
            int n, left, right;

            if (selectedRangeOnly)
            {
                n = channel.RangeLength;
                left = channel.Left;
                right = channel.Right;
            }
            else
            {
                n = ChannelList.m_header.npoints;
                left = 0;
                right = n - 1;
            }

            float[] data = new float[n];

            DataFile.GetPoints(channel.id, left, right, n, data, null, -1);

            waves.Clear();

            int i = 1;
            // Finds the first down-crossing; samples before it belong to no wave. If there is
            // none, i stops at n - 1, the wave loop never runs and m ends up 0.
            for (; i < n - 1; i++)
                if (data[i - 1] >= 0 && data[i] < 0)
                    break;
            int j = 0; //wave length
            float min = data[i];
            float max = 0;
            float freq = (float)ChannelList.m_header.freq;
            // Linear interpolation of the crossing: data[i-1] = 1 and data[i] = -3 put it a
            // quarter step after i - 1, leaving 0.75 of a step to sample i.
            float completedWaveLength = -data[i] / (data[i - 1] - data[i]);
            i++;
            // Stops at n - 2 because data[i + 1] is read; samples after the last down-crossing
            // form no wave.
            for (; i < n - 1; i++)
            {
                j++;
                // min and max restart at 0 for each wave, so the trough follows only negative
                // samples and the crest only non-negative ones.
                if (data[i] < 0 && min > data[i])
                    min = data[i];
                if (data[i] >= 0)
                {
                    if (max < data[i])
                        max = data[i];
                    if (data[i + 1] < 0)
                    {
                        float nextFraction = data[i] / (data[i] - data[i + 1]);
                        // The period adds the fraction before the start sample, j whole steps and
                        // the fraction up to the next crossing: 0.75 + 8 + 0.5 = 9.25 samples at
                        // freq 10 gives 0.925.
                        Wave newWave = new Wave() { Height = max - min, Period = (j + completedWaveLength + nextFraction) / freq };
                        waves.Add(newWave);
                        completedWaveLength = 1 - nextFraction;
                        // That fraction reaches sample i + 1, so the next wave's whole steps count
                        // from there.
                        j = -1;
                        min = 0;
                        max = 0;
                    }
                }
            }

            //Сортируем волны по высоте
            waves.Sort(new Comparison<Wave>(Wave.HeightComparison));
            int m = WavesCount = waves.Count;
            // With no waves, every statistic is zeroed and both histograms are empty.
            if (m == 0)
            {
                for (int z = 0; z < heightStats.Length; z++)
                    heightStats[z] = 0;
                for (int z = 0; z < periodStats.Length; z++)
                    periodStats[z] = 0;
                HeightHist = new int[0];
                PeriodHist = new int[0];
                return;
            }
            // MaxWave and MinWave take the ends of the height-sorted list, relying on that sort
            // being ascending.
            MaxWave = waves[m - 1].Height;
            MinWave = waves[0].Height;
            MaxWavePeriod = waves[m - 1].Period;
            int third = m / 3;
            double sum = 0;
            double periodSum = 0;
            for (int k = m - third; k < m; k++)
            {
                sum += waves[k].Height;
                periodSum += waves[k].Period;
            }
            double m3 = m / 3.0;
            // Mean of the highest m/3 waves, with a fractional weight for the boundary wave. For m
            // = 10, third = 3 and m3 = 3.33, so the top three heights plus a third of waves[6] are
            // divided by 3.33. For m = 2 the result is just the highest wave.
            H1_3 = (float)((sum + waves[m - third - 1].Height * (m3 - third)) / m3);
            // Uses the periods of those same highest waves, so it must be taken before the list is
            // re-sorted by period.
            TH1_3 = (float)((periodSum + waves[m - third - 1].Period * (m3 - third)) / m3);

            // sum already holds the top third, so adding the rest gives the total of all m
            // heights.
            for (int k = 0; k < m - third; k++)
            {
                sum += waves[k].Height;
            }

            AverageWaveHeight = (float)(sum / m);

            float histStep;
            int histLength;
            float histMin = waves[0].Height;
            SturgesHistogram(histMin, MaxWave, m, out histStep, out histLength);
            HeightHist = new int[histLength];
            for (int k = 0; k < m; k++)
            {
                // The maximum gives an index of histLength, or just under it through rounding, so
                // the clamp keeps it in the last bin.
                int l = (int)((waves[k].Height - histMin) / histStep);
                l = Math.Min(l, histLength - 1);
                HeightHist[l]++;
            }

            //Вычисляем среднюю длину для первой трети и период, вычислять его лучше после сортировки по длине, т.к. есть совпадения по длине, но не по номеру.
            waves.Sort(new Comparison<Wave>(Wave.PeriodComparison));
            periodSum = 0;
            for (int k = m - third; k < m; k++)
            {
                periodSum += waves[k].Period;
            }
            T1_3 = (float)((periodSum + waves[m - third - 1].Period * (m3 - third)) / m3);

            for (int k = 0; k < m - third; k++)
            {
                periodSum += waves[k].Period;
            }

            AveragePeriod = (float)(periodSum / m);

            MaxPeriod = waves[m - 1].Period;
            MinPeriod = waves[0].Period;

            float histMin2 = waves[0].Period;
            SturgesHistogram(histMin2, MaxPeriod, m, out histStep, out histLength);
            PeriodHist = new int[histLength];
            for (int k = 0; k < m; k++)
            {
                int l = (int)((waves[k].Period - histMin2) / histStep);
                l = Math.Min(l, histLength - 1);
                PeriodHist[l]++;
            }
        }

        static void SturgesHistogram(float min, float max, int n, out float histStep, out int histLength)
        {
            // Sturges rule: floor(log2 n) + 1 bins, capped at 50, so 100 waves give 7 bins. A zero
            // range gets step 1, which puts every value in bin 0.
            histLength = (int)Math.Log(n, 2) + 1;
            if (histLength > MaxHistogramLength)
                histLength = MaxHistogramLength;

            histStep = (max - min) / histLength;
            if (histStep == 0)
                histStep = 1;
        }

        static void FreedmanDiaconisHistogram(float min, float max, float Q1, float Q3, int n, out float histStep, out int histLength)
        {
            // Bin width is 2 * (Q3 - Q1) / cbrt(n). The bin count is then capped and the step
            // recomputed so the bins exactly span min to max.
            histStep = FreedmanDiaconisBinSize(Q1, Q3, n);
            if (histStep == 0)
                histStep = 1;
            histLength = (int)((max - min) / histStep) + 1;
            if (histLength > MaxHistogramLength)
                histLength = MaxHistogramLength;
            histStep = (max - min) / histLength;
        }

        static float FreedmanDiaconisBinSize(float Q1, float Q3, int n)
        {
            return (float)((Q3 - Q1) * 2 / Math.Pow(n, 1.0 / 3));
        }
    }
}
