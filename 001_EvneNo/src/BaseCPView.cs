/*
 * Base form for the color-plot views: it keeps an off-screen bitmap (m_memoryBitmap) the size of
 * panelPlot, composes into it the GDI bitmap that subclasses produce in Recalculate (handle m_bmp)
 * along with axes, grid and control lines, and copies the result onto panelPlot. The constructor
 * subscribes to channel, settings and channel-list events, and the closing handler unsubscribes
 * from them. Resizing reallocates the buffer, calls OnCPResize, and then recalculates and redraws
 * only once Initialized is true. Ctrl+mouse move shows a crosshair with a tooltip, a left-button
 * drag picks a y band for ProcessSelection, and the scroll bar moves the channel range through its
 * list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

/*
 * In BaseCPView class it is assumed that m_memoryBitmap is not empty
 */

namespace EvneNo
{
    /// <summary>
    /// Base class for color plot views (spectrogram, dynamic spectrogram and wavelet view)
    /// </summary>
    public abstract partial class BaseCPView : Form
    {
        #region Constants
        /// <summary>
        /// GDI mix modes for SetROP2: R2_NOT inverts the destination pixels, so drawing the same
        /// line twice restores what was under it.
        /// </summary>
        const int R2_NOT = 6;
        const int R2_COPYPEN = 13;

        /// <summary>
        /// Duplication of C++ SP ptr
        /// </summary>
        protected IntPtr m_ptr;

        /// <summary>
        /// (Temporary) Handle to DDB
        /// </summary>
        protected IntPtr m_bmp;

        /// <summary>
        /// Duplication of C++ SP datafile id
        /// </summary>
        protected IntPtr m_dataFile;

        /// <summary>
        /// Frees a GDI object; the closing handler uses it to release the bitmap handle held in
        /// m_bmp.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"gdi32.dll")]
        protected static extern IntPtr DeleteObject(IntPtr hObj);

        /// <summary>
        /// Sets the mix mode of a device context; panelPlot_MouseMove sets R2_NOT before drawing
        /// the crosshair.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"gdi32.dll")]
        protected static extern int SetROP2(IntPtr hdc, int fnDrawMode);

        /// <summary>
        /// Draws from the current GDI position to the given point; DrawLine pairs it with MoveToEx.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"gdi32.dll")]
        protected static extern bool LineTo(IntPtr hdc, int nXEnd, int nYEnd);

        /// <summary>
        /// Moves the GDI current position; passing IntPtr.Zero as lpPoint discards the previous
        /// position.
        /// </summary>
        [System.Runtime.InteropServices.DllImport(@"gdi32.dll")]
        protected static extern bool MoveToEx(IntPtr hdc, int x, int y, IntPtr lpPoint);

        protected const int MARGIN = 5;

        /// <summary>
        /// Pixels reserved left of the plot for the OY axis; PlotRectangle starts this far from the
        /// panel's left edge.
        /// </summary>
        protected const int LEFT_INFO = 50;

        /// <summary>
        /// Pixels reserved under the plot for the OX axis; PlotRectangle is this much shorter than
        /// the panel.
        /// </summary>
        protected const int BOTTOM_INFO = 20;

        /// <summary>
        /// Passed to every Axis.DrawOY and Axis.DrawOX call in Redraw.
        /// </summary>
        protected const int STROKE = 3;

        /// <summary>
        /// Contains color map graph
        /// </summary>
        protected Bitmap m_memoryBitmap;

        /// <summary>
        /// Graphics of memory bitmap
        /// </summary>
        protected Graphics m_memoryGraphics;


        /// <summary>
        /// Minimum value of amplification 
        /// (0.1f means 10% of channel's amplitude will be shown)
        /// </summary>
        protected const float MIN_AMPLIFICATION = 0.1f;

        /// <summary>
        /// (> 1) Maximum amplification value
        /// </summary>
        protected float m_maxAmplification;

        /// <summary>
        /// Amplification
        /// </summary>
        protected float m_amp;

        /// <summary>
        /// Channel
        /// </summary>
        protected Channel m_channel;

        /// <summary>
        /// Length of input data in samples
        /// </summary>
        protected int m_dataLength;

        /// <summary>
        /// Y position of selection line
        /// </summary>
        protected int m_y1;

        /// <summary>
        /// Y position of selection line
        /// </summary>
        protected int m_y2;

        /// <summary>
        /// In selection process now
        /// </summary>
        protected bool m_inSelection;

        /// <summary>
        /// x coord to draw control lines on the top view
        /// </summary>
        protected int m_controlX;

        /// <summary>
        /// y coord to draw control lines on the top view
        /// </summary>
        protected int m_controlY;

        /// <summary>
        /// No adjustment should be applied to map range
        /// </summary>
        protected bool m_fixedScale;

        /// <summary>
        /// Various parameters
        /// </summary>
        protected ColorPlotParam m_cpParam;

        /// <summary>
        /// Configuration parameters
        /// </summary>
        protected MainSettings m_mainSettings;


        /// <summary>
        /// Placement of the last image drawn from m_bmp: it takes the plot's top-left corner but
        /// the bitmap's own size, so it can differ from PlotRectangle. Axes, grid and control
        /// lines, as well as the mouse hit test, all use it.
        /// </summary>
        protected Rectangle bmpRect;

        /// <summary>
        /// Should grid be drawn?
        /// </summary>
        protected bool m_drawGrid;

        /// <summary>
        /// Ox scale for color plot axis
        /// </summary>
        protected NeatScale m_oxScale;
        #endregion

        /// <summary>
        /// Tooltip window shown next to the cursor while Ctrl is held over the image.
        /// </summary>
        protected PopupForm m_popup;

        /// <summary>
        /// Plot size at the last handled resize; BaseCPView_Resize skips all work when neither
        /// dimension has changed.
        /// </summary>
        private int OldPlotWidth;

        private int OldPlotHeight;

        /// <summary>
        /// Event is triggered after surface selection
        /// </summary>
        public event CommandEventHandler Command;

        /// <summary>
        /// Id of the channel
        /// </summary>
        public int ChannelID
        {
            // Reads the id of the channel passed to the constructor.
            get { return m_channel.id; }
        }

        /// <summary>
        /// Stores the parameters and brings the controls in line with them (legend visibility,
        /// palette, autoscale button), so it must run after InitializeComponent.
        /// </summary>
        protected void SetColorPlotParam(ColorPlotParam p)
        {
            m_cpParam = p;
            ShowLegend(m_cpParam.ShowLegend);
            colorLegend1.PaletteId = m_cpParam.Palette;
            tsbAutoscale.Checked = m_cpParam.Autoscale;
        }

        /// <summary>
        /// Set by the Initialized property; while false, BaseCPView_Resize reallocates the buffer
        /// but neither recalculates nor redraws.
        /// </summary>
        protected bool m_initialized;
        /// <summary>
        /// False until background recalculation is finished
        /// </summary>
        public bool Initialized
        {
            get { return m_initialized; }
            set
            {
                m_initialized = value;
                if (m_initialized)
                {
                    // Setting true is what first fills the image: it recalculates the bitmap and
                    // then paints it at once. Setting false only clears the flag.
                    Recalculate();
                    Redraw(false, false);
                }
            }
        }

        /// <summary>
        /// Recalculate bitmap
        /// </summary>
        protected abstract void Recalculate();

        /// <summary>
        /// Adjust the view to the new plot rectangle
        /// </summary>
        protected abstract void OnCPResize(Rectangle plotRect);

        /// <summary>
        /// Value scale for the vertical axis; Redraw uses it for both the OY axis and the grid.
        /// </summary>
        protected abstract NeatScale OYScale { get; }

        /// <summary>
        /// Get string for tooltip display
        /// </summary>
        /// <param name="index">Horisontal selected position</param>
        /// <returns>Multiline tooltip</returns>
        protected abstract string GetToolTipInfo(int index, int y);

        /// <summary>
        /// Allow selection over y range to produce filtered output
        /// </summary>
        /// <returns></returns>
        protected abstract bool AllowSelection();

        /// <summary>
        /// Receives the two selection lines as offsets from the top of PlotRectangle, in the order
        /// they were dragged, so y1 may be greater than y2.
        /// </summary>
        protected abstract void ProcessSelection(int y1, int y2);

        /// <summary>
        /// Axis title that Redraw passes to Axis.DrawOY.
        /// </summary>
        public abstract string OYText { get; }

        /// <summary>
        /// Receives the amplification computed from the track bar position before each
        /// recalculation.
        /// </summary>
        protected abstract void SetAmp(float amp);


        /// <summary>
        /// Smallest plot width the form allows; the constructor turns it into the form's
        /// MinimumSize width.
        /// </summary>
        protected int MIN_PLOT_WIDTH = 200;

        #region Constructor

        /// <summary>
        /// The view counts itself on the channel (IncViewCount) and subscribes to channel, settings
        /// and scroll-step events; BaseCPView_FormClosing undoes these.
        /// </summary>
        protected BaseCPView(IntPtr ptr, IntPtr dataFile, Channel c, 
            int dataLength, ColorPlotParam p)
        {
            MainSettings settings = MainSettings.Current;
            
            m_channel = c;
            m_channel.IncViewCount();
            m_channel.Recalculated += m_channel_Recalculated;
            m_channel.HiddenChanged += m_channel_HiddenChanged;
            m_ptr = ptr;
            m_dataFile = dataFile;
            m_dataLength = dataLength;
            m_amp = 1.0f;
            m_mainSettings = settings;
            m_mainSettings.SettingsChanged += m_mainSettings_SettingsChanged;

            // The OX scale is created in argument units by dividing the channel's sample bounds by
            // the header freq, e.g. Left 2000 and Right 4000 at freq 1000 give 2.0 to 4.0.
            m_oxScale = m_mainSettings.GetArgumentScale();
            double freq = ChannelList.m_header.freq;
            m_oxScale.Create(m_channel.Left / freq, m_channel.Right / freq, false);

           
            m_cpParam = p;

            // Controls exist only after this call, so every access to panels, the legend or the
            // track bar comes after it.
            InitializeComponent();

            bottomViewPanel.Visible = BottomViewVisible;
            splitter1.Visible = BottomViewVisible;
            // Overrides the designer height of 10 and colors the splitter from the settings.
            splitter1.Height = 3;
            splitter1.BackColor = settings.AuxColor2;
            splitter1.SplitterMoved += splitter1_SplitterMoved;

            SetColorPlotParam(p);

            // With the designer range 0..1000 this puts the thumb at 500, the midpoint, where
            // TrackBarToAmp yields 1.
            trackBar1.Value = (trackBar1.Maximum - trackBar1.Minimum) / 2;

            m_popup = new PopupForm();
            m_popup.MouseMove += WaveletView_MouseMove;

            // Form width minus plot width is the space taken by everything other than the plot
            // (axis margin, legend, borders); adding MIN_PLOT_WIDTH keeps at least 200 plot
            // pixels.
            int width = this.Width - PlotRectangle.Width + MIN_PLOT_WIDTH;
            this.MinimumSize = new Size(width, this.MinimumSize.Height);

            tsbRealModulus.Visible = false;
            tsbLog.Visible = false;
            tsbUnselect.Visible = false;
            // The form is not yet visible here, so SetRange only sets up the scroll bar and
            // returns before recalculating.
            SetRange(m_channel.Left, m_channel.Right);
            ChannelList.Current.ScrollStepChanged += new EventHandler(m_inst_ScrollStepChanged);       
        }

        void splitter1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // Moving the splitter changes panelPlot's height without resizing the form, so the
            // resize logic is run by hand to reallocate the buffer.
            BaseCPView_Resize(this, new EventArgs());
        }
        #endregion

        void m_inst_ScrollStepChanged(object sender, EventArgs e)
        {
            // Keeps the scroll bar's step in line with the channel list's shared scroll step.
            UpdateScrollBarPosition();
        }

        void m_mainSettings_SettingsChanged(object sender, EventArgs e)
        {
            // The argument scale type comes from the settings, so it is fetched again and rebuilt
            // over the current channel range before redrawing.
            m_oxScale = m_mainSettings.GetArgumentScale();
            double freq = ChannelList.m_header.freq;
            m_oxScale.Create(m_channel.Left / freq, m_channel.Right / freq, false);
            Redraw(false, false);
        }

        protected void m_channel_HiddenChanged(Channel c)
        {
            // A view of a hidden channel closes itself; the closing handler then drops its
            // subscriptions.
            if (m_channel.Hidden)
                Close();
        }

        /// <summary>
        /// Should recalculate color map
        /// </summary>
        /// <param name="c">Channel which could've been changed </param>
        protected void m_channel_Recalculated(Channel c)
        {
            // The channel data changed, so the bitmap is rebuilt and painted at once.
            Recalculate();
            Redraw(false, false);
        }

        /// <summary>
        /// Show color map legend
        /// </summary>
        /// <param name="show"></param>
        public void ShowLegend(bool show)
        {
            // Returns early when nothing changes, so the width adjustment below is never applied
            // twice in a row.
            if (panel1.Visible == show)
                return;
            panel1.Visible = show;
            m_cpParam.ShowLegend = show;
            if (show)
            {
                // When showing, the width grows before the minimum does; when hiding, the minimum
                // shrinks before the width. Otherwise the old minimum would clamp the narrower
                // width. With the designer's 81-pixel legend, both change by 81.
                Width += panel1.Width;
                MinimumSize = new Size(MinimumSize.Width + panel1.Width, MinimumSize.Height);
            }
            else
            {
                MinimumSize = new Size(MinimumSize.Width - panel1.Width, MinimumSize.Height);
                Width -= panel1.Width;
            }
        }

        /// <summary>
        /// Set the range of arguments [left, right]
        /// </summary>
        /// <param name="left">left margin (i.e. value of the center for the first column)</param>
        /// <param name="right">right margin (i.e. value of the center for the last column)</param>
        protected virtual void SetRange(int left, int right)
        {
            // The scroll bar is updated even for a form that is not yet visible; the costly
            // recalculation happens only once it is shown.
            UpdateScrollBarPosition();

            if (!Visible)
                return;

            Recalculate();
            double freq = ChannelList.m_header.freq;
            m_oxScale.Create(m_channel.Left / freq, m_channel.Right / freq, false);
            Redraw(false, false);
        }

        /// <summary>
        /// Draw auxilliary stuff over image
        /// </summary>
        protected virtual void DrawAux() { }

        /// <summary>
        /// Redraw bitmap using controls size
        /// </summary>
        /// <param name="bCopy">
        /// Copy bitmap from temporary memoryBitmap to panelPlot. 
        /// In this case other parameters are ignored.
        /// Should OnPaint event be recieved controls size should remain unchanged</param>
        /// <param name="bDelay">True if control should be redrawn later (by other method)</param>
        protected virtual void Redraw(bool bCopy, bool bDelay)
        {
            // Nothing can be drawn before BaseCPView_Resize has allocated the buffer.
            if (m_memoryBitmap == null)
                return;
            Rectangle r = PlotRectangle;
            Rectangle rr = PlotRectangleEx;
            if (bCopy)
            {
                // Copy mode only blits the existing buffer and ignores bDelay.
                Graphics g = panelPlot.CreateGraphics();
                g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
                g.Dispose();
                return;               
            }
            else
            {   
                
                // Clears the whole buffer so the axis margins from the previous frame do not
                // remain.
                m_memoryGraphics.FillRectangle(Brushes.White, ClientRectangle);
                if (m_bmp != IntPtr.Zero)
                {
                   // Image.FromHbitmap makes a managed copy, so the temporary Bitmap is disposed
                   // while m_bmp stays owned by the view until closing.
                   Bitmap bmp = Image.FromHbitmap(m_bmp);
                   m_memoryGraphics.DrawImageUnscaled(bmp, r.Location);
                   bmpRect = new Rectangle(r.Location, bmp.Size);
                   bmp.Dispose();

                   DrawAux();


                   #region Draw axes and colorbar
                    int left = r.Left;
                    NeatScale oyScale = OYScale;
                    Axis.DrawOY(m_memoryGraphics, bmpRect.Top, bmpRect.Bottom,
                        left, oyScale, STROKE, Font, Color.Black, OYText);
                    // The OX axis label is one of two strings, chosen by whether the header's
                    // framesPerSec is zero.
                    Axis.DrawOX(m_oxScale, ChannelList.m_header.framesPerSec == 0 ? "c" : "t",
                        m_memoryGraphics,
                        bmpRect.Left, bmpRect.Right, bmpRect.Bottom, rr.Bottom, STROKE, Font, Color.Black);
                    #endregion


                    #region Draw grid
                    MainSettings s = MainSettings.Current;
                    if (m_drawGrid)
                    {
                        Axis.DrawGrid(m_memoryGraphics, bmpRect,
                            m_oxScale, oyScale, s.Aux1, s.Aux2, false);
                    }
                    #endregion

                    #region Draw control line
                    // A zero coordinate means no control lines; both must be positive for them to
                    // be baked into the buffer.
                    if (m_controlX > 0 && m_controlY > 0)
                    {
                        m_memoryGraphics.DrawLine(Pens.DarkGray, bmpRect.Left, m_controlY,
                            bmpRect.Right - 1, m_controlY);
                        m_memoryGraphics.DrawLine(Pens.DarkGray, m_controlX, r.Top,
                            m_controlX, bmpRect.Bottom - 1);
                    }
                    #endregion

                }
                else
                    return;
            }//!bCopy
            // bDelay leaves the buffer unpainted so the caller can invalidate and let
            // panelPlot_Paint show it.
            if (!bDelay)
            {
                Graphics g = panelPlot.CreateGraphics();
                g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
                g.Dispose(); 
            }
        }

        /// <summary>
        /// Allocate bitmap drawing surface
        /// </summary>
        private void InitBuffer()
        {
            // Disposes the previous buffer and its Graphics before creating new ones at the
            // panel's current size; the Resize handler makes sure neither dimension is zero.
            if (m_memoryBitmap != null)
                m_memoryBitmap.Dispose();
            if (m_memoryGraphics != null)
                m_memoryGraphics.Dispose();
            m_memoryBitmap = new Bitmap(panelPlot.Width, panelPlot.Height);
            m_memoryGraphics = Graphics.FromImage(m_memoryBitmap);
        }

        /// <summary>
        /// Horizontal size of client area
        /// </summary>
        public int PlotWidth
        {
            get { return PlotRectangle.Width; }
            // Changes the form width by the difference. Because PlotRectangle rounds down to a
            // multiple of 4, the resulting plot width is aligned as well. Zero or negative values
            // are ignored.
            set 
            {
                if (PlotRectangle.Width == value)
                    return;
                if (value > 0)
                    Width = Width + (value - PlotRectangle.Width); // PlotRectangle.Width - client size width
            }
        }

        public int PlotHeight
        {
            get { return PlotRectangle.Height; }
            set 
            {
                // Same adjustment for the height; the form grows or shrinks by the difference in
                // plot height.
                if (PlotRectangle.Height == value)
                    return;
                if (value > 0)
                    Height = Height + (value - PlotRectangle.Height); 
            }
        }

        /// <summary>
        /// Client rect will be smaller than PlotRectangleEx (to fit Ox axis labels)
        /// </summary>
        public Rectangle PlotRectangle
        {
            get 
            {
                Rectangle r = PlotRectangleEx;
                int width = r.Width - LEFT_INFO;
                // Clears the two low bits: a panel 963 wide gives 913, rounded down to 912; the
                // 182-high panel gives a height of 162, starting at x = 50.
                width = (width >> 2) << 2; // must be always divisible by 4
                return new Rectangle(
                    r.Left + LEFT_INFO,
                    r.Top,
                    width, // for relative mode
                    r.Height - BOTTOM_INFO
                    );
            }
        }

        /// <summary>
        /// Widens the form when the plot is narrower than width, and raises MinimumSize only when
        /// width exceeds MIN_PLOT_WIDTH, so the default minimum never goes down.
        /// </summary>
        protected void SetMinimumPlotWidth(int width)
        {
            Rectangle rect = PlotRectangle;
            int delta = width - rect.Width;
            if (delta > 0)
                Width += delta;

            if (width > MIN_PLOT_WIDTH)
            {
                int w = this.Width - PlotRectangle.Width + width;
                this.MinimumSize = new Size(w, this.MinimumSize.Height);
            }
        }

        /// <summary>
        /// The whole panelPlot surface, including the axis margins around PlotRectangle.
        /// </summary>
        protected Rectangle PlotRectangleEx
        {
            get { return new Rectangle(0, 0, panelPlot.Width, panelPlot.Height); }
        }

        private void panelPlot_Paint(object sender, PaintEventArgs e)
        {
            // Paints that do not touch the plot area are passed to the form's base OnPaint; the
            // others blit the buffer clipped to the invalid area.
            if (!(e.ClipRectangle.IntersectsWith(PlotRectangle)))
            {
                base.OnPaint(e);
                return;
            }
            if (m_memoryBitmap != null)
            {
                e.Graphics.SetClip(e.ClipRectangle);
                e.Graphics.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
            }
        }

        /// <summary>
        /// Left empty so all plot output goes through panelPlot's Paint handler.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
        }

        /// <summary>
        /// Raised only after an initialized view has recalculated at a new plot width, not when
        /// only the height changed.
        /// </summary>
        public event EventHandler WidthChanged;
        private void BaseCPView_Resize(object sender, EventArgs e)
        {
            // A minimized form leaves the panel no area, and a bitmap cannot have one; the old
            // buffer and sizes are kept until the form is restored.
            if (panelPlot.Width == 0 || panelPlot.Height == 0)
                return;
            Rectangle r = PlotRectangle;
            bool widthChanged = r.Width != OldPlotWidth;
            if (!widthChanged && r.Height == OldPlotHeight)
                return;

            // The sizes are stored before the Initialized check, so a resize that happens before
            // initialization is not repeated later.
            OldPlotWidth = r.Width;
            OldPlotHeight = r.Height;

            InitBuffer();
            OnCPResize(r);

            m_cpParam.ImageHeight = r.Height;
            m_cpParam.ImageWidth = r.Width;

            // Aligns the legend vertically with the plot rectangle so its color scale matches the
            // image rows.
            colorLegend1.Top = PlotRectangle.Top - panel1.Top;
            colorLegend1.Height = PlotRectangle.Height;

            if (!m_initialized) return;

            Recalculate();
            Redraw(false, true);
            // Redraw above was delayed; invalidating with children set to true makes panelPlot
            // repaint from the new buffer.
            Invalidate(ClientRectangle, true);

            if (widthChanged && WidthChanged != null)
                WidthChanged(this, new EventArgs());
        }

        public void UpdateScrollBarPosition()
        {
            int step;
            // When a SpectrogramView is open, the channel list's shared scroll step is used.
            // Otherwise the step is RangeLength / PlotWidth * 32 in integer arithmetic: 1000
            // samples over 912 pixels give 32, while 500 samples give 0, raised to 1.
            if(SpectrogramView.Current != null)
                step = ChannelList.Current.ScrollStep;
            else
                step = Math.Max(m_channel.RangeLength / PlotWidth * 32, 1);

            int width = m_channel.RangeLength;

            // One page equals the visible range length, and Value tracks the channel's left
            // sample.
            hScrollBar1.SmallChange = step;
            hScrollBar1.LargeChange = width;
            hScrollBar1.Maximum = m_dataLength - step;
            hScrollBar1.Minimum = 0;
            hScrollBar1.Value = m_channel.Left;
        }

        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            if (m_channel.Left == hScrollBar1.Value)
                return;
            int width = m_channel.RangeLength;
            // Keeps the range length: with Value 200 and width 1000 the new range is 200..1199.
            // The channel list applies the change, and it then comes back through SetRange.
            m_channel.List.ChangeRange(hScrollBar1.Value,
                hScrollBar1.Value + width - 1);
        }

        private void WaveletView_MouseUp(object sender, MouseEventArgs e)
        {
            
        }

        /// <summary>
        /// Moves to the start point and draws to the end only if the move succeeded; returns
        /// whether both calls succeeded.
        /// </summary>
        protected static bool DrawLine(IntPtr hdc, int x1, int y1, int x2, int y2)
        {
            bool res = MoveToEx(hdc, x1, y1, IntPtr.Zero);
            if (res)
                res = LineTo(hdc, x2, y2);
            return res;
        }

        private void WaveletView_MouseMove(object sender, MouseEventArgs e)
        {
       
        }

        private void WaveletView_MouseDown(object sender, MouseEventArgs e)
        {
            
        }

        private void WaveletView_MouseLeave(object sender, EventArgs e)
        {
           
        }

        protected float XValue(int i)
        {
            // Maps a plot column to a sample position: with RangeLength 1000 over 500 pixels the
            // factor is 2, so column 10 gives Left + 20.
            float factor = ((float)m_channel.RangeLength) / ((float)PlotRectangle.Width);
            return m_channel.Left + i * factor; // float division
        }

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // The button and the parameter always toggle together. Turning autoscale on drops any
            // fixed legend range and rebuilds; turning it off keeps the current image.
            tsbAutoscale.Checked = m_cpParam.Autoscale = !m_cpParam.Autoscale;
            if (m_cpParam.Autoscale)
            {
                m_fixedScale = false;
                Recalculate();
                Redraw(false, false);
            }
        }

        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            // The grid is drawn only in Redraw, so toggling it needs just a redraw, not a
            // recalculation.
            m_drawGrid = toolStripButton4.Checked = !toolStripButton4.Checked;
            Redraw(false, false);
        }

        /// <summary>
        /// If form is active and Ctrl+Insert is pressed copy view to clipboard
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="keyData"></param>
        /// <returns></returns>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Only Ctrl+Insert is handled; any other key returns false.
            if (msg.Msg == 0x0100 || msg.Msg == 0x0104) //WM_KEYDOWN || WM_SYSKEYDOWN
            {
                switch (keyData)
                {
                    case Keys.Control | Keys.Insert:
                        CopyToClipboard();
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Copy view clipboard with current size
        /// </summary>        
        private void CopyToClipboard()
        {
            // Takes the pixels currently on screen over panelPlot, so the clipboard receives
            // exactly what the panel shows, axes included.
            Rectangle r = PlotRectangleEx;
            Point p = panelPlot.PointToScreen(r.Location);
            Bitmap tmp = new Bitmap(r.Width, r.Height);
            Graphics gr = Graphics.FromImage(tmp);
            gr.CopyFromScreen(p, new Point(0, 0), r.Size, CopyPixelOperation.SourceCopy);  
            Clipboard.SetImage(tmp);
            gr.Dispose();
            tmp.Dispose();
        }

        private void BaseCPView_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The GDI bitmap belongs to the view and is freed here; zeroing the handle makes any
            // later Redraw stop early.
            if (m_bmp != IntPtr.Zero)
            {
                DeleteObject(m_bmp);
                m_channel.DecViewCount();
            }
            m_bmp = IntPtr.Zero;
            // The off-screen buffer and its Graphics are disposed and set to null, so later paints
            // skip drawing.
            if (m_memoryBitmap != null)
                m_memoryBitmap.Dispose();
            if (m_memoryGraphics != null)
                m_memoryGraphics.Dispose();
            m_memoryBitmap = null;
            m_memoryGraphics = null;
            // The channel, the settings and the channel list outlive the view, so it leaves the
            // events the constructor joined.
            m_channel.Recalculated -= m_channel_Recalculated;
            m_channel.HiddenChanged -= m_channel_HiddenChanged;
            m_mainSettings.SettingsChanged -= m_mainSettings_SettingsChanged;
            ChannelList.Current.ScrollStepChanged -= new EventHandler(m_inst_ScrollStepChanged);
        }

        private float TrackBarToAmp(int trackBarValue)
        {
            // Two mappings meet at the middle position (500 with range 0..1000), where the result
            // is 1. Below it the mapping is linear: position 250 gives 0.9/500*(-250)+1 = 0.55,
            // and position 0 gives 0.1, the MIN_AMPLIFICATION value. Above it the mapping is
            // quadratic: position 750 gives (max-1)*0.25+1, which is 2 if m_maxAmplification is 5,
            // and position 1000 gives the maximum.
            int mid = (trackBar1.Maximum - trackBar1.Minimum)/2;
            int val = trackBar1.Value - mid;
            float amp;
            if (trackBar1.Value < mid)
            {
                amp = (float)0.9 / mid * val + 1; 
            }
            else
            {
                amp = (m_maxAmplification - 1) / (float)mid / (float)mid * val * val + 1;
            }
            return amp;
        }

        /// <summary>
        /// Inverse of TrackBarToAmp: 0.55 maps back to 250, and 2 with a maximum of 5 maps to
        /// sqrt(0.25*250000)+500 = 750. Results are truncated to whole positions.
        /// </summary>
        private int AmpToTrackBar(float value)
        {
            int mid = (trackBar1.Maximum - trackBar1.Minimum)/2;
            if (value < 1)
            {
                return (int)((value - 1) / 0.9f * mid) + mid;
            }
            else
            {
                return (int)Math.Sqrt((value - 1) / (m_maxAmplification - 1) * mid * mid) + mid;
            }
        }

        private void trackBar1_Scroll(object sender, EventArgs e)
        {
           
            // Each thumb movement recalculates the whole bitmap at the new amplification.
            SetAmp(TrackBarToAmp(trackBar1.Value));
            Recalculate();
            Redraw(false, false);
        }

        /// <summary>
        /// Public entry point that rebuilds the buffer and paints it immediately.
        /// </summary>
        public void Redraw()
        {
            Redraw(false, false);
        }

        private void tsmiLegendRange_Click(object sender, EventArgs e)
        {
            float max = colorLegend1.MaxValue;
            float min = colorLegend1.MinValue;
            // The dialog opens with the legend's current max and min; on Cancel both the scale and
            // the autoscale state stay unchanged.
            using (ScaleForm f = new ScaleForm(max, min, ""))
            {
                if (f.ShowDialog(MdiParent) == DialogResult.Cancel)
                    return;
                colorLegend1.SetScale(f.m_max, f.m_min, false);
            }
            // A user-set range turns autoscale off and marks the scale as fixed, which remains
            // until autoscale is switched on again.
            m_fixedScale = true;
            tsbAutoscale.Checked = m_cpParam.Autoscale = false;
            Recalculate();
            Redraw(false, false);
        }

        private void panelPlot_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left)
                return;
            if (!AllowSelection())
                return;
            Rectangle rect = PlotRectangle;
            Rectangle r = PlotRectangleEx;
            // The press must fall within the panel's full width and within the plot's rows, with
            // the bottom row excluded; both lines start at the press point.
            if (e.X >= r.Left && e.X <= r.Right &&
                e.Y >= rect.Top && e.Y < rect.Bottom)
            {
                m_inSelection = true;
                m_y1 = m_y2 = e.Y;
            }
        }

        private void panelPlot_MouseLeave(object sender, EventArgs e)
        {
            // Leaving the panel onto the popup does not count, because the popup appears under the
            // cursor. Otherwise the one-pixel strips under the inverted lines are restored from
            // the buffer.
            if (!m_popup.Bounds.Contains(Cursor.Position))
            {
                Rectangle r = PlotRectangle;
                m_popup.Hide();
                using (Graphics gr = panelPlot.CreateGraphics())
                {
                    if (m_controlY > 0)
                    {
                        Rectangle rr = new Rectangle(r.Left, m_controlY, r.Width, 1);
                        gr.DrawImage(m_memoryBitmap, rr, rr, GraphicsUnit.Pixel);
                    }
                    if (m_controlX > 0)
                    {
                        Rectangle rr = new Rectangle(m_controlX, r.Top, 1, r.Height);
                        gr.DrawImage(m_memoryBitmap, rr, rr, GraphicsUnit.Pixel);
                    }
                }
                m_controlX = m_controlY = 0;
            }
        }

        private void panelPlot_MouseMove(object sender, MouseEventArgs e)
        {
            int x = e.X, y = e.Y;
            // Moves reported by the popup are converted to this view's coordinates; a (0,0)
            // location from it is ignored.
            if (sender == m_popup)
            {
                if (x == 0 && y == 0)
                    return;
                Point p = PointToClient(m_popup.PointToScreen(e.Location));
                x = p.X; y = p.Y;
            }
            Rectangle r = PlotRectangle;
            Rectangle rr = PlotRectangleEx;

            // The hit test and the lines use the image's own rectangle instead of PlotRectangle.
            r = bmpRect;

            if (r.Contains(new Point(x, y)) && 
                ModifierKeys == Keys.Control)
            {
                // show control lines and tooltip
                
                Point p = this.PointToScreen(new Point(x, y));
                // Responds only when the event point is within 5 pixels of the actual cursor on
                // either axis. The tooltip index is relative to the image's top-left corner.
                if (Math.Abs(p.Y - Cursor.Position.Y) < 5 ||
                    Math.Abs(p.X - Cursor.Position.X) < 5)
                {
                    string s = GetToolTipInfo(x - r.Left, y - r.Top);                
                    m_popup.DrawText(s);
                    m_popup.ShowOnTopWithoutActivation(p);

                    Graphics gr = panelPlot.CreateGraphics();
                    gr.SetClip(rr);
                    IntPtr hdc = gr.GetHdc();
                    // With R2_NOT, the first pair of lines inverts the new position, and the
                    // second pair inverts the previous lines back, erasing them without a repaint.
                    SetROP2(hdc, R2_NOT);

                    DrawLine(hdc, x, r.Top, x, r.Bottom - 1);
                    DrawLine(hdc, r.Left, y, r.Right - 1, y);

                    DrawLine(hdc, m_controlX, r.Top, m_controlX, r.Bottom - 1);
                    DrawLine(hdc, r.Left, m_controlY, r.Right - 1, m_controlY);

                    gr.ReleaseHdc();
                    gr.Dispose();
                    m_controlX = x;
                    m_controlY = y;
                }
            }
            else  if (m_popup.Visible)
            {
                // Releasing Ctrl or leaving the image hides the tooltip and redraws from scratch
                // with the control coordinates at zero, which removes the lines.
                m_popup.Hide();
                m_controlX = m_controlY = 0;
                Redraw(false, false);
            }
            if (!m_inSelection)
                return;
            // The dragged edge is clamped to the rows of the image.
            y = Math.Max(y, r.Top);
            y = Math.Min(y, r.Bottom);
            if (x >= rr.Left && e.X <= rr.Right)
            {
                // erase
                Rectangle rect = new Rectangle(0, m_y2 - 1, ClientSize.Width, 3);
                Graphics gr = panelPlot.CreateGraphics();
                gr.SetClip(rr);
                gr.DrawImage(m_memoryBitmap, rect, rect, GraphicsUnit.Pixel);
                m_y2 = y;
                // paint
                gr.DrawLine(Pens.Red, rr.Left, m_y1, r.Right, m_y1);
                gr.DrawLine(Pens.Red, rr.Left, m_y2, r.Right, m_y2);
                gr.Dispose();
            }
        }

        private void panelPlot_MouseUp(object sender, MouseEventArgs e)
        {
            if (!m_inSelection)
                return;
            m_inSelection = false;
            Rectangle r = PlotRectangle;
            // Passes both lines as offsets from the top of the plot: lines at 40 and 90 with Top 0
            // become (40, 90), in drag order, not sorted.
            ProcessSelection(m_y1 - r.Top, m_y2 - r.Top);
        }
        
        private void colorLegend1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            // Converts the click from legend coordinates to form coordinates by adding the
            // legend's and panel's offsets, so the menu opens at the cursor.
            cmsLegend.Show(this, ((Control)sender).Left + panel1.Left + e.Location.X,
                ((Control)sender).Top + panel1.Top + e.Location.Y);
        }

        private void BaseCPView_Load(object sender, EventArgs e)
        {
            // Applies the stored legend visibility again; ShowLegend does nothing if the panel
            // already matches.
            ShowLegend(m_cpParam.ShowLegend);
        }

        public virtual bool BottomViewVisible
        {
            // Subclasses override this to show the bottom panel and splitter from construction on.
            get { return false; }
        }

        public void ShowBottomView()
        {
            if (bottomViewPanel.Visible)
                return;

            this.SuspendLayout();
            splitter1.Visible = true;
            bottomViewPanel.Visible = true;
            // The form grows by the panel plus splitter height so the plot area keeps its size;
            // layout is suspended so the changes are applied together.
            this.Height += bottomViewPanel.Height + splitter1.Height;
            this.ResumeLayout();
        }

        public void HideBottomView()
        {
            if (!bottomViewPanel.Visible)
                return;

            this.SuspendLayout();

            bottomViewPanel.Visible = false;
            splitter1.Visible = false;
            // Shrinks the form by the same amount ShowBottomView added, leaving the plot height as
            // it was.
            this.Height -= bottomViewPanel.Height + splitter1.Height;

            this.ResumeLayout();
        }

        protected Panel BottomViewPanel
        {
            // Lets subclasses place their own content in the bottom panel.
            get { return bottomViewPanel; }
        }

        private void toolStripButton3_Click(object sender, EventArgs e)
        {
        }

        private void tsbLog_Click(object sender, EventArgs e)
        {
        }
    }
}
