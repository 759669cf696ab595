/*
 * Describes a Welch layout in one of two ways. In relative mode it is a segment count and an
 * overlap fraction, which turn into an FFT size for the current data length; in fixed mode it is
 * an FFT size and an overlap in samples. The getters compute whichever pair the active mode does
 * not store, and each Set method switches mode while caching the derived values in the other
 * mode's fields. WelchParam produces the sizes actually used, clamped to the minimal FFT length or
 * to the data length, and the Final* properties are counted from it.
 */
using System;
using System.Windows.Forms;

namespace EvneNo
{
    public class WelchParamExt
    {
        private int fftSize;
        private int overlap;
        public int polyfitDegree;
        public WindowingParam winParam;
        private bool useRelativeFFTSize;
        private int numberOfSegments;
        private double dOverlap;
        private int dataLength;

        public WelchParamExt()
        {
            dataLength = -1;
        }

        /// <summary>
        /// A non-positive stored length, including the default −1, falls back to the current
        /// channel range, counted inclusively from Left to Right.
        /// </summary>
        public int DataLength
        {
            get
            {
                if (dataLength <= 0)
                {
                    return ChannelList.Current.Right - ChannelList.Current.Left + 1;
                }
                else
                {
                    return dataLength;
                }
            }
            set
            {
                dataLength = value;
            }
        }

        public int FFTSize
        {
            get
            {
                if (useRelativeFFTSize)
                {
                    // Solves L = n·(size − overlap) + overlap for size, with overlap = d·size,
                    // then floors the result. Example: L = 1000, n = 8 and d = 0.5 give 1000 / 4.5
                    // → 222, and Overlap truncates 222·0.5 to 111.
                    return Convert.ToInt32(Math.Floor(DataLength / (numberOfSegments * (1 - dOverlap) + dOverlap)));
                }
                else
                {
                    return fftSize;
                }
            }
        }

        public int Overlap
        {
            get
            {
                if (useRelativeFFTSize)
                {
                    return (int)(FFTSize * dOverlap);
                }
                else
                {
                    return overlap;
                }
            }
        }

        public int NumberOfSegments
        {
            get
            {
                if (useRelativeFFTSize)
                {
                    return numberOfSegments;
                }
                else
                {
                    // Counts the whole segments that fit with the fixed size and overlap, using
                    // integer division. Example: L = 1000, size 256 and overlap 128 give 872 / 128
                    // = 6.
                    return (DataLength - overlap) / (fftSize - overlap);
                }
            }
        }

        public double DOverlap
        {
            get
            {
                if (useRelativeFFTSize)
                {
                    return dOverlap;
                }
                else
                {
                    return (double)overlap / (double)fftSize;
                }
            }
        }

        public bool UseRelativeFFTSize
        {
            get
            {
                return useRelativeFFTSize;
            }
        }

        public void SetRelativeFFTSize(int numberOfSegments, double dOverlap)
        {
            this.numberOfSegments = numberOfSegments;
            this.dOverlap = dOverlap;
            useRelativeFFTSize = true;
            // The cached fixed-mode values are refreshed only for a positive segment count;
            // otherwise the previous ones stay.
            if (numberOfSegments > 0)
            {
                fftSize = FFTSize;
                overlap = Overlap;
            }
        }

        public void SetFixedFFTSize(int fftSize, int overlap)
        {
            this.fftSize = fftSize;
            this.overlap = overlap;
            useRelativeFFTSize = false;
            // useRelativeFFTSize is cleared first, so these getters use the fixed-mode formulas.
            numberOfSegments = NumberOfSegments;
            dOverlap = DOverlap;
        }

        public WelchParam WelchParam
        {
            get
            {
                WelchParam p = new WelchParam();
                int length = DataLength;
                if (useRelativeFFTSize)
                {
                    // Convert.ToInt32 rounds to the nearest integer, while FFTSize floors, so the
                    // two can differ by one. Example: 1003 / 4.5 ≈ 222.9 gives 223 here but 222
                    // from FFTSize.
                    p.fftSize = Convert.ToInt32(length / (numberOfSegments * (1 - dOverlap) + dOverlap));
                    if (p.fftSize < MainSettings.MinimalFFTLength)
                    {
                        p.fftSize = MainSettings.MinimalFFTLength;
                    }
                    p.overlap = Convert.ToInt32(p.fftSize * dOverlap);
                }
                else
                {
                    // A fixed size longer than the data is cut to the data length with half
                    // overlap, which makes FinalNumberOfSegments equal to one.
                    if (fftSize > length)
                    {
                        p.fftSize = length;
                        p.overlap = length / 2;
                    }
                    else
                    {
                        p.fftSize = fftSize;
                        p.overlap = overlap;
                    }
                }
                p.polyfitDegree = polyfitDegree;
                p.winParam = winParam;
                return p;
            }
        }
        public int FinalRangeLength
        {
            get
            {
                WelchParam p = WelchParam;
                // Gives the samples covered by the final segments. Example: 8 segments of 222 with
                // overlap 111 cover 8·111 + 111 = 999 of 1000 samples.
                return FinalNumberOfSegments * (p.fftSize - p.overlap) + p.overlap;
            }
        }
        public int FinalNumberOfSegments
        {
            get
            {
                WelchParam p = WelchParam;
                return (DataLength - p.overlap) / (p.fftSize - p.overlap);
            }
        }

        /// <summary>
        /// Resets to relative mode with 8 segments and overlap 0.5, a Hamming window with factor
        /// 0.5, and polyfit degree 0. The fixed fields and the stored data length keep their
        /// values.
        /// </summary>
        public void Default()
        {
            winParam.winFactor = 0.5;
            winParam.winType = WindowingParam.Window.Hamming;
            polyfitDegree = 0;
            useRelativeFFTSize = true;
            numberOfSegments = 8;
            dOverlap = 0.5;
        }

    }
}
