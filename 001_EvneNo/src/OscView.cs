/*
 * Plots one or more source channels against time, with an optional wavelet reconstruction drawn
 * against a right-hand axis that is shifted by the average of the matching main channel. The
 * fragment always follows the channel list's range, and its setters do nothing. A mouse selection
 * either changes the range for all views or, in select-range mode, asks through DeleteRangeForm
 * where to record a missing-data mask and deletes the range from each main channel in native code.
 * UpdateChannelView pulls each buffer's points through DataFile.GetPoints, recomputing the
 * reconstruction before it is read. SetMissingDataMask and RemoveMissingDataMask attach or detach
 * the mask channel and mask buffers, then refill and redraw.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace EvneNo
{
    public class OscView : SingleChannelView
    {
        public override string OXText { get { return ""; } }
        public override string OYText
        {
            get {
                // The name and units label is shown only when there is exactly one main view.
                // Units are looked up by source channel id and skipped when the id is past the end
                // of the units array or the entry is empty.
                if (this.MainViewCount == 1) {
                    string s = this[0].m_channel.Name;
                    string units = "";
                    if (this[0].m_channel.sourceChannel.id < ChannelList.m_header.GetUnits().Length)
                        units = ChannelList.m_header.GetUnits()[this[0].m_channel.sourceChannel.id];
                    if (units != "")
                        s += "\n" + units;
                    return s;
                }
                return "";
            }
        }

        public override NeatScale OXScale
        {
            get
            {
                NeatScale ns = MainSettings.Current.GetArgumentScale();
                double freq = ChannelList.m_header.freq;
                // Converts sample indices to the argument by dividing by the frequency; for
                // example, 500..1500 at 1000 Hz gives 0.5..1.5.
                ns.Create(ChannelLeft / freq, ChannelRight / freq, false);
                return ns;
            }
        }

        public override NeatScale OYScale
        {
            get
            {
                NeatScale ns = new NeatScale();
                // A flat signal is widened to ±1 so that the scale has a range. This writes m_min
                // and m_max themselves, so the widened limits stay in place.
                if (m_min == m_max) {
                    m_min -= 1;
                    m_max += 1;
                }
                ns.Create(m_min, m_max, (m_recView == null));
                return ns;
            }
        } 

        public override NeatScale RightOYScale
        {
            get
            {
                // Shifts the left limits by the average of the main buffer for the reconstructed
                // channel; for example, 10..20 with an average of 15 gives -5..5. If no matching
                // buffer exists, the average stays 0. Without a reconstruction, the result is
                // null.
                if (m_recView != null) {
                    NeatScale leftY = this.OYScale;
                    float av = 0;
                    foreach (ChannelBuffer view in m_viewList)
                    {
                        if (view.m_type == ChannelBuffer.Types.Main && view.m_channel == m_recView.m_channel) {
                            av = view.Average;
                            break;
                        }
                    }
                    double max = m_max - av;
                    double min = m_min - av;
                    NeatScale ns = new NeatScale(); 

                    if (min == max) {
                        min -= 1; max += 1;
                    }
                    ns.Create(min, max, false);
                    return ns;
                }
                return null;
            }
        }
 
        /// <summary>
        /// The fragment is always the channel range, and assignments are ignored.
        /// </summary>
        public override int FragmentLeft
        {
            get { return ChannelLeft; }
            set { }
        }
        public override int FragmentRight
        {
            get { return ChannelRight; }
            set {  }
        }
        public override int DataLength
        {
            get { return ChannelList.m_header.npoints; }
        }

        /// <summary>
        /// This view calls it with method 0 and with -1 as the mask id when no mask channel is
        /// chosen.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern
        void DeleteRange(IntPtr dataFile, int chanId, int left, int right, int method, int maskChannelId);

        public OscView(ViewSettings settings)
            : base(settings, ContentType.Source)
        {
        }

        protected override void UpdateChannelView(ChannelBuffer view)
        {
            if (!m_initialized)
                return;

            // Each buffer reads its own channel's Left and Right, while the reconstruction is
            // computed over the view's ChannelLeft and ChannelRight.
            int left = view.m_channel.Left;
            int right = view.m_channel.Right;
            int length = view.Length;
            bool wavelet = (view.m_type == OneDBuffer.Types.WaveletReconstruction);
            int maskId = view.MaskID;

            // The reconstruction is recomputed each time its buffer is refreshed, so the values
            // read next match the current range.
            if (view.m_type == OneDBuffer.Types.WaveletReconstruction) {
                ReconstructionParam rp = m_recView.m_channel.rec;
                DataFile.Reconstruct(m_recView.m_channel.id, this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);
            }

            if (view.m_v != null)
                DataFile.GetPoints(ChannelList.m_dataFile, view.m_channel.id, false, wavelet, left, right, length, view.m_v, null, null, maskId);
            else
                DataFile.GetPoints(ChannelList.m_dataFile, view.m_channel.id, false, wavelet, left, right, length, view.m_vmax, view.m_vmin, null, maskId);

            // A mask buffer is created the first time it is needed, then filled for the same range
            // and length as the data.
            if (maskId >= 0)
            {
                if (view.m_maskView == null)
                    view.AddMaskView();
                DataFile.GetMaskPoints(maskId, left, right, length, view.m_maskView.m_v);
            }
        }

        protected override void Recalculate()
        {
            // Puts the reconstruction on the right axis group before it is recomputed and the
            // buffers are refilled.
            if (m_recView != null) {
                m_recView.m_axisGroup = ChannelBuffer.AxisGroup.Right;
                ReconstructionParam rp = m_recView.m_channel.rec;
                DataFile.Reconstruct(m_recView.m_channel.id, this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);
            }
            this.UpdateBuffers();
        }

        protected override void OnResize()
        {
            // An empty fragment (left equals right) skips rebuilding the buffers.
            if (this.FragmentLeft == this.FragmentRight)
                return;

            InitDataBuffers();
            Recalculate();
        }

        public override void SetFragmentRange(int left, int right)
        {
        }

        protected override void OnSelection(int newLeft, int newRight)
        {
            bool selectRange = ((Parent as ViewForm).IsInSelectRangeMode);            

            if (selectRange)
            {
                // In select-range mode, a selection covering every point is ignored.
                if (newLeft == 0 && newRight == ChannelList.m_header.npoints - 1)
                    return;

                DeleteRangeForm dr = new DeleteRangeForm(this.m_viewList[0].m_channel, newLeft, newRight);

                if (dr.ShowDialog() != DialogResult.OK)
                    return;

                Channel maskChannel = null;
                // A new channel is created for NewChannel and the chosen channel is used for
                // ExistingChannel. Any other choice leaves no mask, which is passed to DeleteRange
                // as -1.
                switch (dr.SaveOption)
                {
                    case DeleteRangeForm.SaveOptions.NewChannel:
                        {
                            maskChannel = DataFile.NewMaskChannel(dr.NewChannelName);
                            break;
                        }
                    case DeleteRangeForm.SaveOptions.ExistingChannel:
                        {
                            maskChannel = dr.ExistingChannel;
                            break;
                        }
                    default:
                        maskChannel = null;
                        break;
                }

                int maskChannelId = maskChannel == null ? -1 : maskChannel.id;

                foreach (ChannelBuffer view in m_viewList)
                {
                    // The mask channel is not masked or cut by itself; each other main channel
                    // gets the mask, a mask buffer and the deletion.
                    if (view.m_type == ChannelBuffer.Types.Main && view.m_channel != maskChannel)
                    {
                        view.m_channel.missingDataMaskChannel = maskChannel;
                        if (view.m_maskView == null)
                            view.AddMaskView();
                        DeleteRange(ChannelList.m_dataFile, view.m_channel.id, newLeft, newRight, 0, maskChannelId);
                    }
                }

                // A new mask channel is added to the list only after the deletions have filled it,
                // while an existing one is only told to recalculate. Every main channel is then
                // notified as well.
                if (dr.SaveOption == DeleteRangeForm.SaveOptions.NewChannel)
                {
                    ChannelList.Current.Add(maskChannel);
                } else
                    if (dr.SaveOption == DeleteRangeForm.SaveOptions.ExistingChannel)
                    {
                        maskChannel.InvokeRecalculated();
                    }

                foreach (ChannelBuffer view in m_viewList)
                    if (view.m_type == ChannelBuffer.Types.Main)
                        view.m_channel.InvokeRecalculated();
            }
            else
            {
                // Outside select-range mode, the selection becomes the new range for the whole
                // channel list.
                ChannelList.Current.ChangeRange(newLeft, newRight);
            }
        }

        protected override string GetToolTipInfo(int x)
        {
            Rectangle r = this.PlotRectangle;
            // XIndex maps the plot column to a sample index, which is divided by the frequency to
            // give the argument.
            double argument = this.XIndex(x - r.Left) / ChannelList.m_header.freq;
            string s = "X = " + MainSettings.Current.FormatArgument(NeatValue.Round(argument, 2)) + "\n";
            int viewCount = this.MainViewCount;
            foreach (ChannelBuffer buf in m_viewList)
                if (buf.m_type == ChannelBuffer.Types.Main)
                {
                    float val = this.Value(x - r.Left, buf);
                    // With one main view the label is just "V"; with several, each value is tagged
                    // with its channel name.
                    if (viewCount == 1)
                        s += "V = ";
                    else
                        s += "V(" + buf.m_channel.Name + ") = ";
                    s += NeatValue.Round(val, 3).ToString(MainSettings.m_nfi) + "\n";

                }

            if (m_recView != null) {
                // The same plot column as the lines above.
                s += "\nVw = " + NeatValue.Round(this.Value(x - r.Left, m_recView), 2).ToString(MainSettings.m_nfi);
            }
            return s;
        }

        protected override void GetChannelScale()
        {
            // dummy takes the extreme's index, which is not needed here. The seeds let the first
            // channel's limits replace them; if only reconstruction buffers exist, the limits stay
            // at MinValue and MaxValue.
            int dummy = 0;
            m_channelMax = float.MinValue;
            m_channelMin = float.MaxValue;
            foreach (ChannelBuffer buf in m_viewList)
            {
                if (buf.m_type != ChannelBuffer.Types.WaveletReconstruction)
                {
                    float max = float.MinValue, min = float.MaxValue;
                    DataFile.GetLimits(ChannelList.m_dataFile, buf.m_channel.id, false, false, ref max, ref min, ref dummy);
                    if (max > m_channelMax)
                        m_channelMax = max;
                    if (min < m_channelMin)
                        m_channelMin = min;
                }
            }
        }

        /// <summary>
        /// Recomputes the reconstruction and reads it straight into the reconstruction buffer at
        /// one point per plot column.
        /// </summary>
        protected override void UpdateRec()
        {
            int length = this.PlotRectangle.Width;

            if (m_recView == null)
                return;

            m_recView.m_axisGroup = ChannelBuffer.AxisGroup.Right;
            ReconstructionParam rp = m_recView.m_channel.rec;
            DataFile.Reconstruct(m_recView.m_channel.id, this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);
            if (m_recView.m_v != null)
                DataFile.GetPointsRec(m_recView.m_channel.id, this.ChannelLeft, this.ChannelRight, length, m_recView.m_v, null);
            else
                DataFile.GetPointsRec(m_recView.m_channel.id, this.ChannelLeft, this.ChannelRight, length, m_recView.m_vmax, m_recView.m_vmin);
        }

        protected override void RecalculateChannel(Channel c)
        {
            // Only a change to the reconstructed channel triggers a new reconstruction; other
            // channels are ignored here.
            if (m_recView != null && m_recView.m_channel == c) {
                ReconstructionParam rp = m_recView.m_channel.rec;
                if (m_recView != null)
                    DataFile.Reconstruct(m_recView.m_channel.id, this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);
            }
        }

        /// <summary>
        /// The mask buffers are only created here. UpdateBuffers then refills every buffer, and
        /// UpdateChannelView reads mask points for each buffer that reports a mask id.
        /// </summary>
        public void SetMissingDataMask(Channel maskChannel)
        {
            foreach (ChannelBuffer view in m_viewList)
            {
                if (view.m_type == ChannelBuffer.Types.Main && view.m_channel != maskChannel)
                {
                    view.m_channel.missingDataMaskChannel = maskChannel;
                    if (view.m_maskView == null)
                        view.AddMaskView();
                }
            }

            UpdateBuffers();
            Redraw();
        }

        /// <summary>
        /// Mask buffers are disposed and set to null, so a later mask creates fresh ones.
        /// </summary>
        public void RemoveMissingDataMask()
        {
            foreach (ChannelBuffer view in m_viewList)
            {
                if (view.m_type == ChannelBuffer.Types.Main)
                {
                    view.m_channel.missingDataMaskChannel = null;
                    if (view.m_maskView != null)
                        view.m_maskView.Dispose();
                    view.m_maskView = null;
                }
            }

            UpdateBuffers();
            Redraw();
        }
    }
}
