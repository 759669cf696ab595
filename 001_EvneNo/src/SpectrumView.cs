/*
 * Shows the frequency spectrum of one or more channels. Spectra are computed over the sample range
 * ChannelLeft..ChannelRight, either by the native Welch routine or by DataFile's periodogram. The
 * points of the visible frequency fragment are then read into each channel buffer. Recalculate and
 * SetSpectrumParam compute the spectra; GetChannelScale takes whole-spectrum extremes;
 * UpdateBuffers resets the per-slot extremes that UpdateChannelView fills, and
 * FragmentSignalMax/Min and the axis read from those slots. Optional confidence bounds are drawn
 * beside the first channel. Mouse down, move and wheel select a frequency band, draw a Butterworth
 * mask over it and pass the cutoffs and order to the filtration form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

namespace EvneNo
{
    /// <summary>
	/// Класс - вид для спектра сигнала
	/// </summary>
	public class SpectrumView : SingleChannelView
    {
        /// <summary>
        /// Replaced as a whole by SetSpectrumParam, which first compares the old and new values of
        /// xlog and showConfidenceInterval, so those comparisons must run before the assignment.
        /// </summary>
        private SpectrumViewSettings m_settings;

        /// <summary>
		/// Левая и правая границы анализируемой области в относительных частотах
		/// </summary>
		private double m_leftFreq;
        /// <summary>
        /// Both ends are stored as bin index / (2 * DataLength), so a range keeps its place when
        /// DataLength changes. For example, with DataLength 513, index 256 is stored as 256/1026 ≈
        /// 0.2495, and FragmentLeft/Right round it back to 256.
        /// </summary>
        private double m_rightFreq;

        /// <summary>
		/// Число отчетов выборки
		/// </summary>
		private int m_fragmentLength;

        /// <summary>
		/// Максимум и минимум в анализируемой области
		/// </summary>
		private float[] m_fragmentMax;
        /// <summary>
        /// There is one slot per position in m_viewList, plus the slot used by an unlisted view.
        /// Slots are reset to MinValue/MaxValue sentinels so that empty slots never win in
        /// FragmentSignalMax or FragmentSignalMin.
        /// </summary>
        private float[] m_fragmentMin;

        /// <summary>
        /// Графы для границы доверительного интервала
        /// </summary>
        private OneDBuffer m_confIntHigh;
        /// <summary>
        /// These buffers sit in m_confIntViewList only while showConfidenceInterval is set. The
        /// constructor and SetSpectrumParam add or remove them only when that flag turns on or off,
        /// so they are never listed twice.
        /// </summary>
        private OneDBuffer m_confIntLow;

        /// <summary>
        /// Граница выделенного частотного участка
        /// </summary>
        private int m_bandBegin, m_bandEnd;

        /// <summary>
        /// Частоты среза фильтра до логарифмирования
        /// </summary>
        private double m_cutoff1, m_cutoff2;

        /// <summary>
        /// Граф для отображения маски
        /// </summary>
        private OneDBuffer m_filterMaskView;

        /// <summary>
        /// Порядок Баттерворта
        /// </summary>
        private Int32 m_order;

        /// <summary>
        /// BuildButterworth picks this from where the band lies, and SetFilterParam sets it
        /// directly. A band-reject type survives BuildButterworth, but any other inner band becomes
        /// band-pass.
        /// </summary>
        private EvneNo.Filtration.FrequencyFilterTypes m_filterType;

        /// <summary>
        /// m_bandSelectionMode is true only while the left button drags a band edge. m_bandEditMode
        /// stays true after release until BandEditMode(false), and it decides whether the wheel,
        /// the dotted edges and SetFilterParam act on the band.
        /// </summary>
        private bool m_bandSelectionMode, m_bandEditMode;

        #region Imported functions
        /// <summary>
		/// Построение маски Баттерворта в логарифмическом масштабе
		/// </summary>
		[DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void GetButterworthMask(
            Filtration.FrequencyFilterTypes type,
            double c1, double c2,
            Int32 order,
            double sampleRate,
            [Out][In] float[] output,
            Int32 maskLength,
            Int32 left,
            Int32 right,
            Int32 spectrumLength);

        /// <summary>
		/// Расчет периодограммы по методу Уэлча
		/// </summary>
		[DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern Int32 CalculateWelchSpectrum(
            IntPtr dataFile,
            Int32 chan,
            Int32 left,
            Int32 right,
            ref WelchParam wp);

        /// <summary>
        /// Расчет периодограммы по методу Уэлча
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void GetWelchSpectrumPoints(IntPtr dataFile, Int32 chan,Int32 left,Int32 right,Int32 n,
            [Out][In] float[] buffer1,[Out][In] float[] buffer2, [Out][In] float[] averages, ref SpectrumDisplayParam dp);
        #endregion

		/// <summary>
		/// -1 in both band fields means no band is selected; OnResize and DrawAnything test for it.
		/// m_settings must be assigned before DataLength and NoInterpolation are read, because both
		/// read the settings.
		/// </summary>
		public SpectrumView(SpectrumViewSettings settings) : base(settings,ContentType.Spectrum)
        {
            m_bandBegin = m_bandEnd = -1;
            // The arrays are sized by MaxGraphsPerControl rather than by the current channel
            // count, so channels can be added later without resizing.
            m_fragmentMax = new float[MainSettings.MaxGraphsPerControl];
            m_fragmentMin = new float[MainSettings.MaxGraphsPerControl];
            for (int i = 0; i < MainSettings.MaxGraphsPerControl; i++)
            {
                m_fragmentMax[i] = float.MinValue;
                m_fragmentMin[i] = float.MaxValue;
            }
            m_settings = settings;
            this.m_leftFreq = settings.lowDisplayedFrequency;
            this.m_rightFreq = settings.highDisplayedFrequency;

            // This takes the bin count for the settings just assigned: the Welch FFT bins, or half
            // the selected sample range plus one.
            this.m_fragmentLength = this.DataLength;

            m_confIntHigh = new OneDBuffer();
            m_confIntLow = new OneDBuffer();
            m_confIntHigh.pen.Color = Color.Gray;
            m_confIntLow.pen.Color = Color.Gray;
            if (m_settings.showConfidenceInterval)
            {
                m_confIntViewList.Add(m_confIntHigh);
                m_confIntViewList.Add(m_confIntLow);
            }
            NoInterpolation = !settings.Interpolation;
            InitDataBuffers();
        }
        #region Perioperties
        /// <summary>
		/// Возможна ли интерполяция при отображении
		/// </summary>
		override public bool NoInterpolation
        {
            // In log-x mode the getter always reports interpolation as allowed. The setter then
            // stores the value straight into m_noInterpolation without going through the base
            // setter, and the stored value takes effect only through the base getter once xlog is
            // off.
            get { return m_settings.displayParam.xlog ? false : base.NoInterpolation; }
            set
            {
                if (m_settings.displayParam.xlog) m_noInterpolation = value;
                else base.NoInterpolation = value;
            }
        }

        /// <summary>
		/// Шкала по абсциссе
		/// </summary>
		override public NeatScale OXScale
        {
            get
            {
                NeatScale scale;
                if (m_settings.displayParam.xlog)
                {
                    scale = new NeatLogScale(10);
                    // The scale runs from the frequency in Hz at the first plot pixel to the
                    // frequency at the last one. In log-x mode it is a base-10 log scale.
                    scale.Create(this.XValue(0), this.XValue(this.PlotRectangle.Width - 1), false);
                }
                else
                {
                    scale = new NeatScale();
                    scale.Create(this.XValue(0), this.XValue(this.PlotRectangle.Width - 1), false);
                }
                return scale;
            }
        }

        /// <summary>
		/// Шкала по ординате
		/// </summary>
		override public NeatScale OYScale
        {
            get
            {
                // A flat range would give a scale of zero span, so it is widened by one on each
                // side. For example, min = max = 5 becomes 4..6. This changes the stored m_min and
                // m_max, not just the scale.
                if (this.m_min == this.m_max)
                {
                    m_min--;
                    m_max++;
                }
                // PSD values in dB are 10·log10 of power, so the log scale is built on linear
                // power. For example, m_min -20 and m_max 30 give 0.01..1000.
                if (m_settings.displayParam.spectrumMethod == SpectrumDisplayParam.SpectrumMethod.PSD && m_settings.displayParam.dB)
                {
                    NeatLogScale scale = new NeatLogScale(10);
                    scale.Create(Math.Pow(10, m_min / 10), Math.Pow(10, m_max / 10), true);
                    return scale;
                }
                else
                {
                    NeatScale scale = new NeatScale();
                    scale.Create(this.m_min, this.m_max, true);
                    return scale;
                }
            }
        }

        override public string OYText
        {
            get
            {
                string units = "";
                
                // Units are looked up only when exactly one main view is shown and its source
                // channel id is within the header's channel count.
                if((this.MainViewCount == 1) && (this[0].m_channel.sourceChannel.id < ChannelList.m_header.nchan ))
                    units = ChannelList.m_header.GetUnits()[this[0].m_channel.sourceChannel.id];

                // A single view gives "name - units", or just the name when units are empty. With
                // several views, units is still empty, so the axis gets no text.
                return (this.MainViewCount == 1) ? this[0].m_channel.Name.Trim() + (units == "" ? "" : " - " + units)  : units;
            }
        }

        override public string OXText
        {
            get { return "Частота (" + MainSettings.Current.FrequencyString + ")"; }
        }

        /// <summary>
		/// Левый конец анализируемого фрагмента сигнала
		/// </summary>
		override public Int32 FragmentLeft
        {
            // For example, m_leftFreq 0.1 with DataLength 513 gives round(102.6) = 103. The left
            // end is not clamped here.
            get { return (Int32)Math.Round(m_leftFreq * DataLength * 2); }
            set { m_leftFreq = (double)value / (double)DataLength / 2; }
        }

        /// <summary>
		/// Число отсчетов отображаемых данных
		/// </summary>
		override public int DataLength
        {
            get 
            {
                // The Welch count is the number of FFT bins: fftSize 1024 gives 513. Otherwise the
                // count follows the sample range: 1000 samples give 1000/2 + 1 = 501 bins.
                if (m_settings.useWelch)
                    return m_settings.welchParam.WelchParam.fftSize/2 + 1;
                else
                    return (ChannelRight - ChannelLeft + 1) / 2 + 1; 
            }
        }

        /// <summary>
		/// Правый конец анализируемого фрагмента сигнала
		/// </summary>
		override public Int32 FragmentRight
        {
            get
            {
                // A relative value of 0.5 with DataLength 513 gives 513, which is one past the
                // last bin, so it is clamped to 512.
                Int32 right = (Int32)Math.Round(m_rightFreq * this.DataLength * 2);
                if (right >= this.DataLength)
                    right = this.DataLength - 1;
                return right;
            }
            set { m_rightFreq = (double)value / (double)DataLength / 2; }
        }

        /// <summary>
		/// Изменение параметров спектра
		/// </summary>
		public void SetSpectrumParam(SpectrumViewSettings settings)
        {
            // Spectra are recomputed with the incoming settings before m_settings is replaced.
            // Later steps that read m_settings then see the new values.
            if (m_viewList != null)
            {
                WelchParam wp = settings.welchParam.WelchParam;
                foreach (ChannelBuffer buffer in m_viewList)
                {
                    if (settings.useWelch)
                        CalculateWelchSpectrum(ChannelList.m_dataFile, buffer.m_channel.id, this.ChannelLeft, this.ChannelRight, ref wp);
                    else
                        DataFile.CalculateSpectrum(buffer.m_channel.id,
                            buffer.m_type == OneDBuffer.Types.WaveletReconstruction, this.ChannelLeft, this.ChannelRight,ref settings.periodogramParam);
                }
            }
            SpectrumDisplayParam dp = settings.displayParam;
            // Buffer use changes only when xlog flips; the rule is the same as in InitDataBuffers
            // and NewChannelView.
            if (m_settings.displayParam.xlog != dp.xlog && m_viewList != null)
            {
                foreach (ChannelBuffer buffer in m_viewList) 
                    buffer.m_bufferUse = dp.xlog ? OneDBuffer.BufferUse.AlwaysTwo : OneDBuffer.BufferUse.OneOrTwo;
            }

            if (settings.showConfidenceInterval && !m_settings.showConfidenceInterval)
            {
                m_confIntViewList.Add(m_confIntHigh);
                m_confIntViewList.Add(m_confIntLow);
            }
            if (!settings.showConfidenceInterval && m_settings.showConfidenceInterval)
            {
                m_confIntViewList.Remove(m_confIntHigh);
                m_confIntViewList.Remove(m_confIntLow);
            }
            m_settings = settings;
            // In full range, UpdateBuffers copies the fragment extremes into the channel extremes,
            // so GetChannelScale is called only for a partial range. The order then matters:
            // buffers are sized first, then filled, then drawn.
            if (m_viewList != null)
            {
                if (!FullRange) this.GetChannelScale();
                InitDataBuffers();
                UpdateBuffers();
                Redraw();
            }
        }

        /// <summary>
        /// Изменение конфигурации вида
        /// </summary>
        public SpectrumViewSettings Parameters
        {
            get { return m_settings; }
        }

        /// <summary>
		/// Использован весь отсчетный ряд?
		/// </summary>
		public bool FullRange
        {
            // True when the fragment covers bin 0 through the last bin, i.e. the whole spectrum is
            // shown.
            get { return FragmentLeft == 0 && FragmentRight == DataLength - 1; }
        }

        protected override int MinimalSelectableRange
        {
            // The minimal range in samples becomes a range in bins by the same rule as DataLength:
            // 64 samples give 33 bins.
            get { return MainSettings.MinimalSelectableRange / 2 + 1; }
        }

        #endregion

        #region Methods from base class
        public override void SetFragmentRange(Int32 left, Int32 right)
        {
            // The band is held in plot pixels of the old fragment, so changing the range ends band
            // editing and clears the band back to the -1 sentinels.
            this.FragmentLeft = left;
            this.FragmentRight = right;
            BandEditMode(false);
            m_bandBegin = m_bandEnd = -1;
            InitDataBuffers();
            UpdateBuffers();
            Redraw();
        }

        protected override void InitDataBuffers()
        {
            // Log-x mode forces AlwaysTwo buffer use for every listed buffer; linear mode uses
            // OneOrTwo.
            foreach (ChannelBuffer b in m_viewList) 
                b.m_bufferUse = m_settings.displayParam.xlog ? OneDBuffer.BufferUse.AlwaysTwo : OneDBuffer.BufferUse.OneOrTwo;
            if (m_settings.showConfidenceInterval)
            {
                // The bounds start at plot width. UpdateChannelView later resizes them to the
                // first channel's buffer length before filling them.
                Int32 length = PlotRectangle.Width;
                m_confIntHigh.Init(length, length);
                m_confIntLow.Init(length, length);
            }
            base.InitDataBuffers();
        }

        protected override void Recalculate()
        {
            // Steps run in this order: wavelet reconstruction, spectra, whole-spectrum scale, then
            // buffers. The reconstruction spectrum needs the reconstructed data, and
            // GetChannelScale needs the spectra.
            if (!m_initialized || this.IsDisposed) return;
            if (m_recView != null)
            {
                var rp = m_recView.m_channel.rec;
                DataFile.Reconstruct(m_recView.m_channel.id, this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);
            }
            // The Welch path has no reconstruction spectrum: it computes one spectrum per listed
            // channel id, and UpdateChannelView skips reconstruction buffers in that mode.
            if(m_settings.useWelch)
            {
                WelchParam wp = m_settings.welchParam.WelchParam;
                for (int i = 0; i < m_viewList.Count; i++)
                {
                    CalculateWelchSpectrum(ChannelList.m_dataFile, m_viewList[i].m_channel.id, this.ChannelLeft, this.ChannelRight, ref wp);
                }
            }
            else 
            {
                foreach (ChannelBuffer buffer in m_viewList)
                    DataFile.CalculateSpectrum(buffer.m_channel.id,
                        buffer.m_type == OneDBuffer.Types.WaveletReconstruction, this.ChannelLeft, this.ChannelRight,ref m_settings.periodogramParam);
                }
            GetChannelScale();
            UpdateBuffers();
        }

        protected override void UpdateBuffers()
        {
            // Slots are reset before the base refill, so a slot whose buffer yields no extremes
            // falls back to its sentinel instead of keeping a stale value.
            if (!m_initialized || this.IsDisposed) return;

            for (int i = 0; i < MainSettings.MaxGraphsPerControl; i++)
            {
                m_fragmentMax[i] = float.MinValue;
                m_fragmentMin[i] = float.MaxValue;
            }        
                  
            base.UpdateBuffers();
            // When the whole spectrum is shown, the channel extremes equal the fragment extremes,
            // so the slots give them directly.
            if (FullRange)
            {
                m_channelMax = FragmentSignalMax;
                m_channelMin = FragmentSignalMin;
            }
        }

        protected override void UpdateChannelView(ChannelBuffer view)
        {
            if (!m_initialized) return;
            // dp is a copy of the display settings passed by ref. The max and min it carries back
            // are read below as this buffer's extremes, and NaN means none were produced.
            SpectrumDisplayParam dp = m_settings.displayParam;
            if (m_settings.useWelch)
            {
                // In Welch mode reconstruction buffers get neither points nor extremes, and their
                // slots keep the sentinels.
                if (view.m_type == OneDBuffer.Types.WaveletReconstruction) return;
                // A non-null m_v means one value per point. Otherwise the buffer holds max, min
                // and averages per point, and the cast relies on NewChannelView always creating
                // ChannelBufferWithAverages.
                if (view.m_v != null)
                {

                    GetWelchSpectrumPoints(ChannelList.m_dataFile, view.m_channel.id, FragmentLeft, FragmentRight,
                        view.Length, view.m_v, null, null, ref dp);
                }
                else
                {

                    GetWelchSpectrumPoints(ChannelList.m_dataFile, view.m_channel.id, FragmentLeft, FragmentRight,
    view.Length, view.m_vmax, view.m_vmin, (view as ChannelBufferWithAverages).m_averages, ref dp);
                }
            }
            else
            {
                if (view.m_v != null)
                {
                    DataFile.GetSpectrumPoints(view.m_channel.id,
                        view.m_type == OneDBuffer.Types.WaveletReconstruction, FragmentLeft, FragmentRight,
                        view.Length, view.m_v, null, null, ref m_settings.periodogramParam, ref dp);

                }
                else
                {
                    DataFile.GetSpectrumPoints(view.m_channel.id,
                        view.m_type == OneDBuffer.Types.WaveletReconstruction, FragmentLeft, FragmentRight,
                        view.Length, view.m_vmax, view.m_vmin, (view as ChannelBufferWithAverages).m_averages, ref m_settings.periodogramParam, ref dp);
                }
            }
            // A view that is not in the list uses the slot after the last listed channel. This
            // requires fewer listed channels than MaxGraphsPerControl.
            int code = m_viewList.IndexOf(view, 0);
            if (code < 0) code = m_viewList.Count;
            // The NaN checks keep the sentinel in the slot when the spectrum call reports no
            // extremes.
            if (!Single.IsNaN(dp.max)) m_fragmentMax[code] = dp.max;
            if (!Single.IsNaN(dp.min)) m_fragmentMin[code] = dp.min;

            // Only the first regular channel gets confidence bounds. Its stored extremes become
            // the bounds, so the axis fits them. In dB mode the minimum stays the spectrum
            // minimum. A Welch range too short for one segment has no spectrum (NaN extremes) and
            // no segment count to give the bounds.
            if ((code == 0) && (view.m_type == OneDBuffer.Types.Main) && m_settings.showConfidenceInterval && !Single.IsNaN(dp.max))
            {
                // The bounds are sized to this buffer's length so that FindConfidenceInterval can
                // index both with the same i.
                m_confIntLow.Init(view.Length, view.Length);
                m_confIntHigh.Init(view.Length, view.Length);
                float max, min;
                FindConfidenceInterval(view, out max, out min);
                if (!m_settings.displayParam.dB) m_fragmentMin[code] = min;
                m_fragmentMax[code] = max;
            }
        }

        protected override float XIndex(int plotIndex)
        {
            if (m_settings.displayParam.xlog)
            {
                // Both ends are shifted by one so that bin 0 can sit on a geometric scale. For
                // example, left 0, right 511, width 400 and plotIndex 200 give 1 · 512^0.5 ≈ 22.6,
                // which is truncated to 22.
                double left = this.FragmentLeft + 1;
                double right = this.FragmentRight + 1;
                return (int)(left * Math.Pow(right / left, (double)plotIndex / (double)PlotRectangle.Width));
            }
            return base.XIndex(plotIndex);
        }

        /// <summary>
        /// неинтерполированное значение в индексе i
        /// </summary>
        private float Value(int i, ChannelBufferWithAverages view)
        {
            Rectangle plotRect = PlotRectangle;
            // Pixels outside the plot give NaN. Without interpolation, and when the buffer length
            // differs from the plot width, the pixel is mapped to a buffer index by XtoS.
            // Aggregated buffers report their per-pixel averages.
            if (i < 0 || i >= plotRect.Width) return Single.NaN;
            if (view.m_v != null)
                return (NoInterpolation && view.Length != plotRect.Width) ? view.m_v[this.XtoS(i + plotRect.Left, plotRect)] : view.m_v[i];
            else
                return view.m_averages[i];
        }

        override protected string GetToolTipInfo(int x)
        {
            MainSettings s = MainSettings.Current;
            Rectangle rect = this.PlotRectangle;
            int i = x - rect.Left;
            // The pixel is converted to Hz through XValue, and the period shown is 1/freq in
            // argument units or formatted seconds.
            double freq = this.XValue(i);
            string tip = "F = " + (NeatValue.Round(freq, 2)).ToString(MainSettings.m_nfi);
            tip += " " + s.FrequencyString + "\n";
            tip += "P = " + ((s.ArgumentType == MainSettings.ArgumentTypes.StandardTime) ?
                                s.FormatSeconds(NeatValue.Round(1 / freq, 3), false) + "\n" : (NeatValue.Round(1 / freq, 3) + " " + s.ArgumentString + "\n"));
            int n = this.MainViewCount;
            foreach (ChannelBuffer v in m_viewList)
            {
                var view = v as ChannelBufferWithAverages;
                if (v.m_type == OneDBuffer.Types.Main)
                {
                    float val = this.Value(i, view);
                    // dB values are shown converted back to linear: -10 dB shows as 0.1. The
                    // bounds below are converted the same way.
                    if (m_settings.displayParam.dB) val = (float)Math.Pow(10, val / 10);
                    // Each value is labelled with the channel name only when more than one main
                    // view is shown.
                    tip += (n == 1) ? "S = " : "S(" + v.m_channel.Name + ") = ";
                    tip += NeatValue.Round(val, 3).ToString(MainSettings.m_nfi);
                    if (m_settings.showConfidenceInterval)
                    {
                        float lowValue = this.Value(i, m_confIntLow);
                        float highValue = this.Value(i, m_confIntHigh);
                        if (m_settings.displayParam.dB)
                        {
                            lowValue = (float)Math.Pow(10, lowValue / 10);
                            highValue = (float)Math.Pow(10, highValue / 10);
                        }
                        tip += " (" + NeatValue.Round(lowValue, 3).ToString(MainSettings.m_nfi) +
                            ", " + NeatValue.Round(highValue, 3).ToString(MainSettings.m_nfi) + ")";
                    }
                }
            }
            if (m_recView != null)
                tip += "\nSw = " +
                    NeatValue.Round(this.Value(i, m_recView as ChannelBufferWithAverages), 2).ToString(MainSettings.m_nfi);
            return tip;
        }

        /// <summary>
        /// Every buffer is made as ChannelBufferWithAverages. UpdateChannelView, the tooltip and
        /// Value rely on this when they cast.
        /// </summary>
        override protected ChannelBuffer NewChannelView(Channel c, OneDBuffer.Types type)
        {
            return new ChannelBufferWithAverages(c, type)
            {
                m_bufferUse = m_settings.displayParam.xlog ?
                    OneDBuffer.BufferUse.AlwaysTwo : OneDBuffer.BufferUse.OneOrTwo
            };
        }

        /// <summary>
        /// The selection goes to the parent ViewForm, and the cast fails if the parent is any other
        /// type.
        /// </summary>
        override protected void OnSelection(int newLeft, int newRight)
        {
            ((ViewForm)this.Parent).SetFragmentRange(newLeft, newRight);
        }

        override public ChannelBuffer[] RemoveChannel(Channel c)
        {
            // This keeps the last main buffer of c. If none matches, index stays 0 and the shift
            // below starts at the first slot.
            int index = 0;
            for (int i = 0; i < m_viewList.Count; i++)
            {
                if ((m_viewList[i].m_channel == c) && (m_viewList[i].m_type == OneDBuffer.Types.Main)) index = i;
            }
            // Slots above the removed position move down by one so they stay aligned with list
            // positions after the base removes the buffer. The freed top slot gets the sentinels
            // back.
            for (int i = index; i < MainSettings.MaxGraphsPerControl - 1; i++)
            {
                m_fragmentMax[i] = m_fragmentMax[i + 1];
                m_fragmentMin[i] = m_fragmentMin[i + 1];
            }
            m_fragmentMax[MainSettings.MaxGraphsPerControl - 1] = Single.MinValue;
            m_fragmentMin[MainSettings.MaxGraphsPerControl - 1] = Single.MaxValue;
            return base.RemoveChannel(c);
        }

        override protected void RecalculateChannel(Channel c)
        {
            // Welch mode computes only the plain spectrum. Periodogram mode also reconstructs and
            // computes the reconstruction spectrum when reconstruction is enabled for the channel.
            if (m_settings.useWelch)
            {
                WelchParam wp = m_settings.welchParam.WelchParam;
                CalculateWelchSpectrum(ChannelList.m_dataFile, c.id,this.ChannelLeft, this.ChannelRight, ref wp);
            }
            else
            {
                PeriodogramParam prgp = m_settings.periodogramParam;
                DataFile.CalculateSpectrum(c.id, false, this.ChannelLeft, this.ChannelRight, ref prgp);
                if (c.rec.ReconstructionEnabled)
                {
                    ReconstructionParam rp = c.rec;
                    DataFile.Reconstruct(c.id, this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);
                    DataFile.CalculateSpectrum(c.id, true, this.ChannelLeft, this.ChannelRight, ref prgp);
                }
            }
        }

        override protected void UpdateRec()
        {
            int length = this.PlotRectangle.Width;
            if (m_recView != null)
            {
                ReconstructionParam rp = m_recView.m_channel.rec;
                DataFile.Reconstruct(m_recView.m_channel.id,
                    this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);
                // In Welch mode the reconstruction buffer shows no points, so only the
                // reconstruction itself is refreshed here, not its spectrum.
                if (!m_settings.useWelch)
                    DataFile.CalculateSpectrum(m_recView.m_channel.id, true,
                    this.ChannelLeft, this.ChannelRight, ref m_settings.periodogramParam);
                UpdateBuffers();
            }
        }

        override public void AddChannel(Channel c)
        {
            // The bounds are sized first: the channel's calculation fills them at its own length.
            if (m_settings.showConfidenceInterval)
            {
                Int32 length = PlotRectangle.Width;
                m_confIntHigh.Init(length, length);
                m_confIntLow.Init(length, length);
            }
            base.AddChannel(c);
        }

        private double XValue(int i)
        {
            // df is the number of bins per Hz. For example, DataLength 513 at 1000 Hz gives 1.024,
            // so bin 256 maps to 250 Hz and bin 512 to the 500 Hz Nyquist frequency.
            double df = (DataLength - 1) * 2 / ChannelList.m_header.freq;
            return XIndex(i) / df;
        }

        override protected void GetChannelScale()
        {
            // This scratch array is filled only to obtain the extremes. Each main channel's whole
            // spectrum is read at one point per bin, with log-x forced off so that every bin is
            // visited.
            float[] buffer = new float[DataLength];
            SpectrumDisplayParam dp = m_settings.displayParam;
            this.m_channelMax = Single.MinValue;
            this.m_channelMin = Single.MaxValue;
            foreach (ChannelBuffer view in m_viewList)
            {
                if (view.m_type == OneDBuffer.Types.Main)
                {
                    SpectrumDisplayParam tmp = dp;
                    tmp.xlog = false;
                    // The periodogram path skips a channel whose points call returns false; the
                    // Welch call has no result to test.
                    if (m_settings.useWelch)
                        GetWelchSpectrumPoints(ChannelList.m_dataFile, view.m_channel.id, 0,
                            DataLength - 1, DataLength, buffer, null, null,ref tmp);
                    else if (!DataFile.GetSpectrumPoints(view.m_channel.id, false, 0,
                            DataLength - 1, DataLength, buffer, null, null,ref m_settings.periodogramParam,ref tmp))
                        continue;
                    if (m_channelMax < tmp.max) m_channelMax = tmp.max;
                    if (m_channelMin > tmp.min) m_channelMin = tmp.min;
                }
            }
            // With channel scaling, the top of the y axis is the channel maximum. The bottom is 0
            // on a linear scale, or the channel minimum in dB, where values can be negative.
            if (m_scalingType == ScalingTypes.ChannelScale)
            {
                m_max = m_channelMax;
                m_min = dp.dB ? m_channelMin : 0;
            }
        }

        override public float FragmentSignalMax
        {
            get
            {
                if (m_fragmentMax == null) return 0;
                // Sentinel slots never exceed a real value. If every slot is empty, the result is
                // float.MinValue.
                float max = m_fragmentMax[0];
                for (int i = 1; i < MainSettings.MaxGraphsPerControl; i++)
                    if (m_fragmentMax[i] > max) max = m_fragmentMax[i];
                return max;
            }
        }

        override public float FragmentSignalMin
        {
            get
            {
                if (m_fragmentMin == null) return 0;
                // Linear spectra are floored at 0; only in dB does the smallest slot minimum
                // count.
                if (m_settings.displayParam.dB)
                {
                    float min = m_fragmentMin[0];
                    for (int i = 1; i < MainSettings.MaxGraphsPerControl; i++)
                        if (m_fragmentMin[i] < min) min = m_fragmentMin[i];
                    return min;
                }
                return 0;
            }
        }

        override public float CurrentMax
        {
            get { return (float)m_max; }
        }

        override public float CurrentMin
        {
            get { return (float)m_min; }
        }

        override public float ChannelMin
        {
            // This uses the same rule as FragmentSignalMin: 0 on a linear scale, the real channel
            // minimum in dB.
            get { return m_settings.displayParam.dB ? m_channelMin : 0f; }
        }

        override public float CustomMax { get { return m_customMax; } }

        override public float CustomMin { get { return m_customMin; } }

        override public void SetCustomScaleRange(float max, float min)
        {
        }

        override protected void OnResize()
        {
            base.OnResize();
            // The band is kept in pixels, so after a resize it is rebuilt from the cutoffs in Hz.
            // This is skipped while a drag is in progress, so the mouse position wins.
            if (m_bandBegin >= 0 || m_bandEnd >= 0)
                if (!m_bandSelectionMode)
                {
                    int length = this.PlotRectangle.Width;
                    int f1 = 0;
                    // A cutoff maps to a bin as f / Nyquist · DataLength: 125 Hz with Nyquist 500
                    // and 513 bins gives bin 128. Low-pass starts at bin 0, and high-pass ends at
                    // the last bin.
                    if (m_filterType == Filtration.FrequencyFilterTypes.ffLP) f1 = 0;
                    else f1 = (int)(m_cutoff1 / ChannelList.NyquistFrequency * this.DataLength);
                    int f2 = (m_filterType == Filtration.FrequencyFilterTypes.ffHP) ? this.DataLength - 1 :
                        (int)(m_cutoff2 / ChannelList.NyquistFrequency * this.DataLength);

                    // This is pixels per fragment bin; a bin maps to the pixel (bin -
                    // FragmentLeft) · coef.
                    double coef = (double)PlotRectangle.Width / this.FragmentLength;
                    m_bandBegin = ((Int32)((f1 - this.FragmentLeft) * coef));
                    m_bandEnd = ((Int32)((f2 - this.FragmentLeft) * coef));
                    InitFilterMask();
                    BuildButterworth();
                }
        }

        /// <summary>
        /// Создание массива для маски фильтра
        /// </summary>
        private void InitFilterMask()
        {
            Rectangle pR = PlotRectangle;
            Int32 length = pR.Width;
            // The mask is reallocated only when the plot width changes, and it is added to the
            // other views at most once. An unset order defaults to 1.
            if (m_filterMaskView == null) m_filterMaskView = new OneDBuffer();
            if (m_filterMaskView.Length != length)
            {
                m_filterMaskView.Init(length, length);
                m_filterMaskView.pen.Color = Color.Blue;
            }
            if (!m_otherViewsList.Contains(m_filterMaskView))
                m_otherViewsList.Add(m_filterMaskView);
            if (m_order == 0) m_order = 1;
        }

        /// <summary>
        /// Построение Баттерворта и отображение его на виде
        /// </summary>
        private void BuildButterworth()
        {
            Int32 length = PlotRectangle.Width;
            // The band edges may be dragged in either direction, so they are sorted before use.
            int begin = Math.Min(m_bandBegin, m_bandEnd);
            int end = Math.Max(m_bandBegin, m_bandEnd);
            Trace.WriteLine("c2 = " + end);
            Trace.WriteLine("left = " + this.FragmentLeft + " right = " + this.FragmentRight + "spL = " + this.DataLength);

            // A band starting at pixel 0 of an unshifted fragment becomes low-pass, with its end
            // at least at pixel 1. A band reaching the last pixel of a fragment that ends at the
            // last bin becomes high-pass. Otherwise it is band-pass, widened to one pixel if both
            // edges coincide.
            if (begin == 0 && this.FragmentLeft == 0) { m_filterType = Filtration.FrequencyFilterTypes.ffLP; end = Math.Max(end, 1); }
            else if (end == length - 1 && this.FragmentRight == this.DataLength - 1)
            {
                m_filterType = Filtration.FrequencyFilterTypes.ffHP;
            }
            else
            {
                if (m_filterType != Filtration.FrequencyFilterTypes.ffBR)
                    m_filterType = Filtration.FrequencyFilterTypes.ffBP;
                if (begin == end) begin = end - 1;
            }
            // The cutoffs are converted from pixels to Hz, and they are what SendFilterParam
            // passes on.
            m_cutoff1 = this.XValue(begin);
            m_cutoff2 = this.XValue(end);
            GetButterworthMask(m_filterType, m_cutoff1, m_cutoff2, m_order,
                ChannelList.m_header.freq,
                m_filterMaskView.m_v, 
                length, this.FragmentLeft, this.FragmentRight, this.DataLength);
            // The mask is divided by its peak and stretched over the y range. For example, a value
            // of 0.5 with peak 1 on a 0..200 axis is drawn at 100.
            float max = m_filterMaskView.Max;
            for (int i = 0; i < length; i++)
                m_filterMaskView.m_v[i] = m_filterMaskView.m_v[i] / max * (float)(m_max - m_min) + (float)m_min;
        }
        #endregion

        #region Handling events
        /// <summary>
		/// Реакция на нажатие кнопки мыши
		/// </summary>
		override protected void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            ViewForm view = (ViewForm)this.Parent;
            // A left click starts a band only while the parent form is in band selection mode. The
            // start is clamped to plot pixels: a click left of the plot gives 0.
            if (view.IsInBandSelectionMode && (e.Button == MouseButtons.Left))
            {
                m_bandEditMode = true;
                view.SetSelectionModeTo(this);
                Rectangle r = this.PlotRectangle;
                if (e.X < r.Left) m_bandBegin = 0;
                else if (e.X >= r.Right) m_bandBegin = r.Width - 1;
                else m_bandBegin = e.X - r.Left;
                m_bandSelectionMode = true;
                InitFilterMask();
            }
            else
                base.OnMouseDown(e);
        }

        override protected void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            if (m_bandSelectionMode && (e.Button == MouseButtons.Left))
            {
                // Once an end exists, a move whose X is more than 2 pixels from the current cursor
                // position is skipped, so queued moves that lag behind the cursor do not each
                // rebuild the mask.
                if (m_bandEnd > 0 && Math.Abs(e.X - this.PointToClient(Cursor.Position).X) > 2) return;
                Rectangle r = this.PlotRectangle;
                int length = r.Width;
                // If the end pixel has not changed, nothing is rebuilt.
                if (e.X - r.Left == m_bandEnd) return;
                if (e.X < r.Left) m_bandEnd = 0;
                else if (e.X >= r.Right) m_bandEnd = length - 1;
                else m_bandEnd = e.X - r.Left;
                BuildButterworth();
                Redraw();
                // The filtration form gets the new cutoffs and order on every drag step.
                SendFilterParam();
            }
            else
                base.OnMouseMove(e);
        }

        override protected void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            // Releasing the button ends the drag, but band editing stays on, so the wheel can
            // still change the order.
            if (m_bandSelectionMode && (e.Button == MouseButtons.Left))
                m_bandSelectionMode = false;
            else
                base.OnMouseUp(e);
        }

        public void BandEditMode(bool on)
        {
            m_bandEditMode = on;
            // Turning editing off only hides the mask. Turning it on rebuilds the mask when a band
            // end has been set.
            if (!on)
                m_otherViewsList.Remove(m_filterMaskView);
            else if (m_bandEnd > 0)
            {
                InitFilterMask();
                BuildButterworth();
                if (!m_otherViewsList.Contains(m_filterMaskView))
                {
                    m_otherViewsList.Add(m_filterMaskView);
                }
            }
            Redraw();
        }

        override protected void OnMouseWheel(MouseEventArgs e)
        {
            if (m_bandEditMode)
            {
                if (m_bandEnd == -1) return;
                // One wheel notch is 120 units, so the order steps by one per notch and is kept
                // within 1..10. For example, order 9 moved two notches up becomes 10.
                m_order += e.Delta / 120;
                m_order = Math.Min(m_order, 10);
                m_order = Math.Max(m_order, 1);
                InitFilterMask();
                BuildButterworth();
                Redraw();
                SendFilterParam();
            }
            else
                base.OnMouseWheel(e);
        }

        override protected void DrawAnything()
        {
            if (m_bandEditMode && m_bandEnd >= 0 && m_bandBegin >= 0)
            {
                Rectangle r = this.PlotRectangle;
                Pen p = m_filterMaskView.pen;
                // The mask's own pen is reused for the dotted band edges, so its dash style is
                // restored afterwards, before the mask graph is drawn with it.
                System.Drawing.Drawing2D.DashStyle style = p.DashStyle;
                p.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                m_memoryGraphics.DrawLine(p, r.Left + m_bandBegin, r.Top, r.Left + m_bandBegin, r.Bottom);
                m_memoryGraphics.DrawLine(p, r.Left + m_bandEnd, r.Top, r.Left + m_bandEnd, r.Bottom);
                p.DashStyle = style;
            }
        }

        /// <summary>
        /// The cutoffs in Hz, the order and the first view's channel id go to the main form's
        /// filtration form. This requires at least one view and a ViewForm parent whose MdiParent
        /// is a MainForm.
        /// </summary>
        protected void SendFilterParam()
        {
            ((MainForm)((ViewForm)this.Parent).MdiParent).m_filtrationForm.SetFilterParam(
                m_cutoff1, m_cutoff2, m_order, this[0].m_channel.id);
        }

        public void SetFilterParam(double f1, double f2, Int32 order, Filtration.FrequencyFilterTypes type)
        {
            m_order = order;
            m_filterType = type;
            m_cutoff1 = f1;
            m_cutoff2 = f2;
            int length = this.DataLength;
            // Hz is converted to bins as in OnResize, for example 125 Hz → bin 128 with Nyquist
            // 500 and 513 bins. Low-pass starts at bin 0, and high-pass ends at the last bin.
            int f1i = (type == EvneNo.Filtration.FrequencyFilterTypes.ffLP) ? 0 : (int)(f1 / ChannelList.NyquistFrequency * length);
            int f2i = (type == EvneNo.Filtration.FrequencyFilterTypes.ffHP) ? length - 1 : (int)(f2 / ChannelList.NyquistFrequency * length);
            // The fragment widens so the band fits. SetFragmentRange turns band editing off and
            // clears the band, so the pixels are recomputed afterwards, and the rebuild below then
            // runs only if editing was switched back on.
            if (f1i < FragmentLeft || f2i > FragmentRight)
                this.SetFragmentRange(Math.Min(f1i, FragmentLeft), Math.Max(f2i, FragmentRight));
            double coef= (double)PlotRectangle.Width / this.FragmentLength;
            m_bandBegin = ((Int32)((f1i - this.FragmentLeft) * coef));
            m_bandEnd = ((Int32)((f2i - this.FragmentLeft) * coef));
            if (m_filterMaskView != null && !m_otherViewsList.Contains(m_filterMaskView))
                m_otherViewsList.Add(m_filterMaskView);
            if (m_bandEditMode)
            {
                InitFilterMask();
                BuildButterworth();
                Redraw();
            }
        }
        #endregion

        /// <summary>
        /// Вычисление доверительного интервала
        /// </summary>
        /// <param name="view"></param>
        /// <param name="max">Максимальное значение</param>
        /// <param name="min">минимальное значение - выход</param>
        private void FindConfidenceInterval(OneDBuffer view, out float max, out float min)
        {
            max = float.MinValue;
            min = float.MaxValue;
            // Each bound is the spectrum times a coefficient. Amplitude spectra use the square
            // root of the coefficients. In dB the factors become additive offsets: a factor of 2
            // becomes 10·log10(2) ≈ 3.01 dB.
            double low = m_settings.ConfIntLowCoeff;
            double high = m_settings.ConfIntHighCoeff;
            int viewLength = view.Length;
            bool psdSpectrum = m_settings.displayParam.spectrumMethod == SpectrumDisplayParam.SpectrumMethod.PSD;
            bool dB = m_settings.displayParam.dB;
            if (!psdSpectrum)
            {
                low = Math.Sqrt(low);
                high = Math.Sqrt(high);
            }
            if (dB)
            {
                low = 10 * Math.Log10(low);
                high = 10 * Math.Log10(high);
            }
            for (int i = 0; i < viewLength; i++)
            {
                // Aggregated buffers take the lower bound from the per-point minimum and the upper
                // bound from the per-point maximum. For example, PSD value 10 with coefficients
                // 0.5 and 2 gives 5..20.
                double h = (view.m_v != null) ? view.m_v[i] : view.m_vmax[i];
                double l = (view.m_v != null) ? view.m_v[i] : view.m_vmin[i];
                if (!dB)
                {
                    m_confIntLow.m_v[i] = (float)(l * low);
                    m_confIntHigh.m_v[i] = (float)(h * high);
                }
                else
                {
                    m_confIntLow.m_v[i] = (float)(l + low);
                    m_confIntHigh.m_v[i] = (float)(h + high);
                }
                // The lowest lower bound and the highest upper bound are returned so the axis can
                // fit them.
                if (m_confIntLow.m_v[i] < min) min = m_confIntLow.m_v[i];
                if (m_confIntHigh.m_v[i] > max) max = m_confIntHigh.m_v[i];
            }
        }

        public string LegendInfo
        {
            get
            {
                // The Welch text gives the segment length, overlap, segment count and the analysed
                // length, in samples and as length / sample rate in argument units. The
                // periodogram text gives the smoothing window.
                if (m_settings.useWelch)
                {
                    WelchParam wp = m_settings.welchParam.WelchParam;
                    int length = m_settings.welchParam.FinalRangeLength;
                    int segmentCount = m_settings.welchParam.FinalNumberOfSegments;

                    string info = "Метод Уэлча. Длина сегмента = " + wp.fftSize + ". Наложение = " + wp.overlap
                        + ". Количество сегментов = " + segmentCount + ".";
                    info += "\nДлина анализируемого фрагмента = " + length + " (" + MainSettings.Current.FormatArgument(length / ChannelList.m_header.freq) + ").";
                    return info;
                }
                else return "Периодограммный метод. Ширина сглаживающего окна = " +
                    m_settings.periodogramParam.smoothingWindow;
            }
        }
    }
}
