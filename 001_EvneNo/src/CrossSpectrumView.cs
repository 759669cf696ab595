/*
 * Plots a cross-spectral quantity of two channels against frequency, chosen by the display mode
 * (coherency, phase, module, filter AFC or others). The points come from native calls that use
 * either the periodogram or Welch's method. The constructor stores the settings and the displayed
 * frequency bounds, sizes the buffers and then calls Recalculate. Recalculate rebuilds the wavelet
 * reconstruction of both channels when a reconstruction buffer exists, then refreshes the buffers;
 * UpdateChannelView fills each one. The displayed range is kept as two frequency fractions, so
 * FragmentLeft and FragmentRight are recomputed from them whenever DataLength changes with the
 * method or the channel range.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace EvneNo
{
    class CrossSpectrumView : DoubleChannelView
    {
        int m_fragmentLength;
        /// <summary>
        /// Lower displayed frequency as a fraction of the sampling rate: FragmentLeft gives bin
        /// round(m_leftFreq * DataLength * 2), so 0.5 lands just past the last bin.
        /// </summary>
        double m_leftFreq;
        /// <summary>
        /// Upper displayed frequency in the same units as m_leftFreq; FragmentRight clamps the bin
        /// it yields.
        /// </summary>
        double m_rightFreq;

        CrossSpectrumViewSettings m_param;

        /// <summary>
        /// Flat line at SignificantLevel(). It is drawn through m_confIntViewList only in coherency
        /// mode with showSignificantLevel set.
        /// </summary>
        OneDBuffer m_significanceLevelView;

        /// <summary>
        /// Native periodogram routine. It fills n points for spectrum bins
        /// spectrumLeft..spectrumRight of samples channelLeft..channelRight into buffer1 alone, or
        /// into buffer1 and buffer2 as max and min. rec selects the wavelet reconstruction, and
        /// GetChannelScale reads min and max back from dp afterwards.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]        
        protected static extern bool GetCrossSpectrumPoints(IntPtr dataFile,
            int c1, int c2, bool rec,
            int channelLeft, int channelRight,
            int spectrumLeft, int spectrumRight, int n,
            [In, Out] float[] buffer1, [In, Out] float[] buffer2,
            ref PeriodogramParam pp, ref CrossSpectrumDisplayParam dp);

        /// <summary>
        /// Native Welch routine with the same buffer contract as GetCrossSpectrumPoints but no
        /// reconstruction flag.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern bool GetWelchCrossSpectrumPoints(IntPtr dataFile,
            int c1, int c2,
            int channelLeft, int channelRight,
            int spectrumLeft, int spectrumRight, int n,
            [In, Out] float[] buffer1, [In, Out] float[] buffer2,
            ref WelchParam wp, ref CrossSpectrumDisplayParam dp);

        public CrossSpectrumView(Channel c1, Channel c2, CrossSpectrumViewSettings viewSettings)
            : base(c1, c2, viewSettings, ContentType.CrossSpectrum)
        {
            m_param = viewSettings;
            Text = c1.Name + " - " + c2.Name;
            m_fragmentLength = DataLength;
            m_leftFreq = viewSettings.lowDisplayedFrequency;
            m_rightFreq = viewSettings.highDisplayedFrequency;
            // Created in every case, so the Parameters setter can add the level line to
            // m_confIntViewList later without creating it.
            m_significanceLevelView = new OneDBuffer();
            if (m_param.showSignificantLevel && m_param.displayParam.displayMode == CrossSpectrumDisplayParam.DisplayMode.Coherency)
                m_confIntViewList.Add(m_significanceLevelView);

            // Set before InitDataBuffers and Recalculate so that both run on the fields assigned
            // above.
            m_initialized = true;

            // Buffers are sized before Recalculate fills them.
            InitDataBuffers();
            Recalculate();
        }

        public CrossSpectrumViewSettings Parameters
        {
            get { return m_param; }
            set
            {
                // The level line is shown only for coherency mode. It is removed whenever
                // showSignificantLevel is off or the mode is another.
                bool level = value.showSignificantLevel && value.displayParam.displayMode == CrossSpectrumDisplayParam.DisplayMode.Coherency;
                // The count tests stop the level buffer being added a second time, or removed when
                // absent, across repeated sets.
                if (level && m_confIntViewList.Count == 0)
                    m_confIntViewList.Add(m_significanceLevelView);

                if (!level && m_confIntViewList.Count > 0)
                    m_confIntViewList.Remove(m_significanceLevelView);

                // m_param must be replaced before UpdateBuffers, since UpdateChannelView reads the
                // method and display mode from it. InitDataBuffers is not called here, so buffer
                // sizes stay as they were.
                m_param = value;
                UpdateBuffers();
                Redraw();
            }
        }

        public string LegendInfo
        {
            get
            {
                string res;
                // Welch text gives segment length (fftSize), overlap and segment count. It also
                // gives the analysed length in samples, and that length divided by the sampling
                // frequency, formatted as an argument.
                if (m_param.useWelch)
                {
                    WelchParam wp = m_param.welchParam.WelchParam;
                    int length = m_param.welchParam.FinalRangeLength;
                    int numOfSegments = m_param.welchParam.FinalNumberOfSegments;
                    res = "Метод Уэлча. Длина сегмента = " + wp.fftSize.ToString() + ". Наложение = " + wp.overlap.ToString() + ". Количество сегментов = " + numOfSegments.ToString() + ".";
                    res += "\nДлина анализируемого фрагмента = " + length.ToString() + " (" + MainSettings.Current.FormatArgument(length / ChannelList.m_header.freq) + ").";
                }
                else
                {
                    res = "Периодограммный метод. Ширина сглаживающего окна = " + m_param.periodogramParam.smoothingWindow.ToString();
                }
                return res;
            }
        }

        public bool FullRange
        {
            // True when the fragment spans every bin, from 0 to DataLength-1; GetChannelScale then
            // takes its limits from the buffers themselves.
            get { return FragmentLeft == 0 && FragmentRight == DataLength - 1; }
        }

        /// <summary>
        /// Длина данных на графике
        /// </summary>
        public override int DataLength
        {
            get
            {
                // One bin per frequency up to Nyquist. A Welch fftSize of 1024 gives 513 bins, and
                // a channel range of 0..999 without Welch gives 1000/2+1 = 501.
                if (m_param.useWelch)
                    return m_param.welchParam.WelchParam.fftSize / 2 + 1;
                return (ChannelRight - ChannelLeft + 1) / 2 + 1;
            }
        }

        public override int FragmentLeft
        {
            // With m_leftFreq 0.1 and 501 bins, 0.1*501*2 = 100.2, which rounds to bin 100. The
            // setter inverts this: 100/501/2 ≈ 0.0998.
            get { return (int)Math.Round(m_leftFreq * DataLength * 2); }
            set { m_leftFreq = (double)value / DataLength / 2.0; }
        }
        public override int FragmentRight
        {
            get
            {
                // m_rightFreq 0.5 with 501 bins gives 501, which is clamped to the last bin, 500.
                int fr = (int)Math.Round(m_rightFreq * DataLength * 2);
                if (fr >= DataLength) fr = DataLength - 1;
                return fr;
            }
            set { m_rightFreq = (double)value / DataLength / 2.0; }
        }

        public override bool NoInterpolation
        {
            get
            {
                // With a log x axis interpolation is reported as on. A value set meanwhile is only
                // stored in m_noInterpolation, and the base setter is bypassed.
                return m_param.displayParam.xlog ? false : base.NoInterpolation;
            }
            set
            {
                if (m_param.displayParam.xlog)
                    m_noInterpolation = value;
                else
                    base.NoInterpolation = value;
            }
        }

        public override NeatScale OXScale
        {
            get
            {
                NeatScale scale;
                // Both scales span the frequencies under the first and last plot pixels; log x
                // uses a base-10 logarithmic scale.
                if (m_param.displayParam.xlog)
                {
                    scale = new NeatLogScale(10);
                    scale.Create(XValue(0), XValue(PlotRectangle.Width - 1), false);
                }
                else
                {
                    scale = new NeatScale();
                    scale.Create(XValue(0), XValue(PlotRectangle.Width - 1), false);
                }
                return scale;
            }
        }

        public override NeatScale OYScale
        {
            get
            {
                NeatScale scale = new NeatScale();
                // A flat range is widened by one on each side before the scale is built, so 0..0
                // becomes -1..1; the getter changes m_min and m_max themselves.
                if (m_min == m_max)
                {
                    m_min--;
                    m_max++; 
                }
                scale.Create(m_min, m_max, true);
                return scale;
            }
        }

        public override string OYText
        {
            get
            {
                return m_channel1.Name + "-" + m_channel2.Name;
            }
        }

        public override string OXText
        {
            get { return "Частота (" + MainSettings.Current.FrequencyString + ")"; }
        }

        protected override void InitDataBuffers()
        {
            foreach (ChannelBuffer b in m_viewList)
                b.m_bufferUse = m_param.displayParam.xlog ? OneDBuffer.BufferUse.AlwaysTwo : OneDBuffer.BufferUse.OneOrTwo;

            if (m_param.showSignificantLevel)
            {
                int width = PlotRectangle.Width;
                // Sized to the plot width here. UpdateChannelView sizes it again to each buffer's
                // point count.
                m_significanceLevelView.Init(width, width);
            }
            base.InitDataBuffers();
        }

        protected override void Recalculate()
        {
            // Does nothing before the channels are set or after the control is disposed.
            if (m_channel1 == null || this.IsDisposed)
                return;

            if (m_recView != null)
            {
                // Reconstruction is switched on for both channels. Both are reconstructed over the
                // current channel range with channel 1's S1 and S2, so they share scales.
                m_channel1.rec.ReconstructionEnabled = true;
                m_channel2.rec.ReconstructionEnabled = true;
                ReconstructionParam rec = m_channel1.rec;
                DataFile.Reconstruct(ChannelID1, ChannelLeft, ChannelRight, rec.S1, rec.S2);
                DataFile.Reconstruct(ChannelID2, ChannelLeft, ChannelRight, rec.S1, rec.S2);
            }

            UpdateBuffers();
        }


        protected override void UpdateChannelView(ChannelBuffer view)
        {
            if (this.IsDisposed)
                return;

            // Wavelet reconstruction buffers ask the native side for the reconstructed signal;
            // Welch mode returns at once for them and leaves them unfilled.
            bool rec = view.m_type == OneDBuffer.Types.WaveletReconstruction;
            int npoints = view.Length;

            if (m_param.useWelch)
            {
                if (rec)
                    return;
                WelchParam wp = m_param.welchParam.WelchParam;
                // A buffer with m_v takes one value per point; otherwise the native call fills
                // m_vmax and m_vmin.
                if (view.m_v != null)
                {
                    // displayParam is passed by reference from the settings object itself, so
                    // anything the native side writes into it stays in m_param.
                    GetWelchCrossSpectrumPoints(ChannelList.m_dataFile, ChannelID1, ChannelID2,
                        ChannelLeft, ChannelRight,
                        FragmentLeft, FragmentRight,
                        npoints, view.m_v, null,
                        ref wp, ref m_param.displayParam);

                }
                else
                {
                    GetWelchCrossSpectrumPoints(ChannelList.m_dataFile, ChannelID1, ChannelID2,
                        ChannelLeft, ChannelRight,
                        FragmentLeft, FragmentRight,
                        npoints, view.m_vmax, view.m_vmin,
                        ref wp, ref m_param.displayParam);

                }
            }
            else
            {
                if (view.m_v != null)
                {
                    GetCrossSpectrumPoints(ChannelList.m_dataFile, ChannelID1, ChannelID2, rec,
                        ChannelLeft, ChannelRight,
                        FragmentLeft, FragmentRight,
                        npoints, view.m_v, null,
                        ref m_param.periodogramParam, ref m_param.displayParam);
                }
                else
                {
                    GetCrossSpectrumPoints(ChannelList.m_dataFile, ChannelID1, ChannelID2, rec,
                        ChannelLeft, ChannelRight,
                        FragmentLeft, FragmentRight,
                        npoints, view.m_vmax, view.m_vmin,
                        ref m_param.periodogramParam, ref m_param.displayParam);


                }

            }

            // The level line is refilled at the point count of the buffer just updated, each time
            // any buffer is refreshed.
            if (m_param.showSignificantLevel && m_param.displayParam.displayMode == CrossSpectrumDisplayParam.DisplayMode.Coherency)
            {
                float level = (float)m_param.SignificantLevel();
                m_significanceLevelView.Init(npoints, npoints);
                for (int i = 0; i < npoints; i++)
                {
                    m_significanceLevelView.m_v[i] = level;
                }
            }
        }

        protected override void UpdateScale()
        {
            base.UpdateScale();
            // Fixed ranges: coherency 0..1, phase -π..π, module and filter AFC start at 0 but keep
            // the maximum from base.UpdateScale.
            if (m_param.displayParam.displayMode == CrossSpectrumDisplayParam.DisplayMode.Coherency)
            {
                m_max = 1;
                m_min = 0;
            }
            else if (m_param.displayParam.displayMode == CrossSpectrumDisplayParam.DisplayMode.Phase)
            {
                m_min = -(float)Math.PI;
                m_max = (float)Math.PI;
            }
            else if (m_param.displayParam.displayMode == CrossSpectrumDisplayParam.DisplayMode.FilterAFC ||
                m_param.displayParam.displayMode == CrossSpectrumDisplayParam.DisplayMode.Module)
            {
                m_min = 0;
            }
        }

        protected override string GetToolTipInfo(int x)
        {
            MainSettings s = MainSettings.Current;
            int i = x - PlotRectangle.Left;
            // The plot column is taken relative to the plot's left edge and mapped to a frequency.
            // Period P is 1/F, which at the zero-frequency bin evaluates to double infinity.
            double freq = XValue(i);
            string res = "F = " + NeatValue.Round(freq, 2).ToString(MainSettings.m_nfi) + " " + s.FrequencyString +
                "\nP = ";
            if (s.ArgumentType == MainSettings.ArgumentTypes.StandardTime)
                res += s.FormatSeconds(NeatValue.Round(1 / freq, 3), false) + "\n";
            else
                res += NeatValue.Round(1 / freq, 3) + " " + s.ArgumentString + "\n";
            // Y is read from the first buffer; Yw, from the reconstruction buffer, is appended
            // when one exists.
            double v = NeatValue.Round(Value(i, m_viewList[0]), 3);
            res += "Y = " + v.ToString();
            if (m_recView != null)
            {
                v = NeatValue.Round(Value(i, m_recView), 3);
                res += "Yw = " + v.ToString();
            }
            return res;
        }
       
        /// <summary>
        /// The selected bins are handed to the parent ViewForm rather than applied here.
        /// </summary>
        protected override void OnSelection(int newLeft, int newRight)
        {
            (Parent as ViewForm).SetFragmentRange(newLeft, newRight);
        }

        protected override void GetChannelScale()
        {
            m_channelMax = float.MinValue;
            m_channelMin = float.MaxValue;
            // Full range: limits are the extremes of all buffers' Max and Min.
            if (FullRange)
            {
                foreach (ChannelBuffer b in m_viewList)
                {
                    float max = b.Max;
                    float min = b.Min;
                    if (max > m_channelMax) m_channelMax = max;
                    if (m_channelMin > min) m_channelMin = min;
                }
            }
            else
            {
                // For a partial fragment the full-range spectrum is computed only for the min/max
                // it leaves in the copy of displayParam, and the points array itself is
                // discarded. Linear x is forced on the copy so the caller's log setting stays
                // untouched.
                float[] points = new float[DataLength];
                CrossSpectrumDisplayParam dp = m_param.displayParam;
                dp.xlog = false;
                // Periodogram routine over all samples of the file and all bins, whatever useWelch
                // is, with no reconstruction.
                GetCrossSpectrumPoints(ChannelList.m_dataFile, ChannelID1, ChannelID2, false,
                    0, ChannelList.m_header.npoints - 1,
                    0, DataLength - 1, DataLength,
                    points, null,
                    ref m_param.periodogramParam, ref dp);
                m_channelMin = dp.min;
                m_channelMax = dp.max;
            }
        }

        protected override float XIndex(int plotIndex)
        {
            if (m_param.displayParam.xlog)
            {
                // Log x maps plot pixels geometrically between bins FragmentLeft+1 and
                // FragmentRight+1, avoiding bin 0. With bins 0..499 and width 100, pixel 50 gives
                // 1*500^0.5 ≈ 22.4, truncated to 22.
                double r = FragmentLeft + 1;
                double n = (FragmentRight + 1);
                return (int)(r * Math.Pow(n / r, (double)plotIndex / PlotRectangle.Width));
            }
            else
                return base.XIndex(plotIndex);
        }

        double XValue(int i)
        {
            // The last bin corresponds to the Nyquist frequency. With 501 bins at 10 Hz, binsPerHertz
            // = 100, so bin 500 gives 5 Hz.
            double binsPerHertz = (DataLength - 1) * 2 / ChannelList.m_header.freq;
            return XIndex(i) / binsPerHertz;
        }

        protected override int MinimalSelectableRange
        {
            // Roughly half the sample count, matching bins per sample: 20 becomes 11.
            get { return MainSettings.MinimalSelectableRange / 2 + 1; }
        }
        public override void SetFragmentRange(int left, int right)
        {
            // Both bounds are stored as frequency fractions first. The buffers are then resized
            // for the new range, refilled and redrawn, in that order.
            FragmentLeft = left;
            FragmentRight = right;
            InitDataBuffers();
            UpdateBuffers();
            Redraw();
        }
    }
}
