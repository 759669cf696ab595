/*
 * Fills the strip under a wavelet view with one of two curves: a SAWP curve computed by the native
 * library from the parent's scalogram, or the channel signal reconstructed over the scale band
 * S1..S2 held in the channel's rec. The parent chooses the content through its DerivativeContent
 * property or through UpdateView. UpdateChannelView writes the chosen curve into the view buffer.
 * The tooltip, the axis caption and the value range all follow the stored content field, and SAWP
 * gets a fixed 0..1 range.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvneNo
{
    public class WaveletDerivedView : DerivedView
    {
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void SAWP(IntPtr sc, [In, Out] float[] buffer, float s1, float s2, bool sqroot);

        Content content;
        public enum Content { SAWP, Reconstruction }

        public WaveletDerivedView(WaveletView parentView) : base(ContentType.WaveletDerived, parentView)
        {
            m_initialized = true;
        }

        /// <summary>
        /// Nothing is computed while the strip is hidden. The content is read again from the parent
        /// on every update, so it replaces whatever UpdateView last stored.
        /// </summary>
        protected override void UpdateChannelView(ChannelBuffer view)
        {
            if (!Visible)
                return;

            float s1 = channel.rec.S1;
            float s2 = channel.rec.S2;
            WaveletView wv = (WaveletView)parentView;
            IntPtr psc = wv.PScalogram;
            content = wv.DerivativeContent;
            if (content == Content.SAWP)
            {
                // The native call writes into view.m_v in place. It reads the scalogram behind the
                // parent's handle, limited to the band s1..s2.
                SAWP(psc, view.m_v, s1, s2, true);
            }
            else
            {
                // Reconstruction over the channel's Left..Right window and the band s1..s2 runs
                // first. The next call then reads view.m_v.Length points of that result into the
                // buffer.
                DataFile.Reconstruct(channel.id, channel.Left, channel.Right, s1, s2);
                DataFile.GetPointsRec(channel.id, channel.Left, channel.Right, view.m_v.Length, view.m_v, null);
            }
        }

        protected override string GetToolTipInfo(int x)
        {
            Rectangle plotRect = this.PlotRectangle;
            // The mouse x is made relative to the plot, XIndex maps it to a sample index, and
            // dividing by the header frequency turns it into an argument value.
            double arg = XIndex(x - plotRect.Left) / ChannelList.m_header.freq;

            string tip = "X = " + MainSettings.Current.FormatArgument(NeatValue.Round(arg, 2)) + "\n";
            if (content == Content.SAWP)
                tip += "SAWP = " + Value(x - plotRect.Left, view);
            else
                tip += "V = " + Value(x - plotRect.Left, view);
            return tip;
        }

        override public string OXText
        {
            get
            {
                return "";
            }
        }

        override public string OYText
        {
            get
            {
                
                string tip;
                if (content == Content.SAWP)
                    tip = "SAWP [";
                else
                    tip = channel.Name + " [";
                tip += NeatValue.Round(channel.rec.S1, 2).ToString() + ", " + NeatValue.Round(channel.rec.S2, 2) + "]";
                return tip;
            }
        }

        /// <summary>
        /// The order matters here: store the content, rebuild the data buffers, fill them through
        /// UpdateBuffers, then repaint.
        /// </summary>
        public void UpdateView(Content content)
        {
            this.content = content;
            InitDataBuffers();
            UpdateBuffers();
            Redraw();
        }

        /// <summary>
        /// SAWP is drawn on a fixed 0..1 range, while a reconstructed signal keeps the range the
        /// base view computes.
        /// </summary>
        override public float FragmentSignalMax => content == Content.SAWP ? 1 : base.FragmentSignalMax;
        override public float FragmentSignalMin => content == Content.SAWP ? 0 : base.FragmentSignalMin;
    }
}
