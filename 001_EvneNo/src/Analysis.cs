/*
 * Computes summary statistics and a wind rose for data channels. ChannelStatistics reads one
 * channel's samples over the selected range or the whole file into its buffer. It then builds a
 * 100-bucket histogram and uses it to locate six quantiles, which it finds exactly with a
 * quickselect inside the bucket holding each one. It also stamps the times of the first maximum
 * and minimum. Rose reads paired speed and direction samples, counts them into direction-by-speed
 * bins, and reports the share of samples in each direction and the split by speed within a
 * direction.
 */
using System;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Result holder for one Calculate call; stats is indexed 0 average, 1 variance, 2 standard
    /// deviation, 3 asymmetry, 4 excess kurtosis, 5 maximum, 6 minimum, in the same order as
    /// statNames and the properties below.
    /// </summary>
    public class Statistics
    {
        public const int StatisticsCount = 7;
        public const int HistogramLength = 100;
        public const int KCount          = 6;

        public float[] stats;                       // количество величин = StatisticsCount
        public string[] statNames;                  // количество величин = StatisticsCount
        /// <summary>
        /// Only entries 5 and 6 are filled by Calculate, with the time at which the maximum and
        /// minimum first occur.
        /// </summary>
        public string[] statUnits;

        // выборочный коэффициент эксцесса (характеризует округлость вершины графика распределения вероятности)
        // выборочный коэффициент асимметрии (показывает смещение (скошенность, наклон) графика распределения вероятности относительно ее максимума)
        public int[] Histogram;
        /// <summary>
        /// kstats[i] is the quantile at probability ks[i], so the two arrays must stay the same
        /// length, KCount.
        /// </summary>
        public float[] kstats;
        public float[] ks;

        public Statistics()
        {
            Histogram = new int[HistogramLength];   // 100 - количество областей в гистограмме
            stats = new float[StatisticsCount];
            statNames = new string[] { "Среднее = ", "Дисперсия = ", "Ср.кв.откл = ", "Ассиметрия = ", "Эксцесс = ", "Максимум = ", "Минимум = " };
            statUnits = new string[StatisticsCount];
            kstats = new float[KCount];
            ks = new float[] { 0.001f, 0.01f, 0.05f, 0.95f, 0.99f, 0.999f };
        }

        public float Max
        {
            get { return stats[5]; }
            set { stats[5] = value; }
        }
        public float Min
        {
            get { return stats[6]; }
            set { stats[6] = value; }
        }
        public float Average
        {
            get { return stats[0]; }
            set { stats[0] = value; }
        }
        public float Variance
        {
            get { return stats[1]; }
            set { stats[1] = value; }
        }
        public float StdDev
        {
            get { return stats[2]; }
            set { stats[2] = value; }
        }
        public float Asymmetry
        {
            get { return stats[3]; }
            set { stats[3] = value; }
        }
        public float ExcessKurtosis
        {
            get { return stats[4]; }
            set { stats[4] = value; }
        }
        /// <summary>
        /// Builds the label from the probability, for example 0.05 gives "0.05-квантиль = " under
        /// the current culture's number format.
        /// </summary>
        public string KStatName(int i)
        {
            return ks[i].ToString() + "-квантиль = ";
        }
    }

    public class ChannelStatistics : ChannelBuffer
    {
        public ChannelStatistics(Channel c) : base(c, OneDBuffer.Types.Main)
        {
        }

        // Count statistics without Memory Opertions ()
        public Statistics Calculate(bool selectedRangeOnly)
        {
            int DataLength, A, B;
            if (selectedRangeOnly)
            {
                DataLength = m_channel.RangeLength;
                A = m_channel.Left;
                B = m_channel.Right;
            }
            else
            {
                DataLength = ChannelList.m_header.npoints;
                A = 0;
                B = DataLength - 1;
            }
            Init(DataLength, DataLength);

            Statistics S = new Statistics();
            // The histogram below relies on S.Max and S.Min being set right after this call, which
            // receives S.stats together with the sample buffer m_v.
            DataFile.GetPoints(ChannelList.m_dataFile, m_channel.id, false, false, A, B, DataLength, m_v, null, S.stats, -1);

            int idxAtMax = -1, idxAtMin = -1;

            // Example: Min 0 and Max 10 give width 0.1, so 3.05 goes to bucket 30; Max itself
            // would compute to 100, past the end, which is why maximum samples go straight to
            // bucket 99.
            float width = (S.Max - S.Min) / Statistics.HistogramLength;
            for (int i = 0; i < DataLength; i++)
            {
                if (m_v[i] == S.Max)
                {
                    S.Histogram[99]++;
                    if (idxAtMax == -1)
                        idxAtMax = i;
                }
                else
                {
                    int bucket = (int)((m_v[i] - S.Min) / width);
                    S.Histogram[bucket]++;
                    // The minimum is only searched in the else branch, so on a range with Max
                    // equal to Min it stays -1 and is set just below.
                    if (idxAtMin == -1 && m_v[i] == S.Min)
                        idxAtMin = i;
                }
            }
            // A flat range has every sample at Max, so its first minimum is its first maximum.
            if (idxAtMin == -1)
                idxAtMin = idxAtMax;

            int[] buckets = new int[Statistics.KCount];
            int[] cumulativeCounts = new int[Statistics.HistogramLength];
            int ki = 0;
            int kSum = 0;
            // Running cumulative count over buckets: buckets[ki] becomes the first bucket whose
            // cumulative count exceeds the zero-based rank (int)(DataLength * ks[ki]), so the
            // sample of that rank lies in it. Several quantiles may land in the same bucket,
            // hence the while loop.
            for (int bi = 0; bi < Statistics.HistogramLength; bi++)
            {
                kSum += S.Histogram[bi];
                // Example: with 1000 samples and ks 0.05 the rank is 50; if buckets 0..3 hold 40
                // samples and bucket 4 holds 20, the cumulative 60 first exceeds 50 at bucket 4.
                while (ki < Statistics.KCount && kSum > (int)(DataLength * S.ks[ki]))
                    buckets[ki++] = bi;

                // Once every quantile has a bucket, later cumulative counts are never read, so
                // cumulativeCounts stays zero past this point.
                if (ki == Statistics.KCount)
                    break;

                // cumulativeCounts[bi] holds the count of samples in buckets 0..bi, used to turn a
                // global rank into a rank inside one bucket.
                cumulativeCounts[bi] = kSum;
            }

            float[][] kSamples = new float[Statistics.KCount][];
            int[] ksCounters = new int[Statistics.KCount];
            for (int ki2 = 0; ki2 < Statistics.KCount; ki2++)
            {
                // Each quantile gets its own array even when two share a bucket, because Select
                // reorders the array it works on.
                kSamples[ki2] = new float[S.Histogram[buckets[ki2]]];
            }
            for (int i = 0; i < DataLength; i++)
            {
                // The bucket is computed exactly as in the histogram pass, including the
                // maximum-to-99 rule, so each array is filled to exactly its bucket's count.
                int bucket = (int)((m_v[i] - S.Min) / width);
                if (m_v[i] == S.Max)
                    bucket = 99;

                for (int ki3 = 0; ki3 < Statistics.KCount; ki3++)
                {
                    if (bucket == buckets[ki3])
                    {
                        kSamples[ki3][ksCounters[ki3]++] = m_v[i];
                    }
                }
            }
            for (int ki4 = 0; ki4 < Statistics.KCount; ki4++)
            {
                int bi4 = buckets[ki4];
                // cumulativeCounts was written for every bucket before the one where the loop
                // broke, so bi4 - 1 always reads a filled entry.
                int countBefore = bi4 == 0 ? 0 : cumulativeCounts[bi4 - 1];
                int k = (int)(DataLength * S.ks[ki4]);
                // Continuing the example, countBefore is 40 and the local rank is 10, so the
                // result is the eleventh smallest of the 20 samples in bucket 4.
                S.kstats[ki4] = FindKSmallest(kSamples[ki4], k - countBefore);
            }

            // Converts buffer positions to file sample indices; with freq 100, index 250 becomes
            // 2.5 seconds after ChannelList.Beginning.
            idxAtMax += A;
            idxAtMin += A;
            DateTime timeAtMax = ChannelList.Beginning.AddSeconds((double)idxAtMax / ChannelList.m_header.freq);
            DateTime timeAtMin = ChannelList.Beginning.AddSeconds((double)idxAtMin / ChannelList.m_header.freq);

            S.statUnits[5] = " " + timeAtMax.ToString();
            S.statUnits[6] = " " + timeAtMin.ToString();

            return S;
        }

        private float FindKSmallest(float[] vs, int k)
        {
            return this.Select(vs, 0, vs.Length - 1, k);
        }

        /// <summary>
        /// Quickselect on array[left..right] with k as an absolute index: after partitioning around
        /// the value currently at k, it returns if that value landed at k, else recurses into the
        /// side that contains k.
        /// </summary>
        private float Select(float[] array, int left, int right, int k)
        {
            if (left == right)
                return array[left];
            int pivot = this.Partition(array, left, right, k);
            if (k == pivot)
                return array[k];
            if (k < pivot)
                return this.Select(array, left, pivot - 1, k);

            return this.Select(array, pivot + 1, right, k);
        }

        /// <summary>
        /// Lomuto partition: moves the value at the pivot index to the end, shifts every smaller
        /// value to the front, then places the pivot at temp, so all values left of the returned
        /// index are smaller than it.
        /// </summary>
        private int Partition(float[] array, int left, int right, int pivot)
        {
            float val = array[pivot];
            Swap(array, pivot, right);

            int temp = left;
            for (int i = left; i < right; i++)
                if (array[i] < val)
                {
                    Swap(array, temp, i); temp++;
                }
            Swap(array, right, temp);
            return temp;
        }

        private void Swap(float[] array, int i1, int i2)
        {
            float temp = array[i1];
            array[i1] = array[i2];
            array[i2] = temp;
        }
    }

    /// <summary>
    /// Wind rose counts; rose[d, s] is the number of samples in direction bin d and speed bin s,
    /// and np is the total used to turn counts into fractions.
    /// </summary>
    class Rose
    {
        private int speedBinsNumber;
        private Channel speedChannel;
        private Channel dirChannel;
        private SpeedDirectionSettings settings;
        int[,] rose;
        int np;
        float[] dirPortions;

        public Rose(Channel speedChannel, Channel dirChannel, SpeedDirectionSettings settings)
        {
            this.speedChannel = speedChannel;
            this.dirChannel = dirChannel;
            // Works on its own Clone of the settings rather than the caller's object.
            this.settings = (SpeedDirectionSettings)settings.Clone();
        }

        public void CalculateRose(int directionBinsNumber, float[] speedBins, bool selectedFragment)
        {
            // input data 
            int A = ChannelList.Current.Left;
            int B = ChannelList.Current.Right;
            // A one-point selection (Left equal to Right) is treated like no selection and the
            // whole channel is used.
            if (!selectedFragment || A == B)
            {
                A = 0; B = ChannelList.Current.DataLength - 1;
            }
            int dataLength = B - A + 1;
            ChannelBuffer sbuffer = new ChannelBuffer(speedChannel, OneDBuffer.Types.Main);
            ChannelBuffer dbuffer = new ChannelBuffer(dirChannel, OneDBuffer.Types.Main);
            sbuffer.Init(dataLength, dataLength);
            dbuffer.Init(dataLength, dataLength);
            int missingDataMaskTo = -1; // if !=-1, identifies the masking channel to be used
            // The speed channel's missing-data mask takes precedence; the direction channel's is
            // used only when speed has none.
            if (speedChannel.missingDataMaskChannel != null)
                missingDataMaskTo = speedChannel.missingDataMaskChannel.id;
            else if (dirChannel.missingDataMaskChannel != null)
                missingDataMaskTo = dirChannel.missingDataMaskChannel.id;

            DataFile.GetSpeedDirectionPoints(ChannelList.m_dataFile, speedChannel.id, dirChannel.id, A, B, dataLength, sbuffer.m_v, dbuffer.m_v,
                true, settings.dirUnits == DirectionUnits.Degrees, missingDataMaskTo);

            // Values in any unit other than Degrees are taken as radians here and converted to
            // degrees.
            if (settings.dirUnits != DirectionUnits.Degrees)
            {
                // Any unit other than Degrees is divided by pi/180, so pi/2 becomes 90.
                float degree = (float)(Math.PI / 180.0);
                for (int i = 0; i < dataLength; ++i)
                    dbuffer.m_v[i] /= degree;
            }

            float dirBinSize = 360.0f / directionBinsNumber;
            float dirBinHalfSize = -dirBinSize / 2;
            // speedBins are upper limits, plus one open bin above the last limit; with limits {2,
            // 5}, speed 4 goes to bin 1 and 7 to bin 2.
            speedBinsNumber = speedBins.Length + 1;
            rose = new int[directionBinsNumber, speedBinsNumber];

            for (int i = 0; i < dataLength; i++)
            {
                float s = sbuffer.m_v[i];
                float d = dbuffer.m_v[i];

                int speedIdx = speedBinsNumber - 1;
                for (int isp = 0; isp < speedBinsNumber - 1; isp++)
                    if (s <= speedBins[isp])
                    {
                        speedIdx = isp;
                        break;
                    }

                // dirBinHalfSize is negative, so this adds half a bin to centre bin 0 on north:
                // with 8 bins of 45 degrees, 350 becomes 372.5, wraps to 12.5 and lands in bin 0,
                // while 30 becomes 52.5 in bin 1.
                d -= dirBinHalfSize;
                for (; d < 0; d += 360) { }
                for (; d >= 360; d -= 360) { }

                int dirIdx = (int)(d / dirBinSize);
                rose[dirIdx, speedIdx]++;
            }

            np = dataLength;
            dirPortions = new float[directionBinsNumber];
            for (int i = 0; i < directionBinsNumber; i++)
            {
                int sum = 0;
                for (int j = 0; j < speedBinsNumber; j++)
                    sum += rose[i, j];
                // Fraction of all samples in the direction bin; all direction portions together
                // sum to one.
                dirPortions[i] = (float)sum / np;
            }
        }

        public float DirectionPortion(int iDirBin){
            return dirPortions[iDirBin];
    }

        /// <summary>
        /// Splits one direction bin by speed as fractions of that bin's own total rather than of
        /// all samples.
        /// </summary>
        public float[] SpeedPortions(int iDirBin)
        {
            int sum = 0;
            for (int i = 0; i < speedBinsNumber; i++)
                sum += rose[iDirBin, i];
            float[] portions = new float[speedBinsNumber];
            for (int i = 0; i < speedBinsNumber; i++)
                portions[i] = (float)(rose[iDirBin, i]) / sum;
            return portions;
        }

}
}
