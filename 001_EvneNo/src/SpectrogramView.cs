/*
 * Shows one channel's spectrogram in a form built on BaseCPView, with the image computed by native
 * routines in EvneNoLib.dll through the handle m_ptr. Recalculate picks an FFT length, asks the
 * library for the spectrogram and a bitmap, then updates the colour legend, time scale and scroll
 * step; DrawAux overlays the selected frequency rows and any selector on the memory graphics. Row
 * ranges handed in through ProcessSelection either feed the bottom SpectrogramDerivedView or, with
 * Shift, narrow the shown band f0..f1. Elliptic and rectangular selectors share
 * selectedPoint1/selectedPoint2: the ellipse fits a regression line along a trail and estimates
 * the distance to a wave source, while the rectangle overlays an edge image. Parameter changes go
 * through a cloned SpectrogramParam so that the selected rows can be remapped by frequency before
 * the new parameters take effect.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Diagnostics;

namespace EvneNo
{
    public class SpectrogramView : BaseCPView
    {
        #region New derivative view

        /// <summary>
        /// Bottom panel view that plots a quantity for the selected row band; it shares
        /// BottomViewPanel with m_InfoTextBox, and only one of the two is made visible at a time.
        /// </summary>
        private SpectrogramDerivedView m_drvView = null;

        #endregion

        /// <summary>
        /// Points at the most recently constructed view and is set back to null when that view's
        /// form closes.
        /// </summary>
        public static SpectrogramView Current;

        /// <summary>
        /// Band step read back from the native spectrogram after each Recalculate, stored as a
        /// whole number and copied to ChannelList.Current.ScrollStep.
        /// </summary>
        private int m_scrollStep;

        public SpectrogramView(IntPtr Spectrogram, IntPtr dataFile, Channel c, int dataLength, SpectrogramParam p)
            : base(Spectrogram, dataFile, c, dataLength, p)
        {
            Text = c.Name + " - Спектрограмма";


            // The toolbar handlers are wired here because every one of them reads
            // SpectrogramParam, which the base constructor has already set from p.
            tsbParameters.Click += new EventHandler(tsbParameters_Click);
            tsbLog.Click += new EventHandler(tsbLog_Click);
            tsbUnselect.Click += new EventHandler(tsbUnselect_Click);
            SetColorPlotParam(p);
            m_maxAmplification = 10f;
            tsbLog.Visible = true;
            tsbUnselect.Visible = true;
            tsbLog.Checked = SpectrogramParam.log;
            // The unselect button is enabled only when the band differs from the default, 0 to
            // ChannelList.NyquistFrequency.
            tsbUnselect.Enabled = SpectrogramParam.f0 != 0 || SpectrogramParam.f1 != ChannelList.NyquistFrequency;

            FormClosing += new FormClosingEventHandler(SpectrogramView_FormClosing);
            Current = this;

            // Equal values mean that no frequency band is selected, so the view starts without a
            // bottom plot.
            m_selectedY1 = m_selectedY2 = 0;

            tsmiOption1.Text = tsmiOption1Bottom.Text = "Среднее (m0)";
            tsmiOption2.Text = tsmiOption2Bottom.Text = "Высота значительных волн (Hm0)";

            // Closing the bottom view from its context menu and choosing "no bottom view" share
            // one handler, so both also turn EnableDerivativeView off.
            tsmiCloseBottomView.Click += TsmiNoBottomView_Click;
            tsmiOption2Bottom.Click += new EventHandler(TsmiOption2_Click);
            tsmiOption1Bottom.Click += new EventHandler(TsmiOption1_Click);
            tsmiOption2.Click += new EventHandler(TsmiOption2_Click);
            tsmiOption1.Click += new EventHandler(TsmiOption1_Click);
            tsmiNoBottomView.Click += new EventHandler(TsmiNoBottomView_Click);
            tsmiSaveIntegratedQuantity.Click += new EventHandler(TsmiSaveIntegratedQuantity_Click);

            tsmiSaveIntegratedQuantity.Visible = true;
            tsbBottomView.Visible = true;

            // Must run before any menu handler fires, since those handlers dereference m_drvView.
            InitDerivativeView();

            // The elliptic and rectangular selector buttons are created in code. TsbSelector_Click
            // keeps at most one of them checked.
            tsbEllipticSelector = new ToolStripButton();
            tsbEllipticSelector.Image = Properties.Resources.Ellipse;
            tsbEllipticSelector.ImageTransparentColor = Color.Magenta;
            toolStrip1.Items.Add(tsbEllipticSelector);
            tsbEllipticSelector.Click += new EventHandler(TsbSelector_Click);
            panelPlot.MouseDown += new MouseEventHandler(panelPlot_MouseDown);
            panelPlot.MouseMove += new MouseEventHandler(panelPlot_MouseMove);
            panelPlot.MouseUp += new MouseEventHandler(panelPlot_MouseUp);
            panelPlot.MouseWheel += new MouseEventHandler(panelPlot_MouseWheel);

            // Read-only text area that shows the results of the elliptic trail analysis in place
            // of the derived view.
            m_InfoTextBox = new TextBox();
            m_InfoTextBox.Multiline = true;
            m_InfoTextBox.ReadOnly = true;
            m_InfoTextBox.Visible = false;
            m_InfoTextBox.Dock = DockStyle.Fill;
            BottomViewPanel.Controls.Add(m_InfoTextBox);

            tsbRectSelector = new ToolStripButton();
            toolStrip1.Items.Add(tsbRectSelector);
            tsbRectSelector.Click += new EventHandler(TsbSelector_Click);

            // Keeps the plot in step with the shared channel range. The handler is removed again
            // in SpectrogramView_FormClosing.
            c.List.RangeChanged += new ChannelList.RangeChangedEventHandler(List_RangeChanged);
        }

        /// <summary>
        /// Fills the native spectrogram behind ptr for samples left..right of channel chan, using
        /// an imgWidth by imgHeight grid over the band f0..f1. The wp values are passed by
        /// reference.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void CalculateSpectrogram(IntPtr ptr, int imgWidth, int imgHeight, int chan, int left, int right, double f0, double f1, bool log, ref WelchParam wp, bool reverseOYScale);

        /// <summary>
        /// Returns a GDI bitmap handle that the caller owns and releases with DeleteObject. The min
        /// and max arguments are passed by reference, and their values after the call go to the
        /// colour legend.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetSpectrogramBitmap(IntPtr ptr, int palette, float amp, bool autoscale, ref float max, ref float min);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern float GetSpectrogramValue(IntPtr sc, int x, int y);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern double GetSpectrogramBandStep(IntPtr sc);

        /// <summary>
        /// Fits a line to the trail inside an ellipse whose axis runs from (x1,y1) to (x2,y2) with
        /// semi-minor axis b, in plot-relative pixels. Results come back through the ref arguments.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetTrailRegression(IntPtr ptr, int x1, int y1, int x2, int y2, double b, ref double regSlope, ref double intercept, ref double corr);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetHistorgram(IntPtr ptr, int left, int top, int w, int h,
            [In, Out] int[] hist, int nbins, ref double histMin, ref double histMax);

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetBlackouts(IntPtr ptr, int left, int top, int w, int h,
            [In, Out] int[] blackout);

        /// <summary>
        /// Returns a bitmap handle for the w by h region starting at plot-relative (left, top).
        /// DrawRectEdges draws it and then deletes it.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr GetEdges(IntPtr ptr, int left, int top, int w, int h);

        #region RectSelector
        private bool IsRectSelectorMode
        {
            get { return tsbRectSelector != null && tsbRectSelector.CheckState == CheckState.Checked; }
        }

        private bool IsRectSelected
        {
            get { return isRectSelected; }
        }

        private bool IsSelectorMode
        {
            get { return IsEllipticSelectorMode || IsRectSelectorMode; }
        }
        /// <summary>
        /// Clears both selector shapes and their results. This is needed whenever the plot's pixel
        /// mapping changes, because the points are stored in panel pixels.
        /// </summary>
        private void RemoveSelector()
        {
            selectedPoint2 = selectedPoint1 = new Point(0, 0);
            isEllipseSelected = false;
            isRectSelected = false;
            m_InfoTextBox.Visible = false;
            HideBottomView();
        }

        /// <summary>
        /// Normalises the two drag points into a rectangle with non-negative size. For example,
        /// points (50,40) and (20,90) give x=20, y=40, w=30, h=50.
        /// </summary>
        private Rectangle SelectedRectangle
        {
            get
            {
                int x = Math.Min(selectedPoint1.X, selectedPoint2.X);
                int y = Math.Min(selectedPoint1.Y, selectedPoint2.Y);
                int w = Math.Abs(selectedPoint1.X - selectedPoint2.X);
                int h = Math.Abs(selectedPoint1.Y - selectedPoint2.Y);
                return new Rectangle(x, y, w, h);
            }
        }

        private void DrawRectSelector(Graphics g)
        {
            g.DrawRectangle(SelectorPen, SelectedRectangle);
        }

        /// <summary>
        /// Created once on first use and reused for both the ellipse and the rectangle outline,
        /// with a dash of 5 units on and 2 off.
        /// </summary>
        private Pen SelectorPen
        {
            get
            {
                if (selectorPen == null)
                {
                    selectorPen = new Pen(Color.DarkGray);
                    selectorPen.DashPattern = new float[] { 5f, 2f };
                }
                return selectorPen;
            }
        }

        #endregion
        #region EllipticSelector
        private ToolStripButton tsbEllipticSelector;

        private Point selectedPoint1;
        private Point selectedPoint2;
        private Pen selectorPen;
        /// <summary>
        /// Ratio of the ellipse's semi-minor axis to its semi-major axis; the mouse wheel changes
        /// it.
        /// </summary>
        private float elRadiusRatio = 0.2f;
        /// <summary>
        /// Slope, intercept and correlation of the trail fit, in pixels relative to the plot's
        /// top-left corner. A NaN slope means no line could be fitted.
        /// </summary>
        private double elSlope = 0;
        private double elIntercept = 0;
        private double elCorr = 0;
        private bool isEllipseSelected = false;
        private ToolStripButton tsbRectSelector;
        private bool isRectSelected = false;

        private bool IsEllipticSelectorMode
        {
            get { return tsbEllipticSelector != null && tsbEllipticSelector.CheckState == CheckState.Checked; }
        }

        private bool IsEllipseSelected
        {
            get { return isEllipseSelected; }
        }

        /// <summary>
        /// Each wheel notch (Delta 120) changes the ratio by 0.05, for example from 0.2 to 0.25.
        /// The ratio is then clamped between MIN_AMPLIFICATION and 1, and the fit and text are
        /// recomputed for the new ellipse width.
        /// </summary>
        private void panelPlot_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!IsEllipticSelectorMode) return;
            Trace.WriteLine(e.Delta);
            elRadiusRatio += e.Delta / 120f * 0.05f;
            elRadiusRatio = Math.Max(MIN_AMPLIFICATION, elRadiusRatio);
            elRadiusRatio = Math.Min(1f, elRadiusRatio);

            FindRegressionLine();
            Redraw(false, false);
        }

        /// <summary>
        /// Ends a drag. In elliptic mode the fit is computed and the line drawn; in rectangle mode
        /// the edge image is painted into the selected area.
        /// </summary>
        private void panelPlot_MouseUp(object sender, MouseEventArgs e)
        {
            if (IsEllipticSelectorMode)
            {
                isEllipseSelected = true;
                FindRegressionLine();

                Redraw(false, false);
            }
            else if (IsRectSelectorMode)
            {
                isRectSelected = true;
                DrawRectEdges();
            }
        }

        /// <summary>
        /// Only a left-button drag moves the second corner; the first stays where MouseDown put it.
        /// </summary>
        private void panelPlot_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;

            if (IsSelectorMode)
            {
                selectedPoint2.X = e.X;
                selectedPoint2.Y = e.Y;
                Redraw(false, false);
            }
        }

        /// <summary>
        /// Starting a new drag puts both points on the cursor and drops the previous selection's
        /// results, so a stale regression line or edge image is not redrawn.
        /// </summary>
        private void panelPlot_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            if (IsSelectorMode)
            {
                // Gives the panel focus, which lets it receive the MouseWheel events that resize
                // the ellipse.
                panelPlot.Focus();
                selectedPoint1.X = selectedPoint2.X = e.X;
                selectedPoint1.Y = selectedPoint2.Y = e.Y;
                isEllipseSelected = false;
                isRectSelected = false;
                Redraw(false, false);
            }
        }

        /// <summary>
        /// Acts as a toggle: clicking the checked button unchecks it. Otherwise the other selector
        /// button is unchecked first, so the two modes never hold together.
        /// </summary>
        private void TsbSelector_Click(object sender, EventArgs e)
        {
            ToolStripButton tsb = sender as ToolStripButton;
            if (tsb.CheckState == CheckState.Checked)
            {
                tsb.CheckState = CheckState.Unchecked;
                return;
            }
            if (tsb == tsbEllipticSelector)
            {
                tsbRectSelector.CheckState = CheckState.Unchecked;
            }
            if (tsb == tsbRectSelector)
            {
                tsbEllipticSelector.CheckState = CheckState.Unchecked;
            }
            tsb.CheckState = CheckState.Checked;
        }

        /// <summary>
        /// The drag segment is the ellipse's major axis: its midpoint is the centre, half its
        /// length is a, and b = a * elRadiusRatio. For example, a drag from (0,0) to (60,80) gives
        /// a=50, b=10 at ratio 0.2, rotated by about 53.13 degrees.
        /// </summary>
        private void DrawEllipticSelector(Graphics g)
        {
            float dx = selectedPoint2.X - selectedPoint1.X;
            float dy = selectedPoint2.Y - selectedPoint1.Y;

            float a = (float)Math.Sqrt(dx * dx + dy * dy) / 2;
            float b = a * elRadiusRatio;
            float angle = (float)Math.Atan2(dy, dx);

            g.TranslateTransform(selectedPoint1.X + dx / 2, selectedPoint1.Y + dy / 2);
            g.RotateTransform(angle * 180f / (float)Math.PI);
            g.DrawEllipse(SelectorPen, new RectangleF(-a, -b, a + a, b + b));
            // Restores the identity transform so later drawing on the same Graphics is not shifted
            // and rotated.
            g.Transform = new System.Drawing.Drawing2D.Matrix();
        }

        /// <summary>
        /// Uses the same semi-minor axis as DrawEllipticSelector, so the native fit covers the
        /// ellipse the user sees. The fitted line's ends give two periods, which are turned into a
        /// source distance and shown in m_InfoTextBox.
        /// </summary>
        private void FindRegressionLine()
        {
            float dx = selectedPoint2.X - selectedPoint1.X;
            float dy = selectedPoint2.Y - selectedPoint1.Y;

            float b = (float)Math.Sqrt(dx * dx + dy * dy) / 2 * elRadiusRatio;

            // Resets the results first so that values from an earlier fit do not survive if the
            // native call leaves them unchanged.
            elSlope = 0;
            elIntercept = 0;
            elCorr = 0;

            Rectangle plotRect = PlotRectangle;
            GetTrailRegression(m_ptr,
                selectedPoint1.X - plotRect.Left, selectedPoint1.Y - plotRect.Top,
                selectedPoint2.X - plotRect.Left, selectedPoint2.Y - plotRect.Top,
                b, ref elSlope, ref elIntercept, ref elCorr);

            if (double.IsNaN(elSlope))
                m_InfoTextBox.Text = "S = 0km";
            else
            {
                // Seconds covered by one pixel column: the channel's sample count divided by the
                // sample rate and by the plot width.
                double dt = (m_channel.Right - m_channel.Left + 1) / ChannelList.m_header.freq / PlotRectangle.Width;
                int x1 = Math.Min(selectedPoint1.X, selectedPoint2.X) - PlotRectangle.Left;
                int x2 = Math.Max(selectedPoint1.X, selectedPoint2.X) - PlotRectangle.Left;
                // Pixel rows of the fitted line at the left and right ends of the ellipse, which
                // PixToFreq turns into frequencies and then periods.
                int y1 = (int)(x1 * elSlope + elIntercept);
                int y2 = (int)(x2 * elSlope + elIntercept);
                double T1 = 1d / SpectrogramParam.PixToFreq(y1);
                double T2 = 1d / SpectrogramParam.PixToFreq(y2);
                Trace.WriteLine("y = " + y1 + " f = " + SpectrogramParam.PixToFreq(y1));

                // Deep-water phase speed c = gT/(2π), with g = 9.8. The faster, earlier arrival is
                // reported as the long wave.
                double c1 = T1 * 9.8 / 2.0 / Math.PI;
                double c2 = T2 * 9.8 / 2.0 / Math.PI;
                // If both waves left one source together, the gap between arrivals is dist/c2 -
                // dist/c1, and solving for dist gives this line. For example, T1=10 s and T2=5 s
                // give c1≈15.6 m/s and c2≈7.8 m/s, so a 3600 s gap yields about 56.2 km.
                double dist = dt * (x2 - x1) * c1 * c2 / (c1 - c2);

                double t1 = XValue(x1) / ChannelList.m_header.freq;
                double t2 = XValue(x2) / ChannelList.m_header.freq;
                // The whole-second span between the two ends of the trail; the TimeSpan
                // constructor drops fractions of a second.
                TimeSpan dur = new TimeSpan(0, 0, 0, (int)(t2 - t1));

                // Wavelength is speed times period, that is gT²/(2π).
                double l1 = c1 * T1;
                double l2 = c2 * T2;
                m_InfoTextBox.Lines = new string[] {
                    "Анализ трека от " + ChannelList.Beginning.AddSeconds((int)t1).ToString(),
                    "в файле " + ChannelList.m_fileName,
                    "",
                    "Длительность трека " + dur.ToString(),
                    "",
                    "Длинная волна: P=" + NeatValue.Round(T1, 3) + " s, F="
                        + NeatValue.Round(1 / T1, 3) + " Гц, λ=" + NeatValue.Round(l1, 3)
                        + " м, С=" + NeatValue.Round(c1, 3) + " м/с",
                    "Короткая волна: P=" + NeatValue.Round(T2, 3) + " s, F="
                        + NeatValue.Round(1 / T2, 3) + " Гц, λ=" + NeatValue.Round(l2, 3)
                        + " м, С=" + NeatValue.Round(c2, 3) + " м/с",
                    "",
                    "Расстояние до источника волн=" + NeatValue.Round(dist / 1000, 3) + " km",
                    "Время распространения длинной волны от источника=" + new TimeSpan(0, 0, 0, (int)(dist / c1)).ToString(),
                    "Время распространения короткой волны от источника=" + new TimeSpan(0, 0, 0, (int)(dist / c2)).ToString()
                    };
            }

            // The info box replaces the derived plot in the shared bottom panel.
            m_drvView.Visible = false;
            m_InfoTextBox.Visible = true;
            ShowBottomView();
        }

        /// <summary>
        /// The fit is in plot-relative pixels, so x is shifted by the plot's left edge before
        /// evaluation and the plot's top is added back to y. The line is drawn only after a
        /// finished drag with a valid slope.
        /// </summary>
        private void DrawRegressionLine(Graphics g)
        {
            if (double.IsNaN(elSlope)) return;
            if (!isEllipseSelected) return;

            Rectangle plotRect = PlotRectangle;
            PointF p1, p2;
            p1 = new PointF(selectedPoint1.X, (float)(plotRect.Top + elSlope * (selectedPoint1.X - plotRect.Left) + elIntercept));
            p2 = new PointF(selectedPoint2.X, (float)(plotRect.Top + elSlope * (selectedPoint2.X - plotRect.Left) + elIntercept));
            g.DrawLine(Pens.Pink, p1, p2);
        }

        #endregion

        #region Selected
        /// <summary>
        /// Selected rows counted from the plot's top. After UpdateSelectedY or ProcessSelection, Y1
        /// ≤ Y2. Equal values mean nothing is selected.
        /// </summary>
        private int m_selectedY1;
        private int m_selectedY2;
        #endregion

        #region rect
        /// <summary>
        /// Clips the selection to the plot first; an empty intersection returns without calling the
        /// library. The edge image is drawn straight into the memory bitmap at the clipped
        /// location, and the native handle is deleted after use.
        /// </summary>
        private void DrawRectEdges()
        {
            Rectangle selRect = SelectedRectangle;
            Rectangle pltRect = PlotRectangle;
            selRect.Intersect(pltRect);

            if (selRect.Width == 0 || selRect.Height == 0) return;

            IntPtr hbmp = GetEdges(m_ptr,
                selRect.Left - PlotRectangle.Left, selRect.Top - pltRect.Top, selRect.Width, selRect.Height);
            Bitmap edges = Bitmap.FromHbitmap(hbmp);
            m_memoryGraphics.DrawImageUnscaled(edges, selRect.Location);
            edges.Dispose();

            BaseCPView.DeleteObject(hbmp);

            // The edge image lives only in m_memoryGraphics, so this call asks Redraw to show the
            // memory bitmap as it now is.
            Redraw(true, false);
        }

        #endregion        

        /// <summary>
        /// Ignored while the form is hidden. Any selector is removed because its stored pixel
        /// points belong to the old time range.
        /// </summary>
        void List_RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
        {
            if (!Visible) return;
            if (IsSelectorMode) RemoveSelector();
            SetRange(left, right);
        }

        /// <summary>
        /// Writes the derived view's data to the chosen file; cancelling the dialog writes nothing.
        /// </summary>
        private void TsmiSaveIntegratedQuantity_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.CheckPathExists = true;
            sfd.Filter = "Текстовый файл (*.txt)|*.txt|Dat-файл (*.dat)|*.dat";
            if (sfd.ShowDialog() != DialogResult.OK) return;
            m_drvView.SaveData(sfd.FileName);
        }

        #region Internals

        /// <summary>
        /// Typed view of the base class's m_cpParam; it is null if that field holds some other
        /// parameter type.
        /// </summary>
        private SpectrogramParam SpectrogramParam
        {
            get { return m_cpParam as SpectrogramParam; }
        }

        /// <summary>
        /// Carries the selected rows across a change of band or height by converting them to
        /// frequencies with the old mapping and back to pixels with the new one. If both rows fall
        /// above or both below the new image, the selection is dropped. Otherwise the rows are
        /// ordered and clamped: mapped rows -20 and 80 become 0..80.
        /// </summary>
        private void UpdateSelectedY(SpectrogramParam oldParam, SpectrogramParam newParam)
        {
            double freq1 = oldParam.PixToFreq(m_selectedY1);
            double freq2 = oldParam.PixToFreq(m_selectedY2);

            int sy1 = newParam.FreqToPix(freq1);
            int sy2 = newParam.FreqToPix(freq2);

            if ((sy1 < 0 && sy2 < 0) || (sy1 >= newParam.ImageHeight && sy2 >= newParam.ImageHeight))
            {
                m_selectedY1 = m_selectedY2 = 0;
                HideBottomView();
            }
            else
            {
                m_selectedY1 = Math.Min(sy1, sy2);
                m_selectedY2 = Math.Max(sy1, sy2);
                m_selectedY1 = Math.Max(m_selectedY1, 0);
                m_selectedY2 = Math.Min(m_selectedY2, newParam.ImageHeight - 1);
            }
        }

        /// <summary>
        /// Creates the bottom derived view. Its menu checks are set from the saved parameters only
        /// when the view is enabled; otherwise both stay unchecked.
        /// </summary>
        private void InitDerivativeView()
        {
            m_drvView = new SpectrogramDerivedView(this);
            m_drvView.Dock = DockStyle.Fill;
            BottomViewPanel.Controls.Add(m_drvView);
            m_drvView.MouseClick += new MouseEventHandler(M_drvView_MouseClick);
            if (SpectrogramParam.EnableDerivativeView)
            {
                tsmiOption1Bottom.Checked = tsmiOption1.Checked =
                    SpectrogramParam.DerivativeViewContent == SpectrogramDerivedView.Content.ZerothMoment;
                tsmiOption2Bottom.Checked = tsmiOption2.Checked =
                    (SpectrogramParam.DerivativeViewContent != SpectrogramDerivedView.Content.ZerothMoment);
            }
        }

        /// <summary>
        /// A right click opens the bottom view's context menu. The click point is converted from
        /// derived-view coordinates to form coordinates through both controls' offsets.
        /// </summary>
        void M_drvView_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right) return;
            cmsBottomView.Show(this, m_drvView.Left + BottomViewPanel.Left + e.Location.X, m_drvView.Top + BottomViewPanel.Top + e.Location.Y);
        }

        /// <summary>
        /// Sets the menus and parameters to the m0 content. The plot is refreshed only when a band
        /// of rows is selected.
        /// </summary>
        void TsmiOption1_Click(object sender, EventArgs e)
        {
            tsmiOption2Bottom.Checked = tsmiOption2.Checked = false;
            tsmiOption1Bottom.Checked = tsmiOption1.Checked = true;

            SpectrogramParam.EnableDerivativeView = true;
            SpectrogramParam.DerivativeViewContent = SpectrogramDerivedView.Content.ZerothMoment;

            if (m_selectedY1 != m_selectedY2)
            {
                if (!m_drvView.Visible) ShowBottomView();
                m_drvView.UpdateView(SpectrogramDerivedView.Content.ZerothMoment, m_selectedY1, m_selectedY2);
            }
        }

        /// <summary>
        /// Same as TsmiOption1_Click but for the Hm0 content.
        /// </summary>
        void TsmiOption2_Click(object sender, EventArgs e)
        {
            tsmiOption1Bottom.Checked = tsmiOption1.Checked = false;
            tsmiOption2Bottom.Checked = tsmiOption2.Checked = true;

            SpectrogramParam.EnableDerivativeView = true;
            SpectrogramParam.DerivativeViewContent = SpectrogramDerivedView.Content.Hm0;

            if (m_selectedY1 != m_selectedY2)
            {
                if (!m_drvView.Visible) ShowBottomView();
                m_drvView.UpdateView(SpectrogramDerivedView.Content.Hm0, m_selectedY1, m_selectedY2);
            }
        }

        /// <summary>
        /// Turns the derived view off in the parameters, so later row selections no longer open the
        /// bottom panel.
        /// </summary>
        void TsmiNoBottomView_Click(object sender, EventArgs e)
        {
            SpectrogramParam.EnableDerivativeView = false;
            tsmiOption1Bottom.Checked = tsmiOption1.Checked = false;
            tsmiOption2Bottom.Checked = tsmiOption2.Checked = false;

            HideBottomView();
        }

        void SpectrogramView_FormClosing(object sender, FormClosingEventArgs e)
        {
            Current = null;
            // The channel list outlives the view, so the view leaves its event.
            m_channel.List.RangeChanged -= new ChannelList.RangeChangedEventHandler(List_RangeChanged);
        }

        /// <summary>
        /// Resets the band to the full 0..NyquistFrequency range. The clone keeps the old band so
        /// the selected rows can be remapped before recomputing.
        /// </summary>
        void tsbUnselect_Click(object sender, EventArgs e)
        {
            SpectrogramParam p = SpectrogramParam;
            SpectrogramParam oldP = p.Clone() as SpectrogramParam;
            p.f0 = 0;
            p.f1 = ChannelList.NyquistFrequency;
            if (m_selectedY1 != m_selectedY2)
            {
                UpdateSelectedY(oldP, p);
            }
            Recalculate();
            Redraw(false, false);
            tsbUnselect.Enabled = false;
        }

        /// <summary>
        /// Toggles the log scale and clears the fixed scale, so the next Recalculate takes min and
        /// max from GetSpectrogramBitmap rather than from the legend's old range.
        /// </summary>
        void tsbLog_Click(object sender, EventArgs e)
        {
            tsbLog.Checked = SpectrogramParam.log = !SpectrogramParam.log;
            m_fixedScale = false;
            Recalculate();
            Redraw(false, false);
        }

        /// <summary>
        /// Lets the dialog edit a clone, so cancelling leaves the live parameters untouched. On OK,
        /// the selection is remapped from the old parameters before the clone replaces them, the
        /// legend follows the new settings, and the settings are saved.
        /// </summary>
        void tsbParameters_Click(object sender, EventArgs e)
        {
            SpectrogramParam oldP = SpectrogramParam;
            SpectrogramParam p = oldP.Clone() as SpectrogramParam;
            SpectrogramViewOptions opt = new SpectrogramViewOptions(p);
            if (opt.ShowDialog(MdiParent) != DialogResult.OK) return;

            m_initialized = false;
            if (m_selectedY1 != m_selectedY2)
            {
                UpdateSelectedY(oldP, p);
            }

            m_cpParam = p;

            tsbUnselect.Enabled = (p.f0 != 0.0 || p.f1 != ChannelList.NyquistFrequency);

            ShowLegend(p.ShowLegend);
            colorLegend1.PaletteId = p.Palette;
            m_cpParam.ShowLegend = p.ShowLegend;
            m_initialized = true;

            Recalculate();
            Redraw(false, false);
            p.SaveSettings();
        }

        /// <summary>
        /// Does nothing until the memory bitmap exists, and frees the previous GDI bitmap before
        /// fetching a new one.
        /// </summary>
        protected override void Recalculate()
        {
            if (m_memoryBitmap == null) return;
            if (m_bmp != IntPtr.Zero) BaseCPView.DeleteObject(m_bmp);

            SpectrogramParam p = this.SpectrogramParam;

            //определение размера FFT
            double bw = (p.f1 - p.f0) / ChannelList.NyquistFrequency;

            int imgWidth = p.ImageWidth;
            // Samples per pixel column, rounded down.
            int step = Convert.ToInt32(Math.Floor((double)(ChannelList.Current.Right - ChannelList.Current.Left + 1) / imgWidth));

            int windowHalfsize = step / 2;

            WelchParam wp = new WelchParam();
            wp.winParam = p.winParam;
            wp.polyfitDegree = p.polyfitDegree;
            wp.overlap = 0;
            // An FFT of step samples gives about step/2 bins across the Nyquist band, so
            // windowHalfsize * bw estimates the bins inside the shown band. When that is fewer
            // than the image rows, the length is blended between tooLittle and tooMuch, the length
            // that gives one bin per row. For example, height 200 with bw 0.5 gives tooMuch 800;
            // with step 100 and compromise 0.25 (square root 0.5) the length is 450 if
            // MinimalFFTLength ≤ 100.
            if (windowHalfsize * bw < p.ImageHeight)
            {
                int tooMuch = (int)(p.ImageHeight * 2 / bw); //максимальное число отсчетов
                int tooLittle = Math.Max(step, MainSettings.MinimalFFTLength);

                double sqrtCompromise = Math.Sqrt(p.compromizeValue);
                wp.fftSize = (int)(sqrtCompromise * tooLittle + (1.0 - sqrtCompromise) * tooMuch);
            }
            else
            {
                // Enough bins already: one window per pixel column.
                wp.fftSize = step;
            }

            CalculateSpectrogram(m_ptr, imgWidth, p.ImageHeight,
                m_channel.id, m_channel.Left, m_channel.Right, p.f0, p.f1, p.log, ref wp, p.reverseOYScale);

            m_scrollStep = (int)GetSpectrogramBandStep(m_ptr);
            ChannelList.Current.ScrollStep = m_scrollStep;

            float max = 0;
            float min = 0;

            // With a fixed scale the legend's current range is passed in; otherwise min and max
            // start at 0.
            if (m_fixedScale)
            {
                max = colorLegend1.MaxValue;
                min = colorLegend1.MinValue;
            }

            m_bmp = GetSpectrogramBitmap(m_ptr, p.Palette, m_amp, p.Autoscale, ref max, ref min);
            colorLegend1.SetScale(max, min, false);

            double sampleRate = ChannelList.m_header.freq;
            m_oxScale.Create(m_channel.Left / sampleRate, m_channel.Right / sampleRate, false);
            MainForm.m_displayProgressProc(0);

            // Refreshes the bottom plot only while it is shown, using the selected rows that are
            // current at this point.
            if (m_drvView.Visible)
            {
                m_drvView.UpdateView(p.DerivativeViewContent, m_selectedY1, m_selectedY2);
            }
        }

        /// <summary>
        /// Built anew from f0..f1 on each access, so it always follows the current band and axis
        /// direction.
        /// </summary>
        protected override NeatScale OYScale
        {
            get
            {
                NeatScale oyScale = new NeatScale();
                oyScale.Create(SpectrogramParam.f0, SpectrogramParam.f1, false);
                oyScale.IsReverse = SpectrogramParam.reverseOYScale;
                return oyScale;
            }
        }

        public override string OYText
        {
            get
            {
                return m_channel.Name + " - частота Гц";
            }
        }

        /// <summary>
        /// Changes the legend range only when the scale is fixed, by the ratio of the new to the
        /// old amplification. On a log scale the span is stretched about its middle: -20..40 at
        /// ratio 2 becomes -50..70. On a linear scale only the maximum is scaled, so 40 becomes 80.
        /// The new amplification is used at the next GetSpectrogramBitmap.
        /// </summary>
        protected override void SetAmp(float amp)
        {
            if (m_fixedScale)
            {
                float ratio = amp / m_amp;
                if (SpectrogramParam.log)
                {
                    float mid = (colorLegend1.MinValue + colorLegend1.MaxValue) / 2;
                    float oldSpan = colorLegend1.MaxValue - colorLegend1.MinValue;
                    float max = mid + (oldSpan / 2) * ratio;
                    float min = mid - (oldSpan / 2) * ratio;
                    colorLegend1.SetScale(max, min, false);
                }
                else
                {
                    float max = colorLegend1.MaxValue * ratio;
                    colorLegend1.SetScale(max, colorLegend1.MinValue, false);
                }
            }
            m_amp = amp;

        }

        #endregion

        /// <summary>
        /// When the plot size changes, the selected rows are remapped onto the new height, and any
        /// selector is dropped because its panel-pixel points no longer match the image.
        /// </summary>
        protected override void OnCPResize(Rectangle plotRect)
        {
            if (m_selectedY1 != m_selectedY2)
            {
                // The selection is mapped from the current parameters onto a copy that has the new
                // plot height.
                SpectrogramParam newP = SpectrogramParam.Clone() as SpectrogramParam;
                newP.ImageHeight = plotRect.Height;
                UpdateSelectedY(SpectrogramParam, newP);
            }

            if (IsSelectorMode) RemoveSelector();
        }

        /// <summary>
        /// Builds the hover text from time (XValue over the sample rate), frequency, period as
        /// 1/frequency (0.125 Hz gives 8) and the native spectrogram value at that pixel.
        /// </summary>
        protected override string GetToolTipInfo(int index, int y)
        {
            float argV = XValue(index) / (float)ChannelList.m_header.freq;
            string tooltip = "X = " + m_mainSettings.FormatArgument(NeatValue.Round(argV, 2)) + "\n";
            double freq = this.SpectrogramParam.PixToFreq(y);

            tooltip += "F = " + NeatValue.Round(freq, 3) + m_mainSettings.FrequencyString + "\n";

            double per = NeatValue.Round(1 / freq, 3);
            tooltip += "P = " + m_mainSettings.FormatArgument(per) + "\n";

            tooltip += "Sp = " + NeatValue.Round(GetSpectrogramValue(m_ptr, index, y), 2).ToString(MainSettings.m_nfi);

            return tooltip;
        }

        /// <summary>
        /// Row selection is turned off while the elliptic selector is active. Rectangle mode does
        /// not turn it off.
        /// </summary>
        protected override bool AllowSelection()
        {
            return !IsEllipticSelectorMode;
        }

        /// <summary>
        /// Clamps both rows to the image. With Shift held, the frequencies of the two rows become
        /// the new band and the spectrogram is recomputed; a zero-height range is ignored. Without
        /// Shift, the rows become the selected band and the bottom plot is shown or hidden to
        /// match.
        /// </summary>
        protected override void ProcessSelection(int y1, int y2)
        {
            SpectrogramParam p = this.SpectrogramParam;

            y1 = Math.Min(p.ImageHeight - 1, y1);
            y2 = Math.Min(p.ImageHeight - 1, y2);
            y1 = Math.Max(0, y1);
            y2 = Math.Max(0, y2);

            double f1 = p.PixToFreq(y1);
            double f2 = p.PixToFreq(y2);

            if (ModifierKeys == Keys.Shift)
            {
                if (y1 == y2) return;

                SpectrogramParam oldP = p.Clone() as SpectrogramParam;
                p.f0 = Math.Min(f2, f1);
                p.f1 = Math.Max(f1, f2);

                if (m_selectedY1 != m_selectedY2)
                {
                    UpdateSelectedY(oldP, p);
                }

                Recalculate();
                Redraw(false, false);
                tsbUnselect.Enabled = true;
            }
            else
            {
                m_selectedY1 = Math.Min(y1, y2);
                m_selectedY2 = Math.Max(y1, y2);
                if (y1 == y2)
                {
                    HideBottomView();
                }
                else if (p.EnableDerivativeView)
                {
                    ShowBottomView();
                    m_drvView.UpdateView(p.DerivativeViewContent, m_selectedY1, m_selectedY2);
                }
            }
            Redraw(false, false);
        }

        protected override void DrawAux()
        {
            Rectangle plotRect = PlotRectangle;

            int mx = plotRect.Left;

            // Marks the selected band with a thick red bar along the plot's left edge.
            if (m_selectedY1 != m_selectedY2)
            {
                using (Pen pen = new Pen(Color.Red, 3))
                {
                    m_memoryGraphics.DrawLine(
                    pen, mx, plotRect.Top + m_selectedY1, mx, plotRect.Top + m_selectedY2);
                }
            }

            // Selector shapes are drawn on every redraw for as long as their mode stays checked,
            // so a finished selection stays visible.
            if (IsEllipticSelectorMode)
            {
                DrawEllipticSelector(m_memoryGraphics);
                if (IsEllipseSelected) DrawRegressionLine(m_memoryGraphics);
            }
            if (IsRectSelectorMode)
            {
                DrawRectSelector(m_memoryGraphics);
            }
        }

        /// <summary>
        /// Public read access to the parameters and the native spectrogram handle, for code outside
        /// this form.
        /// </summary>
        public SpectrogramParam Parameters { get { return m_cpParam as SpectrogramParam; } }
        public IntPtr PSpectrogram { get { return m_ptr; } }

        private TextBox m_InfoTextBox;
    }
}
