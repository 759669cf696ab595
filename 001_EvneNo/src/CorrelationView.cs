/*
 * Shows the cross-correlation of two channels as a curve over lag, computed by the native
 * Correlate call and read back through DataFile. A text block reports the peak value and peak lag
 * and, optionally, the correlation of the wavelet reconstructions and a linear fit between the
 * channels. The constructor sets the fragment to the given window or to the whole correlation, and
 * Recalculate then computes the correlation, its limits and the fit before UpdateBuffers fills the
 * plot buffers through UpdateChannelView. The correlation holds twice as many points as the
 * channel range, and lag indices become time by subtracting the centre and dividing by the sample
 * frequency. A mouse selection narrows the fragment through the parent ViewForm, while a change in
 * the length of the channel-list range resets the fragment to the full correlation.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;


using MathNet.Numerics.LinearAlgebra;

namespace EvneNo
{
    public class CorrelationView : DoubleChannelView
    {
        CorrelationViewSettings m_param;

        int m_fragmentLength, m_fragmentRight, m_fragmentLeft;

        /// <summary>
        /// Indices of the extreme points returned by GetLimits for the plain and the reconstructed
        /// correlation; m_B and m_Bw hold the signed extreme of larger magnitude and stay NaN until
        /// Recalculate sets them.
        /// </summary>
        int m_maxI, m_maxIRec;
        float m_B, m_Bw;
        /// <summary>
        /// The smaller id goes in the high 16 bits, so A-B and B-A give the same key; ids 3 and 5
        /// give (3 &lt;&lt; 16) + 5 = 196613. Recalculate later replaces this value with the id
        /// that Correlate returns.
        /// </summary>
        int m_correlationId; // correlationId = (ch1.id << 16) + ch2.id

        /// <summary>
        /// Slope, intercept and the two RMS values of the linear fit. LinearFit writes them only
        /// while ShowRegression is on; otherwise they keep their last values.
        /// </summary>
        double m_bfSlope;
        double m_bfIntercept;
        double m_bfRMS;
        double m_bfRMS1;

        public int CorrChannelId { get { return m_correlationId; } }

        public CorrelationView(Channel c1, Channel c2, CorrelationViewSettings viewSettings, int fragLeft = 0, int fragRight = 0)
            : base(c1, c2, viewSettings, ContentType.Correlation)
        {
            m_param = viewSettings;
            this.Text = c1.Name + " - " + c2.Name;

            int minId = Math.Min(c1.id, c2.id);
            int maxId = Math.Max(c1.id, c2.id);

            m_correlationId = (minId << 16) + maxId;
            m_B = float.NaN;
            m_Bw = float.NaN;

            // Records the length at creation, so that List_RangeChanged can tell when the channel
            // range has changed size.
            m_fragmentLength = DataLength;
            // An equal pair, including the default 0 and 0, means no window was given, and the
            // fragment covers the whole correlation.
            if (fragRight != fragLeft)
            {
                this.FragmentLeft = fragLeft;
                this.FragmentRight = fragRight;
            }
            else
            {
                this.FragmentLeft = 0;
                this.FragmentRight = m_fragmentLength - 1;
            }

            m_initialized = true;
            InitDataBuffers();
            Recalculate();
        }

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern int Correlate(IntPtr dataFile, int c1, int c2, bool rec, int left, int right);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        protected static extern void LinearFit(IntPtr dataFile, int c1, int c2, int left, int right, int shift, ref double slope, ref double intercept, ref double rms, ref double originalRMS);

        protected override int RightInfoWidth { get { return 100; } }

        public override NeatScale OXScale
        {
            get
            {
                // Lag axis centred on the middle of the correlation, in units of 1/freq. For
                // example, with length 2000 and freq 100, fragment 0..1999 maps to -10..9.99.
                int center = m_fragmentLength / 2;
                double period = 1.0 / ChannelList.m_header.freq;
                NeatScale ns = new NeatScale();
                ns.Create((FragmentLeft - center) * period, (FragmentRight - center) * period, false);
                return ns;
            }
        }

        public override string OYText
        {
            get { return m_channel1.Name + "-" + m_channel2.Name; }
        }

        public override string OXText
        {
            get { return ""; }
        }

        public override int FragmentLeft
        {
            get
            {
                return m_fragmentLeft;
            }
            set
            {
                // Clamps to 0..DataLength-1; left and right are clamped separately and are not
                // ordered against each other.
                m_fragmentLeft = Math.Max(value, 0);
                m_fragmentLeft = Math.Min(DataLength - 1, m_fragmentLeft);
            }
        }

        public override int FragmentRight
        {
            get
            {
                return m_fragmentRight;
            }
            set
            {
                m_fragmentRight = Math.Max(value, 0);
                m_fragmentRight = Math.Min(DataLength - 1, m_fragmentRight);
            }
        }

        public override int DataLength
        {
            get
            {
                // The correlation covers lags in both directions, so it has twice the channel
                // range length.
                return m_channel1.RangeLength * 2;
            }
        }

        protected override void List_RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
        {
            // если менялся диапазон channellist, то диапазон view увеличивать тоже
            // иначе просто считаем на том же диапазоне

            bool update = false;
            
            // When the range length changes, the fragment is reset to the whole new correlation.
            // The parent's range stack is reset only after the base handler has run, using the new
            // bounds.
            if (m_fragmentLength != DataLength)
            {// если длина ренжа на channel list изменилась, то увеличим ренж грамента на view
                update = true;
                m_fragmentLeft = 0;
                m_fragmentRight = DataLength - 1;
                m_fragmentLength = DataLength;
            }

            base.List_RangeChanged(sender, left, right, prevLeft, prevRight);

            if (update)
            {
                (this.Parent as ViewForm).ResetRangeStack(m_fragmentLeft, m_fragmentRight);
            }
        }

        /// <summary>
        /// Rebuilds and refills the buffers for the new window from the correlation already
        /// computed; Correlate is not called again.
        /// </summary>
        public override void SetFragmentRange(int left, int right)
        {
            this.FragmentLeft = left;
            this.FragmentRight = right;
            InitDataBuffers();
            UpdateBuffers();
            Redraw();
        }

        protected override void UpdateChannelView(ChannelBuffer view)
        {
            if (this.IsDisposed)
                return;

            // Reconstruction buffers read the correlation of the reconstructed signals stored
            // under the same id.
            bool wavelet = (view.m_type == OneDBuffer.Types.WaveletReconstruction);

            int length = view.Length;

            // A buffer with m_v gets one value series; otherwise it is filled as a pair of max and
            // min arrays.
            if (view.m_v != null)
                DataFile.GetPoints(ChannelList.m_dataFile, m_correlationId, true, wavelet, this.FragmentLeft, this.FragmentRight, length, view.m_v, null, null, -1);
            else
                DataFile.GetPoints(ChannelList.m_dataFile, m_correlationId, true, wavelet, this.FragmentLeft, this.FragmentRight, length, view.m_vmax, view.m_vmin, null, -1);

            // With fragment scaling, the y limits follow the visible fragment rather than the
            // whole correlation.
            if (m_scalingType == ScalingTypes.FragmentScale)
            {
                m_max = this.FragmentSignalMax;
                m_min = this.FragmentSignalMin;
            }
        }

        protected override void Recalculate()
        {
            if (m_channel1 == null || this.IsDisposed)
                return;

            // Correlate returns the id under which it stored the result, and every later read uses
            // that id.
            m_correlationId = Correlate(ChannelList.m_dataFile, ChannelID1, ChannelID2, false, this.ChannelLeft, this.ChannelRight);

            float min = 0, max = 0;
            DataFile.GetLimits(ChannelList.m_dataFile, 
                                m_correlationId, 
                                true, 
                                false, 
                                ref max, 
                                ref min, 
                                ref m_maxI);

            // Keeps the signed extreme of larger magnitude; for example, max 0.4 and min -0.7 give
            // m_B = -0.7. A tie goes to min.
            if (Math.Abs(max) > Math.Abs(min))
                m_B = max;
            else
                m_B = min;
                
 
            m_max = max;
            m_min = min;

            // When a reconstruction view is shown, both channels are reconstructed with channel
            // 1's S1 and S2 and then correlated again in reconstruction mode. The y limits are
            // widened to cover both curves.
            if (m_recView != null)
            {
                m_channel1.rec.ReconstructionEnabled = true;
                m_channel2.rec.ReconstructionEnabled = true;
                ReconstructionParam rp = m_channel1.rec;

                DataFile.Reconstruct(ChannelID1, this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);
                DataFile.Reconstruct(ChannelID2, this.ChannelLeft, this.ChannelRight, rp.S1, rp.S2);

                Correlate(ChannelList.m_dataFile, ChannelID1, ChannelID2, true, this.ChannelLeft, this.ChannelRight);

                DataFile.GetLimits(ChannelList.m_dataFile,
                                    m_correlationId,
                                    true,
                                    true,
                                    ref max,
                                    ref min,
                                    ref m_maxIRec);
                
                if (Math.Abs(max) > Math.Abs(min))
                    m_Bw = max;
                else
                    m_Bw = min;


                if (max > m_max)
                    m_max = max;
                if (min < m_min)
                    m_min = min;
            }

            // The fit is recomputed on the channel range, not on the visible fragment.
            if (m_param.ShowRegression)
                LinearFit(ChannelList.m_dataFile,
                                    ChannelID1,
                                    ChannelID2,
                                    this.ChannelLeft,
                                    this.ChannelRight,
                                    0,
                                    ref m_bfSlope, 
                                    ref m_bfIntercept,
                                    ref m_bfRMS,
                                    ref m_bfRMS1);

            UpdateBuffers();
        }
        
        /// <summary>
        /// Forwards the selection to the parent ViewForm instead of changing the fragment here; an
        /// unparented view ignores it.
        /// </summary>
        protected override void OnSelection(int newLeft, int newRight)
        {
            if (this.Parent == null)
                return;

            (this.Parent as ViewForm).SetFragmentRange(newLeft, newRight);
        }

        protected override void DrawAnything()
        {
            Rectangle r = this.LegendRectangle;
            NumberFormatInfo nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            // The rounding is applied to the distance from 1 and then shifted back, so values near
            // 1 keep their small difference from 1.
            double k = NeatValue.Round(m_B - 1, 3) + 1.0;
            string s = "K = " + k.ToString(nfi) + "\n";
            // The centre index rounds up for odd lengths: 2000 gives 1000 and 2001 gives 1001. For
            // example, a peak at index 1050 with freq 100 gives M = 0.5.
            int center = DataLength % 2 == 0 ? DataLength / 2 : DataLength / 2 + 1;
            
            double period = 1.0 / ChannelList.m_header.freq;
            double m = (m_maxI - center) * period;
            s += "M = " + NeatValue.Round(m, 2).ToString(nfi) + " "+MainSettings.Current.ArgumentString;
            if (m_recView != null)
            {
                s += "\nKw = " + NeatValue.Round(m_Bw, 3).ToString(nfi) + "\n";
                double mw = (m_maxIRec - center) * period;
                s += "Mw = " + NeatValue.Round(mw, 2).ToString(nfi);
            }

            if (m_param.ShowRegression)
            {
                s += "\n\nСКО\t = " + NeatValue.Round(m_bfRMS1, 3).ToString(nfi);
                
                s += "\n\nЛинейная регрессия \n(y = ax + b)";
                s += "\na\t = " + NeatValue.Round(m_bfSlope, 3).ToString(nfi);
                s += "\nb\t = " + NeatValue.Round(m_bfIntercept, 3).ToString(nfi);
                s += "\nско\t = " + NeatValue.Round(m_bfRMS, 3).ToString(nfi);
            }

            StringFormat sf = new StringFormat();

            m_memoryGraphics.DrawString(s, this.Font, Brushes.Black, r, sf);
            sf.Dispose();

            // Draws dashed vertical markers from the zero level to the curve at the peak column.
            // For example, with a plot height of 200 and limits -1..1, q = 100 and k1 = 100, so
            // the zero level lies 100 px above the bottom. A marker is drawn only if the peak's
            // column lies inside the plot.
            if (m_max > m_min)
            {
                r = this.PlotRectangle;
                double q = r.Height / (m_max - m_min);
                Pen p = new Pen(Color.Black);
                p.DashStyle = DashStyle.Dash;
                int k1 = (int)(-m_min * q);
                // Converts the data index of the peak into a plot column, and can give a column
                // outside the plot when the peak is outside the fragment.
                int x = ChannelToView(m_maxI);
                if (x >= 0 && x < r.Width) 
                {
                    int k2 = (int)((Value(x, this[0]) - m_min) * q);
                    m_memoryGraphics.DrawLine(p, x + r.Left, r.Bottom - k2, x + r.Left, r.Bottom - k1);
                }
                p.Dispose();

                if (m_recView != null)
                {
                    p = new Pen(Color.Red);
                    p.DashStyle = DashStyle.Dash;
                    x = ChannelToView(m_maxIRec);
                    if (x >= 0 && x < r.Width)
                    {
                        int k2 = (int)((Value(x, m_recView) - m_min) * q);
                        m_memoryGraphics.DrawLine(p, x + r.Left, r.Bottom - k2, x + r.Left, r.Bottom - k1);
                    }
                    p.Dispose();
                }
            }
        }

        
        /// <summary>
        /// Turns the hovered pixel into a column, finds the lag interval [x1, x2] that the column
        /// covers, and lets NeatInRange pick a value inside it for display.
        /// </summary>
        protected override string GetToolTipInfo(int ix)
        {
            int dx = ix - this.PlotRectangle.Left;

            NeatScale ns = this.OXScale;
            double min = ns.Min;
            double step = (ns.Max - min) / this.PlotRectangle.Width;
            double x1 = min + dx * step;
            double x2 = min + (dx + 1) * step;
            double x = NeatValue.NeatInRange(x1, x2);

            string s = "X = " + MainSettings.Current.FormatArgument(x) + "\n";

            s += "K = " + NeatValue.Round(this.Value(dx, this[0]), 2).ToString(MainSettings.m_nfi);
            if (m_recView != null)
                s += "\nKw = " + NeatValue.Round(this.Value(dx, m_recView), 2).ToString(MainSettings.m_nfi);

            return s;
        }

        /// <summary>
        /// The correlation axis is always fixed to -1..1, whatever the data holds.
        /// </summary>
        protected override void GetChannelScale()
        {
            m_channelMax = 1;
            m_channelMin = -1;
        }      

        float XValue(int i)
        {
            NeatScale ns = this.OXScale;
            double min = ns.Min;
            double step = (ns.Max - min) / this.PlotRectangle.Width;
            return (float)(min + (i + 0.5) * step);
        }    

        /// <summary>
        /// The setter acts only when ShowRegression changes. If that flag is unchanged, the new
        /// settings object is not stored; if it turns on, the fit is computed before the redraw.
        /// </summary>
        public CorrelationViewSettings Parameters
        {
            get { return m_param; }
            set
            {
                if (m_param.ShowRegression != value.ShowRegression)
                {
                    m_param = value;
                    if (value.ShowRegression)
                        LinearFit(ChannelList.m_dataFile,
                                ChannelID1,
                                ChannelID2,
                                this.ChannelLeft,
                                this.ChannelRight,
                                0,
                                ref m_bfSlope,
                                ref m_bfIntercept,
                                ref m_bfRMS,
                                ref m_bfRMS1);
                    Redraw();
                }
            }
        }
    }
}
