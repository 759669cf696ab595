/*
 * Builds a one-dimensional plot from the parent spectrogram view. UpdateView stores a content
 * selector and a row range minY..maxY, then rebuilds the buffers and redraws. Each refill reaches
 * UpdateChannelView, where the native IntegratedQuantity writes into the channel buffer using the
 * parent's spectrogram pointer and those three values. SaveData passes the same values to the
 * native save routine, and OYText labels the row range in frequencies.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace EvneNo
{
    public class SpectrogramDerivedView : DerivedView
    {
        /// <summary>
        /// The numeric values are sent to the native calls as the type argument, so renumbering
        /// members changes what those calls receive.
        /// </summary>
        public enum Content
        { ZerothMoment = 0, Hm0 = 1 };

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void IntegratedQuantity(IntPtr sp, [Out, In] float[] buffer, int y1, int y2, int type);
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SaveIntegratedQuantity(IntPtr sp, [MarshalAs(UnmanagedType.LPWStr)] String fileName, int y1, int y2, int type);

        private Content content;
        private int minY, maxY;

        public SpectrogramDerivedView(SpectrogramView parentView)
            : base(ContentType.SpectrogramDerived, parentView)
        {
            m_initialized = true;
        }

        protected override void UpdateChannelView(ChannelBuffer view)
        {
            // A hidden view skips the native call and keeps whatever its buffer held.
            if (!Visible)
                return;
            IntegratedQuantity(((SpectrogramView)parentView).PSpectrogram, view.m_v, minY, maxY, (int)content);
        }

        protected override string GetToolTipInfo(int x)
        {
            Rectangle rect = PlotRectangle;
            // Converts the pixel offset inside the plot to an index and divides it by the header
            // frequency; index 500 at freq 100 gives X = 5.
            double value = XIndex(x - rect.Left) / ChannelList.m_header.freq;
            string text = "X = " + MainSettings.Current.FormatArgument(NeatValue.Round(value, 2)) + "\n";
            if (content == Content.Hm0)
                text += "Hm0 = " + Value(x - rect.Left, view);
            else
                text += "m0 = " + Value(x - rect.Left, view);
            return text;
        }

        public override string OXText
        {
            get { return ""; }
        }

        public override string OYText
        {
            get {
                string result;
                if (content == Content.Hm0)
                    result = "Hm0 [";
                else
                    result = "m0 [";
                SpectrogramParam sp = ((SpectrogramView)parentView).Parameters;
                double f0 = sp.PixToFreq(minY);
                double f1 = sp.PixToFreq(maxY);
                // PixToFreq can map minY to a higher frequency than maxY, so the bounds are
                // ordered. With f0 0, f1 50, ImageHeight 101 and normal orientation, rows 10 and
                // 30 give 45 and 35, shown as [35, 45].
                double fMin = Math.Min(f0, f1);
                double fMax = Math.Max(f0, f1);
                result += NeatValue.Round(fMin, 2).ToString() + ", " + NeatValue.Round(fMax, 2).ToString() + "]";
                return result;
            }
        }

        public void UpdateView(Content content, int minY, int maxY)
        {
            // All three fields are set before the buffers are rebuilt because UpdateChannelView
            // reads them during UpdateBuffers.
            this.minY = minY;
            this.maxY = maxY;
            this.content = content;
            InitDataBuffers();
            UpdateBuffers();
            Redraw();
        }

        public void SaveData(string fileName)
        {
            SaveIntegratedQuantity(((SpectrogramView)parentView).PSpectrogram, fileName, minY, maxY, (int)content);
        }

        private Content CurrentContent
        {
            get { return content; }
        }
    }
}
