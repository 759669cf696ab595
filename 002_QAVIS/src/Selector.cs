using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace QAVIS
{
    /// <summary>
    /// Данный класс является базовым классом для различных маркеров.
    /// Операции перемещения и изменения формы определены в данном классе.
    /// </summary>
    public abstract class Selector : Form
    {
        /// <summary>
        /// Set only by a left-button press inside the drag region; cleared on left-button release,
        /// which also releases mouse capture.
        /// </summary>
        private bool drag;        // Признак того, что мы в состоянии перемещения маркера
        /// <summary>
        /// Set only by a left-button press inside the reshape region. A press can set both this and
        /// drag when the two regions overlap.
        /// </summary>
        private bool reshape;     // Признак того, что мы в состоянии изменения размера маркера
        /// <summary>
        /// Desktop location of the window at mouse-down. Each move positions the window from this
        /// origin plus the total cursor offset, so rounding never accumulates.
        /// </summary>
        private Point mdLocationPoint; // Позиция левого верхнего угла окна маркера в состоянии перемещения
        private HelpProvider CNetHelpProvider;
        /// <summary>
        /// Screen coordinates of the cursor at mouse-down. Screen rather than client coordinates,
        /// because the client origin moves with the window while dragging.
        /// </summary>
        private Point mdCursorPoint; // Позиция курсора мыши в состоянии перемещения
        /// <summary>
        /// Shared by every marker. It is replaced whenever SetFrameParam is called, and the
        /// previous brush is not disposed here.
        /// </summary>
        protected static Brush markerBrush; // The brush for drawing markers

        /// <summary>
        /// Счётчик использований источника сигнала для мыша
        /// </summary>
        private int refCount;

        public event EventHandler SelectorDrag;
        public event EventHandler SelectorReshape;

        /// <summary>
        /// PreserveSig = false turns a failing HRESULT into an exception. This function only exists
        /// on Windows 6.0 and later, so IsCompositionEnabled checks the OS version before calling
        /// it.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern bool DwmIsCompositionEnabled();

        /// <summary>
        /// Свойство, определяющее, используется ли полупрозрачность
        /// </summary>
        public bool IsUsingAero { get; private set; }

        // Прототипы функций

        /// <summary>
        /// Перегружается в дочернем классе и определяет область для перемещения маркера
        /// </summary>
        /// <param name="p">Точка в координатах родительского окна</param>
        protected
        abstract bool PnInDragRegion(Point p);

        /// <summary>
        /// Перегружается в дочернем классе и определяет область для изменения формы маркера
        /// </summary>
        /// <param name="p">Точка в координатах родительского окна</param>
        protected
        abstract bool PnInReshapeRegion(Point p);

        /// <summary>
        ///  Перегружается в дочернем классе и задает поведение маркера в состоянии перемещения
        /// </summary>
        protected
        abstract void OnDrag(int dxTotal, int dyTotal, int dxInc, int dyInc);

        /// <summary>
        ///  Перегружается в дочернем классе и задает поведение маркера в состоянии изменения формы
        /// </summary>
        protected
        abstract void OnReshape();

        /// <summary>
        /// Перегружается в дочернем классе и задаёт действия для запоминания состояния маркера при начале его изменения
        /// </summary>
        protected
        abstract void ReshapeBegin();

        /// <summary>
        /// Перегружается в дочернем классе и задаёт действия по восстановлению состояния маркера при прекращении его изменения
        /// </summary>
        protected
        abstract void ReshapeEnd();

        /// <summary>
        /// Перегружается в дочернем классе, должен вернуть true, если форма маркера была изменена в ходе пользовательского взаимодействия
        /// </summary>
        protected
        abstract bool ShapeChanged();


        /// <summary>
        /// Returns false on Windows versions below 6.0 without calling into dwmapi.dll, which
        /// avoids a missing entry point on those systems.
        /// </summary>
        public static bool IsCompositionEnabled()
        {
            if (Environment.OSVersion.Version.Major < 6)
                return false;

            return DwmIsCompositionEnabled();
        }

        /// <summary>
        /// Every increment must be paired with a RefCountDec call. The window closes once the count
        /// drops to zero.
        /// </summary>
        public void
        RefCountInc()
        {
            refCount++;
        }

        public void
        RefCountDec()
        {
            // A decrement with no matching increment, on a count of zero, closes the window
            // straight away.
            refCount--;

            if (refCount <= 0)
                this.Close();
        }

        /// <summary>
        /// Runs once before the first marker is created, so markerBrush is never null when a
        /// derived class paints.
        /// </summary>
        static Selector()
        {
            SetFrameParam(AppSettings.FrameColor, AppSettings.MarkerColor, AppSettings.FrameThickness);
        }

        /// <summary>
        /// Only markerColor is used here. frameColor and thickness are accepted but have no effect
        /// in this method.
        /// </summary>
        public static
        void SetFrameParam(Color frameColor, Color markerColor, int thickness)
        {
            markerBrush = new SolidBrush(markerColor);
        }

        public
        Selector()
        {
            // Setup general form

            this.TopMost = true;
            // Manual placement is needed because the marker is positioned by DesktopLocation and
            // not by the system.
            this.StartPosition = FormStartPosition.Manual;
            this.ShowInTaskbar = false;
            this.FormBorderStyle = FormBorderStyle.None;

            // The back colour matches TransparencyKey exactly, so unpainted areas are see-through
            // and click-through. Painting with RGB(1,1,1) would make those pixels vanish too.
            this.BackColor = Color.FromArgb(1, 1, 1);
            this.TransparencyKey = Color.FromArgb(1, 1, 1);

            // Double buffering prevents flicker from the Invalidate calls made on every mouse move
            // near the handles.
            this.DoubleBuffered = true;

            this.Text = "QAVIS selector";

            drag = false;
            reshape = false;
        }

        /// <summary>
        /// Lets derived classes draw differently while a reshape is in progress.
        /// </summary>
        protected
        bool Reshaping
        {
            get { return reshape; }
        }

        protected
        bool Dragging
        {
            get { return drag; }
        }

        // Mouse indications

        protected override
        void OnMouseUp(MouseEventArgs e)
        {
            // Only listen to the left button going down or up

            if (e.Button != MouseButtons.Left)
                return;

            // Stop the drag state

            if (drag == true)
            {
                // Capture is released and SelectorDrag is raised once, on release, not on every
                // move.
                drag = false;

                this.Capture = false;

                if (SelectorDrag != null)
                    SelectorDrag(this, new EventArgs());
            }

            // Stop the reshape state

            if (reshape == true)
            {
                reshape = false;

                this.Capture = false;

                // SelectorReshape is raised only when the derived class reports an actual shape
                // change. A click with no change raises no event and skips ReshapeEnd.
                if (ShapeChanged())
                {
                    ReshapeEnd();

                    if (SelectorReshape != null)
                        SelectorReshape(this, new EventArgs());
                }
            }

            // Right and middle buttons return before reaching here, so base handlers never see
            // those clicks.
            base.OnMouseUp(e);
        }

        protected override
        void OnMouseDown(MouseEventArgs e)
        {
            // Only listen to the left button going down or up

            if (e.Button != MouseButtons.Left)
                return;

            // Check to see if we want to start a drag. Only do this if the cursor is close enough
            // to the edge, but inside it

            if (PnInDragRegion(e.Location) == true)
            {
                drag = true;

                // The cursor position is stored in screen coordinates, so later deltas stay
                // correct after the window has moved.
                mdCursorPoint = this.PointToScreen(e.Location);
                mdLocationPoint = this.DesktopLocation;

                // Capture keeps mouse moves arriving even if the cursor leaves the small marker
                // window during a fast drag.
                this.Capture = true;
            }

            // Check to see if we want to start a reshape. 

            if (PnInReshapeRegion(e.Location) == true)
            {
                // Not exclusive with drag. If both regions match, both modes start, OnMouseMove
                // favours drag, and both are cleared on release.
                reshape = true;

                mdCursorPoint = this.PointToScreen(e.Location);
                // The derived class saves its starting state here, before any OnReshape call.
                ReshapeBegin();

                this.Capture = true;
            }

            base.OnMouseDown(e);
        }

        protected override
        void OnMouseLeave(EventArgs e)
        {
            // Redraws so that handle highlighting shown on hover is removed.
            Invalidate();

            base.OnMouseLeave(e);
        }

        protected override
        void OnMouseMove(MouseEventArgs e)
        {
            // Are we in drag mode?

            if (drag == true)
            {
                // Take the current mouse location in terms of screen coordinates, compute
                // the difference between this and the last time we updated the window location,
                // and offset the window appropriately

                Point cursorCurr = this.PointToScreen(e.Location);

                // Offset from the mouse-down point. For example, a press at (100,100) and a
                // current cursor at (105,98) give a total of (5,-2).
                int dxTotal = cursorCurr.X - mdCursorPoint.X;
                int dyTotal = cursorCurr.Y - mdCursorPoint.Y;

                // Movement since the last update. With an origin of 50, a total of 5 and a current
                // X of 53, the increment is 2.
                int dxInc = mdLocationPoint.X + dxTotal - this.DesktopLocation.X;
                int dyInc = mdLocationPoint.Y + dyTotal - this.DesktopLocation.Y;

                this.SetDesktopLocation(mdLocationPoint.X + dxTotal,
                                        mdLocationPoint.Y + dyTotal);

                // Called after the window has moved, so the derived class sees the new location.
                OnDrag(dxTotal, dyTotal, dxInc, dyInc);
            }
            else
                // Are we in reshape mode?

                if (reshape == true)
                {
                    OnReshape();
                }
                else
                    // See if the mouse just happens to be in an area where we should start a drag.
                    // If it is, then we should redraw the window

                    if (PnInDragRegion(e.Location) || PnInReshapeRegion(e.Location))
                    {
                        // Only redraws when hovering over a handle, so that the highlight appears
                        // without repainting on every move.
                        Invalidate();
                    }
            base.OnMouseMove(e);
        }

        protected void
        ThrowReshapeEvent()
        {
            if (SelectorReshape != null)
                SelectorReshape(this, new EventArgs());
        }

        private void
        InitializeComponent()
        {
            this.CNetHelpProvider = new HelpProvider();
            this.SuspendLayout();
            //
            // CNetHelpProvider
            //
            this.CNetHelpProvider.HelpNamespace = "QAVIS.chm";
            //
            // Selector
            //
            this.ClientSize = new System.Drawing.Size(292, 273);
            this.CNetHelpProvider.SetHelpKeyword(this, "RTImageProc_Form_Selector.htm");
            this.CNetHelpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Name = "Selector";
            this.CNetHelpProvider.SetShowHelp(this, true);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Each arrow key moves the marker by exactly one pixel. Modified keys such as Shift+Left
        /// do not equal the plain key values and are ignored.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            int dx = 0, dy = 0;

            if (keyData == Keys.Left)
                dx = -1;
            else
                if (keyData == Keys.Right)
                    dx = 1;
                else
                    if (keyData == Keys.Up)
                        dy = -1;
                    else
                        if (keyData == Keys.Down)
                            dy = 1;

            if (dx != 0 || dy != 0)
            {
                // Moves from the current desktop location rather than a stored origin. The total
                // and incremental deltas passed to OnDrag are the same step.
                this.DesktopLocation = new Point(DesktopLocation.X + dx, DesktopLocation.Y + dy);

                OnDrag(dx, dy, dx, dy);

                if (SelectorDrag != null)
                    SelectorDrag(this, new EventArgs());
            }

            // Always passed to the base class, so arrow keys are still processed further after
            // moving the marker.
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Возвращает координаты точек, образующих треугольник-стрелку.
        /// </summary>
        /// <param name="xb">Абсцисса начала стрелки</param>
        /// <param name="yb">Ордината начала стрелки</param>
        /// <param name="xe">Абсцисса конца стрелки</param>
        /// <param name="ye">Ордината конца стрелки</param>
        /// <returns>Массив из трёх точек, образующих треугольник-стрелку</returns>
        protected PointF[]
        Arrow(float xb, float yb, float xe, float ye)
        {
            // The direction runs from the tip back toward the start, so the two side points fall
            // behind the tip at an angle of ±22.5° (π/8).
            double dY = yb - ye;
            double dX = xb - xe;
            double angle = Math.Atan2(dY, dX);
            PointF[] points =
            {
                new PointF (xe, ye),
                new PointF(),
                new PointF()
            };

            // The head is shortened for short arrows. A length of 0 gives three coincident points,
            // and Atan2(0,0) returns 0 without failing.
            double length = Math.Sqrt(dY * dY + dX * dX);

            length = Math.Min(6, length);    // длина - не более 6 точек экрана

            // For example, an arrow from (0,0) to (10,0) with length 6 and angle π gives side
            // points near (4.46,±2.30).
            points[1].X = xe + (float)(length * Math.Cos(angle - Math.PI / 8));
            points[1].Y = ye + (float)(length * Math.Sin(angle - Math.PI / 8));
            points[2].X = xe + (float)(length * Math.Cos(angle + Math.PI / 8));
            points[2].Y = ye + (float)(length * Math.Sin(angle + Math.PI / 8));

            return points;
        }
    }
}
