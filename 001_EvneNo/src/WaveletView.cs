/*
 * Shows a colour scalogram of one channel, or a coherence map of two channels, which the native
 * library draws behind the handle m_ptr. The constructor that runs sets the mode, and a non-null
 * m_channel2 marks the two-channel mode, which most handlers check. Dragging across the plot
 * either narrows the shown scale range (with Shift) or sets the reconstruction band S1..S2 in the
 * channel's rec. That band is then copied to the other channels, sent to the filtration control
 * and shown in the bottom WaveletDerivedView. Recalculate is the shared path: it rebuilds the
 * native geometry, sets the plot parameters, computes the bitmap and refreshes the legend and the
 * bottom strip.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    public class WaveletView : BaseCPView
    {
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void CreateScalogram(IntPtr sc, int imgWidth, int dataWidth, int imgHeight, float s1, float s2, int wavelet, bool log);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CalculateScalogram(IntPtr sc, int chan, int left, int right, bool modulus, int extMethod, ref float max, ref float min);
        
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CalculateXWT(IntPtr sc, int chan1, int chan2, int left, int right, int extMethod,
            ref float max, ref float min, [In, Out] float[] arg, int argNX, int argNY, int argStep);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr CalculateWCoherence(IntPtr sc, int chan1, int chan2, int left, int right, int extMethod,
            ref float max, ref float min, [In, Out] float[] arg, int argNX, int argNY, int argStep);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void SetScalogramPlotParam(IntPtr sc, bool showCOI, bool showSignificance, bool log, int palette, float amp, bool autoscale, float max, float min);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern float GetScalogramValue(IntPtr sc, int x, int y);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern int GetScalogramChannelId(IntPtr ptr);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void GetScalogramMaxMin(IntPtr ptr, int y1, int y2, ref float max, ref float min);
        
        /// <summary>
        /// Current parameters, replaced only by the SetWaveletParam overloads. In the two-channel
        /// mode it must be an XwtParam, because Recalculate and DrawAux cast it to that type.
        /// </summary>
        WaveletParam m_param;

        /// <summary>
        /// Assigned only by SetFiltrationControl, and only in the one-channel mode.
        /// SendFiltrationParam pushes the current band and wavelet into it.
        /// </summary>
        Filtration.FiltrationWavelet m_filtrationControl;

        /// <summary>
        /// Created only by the one-channel constructor, so it stays null in the two-channel mode,
        /// which is why Recalculate tests it for null.
        /// </summary>
        WaveletDerivedView m_drvView;
        
        // Channel for cross wavelet transfrom
        Channel m_channel2;
        /// <summary>
        /// Phase grid filled by the native call in Recalculate: argNY rows of argNX values in
        /// row-major order, which DrawAux reads as arrow angles.
        /// </summary>
        float[] argAR;
        int argNX, argNY;
        
        // constructor for cross wavelet transform of two channels
        public WaveletView(IntPtr scalogram, IntPtr dataFile, Channel c1, Channel c2, int dataLength, WaveletParam p) : base(scalogram, dataFile, c1, dataLength, p)
        {
            // The two-channel map is always computed on the real part, and the real/modulus button
            // is hidden further down.
            p.Modulus = false;

            m_channel2 = c2;
            // These handlers are removed again in OnFormClosed. The RangeChanged handler keeps
            // DataLength in step with the shared window.
            m_channel2.IncViewCount();
            m_channel2.Recalculated += new Channel.ChannelEventHandler(m_channel_Recalculated);
            m_channel2.HiddenChanged += new Channel.ChannelEventHandler(m_channel_HiddenChanged);
            m_channel2.List.RangeChanged += new ChannelList.RangeChangedEventHandler(List_RangeChanged);

            Text = c1.Name + " - " + c2.Name;
            // DataLength counts samples inclusively: with Left 100 and Right 599 it is 500.
            p.DataLength = c1.Right - c1.Left + 1;
            SetWaveletParam(p);
            m_maxAmplification = 100;

            tsbParameters.Click += new EventHandler(tsbParameters_Click);

            tsbUnselect.Visible = true;
            tsbUnselect.Click += new EventHandler(tsbUnselect_Click);

            tsbRealModulus.Checked = false;
            tsbRealModulus.Visible = false;
        }

        // constructor for wavelet transform of one channel
        public WaveletView(IntPtr scalogram, IntPtr dataFile, Channel c, int dataLength, WaveletParam p) : base(scalogram, dataFile, c, dataLength, p)
        {
            // ReconstructionChanged and RangeChanged are joined here and left again in
            // OnFormClosed.
            c.ReconstructionChanged += new Channel.ChannelEventHandler(m_channel_ReconstructionChanged);
            c.List.RangeChanged += new ChannelList.RangeChangedEventHandler(List_RangeChanged);
            Text = c.Name + " - Вейвлетограмма";
            p.DataLength = c.Right - c.Left + 1;
            SetWaveletParam(p);
            m_maxAmplification = 100;

            tsbRealModulus.Visible = true;
            tsbRealModulus.Click += new EventHandler(TsbRealModulus_Click);
            tsbParameters.Click += new EventHandler(tsbParameters_Click);
            tsbUnselect.Visible = true;
            tsbUnselect.Click += new EventHandler(tsbUnselect_Click);

            cmsBottomView.Opening += new System.ComponentModel.CancelEventHandler(CmsBottomView_Opening);
            tsbBottomView.Click += new EventHandler(TsbBottomView_Click);
            tsmiCloseBottomView.Click += new EventHandler(TsmiNoBottomView_Click);
            tsmiOption2Bottom.Click += new EventHandler(TsmiOption2_Click);
            tsmiOption1Bottom.Click += new EventHandler(TsmiOption1_Click);
            tsmiOption2.Click += new EventHandler(TsmiOption2_Click);
            tsmiOption1.Click += new EventHandler(TsmiOption1_Click);
            tsmiNoBottomView.Click += new EventHandler(TsmiNoBottomView_Click);
            tsbBottomView.Visible = true;
            // This must come after SetWaveletParam, because building the bottom view reads m_param
            // through DerivativeContent to tick the menu items.
            InitDerivativeView();

            panelPlot.MouseClick += new MouseEventHandler(panelPlot_MouseClick);
        }

        private void List_RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
        {
            // Range changes are ignored while the form is hidden. Otherwise SetRange updates
            // DataLength and may clamp the reconstruction band.
            if (!Visible)
                return;
            SetRange(left, right);
        }

        private void InitDerivativeView()
        {
            m_drvView = new WaveletDerivedView(this);
            m_drvView.Dock = DockStyle.Fill;
            BottomViewPanel.Controls.Add(m_drvView);
            m_drvView.MouseClick += new MouseEventHandler(M_drvView_MouseClick);
            // Option 1 stands for SAWP and option 2 for reconstruction. The bottom-strip menu
            // copies the ticks of the main menu, so the two menus always agree.
            tsmiOption1.Checked = DerivativeContent != WaveletDerivedView.Content.Reconstruction;
            tsmiOption2.Checked = DerivativeContent == WaveletDerivedView.Content.Reconstruction;
            tsmiOption1Bottom.Checked = tsmiOption1.Checked;
            tsmiOption2Bottom.Checked = tsmiOption2.Checked;
        }

        private void TsmiNoBottomView_Click(object sender, EventArgs e)
        {
            // Clearing the flag stops later selections in ProcessSelection from opening the strip
            // again.
            m_param.EnableDerivativeView = false;
            HideBottomView();
        }

        private void TsbBottomView_Click(object sender, EventArgs e)
        {
        }

        void CmsBottomView_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void M_drvView_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            // The menu position adds the derived view's offset inside BottomViewPanel, the panel's
            // offset and the click point, which gives coordinates relative to this form.
            cmsBottomView.Show(this, m_drvView.Left + BottomViewPanel.Left + e.Location.X, m_drvView.Top + BottomViewPanel.Top + e.Location.Y);
        }

        /// <summary>
        /// The strip content follows the modulus flag: modulus gives SAWP, and the real part gives
        /// reconstruction.
        /// </summary>
        public WaveletDerivedView.Content DerivativeContent => m_param.Modulus ? WaveletDerivedView.Content.SAWP : WaveletDerivedView.Content.Reconstruction;

        private void TsmiOption1_Click(object sender, EventArgs e)
        {
            tsmiOption1Bottom.Checked = true;
            tsmiOption2Bottom.Checked = false;
            tsmiOption1.Checked = true;
            tsmiOption2.Checked = false;
            // The modulus mode is switched on if it is off, so that the strip content and the
            // plotted quantity match. RealModulusToggle also recalculates the scalogram.
            if (!m_param.Modulus)
                RealModulusToggle();
            // The strip is opened and filled here only when a non-empty band exists and the strip
            // was disabled before. In every case the flag is then set, so later selections show
            // the strip.
            if (m_channel.rec.S1 != m_channel.rec.S2 && !m_param.EnableDerivativeView)
            {
                if (!m_drvView.Visible)
                    ShowBottomView();
                m_drvView.UpdateView(DerivativeContent);
            }
            m_param.EnableDerivativeView = true;
        }

        private void TsmiOption2_Click(object sender, EventArgs e)
        {
            tsmiOption1Bottom.Checked = false;
            tsmiOption2Bottom.Checked = true;
            tsmiOption1.Checked = false;
            tsmiOption2.Checked = true;
            // Mirrors TsmiOption1_Click: the real part is switched on if needed, and the strip
            // then shows the reconstruction.
            if (m_param.Modulus)
                RealModulusToggle();
            if (m_channel.rec.S1 != m_channel.rec.S2 && !m_param.EnableDerivativeView)
            {
                if (!m_drvView.Visible)
                    ShowBottomView();

                m_drvView.UpdateView(DerivativeContent);
            }
            m_param.EnableDerivativeView = true;
        }

        public int Channel2ID
        {
            get 
            {
                return m_channel2.id;
            }
        }

        private void tsbUnselect_Click(object sender, EventArgs e)
        {
            // Turning on UseAllScales discards a Shift-zoomed scale range. The native geometry is
            // rebuilt for the full scale span before recalculating.
            m_param.UseAllScales = true;
            CreateScalogram(m_ptr,
                            m_param.ImageWidth, m_param.ExtendedWidth, m_param.ImageHeight,
                            m_param.PixelScale1, m_param.PixelScale2,
                            (int)m_param.Wavelet, m_param.LogarithmicScale);
            Recalculate();
            Redraw(false, false);
        }

        public void SetFiltrationControl(Filtration.FiltrationWavelet control)
        {
            // In the two-channel mode the control is never joined, so no filtration parameters
            // reach this view.
            if (m_channel2 != null)
                return;
            control.ParamChanged += new EventHandler(FiltrationParamChanged);
            m_filtrationControl = control;
        }

        private void FiltrationParamChanged(object sender, EventArgs e)
        {
            if (m_channel2 != null)
                return;
            // A candidate pair is built from a clone of the wavelet parameters and the channel's
            // rec, taking the wavelet and the band from the control.
            WaveletParam newWp = (WaveletParam)this.m_param.Clone();
            ReconstructionParam newRp = m_channel.rec;
            Filtration.FiltrationWavelet fc = (Filtration.FiltrationWavelet)sender;
            newWp.Wavelet = fc.Wavelet;
            newRp.S1 = fc.LowerScale;
            newRp.S2 = fc.UpperScale;
            // A zero scale or an inverted band, for example lower 8 and upper 4, is dropped
            // without any change.
            if (newRp.S1 == 0 || newRp.S2 == 0 || newRp.S1 > newRp.S2)
                return;
            SetWaveletParam(newWp, newRp);
        }

        private void SendFiltrationParam()
        {
            if (m_channel2 != null)
                return;
            ReconstructionParam rp = m_channel.rec;
            m_filtrationControl.LowerScale = rp.S1;
            m_filtrationControl.UpperScale = rp.S2;
            m_filtrationControl.Wavelet = m_param.Wavelet;
            // Resolution is the inclusive count of pixel rows the band covers: if S1 maps to row
            // 10 and S2 to row 49, it is 40.
            int y1 = m_param.ScaleToY(rp.S1);
            int y2 = m_param.ScaleToY(rp.S2);
            m_filtrationControl.Resolution = y2 - y1 + 1;
            // Only ExtentionMethod.None becomes constant padding, and every other method becomes
            // mirror padding.
            m_filtrationControl.PaddingMethod = m_param.ExtMethod == WaveletParam.ExtentionMethod.None ?
                Filtration.DataPaddingMethod.Constant : Filtration.DataPaddingMethod.Mirror;
        }

        // sets param local to WaveletView
        private void SetWaveletParam(WaveletParam p)
        {
            // Stores p itself, not a clone, so later changes to m_param, such as forcing Modulus,
            // also reach the caller's object. The button shows the real part as checked, and the
            // amplification track bar works only with a linear palette.
            m_param = p;
            SetColorPlotParam(m_param);
            tsbRealModulus.Checked = !m_param.Modulus;
            trackBar1.Enabled = !m_param.LogPalette;
        }

        protected override void Recalculate()
        {
            // Until the memory bitmap exists there is nothing to draw into. The previous native
            // bitmap is released before a new one replaces m_bmp.
            if (m_memoryBitmap == null)
                return;
            if (m_bmp != IntPtr.Zero)
                DeleteObject(m_bmp);
            // Max and min are filled by the native call and then set the legend range; a range the
            // user fixed is handed to it and comes back.
            float max = 0, min = 0;
            Rectangle rect = PlotRectangle;
            // The native geometry is rebuilt at the current plot-rectangle size, so a resize takes
            // effect on the next recalculation.
            CreateScalogram(m_ptr, 
                rect.Width, m_param.ExtendedWidth, rect.Height, 
                m_param.PixelScale1, m_param.PixelScale2, (int)m_param.Wavelet, m_param.LogarithmicScale);

            // With a fixed scale the legend's bounds go to the native plot; otherwise zeros are
            // passed and the native side fills max and min.
            SetScalogramPlotParam(m_ptr, 
                m_param.ShowCOI, m_param.ShowSignificance, m_param.LogPalette, m_param.Palette,
                m_amp, m_param.Autoscale, m_fixedScale ? colorLegend1.MaxValue : 0, m_fixedScale ? colorLegend1.MinValue : 0);

            if (m_channel2 != null)
            {
                XwtParam xp = m_param as XwtParam;
                if (xp.ShowArg)
                {
                    // One arrow per ArgStep-sized cell, minus one in each direction: an ImageWidth
                    // of 400 with ArgStep 20 gives argNX = 19.
                    argNX = m_param.ImageWidth / xp.ArgStep - 1;
                    argNY = m_param.ImageHeight / xp.ArgStep - 1;
                    argAR = new float[argNX * argNY];
                }
                else
                    argAR = null;
                // The extension method is passed as 0 here, whatever ExtMethod holds.
                m_bmp = CalculateWCoherence(m_ptr, m_channel.id, m_channel2.id,
                                        m_channel.Left, m_channel.Right, 0,
                                        ref max, ref min, argAR, argNX, argNY, xp.ArgStep);
            }
            else
                m_bmp = CalculateScalogram(m_ptr, m_channel.id, m_channel.Left, m_channel.Right, m_param.Modulus, (int)m_param.ExtMethod, ref max, ref min);

            // The legend takes the max and min returned by the native call, on a log scale when
            // the palette is logarithmic.
            colorLegend1.SetScale(max, min, m_param.LogPalette);

            // The bottom strip is refreshed only when it exists and is shown, so it always matches
            // the new scalogram.
            if (m_drvView != null && m_drvView.Visible)
                m_drvView.UpdateView(DerivativeContent);
        }

        protected override NeatScale OYScale
        {
            get
            {
                // The periods are divided by the header frequency to turn them into argument
                // units.
                double period1 = m_param.Period1 / ChannelList.m_header.freq;
                double period2 = m_param.Period2 / ChannelList.m_header.freq;

                NeatScale oyScale;

                // The time-formatted scales are used only when the argument is standard time and
                // the display type is also standard.
                bool stTime = m_mainSettings.ArgumentType == MainSettings.ArgumentTypes.StandardTime;
                stTime = stTime && m_mainSettings.m_timeDisplayType == MainSettings.TimeDisplayTypes.Standard;
                if (m_param.LogarithmicScale)
                {
                    if (stTime)
                        oyScale = new LogTimeScale();
                    else
                        oyScale = new NeatLogScale(10);
                }
                else
                {
                    if (stTime)
                    {
                        oyScale = new StandardTimeScale();
                        oyScale.format = LogTimeScale.Format;
                    }
                    else
                        oyScale = new NeatScale();
                }

                oyScale.Create(period1, period2, false);
                // The axis is reversed and runs from period1 to period2, so it matches the row
                // order of the scalogram image.
                oyScale.IsReverse = true;
                return oyScale;
            }
        }

        override public string OYText
        {
            get
            {
                string text = m_channel.Name + " - период";
                if (m_channel2 != null)
                    text = m_channel.Name + "-" + m_channel2.Name + " - период";

                // The unit suffix is added only when the axis does not already show formatted
                // standard time.
                if (!(m_mainSettings.ArgumentType == MainSettings.ArgumentTypes.StandardTime && m_mainSettings.m_timeDisplayType == MainSettings.TimeDisplayTypes.Standard))
                {
                    text += " (" + m_mainSettings.ArgumentString + ")";
                }
                return text;
            }
        }

        protected override void SetAmp(float amp)
        {
            // With a fixed legend the range is scaled by the ratio of the new amplification to the
            // old one, and m_amp is always updated.
            if (m_fixedScale)
            {
                float coef = amp / m_amp;

                if (!m_param.Modulus)
                {
                    // For the real part the range grows around its midpoint. With min -2, max 2
                    // and a coefficient of 2, the midpoint is 0 and the span 4, so the new range
                    // is -4..4.
                    float mid = (colorLegend1.MinValue + colorLegend1.MaxValue) / 2f;
                    float diff = colorLegend1.MaxValue - colorLegend1.MinValue;
                    float max = mid + diff / 2f * coef;
                    float min = mid - diff / 2f * coef;
                    colorLegend1.SetScale(max, min);
                }
                else
                {
                    // For the modulus only the top bound scales: a max of 3 with a coefficient of
                    // 0.5 becomes 1.5, and the min is kept.
                    float max = colorLegend1.MaxValue * coef;
                    colorLegend1.SetScale(max, colorLegend1.MinValue);
                }
            }

            m_amp = amp;
        }

        protected override void OnCPResize(Rectangle plotRect)
        {
        }

        protected override string GetToolTipInfo(int index, int y)
        {
            float freq = Convert.ToSingle(ChannelList.m_header.freq);
            
            float arg = XValue(index) / freq;
            string tip = "X = " + m_mainSettings.FormatArgument(NeatValue.Round(arg, 2)) + "\n";

            // The pixel row is turned into a scale, then into a period, then into argument units
            // by dividing by the frequency.
            float per = m_param.ScaleToPeriod(m_param.YToScale(y)) / freq;
            tip += "P = " + m_mainSettings.FormatArgument(NeatValue.Round(per, 2)) + "\n";

            float value = GetScalogramValue(m_ptr, index, y);
            // The 1.0 forces floating-point division. The native value is multiplied by the square
            // root of samples per pixel: 1000 samples over 250 pixels gives a factor of 2.
            double samplesPerPixel = (m_channel.Right - m_channel.Left + 1.0) / PlotWidth;
            value *= (float)Math.Sqrt(samplesPerPixel);

            if (m_channel2 == null)
                tip += "W = " + NeatValue.Round(value, 2).ToString(MainSettings.m_nfi);
            else
                tip += "XWT = " + NeatValue.Round(value, 2).ToString(MainSettings.m_nfi);
            return tip;
        }

        protected override void SetRange(int left, int right)
        {
            if (m_param != null)
            {
                int newlength = right - left + 1;
                // Only a change in window length moves the scale-to-row mapping, so the band is
                // checked against it only then.
                if (newlength != m_param.DataLength)
                {
                    m_param.DataLength = newlength;
                    if (m_channel.rec.ReconstructionEnabled && m_channel2 == null)
                    {
                        int y1 = m_param.ScaleToY(m_channel.rec.S1);
                        int y2 = m_param.ScaleToY(m_channel.rec.S2);
                        // A band whose S2 now maps past the last row is pulled back to the last
                        // row.
                        if (y2 >= m_param.ImageHeight)
                        {
                            y2 = m_param.ImageHeight - 1;
                            m_channel.rec.S2 = m_param.YToScale(y2);
                        }
                        // If both ends land on the same row, the band collapses, reconstruction is
                        // turned off and listeners are notified.
                        if (y1 == y2)
                        {
                            m_channel.rec.S1 = m_channel.rec.S2;
                            m_channel.rec.ReconstructionEnabled = false;
                            m_channel.InvokeReconstructionChanged();
                        }
                    }
                }
            }
            // The base range update runs in every case, whether or not the length changed.
            base.SetRange(left, right);
        }

        protected override bool AllowSelection()
        {
            return true;
        }

        protected override void ProcessSelection(int y1, int y2)
        {
            bool doReconstruction = m_channel.rec.ReconstructionEnabled;
            // y1 and y2 are pixel rows in drag order, so they are sorted into top and bottom
            // first.
            int ty1 = Math.Min(y1, y2);
            int ty2 = Math.Max(y1, y2);
            if (ModifierKeys == Keys.Shift)
            {
                // A Shift-drag over the whole image height would change nothing and is ignored.
                if (ty1 == 0 && ty2 == m_param.ImageHeight)
                    return;
                float s1 = m_param.YToScale(ty1);
                float s2 = m_param.YToScale(ty2);

                m_param.UseAllScales = false;
                m_param.Scale1 = s1;
                m_param.Scale2 = s2;

                if (doReconstruction && m_channel2 == null)
                {
                    // An active band is cut down to the new scale range: a band of 4..32 zoomed to
                    // 8..64 becomes 8..32.
                    m_channel.rec.S1 = Math.Max(m_channel.rec.S1, m_param.Scale1);
                    m_channel.rec.S2 = Math.Min(m_channel.rec.S2, m_param.Scale2);
                }
                CreateScalogram(m_ptr,
                                m_param.ImageWidth, m_param.ExtendedWidth, m_param.ImageHeight,
                                m_param.PixelScale1, m_param.PixelScale2, (int)m_param.Wavelet, m_param.LogarithmicScale);
                Recalculate();
                Redraw(false, false);
            }
            else
            {
                if(m_channel2 == null)
                {
                    // A click without a drag clears the reconstruction and hides the strip. A drag
                    // sets the band and, if the strip is enabled, shows it.
                    if (y1 == y2)
                    {
                        m_channel.rec.ReconstructionEnabled = false;
                        HideBottomView();
                    }
                    else
                    {
                        m_channel.rec.ReconstructionEnabled = true;
                        m_channel.rec.S1 = m_param.YToScale(ty1);
                        m_channel.rec.S2 = m_param.YToScale(ty2);
                        if (m_param.EnableDerivativeView)
                        {
                            if (!m_drvView.Visible)
                                ShowBottomView();

                            m_drvView.UpdateView(DerivativeContent);
                        }
                    }
                }
            }
            foreach (Channel tc in ChannelList.Current)
            {
                bool doTheSame = tc.rec.ReconstructionEnabled;
                // Every channel takes this channel's band but keeps its own enabled flag.
                tc.rec = m_channel.rec;
                tc.rec.ReconstructionEnabled = doTheSame;
            }
            foreach (Channel tc in ChannelList.Current)
                if (tc == m_channel || tc.rec.ReconstructionEnabled == true)
                    tc.InvokeReconstructionChanged();
            Redraw(false, false);
            // In the two-channel mode this call returns at once.
            SendFiltrationParam();
        }

        private void RealModulusToggle()
        {
            // The button's checked state means the real part. Modulus turns reconstruction off and
            // uses a log palette, while the real part uses a linear palette. The menu ticks follow
            // DerivativeContent.
            m_param.Modulus = !m_param.Modulus;
            tsbRealModulus.Checked = !m_param.Modulus;
            if (m_param.Modulus)   // Modulus
            {
                m_channel.rec.ReconstructionEnabled = false;
                m_param.LogPalette = true;
                tsmiOption1Bottom.Checked = tsmiOption1.Checked = true;
                tsmiOption2Bottom.Checked = tsmiOption2.Checked = false;

            }
            else   // real part
            {
                m_param.LogPalette = false;
                tsmiOption1Bottom.Checked = tsmiOption1.Checked = false;
                tsmiOption2Bottom.Checked = tsmiOption2.Checked = true;
            }
            // The scalogram is recalculated before the strip refresh, so a SAWP strip reads the
            // new native data.
            Recalculate();
            if (m_param.EnableDerivativeView && m_channel.rec.S1 != m_channel.rec.S2)
                m_drvView.UpdateView(DerivativeContent);
            Redraw(false, false);
            m_channel.InvokeReconstructionChanged();
        }

        private void TsbRealModulus_Click(object sender, EventArgs e)
        {
            RealModulusToggle();
        }

        private void SetWaveletParam(WaveletParam wp, ReconstructionParam rp)
        {
            // Nothing happens when both parameter sets equal the current ones.
            if (wp.Equals(m_param) && rp.Equals(m_channel.rec))
                return;
            // doRecon is captured before rec is replaced, so the check near the end can see
            // reconstruction switched off by the new rp.
            bool doRecon = m_channel.rec.ReconstructionEnabled && m_channel2 == null;

            colorLegend1.PaletteId = wp.Palette;
            bool needsRedraw = !wp.Equals(this.m_param);
            // A clone is stored, so the dialog's or control's object is not shared, and m_cpParam
            // and m_param both refer to that clone.
            m_cpParam = (WaveletParam)wp.Clone();
            m_param = (WaveletParam)m_cpParam;
            ShowLegend(wp.ShowLegend);

            if (wp.LogPalette)
                tsbRealModulus.Checked = false;

            // Only the one-channel mode takes the new band into the channel.
            if (m_channel2 == null)
                m_channel.rec = rp;
                

            if (doRecon)
            {
                // If the native scalogram already holds this channel and the wavelet parameters
                // are unchanged, a notification is enough; otherwise a full recalculation is
                // forced.
                if (GetScalogramChannelId(m_ptr) == m_channel.id && !needsRedraw)
                    m_channel.InvokeReconstructionChanged();
                else
                    needsRedraw = true;
            }


            if (needsRedraw)
            {
                Recalculate();
                if (m_channel2 == null)
                    m_channel.InvokeReconstructionChanged();
            }
            Redraw(false, false);
            SendFiltrationParam();
            if (m_channel.rec.ReconstructionEnabled == false && doRecon == true)
                m_channel.InvokeReconstructionChanged();

            trackBar1.Enabled = !m_param.LogPalette;
            // The final parameters are saved through SaveSettings after every applied change.
            m_param.SaveSettings();
        }

        private void tsbParameters_Click(object sender, EventArgs e)
        {
            if(m_channel2 != null)
            {
                // The dialog edits a clone, so Cancel leaves the view unchanged. The two-channel
                // mode passes the clone as an XwtParam.
                WaveletViewOptions wvo = new WaveletViewOptions((XwtParam)m_param.Clone(), m_channel.rec);
                if (wvo.ShowDialog(this.MdiParent) == DialogResult.Cancel)
                    return;
                SetWaveletParam(wvo.WaveletParameters, wvo.ReconstructionParameters);
            }
            else
            {
                WaveletViewOptions wvo = new WaveletViewOptions((WaveletParam)m_param.Clone(), m_channel.rec);
                if (wvo.ShowDialog(this.MdiParent) == DialogResult.Cancel)
                    return;
                SetWaveletParam(wvo.WaveletParameters, wvo.ReconstructionParameters);
            }
        }

        private void m_channel_ReconstructionChanged(Channel c)
        {
            Redraw(false, false);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The channels, their list and the filtration window outlive the view, so it leaves
            // the events its constructor and SetFiltrationControl joined.
            m_channel.ReconstructionChanged -= new Channel.ChannelEventHandler(m_channel_ReconstructionChanged);
            m_channel.List.RangeChanged -= new ChannelList.RangeChangedEventHandler(List_RangeChanged);
            if (m_channel2 != null)
            {
                m_channel2.Recalculated -= new Channel.ChannelEventHandler(m_channel_Recalculated);
                m_channel2.HiddenChanged -= new Channel.ChannelEventHandler(m_channel_HiddenChanged);
            }
            if (m_filtrationControl != null)
                m_filtrationControl.ParamChanged -= new EventHandler(FiltrationParamChanged);
            base.OnFormClosed(e);
        }

        public bool DoReconstruction
        {
            get
            {
                // True only in the one-channel mode, with valid parameters and reconstruction
                // enabled.
                return m_param.ReconstructionValid && m_channel.rec.ReconstructionEnabled && m_channel2 == null;
            }
        }

        public WaveletParam Parameters
        {
            get
            {
                return m_param;
            }
        }

        protected override void DrawAux()
        {
            Rectangle rect = this.PlotRectangle;
            if(m_channel2 != null)
            {
                XwtParam xp = m_param as XwtParam;
                if (!xp.ShowArg)
                    return;
                int step = xp.ArgStep;
                // An arrow is drawn at the centre of each ArgStep cell, its angle taken from
                // argAR, and values below -π mean no arrow. With step 30, the arrow length is
                // capped at 20, giving a shaft of 14 px and head strokes of 10 px at ±15°.
                int arrowLength = Math.Min(20, step);
                double len1 = arrowLength * 0.7;
                double len2 = arrowLength * 0.5;
                double headAngle = Math.PI / 12;
                for (int y = 0; y < argNY; y++)
                {
                    // A cell centre lies half a step into its cell: for step 30, column 0 is at 15
                    // px and column 1 at 45 px. Screen y grows downward, so a positive angle
                    // points down.
                    int by = step / 2 + y * step;
                    for (int x = 0; x < argNX; x++)
                    {
                        double val = argAR[y * argNX + x];
                        if (val < -Math.PI)
                            continue;

                        int bx = step / 2 + x * step;
                        Point p1 = new Point(bx + rect.Left, by + rect.Top);
                        Point p2 = new Point(p1.X + (int)(len1 * Math.Cos(val)), p1.Y + (int)(len1 * Math.Sin(val)));
                        m_memoryGraphics.DrawLine(Pens.Black, p1, p2);
                        Point p3 = new Point(p1.X + (int)(len2 * Math.Cos(val - headAngle)), p1.Y + (int)(len2 * Math.Sin(val - headAngle)));
                        Point p4 = new Point(p1.X + (int)(len2 * Math.Cos(val + headAngle)), p1.Y + (int)(len2 * Math.Sin(val + headAngle)));
                        m_memoryGraphics.DrawLine(Pens.Black, p2, p3);
                        m_memoryGraphics.DrawLine(Pens.Black, p2, p4);
                    }
                }
            }
            int x1 = rect.Left;
            // A red bar at the left edge marks the rows of the band S1..S2 whenever the band is
            // non-empty.
            if (m_channel.rec.S1 != m_channel.rec.S2)
            {
                Pen p = new Pen(Color.Red, 3);
                int dy1 = m_param.ScaleToY(m_channel.rec.S1);
                int dy2 = m_param.ScaleToY(m_channel.rec.S2);
                m_memoryGraphics.DrawLine(p, x1, rect.Top + dy1, x1, rect.Top + dy2);
                p.Dispose();
            }
        }

        void panelPlot_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            // A new menu is built on every right click.
            ToolStripMenuItem tsmiForAll = new ToolStripMenuItem("Применить фильтрацию ко всем");
            tsmiForAll.Click += new EventHandler(tsmiAll_Click);

            ToolStripMenuItem tsmiCancel = new ToolStripMenuItem("Отменить фильтрацию");
            tsmiCancel.Click += new EventHandler(tsmiCancel_Click);

            ToolStripMenuItem tsmiCancelForAll = new ToolStripMenuItem("Отменить фильтрацию у всех");
            tsmiCancelForAll.Click += new EventHandler(tsmiCancelAll_Click);

            ContextMenuStrip cmsFiltering = new ContextMenuStrip()
            {
                Items = { tsmiForAll, tsmiCancel, tsmiCancelForAll }
            };
            cmsFiltering.Show(panelPlot.PointToScreen(e.Location));
        }

        private void tsmiCancelAll_Click(object sender, EventArgs e)
        {
            // Every channel's flag is cleared before any notification, so the listeners see the
            // final state.
            foreach (Channel tc in ChannelList.Current)
                tc.rec.ReconstructionEnabled = false;
            foreach (Channel tc in ChannelList.Current)
                tc.InvokeReconstructionChanged();
        }

        private void tsmiCancel_Click(object sender, EventArgs e)
        {
            m_channel.rec.ReconstructionEnabled = false;
            m_channel.InvokeReconstructionChanged();
        }

        private void tsmiAll_Click(object sender, EventArgs e)
        {
            // Unlike a selection, this copies the enabled flag as well, then notifies every
            // channel except this one.
            foreach (Channel tc in ChannelList.Current)
                tc.rec = m_channel.rec;
            foreach (Channel tc in ChannelList.Current)
                if (tc != m_channel)
                    tc.InvokeReconstructionChanged();
        }
        /// <summary>
        /// The bottom strip reads this native handle to compute SAWP.
        /// </summary>
        public IntPtr PScalogram
        {
            get
            {
                return this.m_ptr;
            }
        }
    }
}
