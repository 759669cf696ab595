/*
 * A base for views built from a pair of channels drawn on one plot, computed together into a
 * TwoChannelBuffer. The constructor raises both channels' view counts and joins their hidden,
 * recalculated and reconstruction events; CloseView reverses each of these. Reconstruction is kept
 * in step for the pair: enabling it on either channel at construction enables it on both, and a
 * change on channel 1 copies its settings to both. Channel events then trigger Recalculate and
 * Redraw, or close the view when a channel is hidden.
 */
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Базовый класс для представлений одного или двух каналов, расположенных на одном графике.
    /// </summary>
    public abstract class DoubleChannelView : ViewControl
    {
        protected Channel m_channel1;
        protected Channel m_channel2;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="settings">Настройки представления</param>
        /// <param name="type">Тип представления</param>
        public DoubleChannelView(Channel c1, Channel c2, ViewSettings settings, ContentType type)
            : base(type, settings)
        {
            m_channel1 = c1;
            m_channel2 = c2;
            // Balanced by DecViewCount in CloseView.
            m_channel1.IncViewCount();
            m_channel2.IncViewCount();
            m_channel1.HiddenChanged += new Channel.ChannelEventHandler(channel_HiddenChanged);
            m_channel2.HiddenChanged += new Channel.ChannelEventHandler(channel_HiddenChanged);
            m_channel1.Recalculated += new Channel.ChannelEventHandler(channel_Recalculated);
            m_channel2.Recalculated += new Channel.ChannelEventHandler(channel_Recalculated);
            // Only channel 1's reconstruction changes are followed; channel_ReconstructionChanged
            // copies its settings onto channel 2.
            m_channel1.ReconstructionChanged += new Channel.ChannelEventHandler(channel_ReconstructionChanged);

            m_viewList.Add(new TwoChannelBuffer(c1, c2, OneDBuffer.Types.Main));
            if (c1.rec.ReconstructionEnabled || c2.rec.ReconstructionEnabled)
            {
                // If either channel already has reconstruction on, both get it, and one
                // reconstruction buffer serves the pair.
                c1.rec.ReconstructionEnabled = c2.rec.ReconstructionEnabled = true;
                m_recView = new TwoChannelBuffer(c1, c2, OneDBuffer.Types.WaveletReconstruction);
                m_viewList.Add(m_recView);
            }
        }

        void channel_ReconstructionChanged(Channel sender)
        {
            // Both channels are assigned the sender's reconstruction settings before the buffer is
            // added or removed.
            m_channel1.rec = sender.rec;
            m_channel2.rec = sender.rec;

            if (!sender.rec.ReconstructionEnabled)
            {
                if (m_recView == null)
                    return;
                // Turning reconstruction off removes the buffer and drops the reference; it is not
                // recreated until reconstruction is on again.
                RemoveChannelView(m_recView);
                m_recView = null;
            }
            else
            {
                if (m_recView == null)
                {
                    m_recView = new TwoChannelBuffer(m_channel1, m_channel2, OneDBuffer.Types.WaveletReconstruction);
                    m_viewList.Add(m_recView);
                    // A new buffer is sized before Recalculate fills it.
                    InitDataBuffers();
                }
                Recalculate();
            }
            Redraw();
        }

        void channel_Recalculated(Channel c)
        {
            // Either channel's recalculation redoes the whole pair, since both feed every buffer.
            Recalculate();
            Redraw();
        }
        void channel_HiddenChanged(Channel c)
        {
            // As in SingleChannelView: a view its form has already removed (when the other
            // channel was hidden) is not closed again.
            if (Parent == null)
                return;
            (Parent as ViewForm).CloseView(this);
        }

        public override bool AllowDrop
        {
            // The pair is fixed, so no channel can be dropped onto this view.
            get
            {
                return false;
            }
            set
            {
            }
        }

        public override void CloseView()
        {
            m_channel1.DecViewCount();
            m_channel2.DecViewCount();
            // A new delegate for the same method and target removes the one added in the
            // constructor, since delegate equality compares target and method.
            m_channel1.HiddenChanged -= new Channel.ChannelEventHandler(channel_HiddenChanged);
            m_channel2.HiddenChanged -= new Channel.ChannelEventHandler(channel_HiddenChanged);
            m_channel1.Recalculated -= new Channel.ChannelEventHandler(channel_Recalculated);
            m_channel2.Recalculated -= new Channel.ChannelEventHandler(channel_Recalculated);
            m_channel1.ReconstructionChanged -= new Channel.ChannelEventHandler(channel_ReconstructionChanged);
            ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(List_RangeChanged);
        }

        public int ChannelID1
        {
            get { return m_channel1.id; }
        }

        public int ChannelID2
        {
            get { return m_channel2.id; }
        }

    }

}
