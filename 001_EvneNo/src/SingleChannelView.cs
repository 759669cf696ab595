/*
 * A base for views of one or more channels whose results are computed separately. Each channel has
 * its own Main buffer, and at most one wavelet reconstruction buffer is shared by whichever
 * channel last enabled reconstruction. Channels join through AddChannel or a drop, which subscribe
 * to their events; RemoveChannel and CloseView leave them. Subclasses supply RecalculateChannel,
 * which computes a channel's data before its buffer is refreshed, and UpdateRec, which refills the
 * reconstruction buffer.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace EvneNo
{
    /// <summary>
    /// Базовый класс для представлений одного или нескольких сигналов, которые рассчитываются независимо друг от друга.
    /// </summary>
    public abstract class SingleChannelView : ViewControl
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="settings">Настройки представления</param>
        /// <param name="type">Тип представления</param>
        public SingleChannelView(ViewSettings settings, ContentType type)
            : base(type, settings)
        {
        }

        /// <summary>
        /// The hidden channel leaves this view. The view closes itself through its form only once
        /// no main buffer remains.
        /// </summary>
        protected void channel_HiddenChanged(Channel c)
        {
            if (Parent == null)
                return;
            RemoveChannel(c);
            if (MainViewCount == 0)
                ((ViewForm)Parent).CloseView(this);
        }

        protected abstract void UpdateRec();
        protected abstract void RecalculateChannel(Channel c);

        /// <summary>
        /// Recomputes the channel, refreshes its Main buffer, and refreshes the reconstruction
        /// buffer only if it shows the same channel.
        /// </summary>
        protected void channel_Recalculated(Channel c)
        {
            RecalculateChannel(c);

            ChannelBuffer mainView = null;
            // Only the first Main buffer of the channel is updated.
            foreach (ChannelBuffer cv in m_viewList)
            {
                if (cv.m_type == OneDBuffer.Types.Main && cv.m_channel.Equals(c))
                {
                    mainView = cv;
                    UpdateChannelView(cv);
                    break;
                }
            }
            if (m_recView != null && mainView != null && m_recView.m_channel == mainView.m_channel)
                UpdateRec();
            Redraw();
        }

        /// <summary>
        /// Ignores channels that have no Main buffer here.
        /// </summary>
        protected void channel_ReconstructionChanged(Channel c)
        {
            bool contains = false;
            foreach (ChannelBuffer cv in m_viewList)
            {
                if (cv.m_type == OneDBuffer.Types.Main && cv.m_channel == c)
                { contains = true; break; }
            }
            if (!contains)
                return;

            if (!c.rec.ReconstructionEnabled)
            {
                // At most one reconstruction buffer is kept. It is removed and disposed when
                // reconstruction is turned off for the channel it shows; another channel's
                // reconstruction stays.
                if (m_recView != null && m_recView.m_channel != c)
                    return;
                if (m_viewList.Contains(m_recView))
                    m_viewList.Remove(m_recView);
                if (m_recView != null)
                    m_recView.Dispose();
                m_recView = null;
            }
            else
            {
                // A new reconstruction buffer is sized by InitDataBuffers before UpdateRec fills
                // it.
                if (m_recView == null)
                {
                    m_recView = NewChannelView(c, OneDBuffer.Types.WaveletReconstruction);
                    m_viewList.Add(m_recView);
                    InitDataBuffers();
                }
                // An existing buffer is moved to c, so enabling reconstruction on a second channel
                // takes the one buffer away from the first.
                m_recView.m_channel = c;
                UpdateRec();
            }
            Redraw();
        }

        /// <summary>
        /// Checks every buffer, so a channel shown only by the reconstruction buffer also counts.
        /// </summary>
        public bool ContainsChannel(int channelId)
        {
            foreach (ChannelBuffer cv in m_viewList)
            {
                if (cv.m_channel.id == channelId)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Добавляет сигналы в представление
        /// </summary>
        /// <param name="c">Сигнал</param>
        public virtual void AddChannel(Channel c)
        {
            // Set first so the buffer work below runs on an initialized view; the channel's data
            // is computed before its buffer is read.
            m_initialized = true;
            RecalculateChannel(c);

            // One point per pixel, or one per sample when interpolation is off and the fragment is
            // shorter. A width of 800 with 300 samples gives 300 points; with 5000 samples it
            // gives 800.
            int npoints = PlotRectangle.Width;
            if (NoInterpolation && npoints >= FragmentLength)
                npoints = FragmentLength;

            ChannelBuffer view = NewChannelView(c, OneDBuffer.Types.Main);
            view.Init(npoints, FragmentLength);

            // Balanced by DecViewCount in CloseView.
            c.IncViewCount();
            UpdateChannelView(view);
            AddChannelView(view);

            // A reconstruction buffer is made only if none exists, so a second channel with
            // reconstruction on gets none here.
            if (c.rec.ReconstructionEnabled && m_recView == null)
            {
                m_recView = NewChannelView(c, OneDBuffer.Types.WaveletReconstruction);
                m_recView.Init(npoints, FragmentLength);
                UpdateChannelView(m_recView);
                AddChannelView(m_recView);
            }

            // Events are joined last, after both buffers are filled and added.
            c.HiddenChanged += new Channel.ChannelEventHandler(channel_HiddenChanged);
            c.Recalculated += new Channel.ChannelEventHandler(channel_Recalculated);
            c.ReconstructionChanged += new Channel.ChannelEventHandler(channel_ReconstructionChanged);
        }

        public override bool AllowDrop
        {
            get
            {
                // At most MaxGraphsPerControl buffers are allowed, and this count includes the
                // reconstruction buffer.
                return m_viewList.Count < MainSettings.MaxGraphsPerControl;
            }
            set
            {
            }
        }

        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            if (!AllowDrop || !drgevent.Data.GetDataPresent(typeof(Channel)))
            {
                // Drops are refused when the buffer limit is reached or the data carries no
                // Channel.
                drgevent.Effect = DragDropEffects.None;
                return;
            }
            drgevent.Effect = DragDropEffects.All;
            base.OnDragEnter(drgevent);
        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            if (!AllowDrop)
                return;

            if (drgevent.Data.GetDataPresent(typeof(Channel)))
            {
                Channel c = (Channel)drgevent.Data.GetData(typeof(Channel));
                foreach (ChannelBuffer cv in m_viewList)
                {
                    // A channel that already has a Main buffer here is ignored.
                    if (cv.m_type == OneDBuffer.Types.Main && cv.m_channel == c)
                        return;
                }
                // A buffer taken from another view is reused, so the spectrum is not recomputed;
                // the channel's events, which that view left, are joined here as AddChannel does.
                ChannelBuffer view = (Parent as ViewForm).RemoveChannelView(c);
                if (view != null)
                {
                    AddChannelView(view);
                    c.HiddenChanged += new Channel.ChannelEventHandler(channel_HiddenChanged);
                    c.Recalculated += new Channel.ChannelEventHandler(channel_Recalculated);
                    c.ReconstructionChanged += new Channel.ChannelEventHandler(channel_ReconstructionChanged);
                }
                else
                    AddChannel(c);
            }
            base.OnDragDrop(drgevent);
        }

        public override void CloseView()
        {
            // The channels outlive the view, so it leaves the events AddChannel joined.
            foreach (ChannelBuffer v in m_viewList)
            {
                if (v.m_type == OneDBuffer.Types.Main)
                {
                    v.m_channel.DecViewCount();
                    v.m_channel.HiddenChanged -= new Channel.ChannelEventHandler(channel_HiddenChanged);
                    v.m_channel.Recalculated -= new Channel.ChannelEventHandler(channel_Recalculated);
                    v.m_channel.ReconstructionChanged -= new Channel.ChannelEventHandler(channel_ReconstructionChanged);
                }
            }
            ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(List_RangeChanged);
        }

        public virtual ChannelBuffer[] RemoveChannel(Channel c)
        {
            // Slot 0 receives the Main buffer and slot 1 any other buffer of the channel; a slot
            // stays null when nothing matched, and a later match overwrites an earlier one.
            ChannelBuffer[] removedViews = new ChannelBuffer[2];
            foreach (ChannelBuffer v in m_viewList)
            {
                if (v.m_channel == c)
                {
                    if (v.m_type == OneDBuffer.Types.Main)
                        removedViews[0] = v;
                    else
                        removedViews[1] = v;
                }
            }

            if (removedViews[0] != null)
                RemoveChannelView(removedViews[0]);
            if (removedViews[1] != null)
                RemoveChannelView(removedViews[1]);

            // Events are left even when the channel had no buffer here.
            c.HiddenChanged -= new Channel.ChannelEventHandler(channel_HiddenChanged);
            c.Recalculated -= new Channel.ChannelEventHandler(channel_Recalculated);
            c.ReconstructionChanged -= new Channel.ChannelEventHandler(channel_ReconstructionChanged);
            
            return removedViews;
        }
    }
}
