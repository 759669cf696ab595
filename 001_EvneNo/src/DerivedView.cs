/*
 * A base for plots drawn in line with a main channel view. It holds one Main buffer for the parent
 * view's channel, with one value per plot pixel. The x range follows the global channel range, and
 * the plot width and left edge are copied from the parent view so the pixels line up. Fragment
 * setters are ignored, and a selection changes the channel range of the whole ChannelList.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Базовый класс для представлений, производных от представления графиков сигналов по х.
    /// Не содержит информации о сигнале, берет информацию из базового представления.
    /// </summary>
    public abstract class DerivedView : ViewControl
    {
        /// <summary>
        /// The only buffer; InitDataBuffers gives it one value per plot pixel.
        /// </summary>
        protected ChannelBuffer view;

        /// <summary>
        /// Базовое представление
        /// </summary>
        protected BaseCPView parentView;

        protected Channel channel;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="type">Тип: дополнительный график, вейвлет-спектр или авто/взаимная энергия опорных вариаций</param>
        /// <param name="parent">Базовое представление</param>
        public DerivedView(ContentType type, BaseCPView parent)
            : base(type, new ViewSettings(){Grid=false, Interpolation=false, Samples=false})
        {
            parentView = parent;
            // The channel is found by the parent's channel id in the current ChannelList, so the
            // parent must already be bound to a channel.
            channel = ChannelList.Current.GetById(parentView.ChannelID);
            view = new ChannelBuffer(channel, OneDBuffer.Types.Main);
            m_viewList.Add(view);
        }

        public override void SetFragmentRange(int left, int right)
        { }

        protected override void OnSelection(int newLeft, int newRight)
        {
            // The selection changes the shared channel range rather than this view alone.
            ChannelList.Current.ChangeRange(newLeft, newRight);
        }

        protected override void Recalculate()
        {
            UpdateBuffers();
        }

        public override void CloseView()
        {}

        public override int FragmentLeft
        {
            get { return ChannelLeft; }
            set { }
        }

        public override int FragmentRight
        {
            get { return ChannelRight; }
            set { }
        }

        public override int DataLength
        {
            get { return ChannelList.m_header.npoints; }
        }

        public override NeatScale OXScale
        {
            get
            {
                NeatScale scale = MainSettings.Current.GetArgumentScale();
                double sampleFreq = ChannelList.m_header.freq;
                // Sample indices are divided by the sampling frequency, so the axis reads in
                // argument units; at 100 Hz, samples 0..1000 span 0..10.
                scale.Create(ChannelLeft / sampleFreq, ChannelRight / sampleFreq, false);
                return scale;
            }
        }

        protected override void GetChannelScale()
        { }

        public override Rectangle PlotRectangle
        {
            get
            {
                // Height and top come from this control; width and left edge come from the parent
                // when there is one, so x positions match its plot.
                Rectangle rc = base.PlotRectangle;
                if (parentView != null)
                {
                    rc.Width = parentView.PlotWidth;
                    rc.X = parentView.PlotRectangle.Left;
                }
                return rc;
            }
        }

        protected override void InitDataBuffers()
        {
            // A new array on every call, sized to the current plot width.
            view.m_v = new float[PlotRectangle.Width];
        }

        /// <summary>
        /// Overridden to do nothing here; the range is read through ChannelLeft and ChannelRight
        /// when drawing.
        /// </summary>
        protected override void List_RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
        {
        }
    }
}
