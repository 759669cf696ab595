/*
 * Shows the output of a Spectrum2d model in a tool window, either as the 2D spectrum or as the
 * source image, and lets the user set a maximum-search area on it. Toolbar buttons, the trackbar
 * and the options mediator change model settings and then call Calculate, unless SetUpdateMode has
 * switched to timer-driven updates. The model's Calculated event leads to UpdateView. UpdateView
 * turns the model's HBITMAP into m_bmp, centres and clips it inside DrawingRectangle, draws frames
 * and marker overlays onto it, and stores m_plotRectangle and m_sourceRectangle. The mouse
 * handlers rely on those two rectangles to turn form coordinates into image coordinates, so
 * UpdateView must run before any selection can be mapped.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace QAVIS
{
	/// <summary>
	/// The form is the view for a single Spectrum2d. It subscribes to the model and the parent's
	/// mediator in its constructor and keeps links to the related Ifc/Isc views that the parent can
	/// find.
	/// </summary>
	public class SpectrumView : Form,IView 
	{
        private void NewBenchFile()
        {
        }

        #region 

        private Spectrum2d  m_spectrum=null;
        /// <summary>
        /// Replaced on every UpdateView that gets a non-zero handle; the previous instance is
        /// disposed first.
        /// </summary>
        private Bitmap m_bmp;    // m_spectrum->Bitmap
       
        /// <summary>
        /// Comes from the model's own selector. It gives the source-rectangle size used for
        /// captions and source-mode plotting, and it carries frequency markers when
        /// AppSettings.UseSpectrumMarkers is set.
        /// </summary>
        private RectSelector m_selector;
        private MainForm m_parent;
        /// <summary>
        /// Remembers the last views found by UpdateMarkerButtons, so a FormClosed handler is
        /// attached only when a different view instance shows up, not on every redraw.
        /// </summary>
        private IfcView m_ifcView;
        private IscView m_iscView;
       
        /// <summary>
        /// True while the model is in Source plot mode. It is flipped only in tsbSource_Click and
        /// hides the search frames and the Ifc/Isc overlays.
        /// </summary>
        private bool m_showSource=false;
        /// <summary>
        /// Last spectrum size seen. UpdateView compares the model's size against it to detect a
        /// change that needs ResizeView.
        /// </summary>
        private int m_width=0;
        private int m_height=0;

        /// <summary>
        /// When the linked Isc view closes, its marker button is disabled and any active Isc
        /// overlay is dropped, so DrawMarkers stops reading that view's parameters.
        /// </summary>
        private void isc_FormClosed(object sender,FormClosedEventArgs e)
        {
            tsbIscMarkers.Enabled = false;
            if (m_markers == Markers.IscMarkers)
            {
                m_markers = Markers.None;
            }
        }

        /// <summary>
        /// Same as isc_FormClosed, for the Ifc view and its overlay.
        /// </summary>
        private void ifc_FormClosed(object sender,FormClosedEventArgs e)
        {
            tsbIfcMarkers.Enabled = false;
            if (m_markers == Markers.IfcMarkers)
            {
                m_markers = Markers.None;
            }
        }

        /// <summary>
        /// Spectrum2d  was calculated
        /// </summary>
        void sp_Calculated(object sender, EventArgs e)
        {
            // Every recompute of the model ends in a full redraw through this handler.
            UpdateView();
        }

        const float MAX_AMPLIFICATION=10;
        const float MIN_AMPLIFICATION = 0.1f;
        /// <summary>
        /// Floors for the plot area in ResizeView, so a small zoomed spectrum still gets an area at
        /// least 220×134 pixels.
        /// </summary>
        const int   MIN_WIDTH=220;
        const int   MIN_HEIGHT=134;
        /// <summary>
        /// Sets the smallest outer form size that still shows the whole zoomed spectrum. That is
        /// the spectrum size divided by ZoomFactor, plus window borders, toolbar, visible bottom
        /// panels and 2 pixels. Example: 512×512 at zoom 2 gives 256×256; toolbar 25 and both
        /// panels (23+24) add 72 in height.
        /// </summary>
        void SetMinimumSize()
        {
            // Borders are the outer size minus the client size, so the minimum can be expressed in
            // outer-window terms.
            int borderH= Width- ClientRectangle.Width;
            int borderV= Height- ClientRectangle.Height;
            int h = toolStrip1.Height;
            if (panelInfo.Visible)
                h += panelInfo.Height;
            if (panelTools.Visible)
                h += panelTools.Height;
            // Integer division, so 513 at zoom 2 gives 256.
            int w = m_spectrum.SpectrumWidth/m_spectrum.ZoomFactor;
            int hh = m_spectrum.SpectrumHeight/m_spectrum.ZoomFactor;
            MinimumSize = new Size(w + borderH + 2,hh + h + borderV+2);
        }

        /// <summary>
        /// Enlarges the client area to fit the zoomed spectrum plus toolbar and visible panels.
        /// Because of the Math.Max calls against the current Width/Height it never shrinks the
        /// window. Afterwards it restores the minimum size and keeps the window on the primary
        /// monitor.
        /// </summary>
        void ResizeView()
        {
            int width = Math.Max(MIN_WIDTH, m_spectrum.SpectrumWidth/m_spectrum.ZoomFactor);
            int height = Math.Max(MIN_HEIGHT,m_spectrum.SpectrumHeight/m_spectrum.ZoomFactor);

            if (panelInfo.Visible)
                height += panelInfo.Height;

            if (panelTools.Visible)
                height += panelTools.Height;

            // The 2 pixels match the margin used in SetMinimumSize.
            height += 2 + toolStrip1.Height;
            height = Math.Max(Height, height);
            width = Math.Max(Width, width);
            // The old minimum is cleared first so it cannot clamp the new client size.
            // SetMinimumSize then recomputes it for the new layout.
            MinimumSize = new Size(0, 0);
            this.SetClientSizeCore(width, height);
            SetMinimumSize();
            // Pulls the window left if its right edge is past the primary monitor width. Example:
            // X=1800, Width=300, monitor 1920 gives X=1620.
            if (this.DesktopLocation.X + this.Width > SystemInformation.PrimaryMonitorSize.Width)
            {
                int x = SystemInformation.PrimaryMonitorSize.Width - this.Width;
                this.DesktopLocation = new Point(x, this.DesktopLocation.Y);
            }
            // The plot rectangle may move after a resize, so the whole client area is cleared to
            // white before the next draw.
            CreateGraphics().Clear(Color.White);
            InitBuffer();
        }

        /// <summary>
        /// At most one overlay kind is active at a time. Each toolbar toggle either switches to its
        /// own kind or back to None.
        /// </summary>
        private enum Markers {None,IfcMarkers,IscMarkers};
        private Markers m_markers=Markers.None;

        #region Buttons FSM


        /// <summary>
        /// Frequency marker kept locally when AppSettings.UseSpectrumMarkers is off. DrawMarkers
        /// draws it only in source mode, with the angle taken from m_phase.
        /// </summary>
        private bool m_drawFrequencyMarker = false;
        private PointF m_freq;
        private double m_phase = 0;

        #region info
        // Selected rectangle
        int m_selectedX1=0;
        int m_selectedY1=0;
        int m_selectedX2=0;
        int m_selectedY2=0;
        /// <summary>
        /// m_plotRectangle is where the bitmap lands on the form; m_sourceRectangle is the part of
        /// the bitmap shown there. Both have the same size and are rewritten by every UpdateView.
        /// </summary>
        Rectangle m_plotRectangle = new Rectangle(0,0,0,0);
        Rectangle m_sourceRectangle = new Rectangle(0, 0, 0, 0);

        #endregion
        #endregion
        #endregion
        /// <summary>
        /// constructor
        /// </summary>
		public SpectrumView(Spectrum2d  sp,MainForm parent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            // localization ресурсы
            tsbApodization.Text=Strings.StrApodization;
            tsbAutoscale.Text = Strings.StrAutoscale;
            tsbIfc.Text = Strings.StrIfc;
            tsbIsc.Text = Strings.StrIsc;
            tsbIfcMarkers.Text = Strings.StrIfcMarkers;
            tsbIscMarkers.Text = Strings.StrIscMarkers;
            tsbLog.Text = Strings.StrLogScale;
            tsbOptions.Text = Strings.StrOptions;
            tsbSave.Text = Strings.StrSaveResult;
            tsbSource.Text = Strings.StrSourceImage;
            tsbStatistics.Text = Strings.StrStatistics;

            // The info strip shows only fixed fields, so its drop-down is hidden.
            info.DropDownButton.Visible = false;
           
            // Puts the thumb at the midpoint that trackBar1_Changed maps to an amplifier of 1.
            // With the designer range 1–100 that is 49. The model's amplifier itself is not set
            // here.
            trackBar1.Value = (trackBar1.Maximum - trackBar1.Minimum) / 2;
			// The cast requires the model's selector to be a RectSelector; any other type throws
			// InvalidCastException here.
			m_selector=(RectSelector)sp.GetSelector();
			m_spectrum=sp;
            m_parent = parent;
            m_showSource = false;
            // Seeded with the current size so the first UpdateView resizes only if the model's
            // size later changes.
            m_width = sp.SpectrumWidth;
            m_height = sp.SpectrumHeight;
            sp.Calculated += new EventHandler(sp_Calculated);
	
            SetCaption();
            InitBuffer();
            toolStrip1.Cursor = Cursors.Default;
            // LoadCursorFromFile reads from a path, so the embedded cursor bytes go to a temp
            // file. The file is deleted once the handle has been loaded.
            string curFilePath=Path.GetTempFileName();
            File.WriteAllBytes(curFilePath, Resource1.RedCross2);
            Cursor = new Cursor(LoadCursorFromFile(curFilePath));
            File.Delete(curFilePath);
            Resize +=new EventHandler(SpectrumView_Resize);
            SetMinimumSize();
            // Toolbar check states are copied from the model, since the model may start with these
            // options already on.
            tsbAutoscale.Checked = m_spectrum.AutoAdjust;
            tsbLog.Checked = m_spectrum.LogarithmicScale;
            tsbApodization.Checked=m_spectrum.Windowing;

            // Tooltips for the three info fields, in the order SetInfo fills them: value,
            // direction, period.
            info.ToolTips[0] = Strings.StrInfSpectrumValue;
            info.ToolTips[1] = Strings.StrInfSpectrumDirection;
            info.ToolTips[2] = Strings.StrIntSpectrumPeriod;

            // Enables the marker buttons if matching Ifc/Isc views are already open.
            UpdateMarkerButtons();
            // The mediator raises ApplyChanges for any receiver; m_mediator_ApplyChanges ignores
            // calls meant for other views.
            m_parent.m_mediator.ApplyChanges += new ViewParamMediator.ApplyChangesEventHandler(m_mediator_ApplyChanges);
           
           // init info
           m_selectedX1 = m_selectedX2 = m_selectedY2 = m_selectedY1 = -1;
		}
        /// <summary>
        /// When true, the handlers here skip Calculate and Paint skips UpdateView; the caller is
        /// then expected to drive recomputes.
        /// </summary>
        private bool m_onTimer = false;
        public void SetUpdateMode(bool onTimer)
        {
            m_onTimer = onTimer;
        }

        /// <summary>
        /// trackbar 
        /// </summary>
        private void trackBar1_Scroll(object sender, EventArgs e)
        {
            // Scrolling only recomputes the amplifier; the redraw arrives through Calculated.
            trackBar1_Changed();
        }

        /// <summary>
        /// ползунок изменен 
        /// </summary>
        private void trackBar1_Changed()
        {
            {
                // Maps the thumb position to a cubed gain. Below mid, tmp = 0.9/mid·(v−mid)+1;
                // above mid, tmp = 9/mid·(v−mid)+1. With mid 49: v=1 gives tmp≈0.118 and
                // gain≈0.00166, v=49 gives 1, v=100 gives tmp≈10.37 and gain≈1114. The 0.9f
                // literal keeps the division in floating point.
                int mid = (trackBar1.Maximum - trackBar1.Minimum) / 2;
                if (trackBar1.Value < mid)
                {
                    float tmp = 0.9f / mid * (trackBar1.Value - mid) + 1;
                    m_spectrum.m_amplifier = tmp * tmp * tmp;
                }
                else
                {
                    float tmp = 9f / mid * (trackBar1.Value - mid) + 1;
                    m_spectrum.m_amplifier = tmp * tmp * tmp;
                }
                // In timer mode the new amplifier is picked up by the next external Calculate.
                if (!m_onTimer)
                    m_spectrum.Calculate();
            }
        }
        public IModel GetModel()
        {
            return m_spectrum;
        }
        public Selector GetSelector()
        {
            return m_selector;
        }
         /// <summary>
         /// Native cursor loader used by the constructor; the returned handle is wrapped in a
         /// Cursor.
         /// </summary>
         [DllImport("user32.dll")] static extern IntPtr LoadCursorFromFile(string lpFileName);


         public void UpdateView()
         {
             if (IsDisposed)
                 return;
             // форма уже закрыта
             // пересчитать размер исходного снимка
             int width;
             int height;
             // In Spectrum mode the image size is the spectrum's, and a change from
             // m_width/m_height resizes the window and pushes the selected size to an open options
             // form. In Source mode the image is the selector's rectangle and no resize happens.
             if (m_spectrum.m_plotMode == Spectrum2d.PlotMode.Spectrum)
             {
                 width = m_spectrum.SpectrumWidth;
                 height = m_spectrum.SpectrumHeight;
                 if (m_width != width || m_height != height)
                 {
                     ResizeView();
                     if (m_optionsForm != null)
                     {
                         m_optionsForm.SelectedWidth = m_selector.SelectedRectangle.Width;
                         m_optionsForm.SelectedHeight = m_selector.SelectedRectangle.Height;
                     }
                     m_width = width;
                     m_height = height;
                     NewBenchFile();
                 }
             }
             else
             {
                 width = m_selector.SelectedRectangle.Width;
                 height = m_selector.SelectedRectangle.Height;

             }

             SetCaption();
             Rectangle drawingRect = DrawingRectangle;

             // gr draws on screen; lgr further down draws into m_bmp, so frames and overlays are
             // in image coordinates before the copy.
             Graphics gr = CreateGraphics();
             IntPtr hbitmap = m_spectrum.Bitmap;
             // display result
             if (m_bmp != null)
                 m_bmp.Dispose();
             // A zero handle means the model has no image, and the method returns before drawing
             // anything.
             if (hbitmap == IntPtr.Zero)
                 return;

             m_bmp = Bitmap.FromHbitmap(hbitmap);
             // Centres the image in the drawing area. A negative indent means the image is larger
             // than the area, so only its middle part is shown. Example: area 300 wide and image
             // 512 gives indentX=−106, source X=106 and width 300, with the plot at the area's
             // left edge. An image 200 wide gives indentX=50, the full width, and the plot 50
             // pixels in.
             int indentX = drawingRect.Width / 2 - width / 2;
             int indentY = drawingRect.Height / 2 - height / 2;

             //ПРямоугольник вывода
             Rectangle plotRect = new Rectangle();
             if (indentX < 0)
             {
                 m_sourceRectangle.X = -indentX;
                 m_sourceRectangle.Width = drawingRect.Width;
                 plotRect.X = drawingRect.X;
             }
             else
             {
                 m_sourceRectangle.X = 0;
                 m_sourceRectangle.Width = width;
                 plotRect.X = indentX + drawingRect.Left;
             }
             if (indentY < 0)
             {
                 m_sourceRectangle.Y = -indentY;
                 m_sourceRectangle.Height = drawingRect.Height;
                 plotRect.Y = drawingRect.Y;
             }
             else
             {
                 m_sourceRectangle.Y = 0;
                 m_sourceRectangle.Height = height;
                 plotRect.Y = indentY + drawingRect.Top;
             }
             plotRect.Width = m_sourceRectangle.Width;
             plotRect.Height = m_sourceRectangle.Height;

             // When the plot rectangle moves or changes size, the part of the old rectangle not
             // covered by the new one is painted white so no stale pixels remain.
             if (plotRect != m_plotRectangle)
             {
                 Region reg = new Region(m_plotRectangle);
                 reg.Exclude(plotRect);
                 gr.FillRegion(Brushes.White, reg);
                 m_plotRectangle = plotRect;
             }
            Graphics lgr = Graphics.FromImage(m_bmp);
            // With a fixed search area, the maximum found by the model drives the info strip and
            // the frequency marker, either on the selector or locally.
            if (m_spectrum.FindMax)
            {
                int ix = m_spectrum.XMax;
                int iy = m_spectrum.YMax;
                PointF freq = m_spectrum.Frequency(m_spectrum.XMax, m_spectrum.YMax);

                 SetInfo(ix, iy, m_spectrum.SMax);
                 // for select area
                if (AppSettings.UseSpectrumMarkers)
                {
                    m_selector.SetFrequencyMarker(freq, m_spectrum.Phase(ix, iy));
                }
                else
                {
                    SetFrequencyMarker(freq, m_spectrum.Phase(ix, iy));
                }
            }
            DrawMarkers(lgr);

            // The search area is framed once fixed, and while a drag defines it.
            if ((m_spectrum.FindMax || m_selectedX1 > -1) && !m_showSource)
            {
                // отметка максимума
                Pen framePen = AppSettings.FramePen;

                //Аллея поиска максимума текущей площади
                if (m_spectrum.SearchAreaShape == SpectrumSettings.SearchAreaShapes.Rectangle)
                {
                    // A fixed area uses the model's MaxRectangle, already in image coordinates.
                    // During a drag, the plot-coordinate points are shifted by m_sourceRectangle's
                    // offset. Example: points (10,20) and (50,5) with source offset (106,0) give
                    // X=116, Y=5, size 40×15.
                    Rectangle region;
                    if (m_spectrum.FindMax)
                    {
                        region = m_spectrum.MaxRectangle;
                    }
                    else
                    {
                        region = new Rectangle(Math.Min(m_selectedX1, m_selectedX2) + m_sourceRectangle.Left,
                                                Math.Min(m_selectedY1, m_selectedY2) + m_sourceRectangle.Top,
                                                Math.Abs(m_selectedX1 - m_selectedX2), Math.Abs(m_selectedY2 - m_selectedY1));
                    }
                    lgr.DrawRectangle(framePen, region);
                }
                else //Эллипсы
                {

                    // Rings are centred on the spectrum, so the full spectrum size is passed.
                    // During a drag, r1 comes from the press point and r2 from the current point.
                    // The second ring is drawn only once the mouse has moved and its radius
                    // differs from r1.
                    int wid = m_spectrum.SpectrumWidth;
                    int hei = m_spectrum.SpectrumHeight;
                    if (m_spectrum.FindMax)
                    {

                        CenteredRing maxRing = m_spectrum.MaxRing;
                        lgr.DrawEllipse(framePen, maxRing.OuterRectangle(wid, hei));
                        lgr.DrawEllipse(framePen, maxRing.InnerRectangle(wid, hei));
                    } 
                    else //Незакрепленные эллипсы
                    {
                        int r1; 
                        int r2 = -1;
                        r1 = CenteredRing.GetRadius(m_selectedX1,m_selectedY1,wid,hei);
                        if (m_selectedX2>-1) r2 = CenteredRing.GetRadius(m_selectedX2,m_selectedY2,wid,hei);

                        lgr.DrawEllipse(framePen, CenteredRing.GetRectangle(wid,hei,r1));
                        if (r2 > -1 && r2!=r1)
                            lgr.DrawEllipse(framePen, CenteredRing.GetRectangle(wid, hei, r2));
                    }
                    

                   
                }

                // An 11-pixel cross marks the maximum's position.
                if (m_spectrum.FindMax)
                {
                    int ix = m_spectrum.XMax;
                    int iy = m_spectrum.YMax;
                    lgr.DrawLine(framePen, ix - 5, iy, ix + 5, iy);
                    lgr.DrawLine(framePen, ix, iy - 5, ix, iy + 5);
                }
            }

            // Source and plot rectangles have equal sizes, so the bitmap is copied pixel for pixel
            // without scaling.
            gr.DrawImage(m_bmp,m_plotRectangle,m_sourceRectangle,GraphicsUnit.Pixel);
			lgr.Dispose();
			gr.Dispose();

            // Rechecked on every redraw, so views opened or closed since the last draw update the
            // marker buttons.
            UpdateMarkerButtons();
            // An open statistics form receives the model's latest statistics and histogram on each
            // redraw.
            if (m_statForm != null)
            {
                m_statForm.SetStatistics(m_spectrum.Statistics,m_spectrum.Histogram);
            }
        }


        /// <summary>
        /// Установка флага доступности кнопки перехода к соответствующему виду, установленного флага рисования меток
        /// </summary>
        private void UpdateMarkerButtons()
        {
            // Looks up the views the parent has open for the model's Ifc and Isc objects. A null
            // result disables the matching button. A new instance gets a FormClosed handler before
            // being remembered, so each instance is subscribed once.
            IfcView ifcView=(IfcView)m_parent.FindView(m_spectrum.GetIfc());
            tsbIfcMarkers.Enabled = ifcView!=null;
            if (ifcView!=null && m_ifcView != ifcView)
                ifcView.FormClosed+=new FormClosedEventHandler(this.ifc_FormClosed);

            IscView iscView= (IscView)m_parent.FindView(m_spectrum.GetIsc());
            tsbIscMarkers.Enabled = iscView!=null;
            if (iscView != null && m_iscView != iscView)
                iscView.FormClosed += new FormClosedEventHandler(this.isc_FormClosed);
            m_ifcView = ifcView;
            m_iscView = iscView;
        }


        /// <summary>
        /// рисование нанесенной разметки
        /// </summary>
        private void DrawMarkers(Graphics gr)
        {
            // Overlays are drawn around the spectrum centre. When Spectrum2d.Ellipses is set, the
            // longer axis is stretched by the aspect ratio. Example: 512×256 gives ellipseX=2 and
            // ellipseY=1, so radius r spans 2r horizontally and r vertically.
            int width = m_spectrum.SpectrumWidth;
            int height = m_spectrum.SpectrumHeight;
            int x0 = width/ 2;
            int y0 = height / 2;
            Pen p = Pens.Red;
            double ellipseX=1;
            double ellipseY=1;
            if (Spectrum2d.Ellipses)
            {
                if (width < height)
                    ellipseY = (double)height / width;
                if (height < width)
                    ellipseX = (double)width / height;
            }

            #region Marking
            if (m_markers == Markers.IfcMarkers && !m_showSource)
            {
                IfcParam param=m_spectrum.GetIfc().ParamX.Param;
                // The sector is centred on angle1 with total width angle2. Subtracting from 360
                // makes angles run counterclockwise on a screen whose y axis points down. Example:
                // angle1=30 and angle2=20 give 320 and 340; the integer halving of angle2 drops
                // odd remainders.
                int angle1 = 360-((param.angle1 + param.angle2 / 2)); 
                int angle2 = 360-((param.angle1 - param.angle2 / 2)); 
                // A 360° sector is a full ring, so the two boundary rays are drawn only for
                // partial sectors.
                if (param.angle2 != 360)
                {
                    double aa = angle1 * Math.PI / 180;
                    double bb = angle2 * Math.PI / 180;

                    Point p1 = new Point();
                    Point p2 = new Point();
                    p1.X = x0 + (int)(ellipseX * param.radius1 * Math.Cos(aa));
                    p1.Y = y0 + (int)(ellipseY * param.radius1 * Math.Sin(aa));
                    p2.X = x0 + (int)(ellipseX * param.radius2 * Math.Cos(aa));
                    p2.Y = y0 + (int)(ellipseY * param.radius2 * Math.Sin(aa));
                    gr.DrawLine(p, p1, p2);

                    p1.X = x0 + (int)(ellipseX * param.radius1 * Math.Cos(bb));
                    p1.Y = y0 + (int)(ellipseY * param.radius1 * Math.Sin(bb));
                    p2.X = x0 + (int)(ellipseX * param.radius2 * Math.Cos(bb));
                    p2.Y = y0 + (int)(ellipseY * param.radius2 * Math.Sin(bb));
                    gr.DrawLine(p, p1, p2);
                }
                // Draws N+1 arcs evenly spaced from radius1 to radius2, each step truncated to
                // int. Example: radii 10 and 50 with N=4 give 10, 20, 30, 40, 50. A zero radius is
                // skipped because it would be an empty arc.
                double dR = (double)(param.radius2 - param.radius1) / param.N;
                for (int i = 0; i <= param.N; i++)
                {
                    double r=param.radius1 + (int)(i * dR);
                    if (r == 0)
                        continue;
                    int widthE = (int)(ellipseX*r);
                    int heightE = (int)(ellipseY*r);
                    gr.DrawArc(p, x0 - widthE, y0 - heightE, 2 * widthE, 2 * heightE, angle1, param.angle2);
                }
            }

            if (m_markers == Markers.IscMarkers && !m_showSource)
            {
                IscParam param = m_spectrum.GetIsc().ParamX.Param;
                // Draws N rays evenly spaced around the full circle, each from radius1 to radius2.
                // Example: N=8 gives a ray every 45°. The inner ring is drawn only when radius1 is
                // non-zero; the outer one always.
                double a = (2 * Math.PI) / param.N;

                // внешний и внутренний радиусы
                if (param.radius1 != 0)
                {
                    int widthE = (int)(ellipseX * param.radius1);
                    int heightE = (int)(ellipseY * param.radius1);
                    gr.DrawEllipse(p, x0 - widthE, y0 - heightE, widthE * 2, heightE * 2);
                }   
                {
                    int widthE = (int)(ellipseX * param.radius2);
                    int heightE = (int)(ellipseY * param.radius2);
                    gr.DrawEllipse(p, x0 - widthE, y0 - heightE, widthE * 2, heightE * 2);
                }
                
                // лучи
                Point p1 = new Point();
                Point p2 = new Point();
                for (int i = 0; i < param.N; i++)
                {

                    p1.X = x0 + (int)(ellipseX * param.radius1 * Math.Cos(a * i));
                    p1.Y = y0 + (int)(ellipseY * param.radius1 * Math.Sin(a * i));
                    p2.X = x0 + (int)(ellipseX * param.radius2 * Math.Cos(a * i));
                    p2.Y = y0 + (int)(ellipseY * param.radius2 * Math.Sin(a * i));
                    gr.DrawLine(p, p1, p2);
                }
                
            }
            #endregion
            // The local frequency marker appears only over the source image, scaled to the
            // selector's rectangle placed at the bitmap origin. The phase divided by 2π becomes
            // the angle argument, so π gives 0.5.
            if (m_drawFrequencyMarker && m_showSource)
            {
                float angle = (float)(m_phase / 2 / Math.PI);
                int wd = m_selector.SelectedRectangle.Width;
                int ht = m_selector.SelectedRectangle.Height;
                RectSelector.DrawFrequencyMarker(m_freq, angle, 
                                                new Rectangle(0,0,wd,ht),
                                                gr, p);
            }

        }

        private void SpectrumView_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Toggles the model's automatic scaling, keeps the button's checked state in step, and
        /// then recomputes unless in timer mode.
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            m_spectrum.AutoAdjust = !m_spectrum.AutoAdjust;
            tsbAutoscale.Checked = m_spectrum.AutoAdjust;
            if (!m_onTimer)
                m_spectrum.Calculate();
        }
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            m_parent.OpenIfcView(m_spectrum);
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            m_parent.OpenIscView(m_spectrum);
        }

        /// <summary>
        /// A new parent can change the available size, so the window is refitted.
        /// </summary>
        private void SpectrumView_ParentChanged(object sender, EventArgs e)
        {
            ResizeView();
        }
        /// <summary>
        /// Switches between spectrum and source plot. In source mode the trackbar is disabled, the
        /// info tooltips are removed and any selector marker is cleared. Leaving source mode
        /// restores the spectrum tooltips and icon.
        /// </summary>
        private void tsbSource_Click(object sender, EventArgs e)
        {
            if (m_showSource)
            {
                tsbSource.Text = Strings.StrSourceImage;
                m_spectrum.m_plotMode = Spectrum2d.PlotMode.Spectrum;
                 trackBar1.Enabled = true;
                 tsbSource.Image = Resource1.Image5;

                 info.ToolTips[0] = Strings.StrInfSpectrumValue;
                 info.ToolTips[1] = Strings.StrInfSpectrumDirection;
                 info.ToolTips[2] = Strings.StrIntSpectrumPeriod;
            }
            else
            {
                tsbSource.Text = Strings.Str2dSpectrum;
                m_spectrum.m_plotMode = Spectrum2d.PlotMode.Source;
                trackBar1.Enabled = false;
                tsbSource.Image = Resource1.Image1;
              
                 info.ToolTips.RemoveAll();
                 m_selector.RemoveMarker();
            }
            // The flag flips after the mode change, so DrawMarkers sees the new mode on the redraw
            // that follows Calculate.
            m_showSource = !m_showSource;
            if (!m_onTimer)
                m_spectrum.Calculate();
        }

        private void m_ifcView_IfcParamChanged(object sender, EventArgs e)
        {

        }

        private void m_iscView_IscParamChanged(object sender, EventArgs e)
        {

        }

        #region Buttons

        private void toolStripButton7_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Отображение маркировки ХС на дифрактограмме
        /// </summary>
        private void toolStripButton5_Click(object sender, EventArgs e)
        {
            // Toggles Ifc overlays. Choosing them while Isc overlays are on replaces those,
            // because only one Markers value is kept.
            if (m_markers == Markers.IfcMarkers)
            {
                m_markers=Markers.None;
                return;
            }
            m_markers=Markers.IfcMarkers;
        }
        /// <summary>
        /// отображение маркировки ИПХ на дифрактограмме
        /// </summary>
        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            // Toggles Isc overlays, replacing Ifc overlays if those were on.
            if (m_markers == Markers.IscMarkers)
            {
                m_markers = Markers.None;
                return;
            }
            m_markers = Markers.IscMarkers;
          
        }
        private void InitBuffer()
        {
        }
        #endregion

        /// <summary>
        /// корректировка заголовка формы
        /// </summary>
        private void SetCaption()
        {
            // The caption shows the selected area in physical units: pixels times PixelLength,
            // rounded to 2 decimals, with trailing zeros dropped by the format. A zero PixelLength
            // is treated as 1, which shows the pixel count. Example: 256 pixels at 0.5 "mm" gives
            // "128mm".
            string units=AppSettings.PixelUnits;
            double step=AppSettings.PixelLength;
            Rectangle rect = m_selector.SelectedRectangle;

            int sizeX = rect.Width;
            int sizeY = rect.Height;
            if (step == 0)
                step = 1;
            this.Text = Strings.StrCapSpectrum + "" +
                " (" + Math.Round(step * sizeX, 2).ToString("0.##########") + units + " х " +
                    Math.Round(step * sizeY, 2).ToString("0.##########") + units + ")";
        }

        #region Options form
        /// <summary>
        /// Applies an options form's result to the model and global settings, refreshes the minimum
        /// size and caption, then sets panel visibility. The drawing rectangle is read before the
        /// panels change, so a change in its size can trigger a clear and redraw. Default spectrum
        /// settings are saved last.
        /// </summary>
        void m_mediator_ApplyChanges(object sender, object receiver, object param)
        {
            if (!receiver.Equals(this)) return;

            SpectrumViewOptions options = (SpectrumViewOptions)param;
            AppSettings.SetPixelSize(options.PixelLength, options.PixelUnits);
            m_spectrum.Palette = options.Palette;
            m_spectrum.SquareSpectrum = options.SquareSpectrum;
            m_spectrum.ZoomFactor = options.ZoomFactor;
            m_spectrum.MoveMaxRect = options.MoveMaxRect;
            if (m_spectrum.SearchAreaShape != options.SearchAreaShape)
            {
                m_spectrum.SearchAreaShape = options.SearchAreaShape;
            }
            SetMinimumSize();
            SetCaption();
            Rectangle oldDrawingRect = DrawingRectangle;

            panelInfo.Visible = options.ShowInfo;
            panelTools.Visible = options.ShowTools;
            if (oldDrawingRect != DrawingRectangle)
            {
                CreateGraphics().Clear(Color.White);
                UpdateView();
            }
            AppSettings.DefSpectrumS.Save();
        }
        private void toolStripButton8_Click(object sender, EventArgs e)
        {
            // The mediator returns the options form it opened. It is kept so UpdateView can push
            // selected sizes to it and FormClosing can close it.
            m_optionsForm = (SpectrumViewOptions)m_parent.m_mediator.Open(this, new object[] { m_spectrum,panelInfo.Visible,panelTools.Visible});
        }
        private SpectrumViewOptions m_optionsForm = null;
        #endregion
        /// <summary>
        /// Размер рисуемой области
        /// </summary>
        private Rectangle DrawingRectangle
        {
            // The client area minus the toolbar at the top and any visible bottom panels. Example:
            // a 220×208 client with toolbar 25 and panels 24 and 23 gives Y=25 and height 136.
            get
            {
                Rectangle rect = ClientRectangle;
                {
                    rect.Y += toolStrip1.Height;
                    rect.Height -= toolStrip1.Height;

                    if (panelTools.Visible)
                        rect.Height -= panelTools.Height;
                    if (panelInfo.Visible)
                        rect.Height -= panelInfo.Height;
                }
                return rect;
            }
        }

        /// <summary>
        /// Вывод информации в информационное поле
        /// </summary>
        /// <param name="ix">X-координата курсора</param>
        /// <param name="iy">Y-координата курсора</param>
        /// <param name="data">Значение в точке </param>
        private void SetInfo(int ix, int iy, double data)
        {
            // Fills the three info fields. A NaN or infinite value leaves the S field blank. An
            // infinite period leaves φ and P as bare labels. Otherwise the angle is truncated to
            // int (45.9 shows 45), and the period is converted to physical units and rounded to 2
            // decimals.
            if (double.IsNaN(data) || double.IsInfinity(data))
                info[0] = "";
            else
                info[0] = "S=" + Convert.ToString(Math.Round(data, 3));

            double period = m_spectrum.Period(ix, iy);
            double angle = m_spectrum.Angle(ix, iy);
            if (double.IsInfinity(period))
            {
                info[1] = "φ=";
                info[2] = "P=";
                return;
            }
            info[1] = "φ=" + Convert.ToString((int)angle);
            double step = AppSettings.PixelLength;
            string units = AppSettings.PixelUnits;
            info[2] = "P=" + Convert.ToString(Math.Round(step * period, 2)) + units;
        }

        #region events

        /// <summary>
        /// mouse down Если названы были области - рисуем маркировку
        /// </summary>
        private void SpectrumView_MouseDown(object sender, MouseEventArgs e)
        {
            // Drags start only on the spectrum. The press point is kept in plot coordinates, and
            // clearing FindMax drops any fixed area so the new drag frame can be drawn.
            if (m_spectrum.m_plotMode != Spectrum2d.PlotMode.Spectrum)
                return;
            // перевести координаты формы в координаты исходного файла
            Rectangle rect = m_plotRectangle;
            m_selectedY1 = e.Y - rect.Y;
            m_selectedX1 = e.X - rect.X;
            // The second point starts at the first, so a click without a drag stores no area.
            m_selectedX2 = m_selectedX1;
            m_selectedY2 = m_selectedY1;
            m_selector.RemoveMarker();
            info.Clear();
            m_spectrum.FindMax = false;
            UpdateView();
        }
        /// <summary>
        /// mouse move
        /// </summary>
        private void SpectrumView_MouseMove(object sender, MouseEventArgs e)
        {
            // Outside the drawing area the readout is cleared, but the drag code below still runs.
            if (! DrawingRectangle.Contains(e.Location))
            {
                info.Clear();
            }

            if (m_spectrum.m_plotMode != Spectrum2d.PlotMode.Spectrum)
                return;

            Rectangle st = m_plotRectangle;
            Rectangle sourceRect = m_sourceRectangle;
            // While dragging, a rectangle's current point is clamped to the plot area. Example:
            // plot Left 10 and Width 200 with e.X=5 gives 0, and with e.X=250 gives 199. Ring
            // drags are not clamped here; MouseUp caps their radii.
            if (m_selectedX1 > -1 && e.Button == MouseButtons.Left)
            {
                int cx, cy;
                #region запоминание

                if (m_spectrum.SearchAreaShape == SpectrumSettings.SearchAreaShapes.Rectangle)
                {
                    if (e.X <= st.Right && e.X >= st.Left)
                        cx = e.X - st.Left;
                    else if (e.X < st.Left)
                        cx = 0;
                    else
                        cx = st.Width - 1;
                    if (e.Y <= st.Bottom && e.Y >= st.Top)
                        cy = e.Y - st.Top;
                    else if (e.Y < st.Top)
                        cy = 0;
                    else
                        cy = st.Height - 1;
                }
                else
                {
                    cx = e.X - st.Left;
                    cy = e.Y - st.Top;
                }
                m_selectedX2 = cx;
                m_selectedY2 = cy;
                UpdateView();
                #endregion
                return;

            }

            // A drag is followed without the info panel; the hover readout needs it.
            if (!panelInfo.Visible) return;

            // The hover readout works only without a fixed area. Form coordinates map to image
            // coordinates through both rectangles. Example: plot Left 10, source Left 106 and e.X
            // 60 give column 156.
            if (!m_spectrum.FindMax)
            {
                if (st.Contains(e.Location))
                {
                    int column = e.X - st.Left + sourceRect.Left;
                    int line = e.Y - st.Top + sourceRect.Top;
                    double data = m_spectrum.GetResult(column, line);
                    SetInfo(column, line, data);
                    if (!m_showSource && AppSettings.UseSpectrumMarkers)
                    {
                        m_selector.SetFrequencyMarker(m_spectrum.Frequency(column, line), m_spectrum.Phase(column, line));
                    }
                }
                else
                {
                    if (AppSettings.UseSpectrumMarkers)
                    {
                        m_selector.RemoveMarker();
                    }
                    else
                    {
                        m_drawFrequencyMarker = false;
                    }
                    info.Clear();
                }
            }
        }
        /// <summary>
        /// mouse up
        /// </summary>
        private void SpectrumView_MouseUp(object sender, MouseEventArgs e)
        {
            // No recorded press means no drag, so a release alone changes nothing.
            if (m_selectedX1 == -1)
                return;

            #region Запоминание области максимума
            // A drag counts only when both extents are non-zero, for rings as well. A rectangle is
            // stored in image coordinates. For a ring, both radii are capped at the maximum radius
            // for the plot size, and equal radii store nothing.
            if (m_selectedY1 != m_selectedY2 && m_selectedX1 != m_selectedX2)
            {
                if (m_spectrum.SearchAreaShape == SpectrumSettings.SearchAreaShapes.Rectangle)
                {
                    {
                        Rectangle rect = new Rectangle(Math.Min(m_selectedX1, m_selectedX2) + m_sourceRectangle.Left,
                                                        Math.Min(m_selectedY1, m_selectedY2) + m_sourceRectangle.Top,
                                                                Math.Abs(m_selectedX2 - m_selectedX1),
                                                                Math.Abs(m_selectedY2 - m_selectedY1));

                        m_spectrum.MaxRectangle = rect;
                        m_spectrum.FindMax = true;
                    }
                }
                else
                {
                    int wid = m_plotRectangle.Width;
                    int hei = m_plotRectangle.Height;

                    int maxR = CenteredRing.GetMaxRadius(wid, hei);
                    int r1 = Math.Min(maxR,CenteredRing.GetRadius(m_selectedX1, m_selectedY1, wid, hei));
                    int r2 = Math.Min(maxR, CenteredRing.GetRadius(m_selectedX2, m_selectedY2, wid, hei));
                    if (r1 != r2)
                    {
                        m_spectrum.MaxRing = new CenteredRing(r1, r2);
                        m_spectrum.FindMax = true;
                    }
                }
            }
            // Resetting to −1 ends the drag, so MouseMove stops updating the points and UpdateView
            // stops drawing the drag frame.
            m_selectedX1 = m_selectedY1 = -1;
            m_selectedX2 = m_selectedY2 = -1;
             UpdateView();
            #endregion
       
        }
        private void SpectrumView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// nanesti markirovku
        /// </summary>
        private void SpectrumView_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks act only in source mode, where each click switches the fixed maximum and the
            // local frequency marker on or off together.
            if (m_spectrum.m_plotMode == Spectrum2d.PlotMode.Spectrum)
                return;
            if (m_spectrum.FindMax)
            {
                m_selector.RemoveMarker();
                info.Clear();
                m_spectrum.FindMax = false;
                m_drawFrequencyMarker = false;

            }
            else
            {
                m_spectrum.FindMax = true;
                m_drawFrequencyMarker = true;
            }
            UpdateView();
        }
        /// <summary>
        /// mouse leave
        /// </summary>
        private void SpectrumView_MouseLeave(object sender, EventArgs e)
        {
            // With a fixed area the readout shows the maximum, so it is kept when the mouse
            // leaves; otherwise it is cleared.
            if (!m_spectrum.FindMax)
            {
                info.Clear();
                m_selector.RemoveMarker();
            }
        }
        #endregion

        #region logarithmic
        /// <summary>
        /// The options form belongs to this view and is closed with it.
        /// </summary>
        private void SpectrumView_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (m_optionsForm != null)
                m_optionsForm.Close();
        }

        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            // Toggles the model's logarithmic scale, keeps the button in step, then recomputes
            // unless in timer mode.
            m_spectrum.LogarithmicScale = !m_spectrum.LogarithmicScale;
            tsbLog.Checked = m_spectrum.LogarithmicScale;
            if (!m_onTimer)
                m_spectrum.Calculate();
        }
        #endregion
	
        /// <summary>
        /// paint view
        /// </summary>
		private void SpectrumView_Paint(object sender, PaintEventArgs e)
		{
            // Each paint redraws from the model's current bitmap. In timer mode, redraws come only
            // through Calculated.
            if (!m_onTimer)
                UpdateView();
		}
        /// <summary>
        /// resize end
        /// </summary>
		private void SpectrumView_ResizeEnd(object sender, EventArgs e)
		{
            // After a user resize the minimum size is recomputed and the image is re-centred in
            // the new drawing area.
            InitBuffer();
			SetMinimumSize();
            UpdateView();
        }

        private void toolStripButton7_Click_1(object sender, EventArgs e)
        {
            // Toggles the model's windowing option, keeps the apodization button in step, then
            // recomputes unless in timer mode.
            m_spectrum.Windowing = !m_spectrum.Windowing;
            tsbApodization.Checked = m_spectrum.Windowing;
            if (!m_onTimer)
                m_spectrum.Calculate();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Ctrl+S saves on key-down, including the system key-down message. The base call still
            // runs, so normal key handling continues.
            if (msg.Msg == Win32.WM_KEYDOWN || msg.Msg == Win32.WM_SYSKEYDOWN)
            {
                if (keyData == (Keys.S | Keys.Control))
                    m_spectrum.SaveResult();
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void toolStripButton10_Click(object sender, EventArgs e)
        {
            m_spectrum.SaveResult();
        }

        private StatisticsForm m_statForm=null;
        private void toolStripButton11_Click(object sender, EventArgs e)
        {
            // Statistics and histogram computation are switched on before the form exists, so the
            // next redraw can fill it. The form is placed left of this window if it fits, else
            // right if that stays on the primary monitor, else at this window's position. A form
            // that already exists is hidden and shown again.
            m_spectrum.CalculateStats = true;
            m_spectrum.CalculateHistogram = true;
            if (m_statForm == null)
            {
                m_statForm = new StatisticsForm();
                m_statForm.Text = this.Text+": "+Strings.StrStatistics;
                Point pp=this.DesktopLocation;
                if (pp.X - m_statForm.Width > 0)
                    pp.X -= m_statForm.Width;
                else if (pp.X + this.Width + m_statForm.Width < SystemInformation.PrimaryMonitorSize.Width)
                    pp.X += this.Width;
                m_statForm.DesktopLocation = pp;
       
                m_statForm.Visible = true;
                m_statForm.FormClosed +=new FormClosedEventHandler(m_statForm_FormClosed);
                m_statForm.HistogramDisabled+=new EventHandler(m_statForm_HistogramDisabled);
                m_statForm.HistogramEnabled += new EventHandler(m_statForm_HistogramEnabled);
            }
            else
            {
                m_statForm.Visible = false;
                m_statForm.Visible = true;
            }
        }

        /// <summary>
        /// The statistics form's histogram switch is passed straight to the model.
        /// </summary>
        void m_statForm_HistogramEnabled(object sender, EventArgs e)
        {
            m_spectrum.CalculateHistogram = true;
        }

        void m_statForm_HistogramDisabled(object sender, EventArgs e)
        {
            m_spectrum.CalculateHistogram = false;
        }

        /// <summary>
        /// Clearing the field lets the toolbar button create a new form later. The model also stops
        /// computing statistics and histograms.
        /// </summary>
        void m_statForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_statForm = null;
            m_spectrum.CalculateStats = false;
            m_spectrum.CalculateHistogram = false;
        }

        private void SpectrumView_Load(object sender, EventArgs e)
        {
        }

        // set data for frequency marker
        private void SetFrequencyMarker(PointF freq, double phase)
        {
            // Used instead of the selector's marker when AppSettings.UseSpectrumMarkers is off.
            // DrawMarkers reads these three fields.
            m_drawFrequencyMarker = true;
            m_freq = freq;
            m_phase = phase;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbIfc;
        private ToolStripButton tsbIsc;
        private Panel panelTools;
        private TrackBar trackBar1;
        private ToolStripButton tsbAutoscale;
        private ToolStripButton tsbSource;
        private ToolStripButton tsbIfcMarkers;
        private ToolStripButton tsbIscMarkers;
        private ToolStripButton tsbOptions;
        private Panel panelInfo;
        private ToolStripButton tsbLog;
        private ToolStripButton tsbApodization;
        private HelpProvider CNetHelpProvider;
        private ToolStripButton tsbSave;
        private InfoControl info;
        private ToolStripButton tsbStatistics;

        /// <summary>
        /// Designer layout. The trackbar range 1–100 sets the midpoint used by trackBar1_Changed.
        /// The toolbar is docked at the top and both panels at the bottom, matching the offsets
        /// DrawingRectangle subtracts.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpectrumView));
            this.toolStrip1 = new ToolStrip();
            this.tsbIfc = new ToolStripButton();
            this.tsbIsc = new ToolStripButton();
            this.tsbAutoscale = new ToolStripButton();
            this.tsbLog = new ToolStripButton();
            this.tsbOptions = new ToolStripButton();
            this.tsbApodization = new ToolStripButton();
            this.tsbSource = new ToolStripButton();
            this.tsbSave = new ToolStripButton();
            this.tsbIfcMarkers = new ToolStripButton();
            this.tsbIscMarkers = new ToolStripButton();
            this.tsbStatistics = new ToolStripButton();
            this.panelTools = new Panel();
            this.trackBar1 = new TrackBar();
            this.panelInfo = new Panel();
            this.info = new InfoControl();
            this.CNetHelpProvider = new HelpProvider();
            this.toolStrip1.SuspendLayout();
            this.panelTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.panelInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.toolStrip1, "RTImageProc_Form_SpectrumView.htm#SpectrumView_toolStrip1");
            this.CNetHelpProvider.SetHelpNavigator(this.toolStrip1, HelpNavigator.Topic);
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.tsbIfc,
            this.tsbIsc,
            this.tsbAutoscale,
            this.tsbLog,
            this.tsbOptions,
            this.tsbApodization,
            this.tsbSource,
            this.tsbSave,
            this.tsbIfcMarkers,
            this.tsbIscMarkers,
            this.tsbStatistics});
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.CNetHelpProvider.SetShowHelp(this.toolStrip1, true);
            this.toolStrip1.Size = new Size(220, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbIfc
            // 
            this.tsbIfc.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbIfc.Image = Resource1.Image2;
            this.tsbIfc.ImageTransparentColor = Color.Magenta;
            this.tsbIfc.Name = "tsbIfc";
            this.tsbIfc.Size = new Size(23, 22);
            this.tsbIfc.Text = "Str";
            this.tsbIfc.Click += new EventHandler(this.toolStripButton1_Click);
            // 
            // tsbIsc
            // 
            this.tsbIsc.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbIsc.Image = Resource1.Image3;
            this.tsbIsc.ImageTransparentColor = Color.Magenta;
            this.tsbIsc.Name = "tsbIsc";
            this.tsbIsc.Size = new Size(23, 22);
            this.tsbIsc.Text = "ИПХ";
            this.tsbIsc.Click += new EventHandler(this.toolStripButton2_Click);
            // 
            // tsbAutoscale
            // 
            this.tsbAutoscale.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbAutoscale.Image = Resource1.Image15;
            this.tsbAutoscale.ImageTransparentColor = Color.Magenta;
            this.tsbAutoscale.Name = "tsbAutoscale";
            this.tsbAutoscale.Size = new Size(23, 22);
            this.tsbAutoscale.Click += new EventHandler(this.toolStripButton3_Click);
            // 
            // tsbLog
            // 
            this.tsbLog.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbLog.Image = Resource1.image14;
            this.tsbLog.ImageTransparentColor = Color.Magenta;
            this.tsbLog.Name = "tsbLog";
            this.tsbLog.Size = new Size(23, 22);
            this.tsbLog.Text = "toolStripButton9";
            this.tsbLog.Click += new EventHandler(this.toolStripButton9_Click);
            // 
            // tsbOptions
            // 
            this.tsbOptions.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbOptions.Image = Resource1.Image4;
            this.tsbOptions.ImageTransparentColor = Color.Magenta;
            this.tsbOptions.Name = "tsbOptions";
            this.tsbOptions.Size = new Size(23, 22);
            this.tsbOptions.Text = "toolStripButton8";
            this.tsbOptions.Click += new EventHandler(this.toolStripButton8_Click);
            // 
            // tsbApodization
            // 
            this.tsbApodization.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbApodization.Image = Resource1.Image16;
            this.tsbApodization.ImageTransparentColor = Color.Magenta;
            this.tsbApodization.Name = "tsbApodization";
            this.tsbApodization.Size = new Size(23, 22);
            this.tsbApodization.Text = "toolStripButton7";
            this.tsbApodization.Click += new EventHandler(this.toolStripButton7_Click_1);
            // 
            // tsbSource
            // 
            this.tsbSource.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSource.Image = Resource1.Image5;
            this.tsbSource.ImageTransparentColor = Color.Magenta;
            this.tsbSource.Name = "tsbSource";
            this.tsbSource.Size = new Size(23, 22);
            this.tsbSource.Click += new EventHandler(this.tsbSource_Click);
            // 
            // tsbSave
            // 
            this.tsbSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbSave.Image = ((Image)(resources.GetObject("tsbSave.Image")));
            this.tsbSave.ImageTransparentColor = Color.Magenta;
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Size = new Size(23, 22);
            this.tsbSave.Text = "Сохранить результат Ctrl+S";
            this.tsbSave.Click += new EventHandler(this.toolStripButton10_Click);
            // 
            // tsbIfcMarkers
            // 
            this.tsbIfcMarkers.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbIfcMarkers.Enabled = false;
            this.tsbIfcMarkers.Image = Resource1.Image7;
            this.tsbIfcMarkers.ImageTransparentColor = Color.Magenta;
            this.tsbIfcMarkers.Name = "tsbIfcMarkers";
            this.tsbIfcMarkers.Size = new Size(23, 20);
            this.tsbIfcMarkers.Click += new EventHandler(this.toolStripButton5_Click);
            // 
            // tsbIscMarkers
            // 
            this.tsbIscMarkers.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbIscMarkers.Enabled = false;
            this.tsbIscMarkers.Image = Resource1.Image8;
            this.tsbIscMarkers.ImageTransparentColor = Color.Magenta;
            this.tsbIscMarkers.Name = "tsbIscMarkers";
            this.tsbIscMarkers.Size = new Size(23, 20);
            this.tsbIscMarkers.Click += new EventHandler(this.toolStripButton6_Click);
            // 
            // tsbStatistics
            // 
            this.tsbStatistics.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.tsbStatistics.Image = Resource1.Image28;
            this.tsbStatistics.ImageTransparentColor = Color.Magenta;
            this.tsbStatistics.Name = "tsbStatistics";
            this.tsbStatistics.Size = new Size(23, 20);
            this.tsbStatistics.Click += new EventHandler(this.toolStripButton11_Click);
            // 
            // panelTools
            // 
            this.panelTools.BackColor = SystemColors.Control;
            this.panelTools.Controls.Add(this.trackBar1);
            this.panelTools.Dock = DockStyle.Bottom;
            this.CNetHelpProvider.SetHelpKeyword(this.panelTools, "RTImageProc_Form_SpectrumView.htm#SpectrumView_panelTools");
            this.CNetHelpProvider.SetHelpNavigator(this.panelTools, HelpNavigator.Topic);
            this.panelTools.Location = new Point(0, 161);
            this.panelTools.Name = "panelTools";
            this.CNetHelpProvider.SetShowHelp(this.panelTools, true);
            this.panelTools.Size = new Size(220, 24);
            this.panelTools.TabIndex = 1;
            // 
            // trackBar1
            // 
            this.trackBar1.Cursor = Cursors.Default;
            this.trackBar1.Dock = DockStyle.Top;
            this.CNetHelpProvider.SetHelpKeyword(this.trackBar1, "RTImageProc_Form_SpectrumView.htm#SpectrumView_trackBar1");
            this.CNetHelpProvider.SetHelpNavigator(this.trackBar1, HelpNavigator.Topic);
            this.trackBar1.LargeChange = 10;
            this.trackBar1.Location = new Point(0, 0);
            this.trackBar1.Maximum = 100;
            this.trackBar1.Minimum = 1;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.RightToLeft = RightToLeft.No;
            this.CNetHelpProvider.SetShowHelp(this.trackBar1, true);
            this.trackBar1.Size = new Size(220, 45);
            this.trackBar1.TabIndex = 0;
            this.trackBar1.TickStyle = TickStyle.None;
            this.trackBar1.Value = 1;
            this.trackBar1.Scroll += new EventHandler(this.trackBar1_Scroll);
            // 
            // panelInfo
            // 
            this.panelInfo.BackColor = SystemColors.Control;
            this.panelInfo.Controls.Add(this.info);
            this.panelInfo.Cursor = Cursors.Default;
            this.panelInfo.Dock = DockStyle.Bottom;
            this.CNetHelpProvider.SetHelpKeyword(this.panelInfo, "RTImageProc_Form_SpectrumView.htm#SpectrumView_panelInfo");
            this.CNetHelpProvider.SetHelpNavigator(this.panelInfo, HelpNavigator.Topic);
            this.panelInfo.Location = new Point(0, 185);
            this.panelInfo.Name = "panelInfo";
            this.CNetHelpProvider.SetShowHelp(this.panelInfo, true);
            this.panelInfo.Size = new Size(220, 23);
            this.panelInfo.TabIndex = 5;
            // 
            // info
            // 
            this.info.Dock = DockStyle.Fill;
            this.info.Location = new Point(0, 0);
            this.info.Name = "info";
            this.info.Size = new Size(220, 23);
            this.info.TabIndex = 0;
            // 
            // CNetHelpProvider
            // 
            this.CNetHelpProvider.HelpNamespace = "QAVIS.chm";
            // 
            // SpectrumView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(220, 208);
            this.Controls.Add(this.panelTools);
            this.Controls.Add(this.panelInfo);
            this.Controls.Add(this.toolStrip1);
            this.Cursor = Cursors.Cross;
            this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
            this.CNetHelpProvider.SetHelpKeyword(this, "RTImageProc_Form_SpectrumView.htm");
            this.CNetHelpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpectrumView";
            this.CNetHelpProvider.SetShowHelp(this, true);
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.TopMost = true;
            this.FormClosing += new FormClosingEventHandler(this.SpectrumView_FormClosing);
            this.Load += new EventHandler(this.SpectrumView_Load);
            this.ResizeEnd += new EventHandler(this.SpectrumView_ResizeEnd);
            this.Paint += new PaintEventHandler(this.SpectrumView_Paint);
            this.MouseClick += new MouseEventHandler(this.SpectrumView_MouseClick);
            this.MouseDoubleClick += new MouseEventHandler(this.SpectrumView_MouseDoubleClick);
            this.MouseDown += new MouseEventHandler(this.SpectrumView_MouseDown);
            this.MouseLeave += new EventHandler(this.SpectrumView_MouseLeave);
            this.MouseMove += new MouseEventHandler(this.SpectrumView_MouseMove);
            this.MouseUp += new MouseEventHandler(this.SpectrumView_MouseUp);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panelTools.ResumeLayout(false);
            this.panelTools.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.panelInfo.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
	}
}
