/*
 * Lets the user place a straight screen section of a given width. The window is sized around two
 * vertices plus that width, and it paints the section outline, one triangle beyond each end, a
 * triangle beside the section and a circle as handles. The reshape hooks move an end vertex or
 * change the width as the cursor moves, and the drag hook shifts both vertices along with the
 * window. Reshape steps, ForceStraight and the width setter rebuild the handles with SetRegion,
 * then repaint and refit the window from WindowRectangle. Live vertices and width are copied to
 * saved ones only when a drag step or reshape ends or a width is set, and the public properties
 * report the saved values. Optional markers are drawn along the section: a position tick, a
 * correlation arrow or a periodic series of ticks.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Diagnostics;

namespace QAVIS 
{
    public class LineSelector : Selector
    {
        
        /// <summary>
        /// Handle regions in client coordinates, rebuilt by SetRegion: m_tr1 sits beyond vertex 2
        /// and moves it, m_tr2 sits beyond vertex 1 and moves it, and m_tr3 sits beside the section
        /// and changes its width.
        /// </summary>
        private Region m_tr1, m_tr2, m_tr3;

        /// <summary>
        /// Drag handle: a circle of diameter TRIANGLE_SIDE on the side of the section opposite
        /// m_tr3.
        /// </summary>
        private Region m_circle;
        


        /// <summary>
        /// Side length of the handle triangles, also used as the diameter of the drag circle.
        /// </summary>
        private const int TRIANGLE_SIDE = 20;

        /// <summary>
        /// Gap in pixels between an anchor point and the apex of the triangle that Triangle builds
        /// on it.
        /// </summary>
        private const double DIST = 5;

        private Point m_vertex1, m_vertex2;

        /// <summary>
        /// Extra space kept around the section outline. It is zero unless IsCompositionEnabled()
        /// returns true, and then one pixel more than the frame pen width.
        /// </summary>
        private int FrameMargin
        {
            get 
            {
                if(IsCompositionEnabled())
                    return 1 + (int)AppSettings.FramePen.Width;
                return 0;
            }
        }

        private int m_width; //parallel to vertices

        /// <summary>
        /// Committed shape, copied from the live values when a reshape ends, after each drag step
        /// and when SelectedWidth is set. Angle, Length and the Selected properties read these
        /// values, and ShapeChanged compares against them.
        /// </summary>
        private Point m_savedV1, m_savedV2;
        private int m_savedW;

        /// <summary>
        /// Whether Ctrl alone was held when the current reshape began; it keeps the section
        /// horizontal and lifts the width's upper limit.
        /// </summary>
        private bool ctrlDown;

        private const int MAX_WIDTH = 40;
        private const int MIN_WIDTH = 1;
        private const int MIN_LENGTH = 10;

        private const bool showCircle = true;

        private enum ReshapeElement {TR1, TR2, TR3, NONE};

        private ReshapeElement m_reshapeEl;

        /// <summary>
        /// Cursor position in screen coordinates at the last applied reshape step. Screen
        /// coordinates are used because the window itself moves while reshaping, which would shift
        /// client coordinates.
        /// </summary>
        private Point m_prevCP;

        public event DefaultsChangedEventHandler SectionWidthChanged;

        /// <summary>
        /// Outlines of all four handles, stroked in OnPaint with the contrast pen.
        /// </summary>
        GraphicsPath edge;

        public LineSelector(Point p1, Point p2, int width)
        {

            m_vertex1 = p1;
            m_vertex2 = p2;

            // An even width is raised by one, so 4 becomes 5, and the result is then clamped to
            // MIN_WIDTH..MAX_WIDTH.
            if (width % 2 != 1)
                width++;

            if (width < MIN_WIDTH)
                width = MIN_WIDTH;

            if(width>MAX_WIDTH)
                width = MAX_WIDTH;

            m_width = width;

            // The saved values start equal to the live ones, so ShapeChanged stays false until the
            // shape is altered.
            m_savedV1 = m_vertex1;
            m_savedV2 = m_vertex2;
            m_savedW = m_width;

            m_reshapeEl = ReshapeElement.NONE;

            // Places and sizes the window from the vertices; SetRegion then builds the handles in
            // the client coordinates of that same rectangle.
            SetDesktopBounds(WindowRectangle().Left, WindowRectangle().Top, WindowRectangle().Width, WindowRectangle().Height);
 
            SetRegion();

            m_markerType = MarkerTypes.None;

            AppSettings.MarkerSettingChanged += new EventHandler(AppSettings_MarkerSettingChanged);
        }

        private void AppSettings_MarkerSettingChanged(object sender, EventArgs e)
        {
            // Only clears a marker that is shown; switching the setting back on does not restore
            // it.
            if (m_markerType != MarkerTypes.None && AppSettings.UseSectionMarkers == false)
                RemoveMarker();
        }

        enum MarkerTypes { Space, Frequency, Correlation, None };

        MarkerTypes m_markerType;
        int m_spaceMarker;
        int m_corrMarker;

        double m_period;
        double m_phase;

        public void SetSpaceMarker(int x)
        {
            m_markerType = MarkerTypes.Space;
            m_spaceMarker = x;
            Invalidate();
        }

        public void SetCorrelationMarker(int c)
        {
            m_markerType = MarkerTypes.Correlation;
            // The value is scaled by AppSettings.ArrowStretchFactor and truncated to pixels, so 10
            // with a factor of 1.5 gives 15.
            m_corrMarker = (int)(c * AppSettings.ArrowStretchFactor);
            Invalidate();
        }

        public void SetFrequencyMarker(double period, double phase)
        {
            // An infinite or NaN period hides the marker. Otherwise the period is taken as
            // positive and a non-finite phase falls back to 0, and the repaint happens in every
            // case.
            if (Double.IsInfinity(period) || Double.IsNaN(period))
                m_markerType = MarkerTypes.None;
            else
            {
                m_markerType = MarkerTypes.Frequency;
                m_period = Math.Abs(period);
                m_phase = phase;
                if (Double.IsInfinity(phase) || Double.IsNaN(phase))
                    m_phase = 0;
            }

            Invalidate();
        }

        public void RemoveMarker()
        {
            // Returns early so a selector without a marker is not repainted.
            if (m_markerType == MarkerTypes.None) 
                return;
            m_markerType = MarkerTypes.None;
            Invalidate();
        }

        /// <summary>
        /// Window bounds in screen coordinates: the box around the vertices, grown by the width,
        /// twice the frame margin and MAX_WIDTH + MIN_LENGTH, starting TRIANGLE_SIDE + width/2 +
        /// margin + 5 above and left of the vertices. For example, vertices (100,50) and (200,50)
        /// with width 5 and margin 0 give X 73, Y 23, width 155 and height 55. The vertices then
        /// lie at client (27,27) and (127,27).
        /// </summary>
        private Rectangle WindowRectangle()
        {
            Rectangle r = new Rectangle();
            r.Width = Math.Abs(m_vertex1.X - m_vertex2.X) + m_width + FrameMargin * 2 + MAX_WIDTH + MIN_LENGTH;
            r.Height = Math.Abs(m_vertex1.Y - m_vertex2.Y) + m_width + FrameMargin * 2 + MAX_WIDTH + MIN_LENGTH;
            r.X = Math.Min(m_vertex1.X, m_vertex2.X) - TRIANGLE_SIDE - m_width / 2 - FrameMargin - 5;
            r.Y = Math.Min(m_vertex1.Y, m_vertex2.Y) - TRIANGLE_SIDE - m_width / 2 - FrameMargin - 5;
            return r;
        }

        /// <summary>
        /// AlphaR is 90 degrees minus the section direction, so (cos AlphaR, -sin AlphaR) is
        /// perpendicular to the section and (sin AlphaR, cos AlphaR) runs along it from vertex 1 to
        /// vertex 2. Positions are scaled by Length, which reads the saved vertices, while a and b
        /// come from the live ones.
        /// </summary>
        private void DrawMarker(Graphics g)
        {
            Rectangle r = WindowRectangle();
            Point a = new Point(m_vertex1.X - r.X, m_vertex1.Y - r.Y);
            Point b = new Point(m_vertex2.X - r.X, m_vertex2.Y - r.Y);

            double AlphaR = Math.PI/2 - Math.Atan2(b.Y - a.Y, b.X - a.X);

            int halfWidth = m_width/2;
            int length = Length;

            Pen p = AppSettings.MarkerPen;

            // Space marker: a tick across the section at m_spaceMarker pixels from vertex 1, found
            // by linear interpolation. With length 100 and marker 25, f1 is 0.75 and f2 is 0.25.
            // The tick's half-length is half the width, but at least 2 pixels.
            if(m_markerType == MarkerTypes.Space)
            {
                double f2 = ((double)m_spaceMarker) / length;
                double f1 = ((double)(length - m_spaceMarker)) / length;

                Point m = new Point((int)(a.X*f1 + b.X*f2),(int)(a.Y*f1 + b.Y*f2));
                int h = Math.Max(2, halfWidth);
                int p1x = (int)(m.X - Math.Cos(AlphaR) * h);
                int p1y = (int)(m.Y + Math.Sin(AlphaR) * h);
                int p2x = (int)(m.X + Math.Cos(AlphaR) * h);
                int p2y = (int)(m.Y - Math.Sin(AlphaR) * h);
                
                g.DrawLine(p,p1x,p1y,p2x,p2y);
                return;
            }
            // Correlation marker: a line of m_corrMarker pixels from the section midpoint along
            // the section, towards vertex 2 for positive values and towards vertex 1 for negative
            // ones. The polygon from Arrow is filled and then outlined at its end.
            if (m_markerType == MarkerTypes.Correlation)
            {
                float mx = (float) (a.X + b.X) / 2;
                float my = (float) (a.Y + b.Y) / 2;

                int t1x = (int)(mx + Math.Sin(AlphaR)*m_corrMarker);
                int t1y = (int)(my + Math.Cos(AlphaR)*m_corrMarker);
                g.DrawLine(Pens.Yellow, mx, my, t1x, t1y);

                PointF[] Arr = Arrow(mx, my, t1x, t1y);
                g.FillPolygon(Selector.markerBrush, Arr);

                g.DrawLines(p, Arr);
            }
            // Frequency marker: ticks one period apart along the section, starting at the phase
            // converted to pixels, with a negative start wrapped by one period. For example,
            // period 20 and phase -pi/2 give -5, which becomes 15; with length 100, n is 5, so the
            // ticks land at 15, 35, 55, 75 and 95.
            if (m_markerType == MarkerTypes.Frequency)
            {
                float mx = (float)(a.X + b.X ) / 2;
                float my = (float)(a.Y + b.Y) / 2;

                int n = (int)Math.Ceiling(length/m_period);

                double x = (m_phase / (Math.PI * 2)) * m_period;
                
                if (x < 0)
                    x = m_period + x;

                Trace.WriteLine(x);

                for (int i = 0; i < n; i++)
                {
                    // Same interpolation as the space marker, with x as the distance from vertex
                    // 1.
                    double fOffset = x / length;
                    double fOrigin = (length - x) / length;

                    Point o = new Point((int)(a.X * fOrigin + b.X * fOffset), (int)(a.Y * fOrigin + b.Y * fOffset));
                    int h = Math.Max(2, halfWidth);

                    int p1x = (int)(o.X - Math.Cos(AlphaR) * h);
                    int p1y = (int)(o.Y + Math.Sin(AlphaR) * h);
                    int p2x = (int)(o.X + Math.Cos(AlphaR) * h);
                    int p2y = (int)(o.Y - Math.Sin(AlphaR) * h);

                    g.DrawLine(p, p1x, p1y, p2x, p2y);

                    x = x + m_period;
                }
            }
        }

        //Rotation 
        private PointF Rotate(PointF p, float sinA, float cosA)
        {
            // Rotates about the origin by the angle whose sine and cosine are given, using the
            // standard 2D rotation matrix.
            return new PointF(p.X * cosA - p.Y * sinA, p.X * sinA + p.Y * cosA);
        }

        private PointF Translate(PointF p, float dx, float dy)
        {
            return new PointF(p.X+dx, p.Y+dy);
        }

        /// <summary>
        /// Builds the closed section outline in client coordinates. It starts from a box in a frame
        /// where x runs along the section from vertex 1: from -FrameMargin to the rounded-up length
        /// plus FrameMargin, and ±(width/2 + FrameMargin) across. The box is then rotated by the
        /// section angle and moved onto vertex 1, so corners 0 and 3 lie on the +y side. For
        /// example, vertex 1 at (27,27) with length 100, width 5 and margin 0 gives (27,29),
        /// (27,25), (127,25) and (127,29).
        /// </summary>
        private Point[] Frame()
        {
            Rectangle r = WindowRectangle();
            PointF p1 = new PointF(m_vertex1.X-r.X, m_vertex1.Y-r.Y);
            PointF p2 = new PointF(m_vertex2.X-r.X, m_vertex2.Y-r.Y);

            float ex = m_vertex2.X - m_vertex1.X;
            float ey = m_vertex2.Y - m_vertex1.Y;
            float dist = (float) Math.Ceiling(Math.Sqrt(ex * ex + ey * ey));

            int width= m_width/2 + FrameMargin;
            double AlphaR = Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);
            float cosA = (float) Math.Cos(AlphaR);
            float sinA = (float) Math.Sin(AlphaR);

            PointF[] points = new PointF[4];

            points[0] = Rotate(new PointF(-FrameMargin, width), sinA, cosA);
            points[1] = Rotate(new PointF(-FrameMargin, -width), sinA, cosA);
            points[2] = Rotate(new PointF(dist + FrameMargin, -width), sinA, cosA);
            points[3] = Rotate(new PointF(dist + FrameMargin, width), sinA, cosA);

            points[0] = Translate(points[0],p1.X,p1.Y);
            points[1] = Translate(points[1],p1.X,p1.Y);
            points[2] = Translate(points[2],p1.X,p1.Y);
            points[3] = Translate(points[3],p1.X,p1.Y);

            Point[] p = new Point[5];
            // X values of the start-side corners (0, 1) are rounded towards the start and those of
            // the end-side corners (2, 3) towards the end, with the direction chosen by comparing
            // corners 0 and 3. Y values are rounded the same way between the +y corners (0, 3) and
            // the -y corners (1, 2).
            if(points[0].X < points[3].X)
            {

                p[0].X = (int)Math.Floor(points[0].X);
                p[1].X = (int)Math.Floor(points[1].X);
                p[2].X = (int)Math.Ceiling(points[2].X);
                p[3].X = (int)Math.Ceiling(points[3].X);
            }
            else
            {
                p[0].X = (int)Math.Ceiling(points[0].X);
                p[1].X = (int)Math.Ceiling(points[1].X);
                p[2].X = (int)Math.Floor(points[2].X);
                p[3].X = (int)Math.Floor(points[3].X);
            }

            if(points[0].Y > points[1].Y)
            {
                p[0].Y = (int)Math.Ceiling(points[0].Y);
                p[1].Y = (int)Math.Floor(points[1].Y);
                p[2].Y = (int)Math.Floor(points[2].Y);
                p[3].Y = (int)Math.Ceiling(points[3].Y);
            }
            else
            {
                p[0].Y = (int)Math.Floor(points[0].Y);
                p[1].Y = (int)Math.Ceiling(points[1].Y);
                p[2].Y = (int)Math.Ceiling(points[2].Y);
                p[3].Y = (int)Math.Floor(points[3].Y);
            }

            // Repeats the first corner so DrawLines closes the outline.
            p[4] = p[0];

            return p;

        }

        /// <summary>
        /// Returns a closed equilateral triangle with sides of TRIANGLE_SIDE, whose apex lies DIST
        /// pixels from p0 in the direction alpha - 90 degrees and which opens that way; negating Y
        /// maps the math angle onto screen coordinates. For example, alpha of 90 degrees puts the
        /// apex 5 pixels right of p0, with the other corners about 17 further right and 10 above
        /// and below.
        /// </summary>
        private Point[] Triangle(double alpha, Point p0)
        {
            
            Point[] pn = new Point[4];


            double side = TRIANGLE_SIDE;

            p0 = new Point(p0.X + (int)(Math.Cos(alpha - Math.PI / 2) * DIST),
                             p0.Y - (int)(Math.Sin(alpha - Math.PI / 2) * DIST));

            pn[0] = p0;
            pn[1].X = p0.X + (int)(Math.Cos(alpha - Math.PI / 3) * side);
            pn[1].Y = p0.Y - (int)(Math.Sin(alpha - Math.PI / 3) * side);
            pn[2].X = p0.X + (int)(Math.Cos(alpha - 2 * Math.PI / 3) * side);
            pn[2].Y = p0.Y - (int)(Math.Sin(alpha - 2 * Math.PI / 3) * side);

            pn[3]= p0;
            return pn;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Point cp = PointToClient(Cursor.Position);

            Brush empty = AppSettings.FrameBrush;

            Brush filled = Brushes.Yellow;

            Point[] p = Frame();
            Pen pen = AppSettings.FramePen;
            g.DrawLines(pen, p);
            
            if(m_markerType != MarkerTypes.None)
                DrawMarker(g);

            // A triangle is highlighted while it is hovered or while it is the element being
            // reshaped, so it stays lit if the cursor runs off it; the circle is highlighted on
            // hover only.
            if(m_tr1.IsVisible(cp) || m_reshapeEl == ReshapeElement.TR1)
                g.FillRegion(filled, m_tr1);
            else
                g.FillRegion(empty, m_tr1);

            if(m_tr2.IsVisible(cp) || m_reshapeEl == ReshapeElement.TR2)
                g.FillRegion(filled, m_tr2);
            else
                g.FillRegion(empty, m_tr2);

            if(m_tr3.IsVisible(cp) || m_reshapeEl == ReshapeElement.TR3) 
                g.FillRegion(filled, m_tr3);
            else
                g.FillRegion(empty, m_tr3);

            if (m_circle.IsVisible(cp))
                g.FillRegion(filled, m_circle);
            else
                g.FillRegion(empty, m_circle);

            g.DrawPath(AppSettings.ContrastPen, edge);
        }

        /// <summary>
        /// Rebuilds the three triangles, the drag circle and the edge path from the live vertices
        /// and width. With AlphaR, a triangle points past vertex 2; with AlphaR + 180 degrees, past
        /// vertex 1; and with AlphaR + 90 degrees, away from the side of frame corners 1 and 2.
        /// </summary>
        private void SetRegion()
        {
            Rectangle r1 = WindowRectangle();
            Point p1 = new Point(m_vertex1.X - r1.X, m_vertex1.Y - r1.Y);
            Point p2 = new Point(m_vertex2.X - r1.X, m_vertex2.Y - r1.Y);
            double AlphaR = Math.PI/2 - Math.Atan2(p2.Y - p1.Y, p2.X - p1.X);

            edge = new GraphicsPath();

            GraphicsPath path = new GraphicsPath();
            path.AddLines(Triangle(AlphaR, p2));
            edge.AddPath(path, false); //not joining regions
            m_tr1 = new Region(path);
            path.Dispose();

            path = new GraphicsPath();
            path.AddLines(Triangle(AlphaR + Math.PI, p1));
            edge.AddPath(path, false);
            m_tr2 = new Region(path);
            path.Dispose();

            Point mid = new Point();

            Point[] f = Frame(); //1,2

            // Midpoint of frame edge 1-2, where the width handle is anchored.
            mid.X = Math.Abs(f[1].X - f[2].X)/2 + Math.Min(f[1].X,f[2].X);
            mid.Y = Math.Abs(f[1].Y - f[2].Y)/2 + Math.Min(f[1].Y,f[2].Y);

            path = new GraphicsPath();
            path.AddLines(Triangle(AlphaR + Math.PI / 2, mid));
            edge.AddPath(path, false);
            m_tr3 = new Region(path);
            path.Dispose();
            
            // Midpoint of the opposite edge 0-3; the circle centre t lies MIN_LENGTH + DIST = 15
            // pixels beyond it, away from the section. For the horizontal example, (77,29) gives a
            // centre of (77,44), so the circle spans 67..87 by 34..54 inside the 55-pixel-high
            // window.
            mid.X = Math.Abs(f[0].X - f[3].X) / 2 + Math.Min(f[0].X, f[3].X);
            mid.Y = Math.Abs(f[0].Y - f[3].Y) / 2 + Math.Min(f[0].Y, f[3].Y);

            Point t = new Point();

            t.X = mid.X - (int)(Math.Cos(AlphaR) * (MIN_LENGTH + DIST));
            t.Y = mid.Y + (int)(Math.Sin(AlphaR) * (MIN_LENGTH + DIST));

             path = new GraphicsPath();
            // The box starts MIN_LENGTH left of and above t and is TRIANGLE_SIDE square, so with
            // these constants the circle is centred on t.
            path.AddEllipse(t.X - MIN_LENGTH, t.Y - MIN_LENGTH, TRIANGLE_SIDE, TRIANGLE_SIDE);
            edge.AddPath(path, false);
            m_circle = new Region(path);
            path.Dispose();
        }

        protected override bool PnInDragRegion(Point p)
        {
            return m_circle.IsVisible(p);
        }

        protected override bool PnInReshapeRegion(Point p)
        {
            // Any of the three triangles starts a reshape, while only the circle starts a drag.
            return m_tr1.IsVisible(p) || m_tr2.IsVisible(p) || m_tr3.IsVisible(p);
        }

        /// <summary>
        /// Moves the vertices along with the window by adding the offset between DesktopLocation
        /// and the position WindowRectangle derives from them. For example, a window computed at X
        /// 73 but found at 83 shifts both vertices 10 pixels right, and the new position is
        /// committed at once.
        /// </summary>
        protected override void OnDrag(int dx, int dy, int dxInc, int dyInc)
        {

            Point pNow = DesktopLocation;
                  

            Rectangle r = WindowRectangle();

            int difx = pNow.X - r.X;
            int dify = pNow.Y - r.Y;

            m_vertex1.X += difx;
            m_vertex2.X += difx;
            m_vertex1.Y += dify;
            m_vertex2.Y += dify;

            m_savedV1 = m_vertex1;
            m_savedV2 = m_vertex2;
            
        }

        /// <summary>
        /// Makes the section horizontal at the average height and puts vertex 1 on the left, so
        /// (100,40) and (50,60) become (50,50) and (100,50); the handles, the paint and the window
        /// bounds are then redone.
        /// </summary>
        private void ForceStraight()
        {
            m_vertex1.Y = m_vertex2.Y = (m_vertex1.Y + m_vertex2.Y) / 2;

            int xMin = Math.Min(m_vertex1.X, m_vertex2.X);
            int xMax = Math.Max(m_vertex1.X, m_vertex2.X);

            m_vertex1.X = xMin;
            m_vertex2.X = xMax;

            SetRegion();
            Invalidate();
            Update();

            Rectangle r = WindowRectangle();
            SetDesktopBounds(r.Left, r.Top, r.Width, r.Height);
        }

        

        protected override void  ReshapeBegin()
        {

            // Only Ctrl on its own counts, since Ctrl with another modifier gives a different
            // ModifierKeys value.
            ctrlDown = (Control.ModifierKeys == Keys.Control);

            Point cp = PointToClient(Cursor.Position);

            // The checks run TR3, TR2, TR1, so where handles overlap the later match wins. If none
            // matches, m_reshapeEl keeps NONE from the constructor or the last ReshapeEnd.
            if (m_tr3.IsVisible(cp))
                m_reshapeEl = ReshapeElement.TR3;
            if (m_tr2.IsVisible(cp))
                m_reshapeEl = ReshapeElement.TR2;
            if (m_tr1.IsVisible(cp))
                m_reshapeEl = ReshapeElement.TR1;

            m_prevCP = Cursor.Position;

            if (ctrlDown)
            {
                if (m_vertex1.X > m_vertex2.X || m_vertex1.Y != m_vertex2.Y)
                    ForceStraight();
            }
        }

        protected override void  ReshapeEnd()
        {
            m_savedV1 = m_vertex1;
            m_savedV2 = m_vertex2;
            m_savedW = m_width;

            m_reshapeEl = ReshapeElement.NONE;
            Invalidate();
        }

        /// <summary>
        /// Applies one cursor step to the element picked in ReshapeBegin, then rebuilds, repaints,
        /// refits the window and records the cursor. The early returns skip the recording, so
        /// movement that was not applied stays in the next delta.
        /// </summary>
        protected override void  OnReshape()
        {
            Point cp = Cursor.Position;

            int pdx = cp.X - m_prevCP.X;
            int pdy = cp.Y - m_prevCP.Y;

            if (ctrlDown)
            {
                if (m_vertex1.X > m_vertex2.X || m_vertex1.Y != m_vertex2.Y)
                {
                    ForceStraight();
                    return;
                }
            }

            switch (m_reshapeEl)
            {
                // Width handle: (yMod, xMod) is the unit normal (dy, -dx)/length, which points to
                // m_tr3's side, and dr is the cursor step projected onto it. The width grows by
                // 2*dr because it extends to both sides. For a left-to-right horizontal section
                // the normal is (0,-1), so moving the cursor up 3 pixels gives dr 3 and adds 6 to
                // the width.
                case ReshapeElement.TR3:

                    double xMod;
                    double yMod;

                    if (m_vertex1.X != m_vertex2.X && m_vertex1.Y != m_vertex2.Y)
                    {
                        double fac = (double)(m_vertex2.X - m_vertex1.X) / (m_vertex1.Y - m_vertex2.Y);
                        double fac1 = Math.Sqrt(1 + fac * fac);
                        double sgn = Math.Sign(m_vertex2.Y - m_vertex1.Y);
                        yMod = sgn / fac1;
                        xMod = sgn * fac / fac1;
                    }
                    else if (m_vertex1.Y != m_vertex2.Y)
                    {
                        xMod = 0;
                        yMod = Math.Sign(m_vertex2.Y - m_vertex1.Y);
                    }
                    else
                    {
                        yMod = 0;
                        xMod = Math.Sign(m_vertex1.X - m_vertex2.X);
                    }

                    int dr = (int)(pdx * yMod + (pdy * xMod));

                    if (dr == 0)
                        return;

                    if (m_savedW + 2 * dr == m_width)
                        return;

                    m_width = m_width + 2 * dr;

                    if (m_width < MIN_WIDTH)
                        m_width = MIN_WIDTH;

                    // MIN_WIDTH always applies, but the MAX_WIDTH cap is lifted while Ctrl is
                    // held.
                    if (!ctrlDown && m_width > MAX_WIDTH)
                        m_width = MAX_WIDTH;             

                    break;

                // End handles move vertex 2 (TR1) or vertex 1 (TR2) by the cursor step,
                // horizontally only with Ctrl. A step that would make the section shorter than
                // MIN_LENGTH is undone.
                case ReshapeElement.TR1:

                    if (ctrlDown)
                        pdy = 0;

                    m_vertex2.X += pdx;
                    m_vertex2.Y += pdy;
                    if (CurrentLength < MIN_LENGTH)
                    {
                        m_vertex2.X -= pdx;
                        m_vertex2.Y -= pdy;
                        return;
                    }
                    break;
                case ReshapeElement.TR2:

                    if (ctrlDown)
                        pdy = 0;

                    m_vertex1.X += pdx;
                    m_vertex1.Y += pdy;
                    if (CurrentLength < MIN_LENGTH)
                    {
                        m_vertex1.X -= pdx;
                        m_vertex1.Y -= pdy;
                        return;
                    }
                    break;
                default:
                    return;
            }

            SetRegion();
            Invalidate();
            Update();

            Rectangle r = WindowRectangle();
            SetDesktopBounds(r.Left, r.Top, r.Width, r.Height);

            m_prevCP = cp;
        }


        protected override bool ShapeChanged()
        {
            return (m_vertex1 != m_savedV1 ||
                m_vertex2 != m_savedV2 ||
                m_width != m_savedW);
            
        }

        /// <summary>
        /// Committed end points, which lag the live ones until a drag step or reshape ends.
        /// </summary>
        public Point SelectedVertex1
        {
            get
            {
                return m_savedV1;
            }
        }

        public Point SelectedVertex2
        {
            get
            {
                return m_savedV2;
            }
        }
                
        public int SelectedWidth
        {
            get
            {
                return m_savedW;
            }
            set
            {

                // Ignored during a reshape and for values that are unchanged, outside
                // MIN_WIDTH..MAX_WIDTH or even. An accepted value is committed at once, and
                // SectionWidthChanged fires before ThrowReshapeEvent.
                if (m_reshapeEl != ReshapeElement.NONE)
                    return;
                    
                if (value == m_savedW)
                    return;

                if (value < MIN_WIDTH || value > MAX_WIDTH || (value % 2 == 0))
                    return;

                m_savedW = m_width = value;

                SetRegion();
                Invalidate();
                Update();

                SetDesktopBounds(WindowRectangle().Left, WindowRectangle().Top,
                    WindowRectangle().Width, WindowRectangle().Height);

                if(SectionWidthChanged != null)
                    SectionWidthChanged(this, new DefaultsChangedEventArg(DefaultParameter.SectionWidth, value));

                ThrowReshapeEvent();        
            }
        }

        /// <summary>
        /// Direction of the committed section in whole degrees with Y pointing up, folded into
        /// 0..179 so both end orders agree. Vertex 1 (0,100) and vertex 2 (100,0) give atan2 135
        /// degrees, negated to -135, then 45. A horizontal section gives -180 or 0, both of which
        /// end as 0.
        /// </summary>
        public int Angle 
        {
            get
            {
                int dx = m_savedV1.X - m_savedV2.X;
                int dy = m_savedV1.Y - m_savedV2.Y;
                int alpha = (int)(-Math.Atan2(dy, dx) * 180 / Math.PI);

                if (alpha < 0)
                    alpha = 180 + alpha;

                return alpha;
            }
        }

        /// <summary>
        /// Committed length rounded up to whole pixels, so a 1-by-1 offset of 1.41 is reported as
        /// 2; DrawMarker scales marker positions by it.
        /// </summary>
        public int Length
        {
            get
            {
                int dx = m_savedV1.X - m_savedV2.X;
                int dy = m_savedV1.Y - m_savedV2.Y;
                return (int)Math.Ceiling(Math.Sqrt(dx * dx + dy * dy));
            }
        }

        /// <summary>
        /// Same rounding on the live vertices; the end handles use it to keep the section at least
        /// MIN_LENGTH long while reshaping.
        /// </summary>
        private int CurrentLength
        {
            get
            {
                int dx = m_vertex1.X - m_vertex2.X;
                int dy = m_vertex1.Y - m_vertex2.Y;
                return (int)Math.Ceiling(Math.Sqrt(dx * dx + dy * dy));
            }
        }
    }
}
