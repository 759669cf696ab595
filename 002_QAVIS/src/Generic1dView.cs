/*
 * Abstract window that plots a one-dimensional result in one of three modes (raw source rows,
 * spectrum, or correlation) into an off-screen bitmap, copies it to the screen, and XOR-draws
 * cursor and selection lines over it. Toolbar, trackbar and mouse handlers change plotter settings
 * or parameters on m_spectrum, then call Calculate on the exact Spectrum0d or Spectrum1d type
 * whenever m_onTimer is false. UpdateViewCore redraws on resize and on the correlation model's
 * Calculated event. InitBuffer must have created m_memoryBitmap and m_memoryGraphics before any
 * redraw or Paint. m_controlLines records which XOR lines are on screen so later calls can erase
 * them. Subclasses supply SetInfo for the readout and ShowOptions for the options button.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;

namespace QAVIS
{
	/// <summary>
	/// ‘норма длÝ дендреческих и одномерных анализаторов
	/// </summary>
	public abstract class Generic1dView : Form
	{
        /// <summary>
        /// –ежимы просмотра
        /// </summary>
        protected enum Mode
        {
            /// <summary>
            /// »сходные спектральные данные
            /// </summary>
            Source,
               
            /// <summary>
            /// “олько спектр
            /// </summary>
            Spectrum,
               
            /// <summary>
            /// —пектр и функция взаимокорреол€ции выбранного сигнала с пооследним
            /// </summary>
            Correlation
        };

        /// <summary>
        /// минимальна€ ширина
        /// </summary>
        protected const int MIN_WIDTH = 150;

        /// <summary>
        /// минимальна€ высота индикатора
        /// </summary>
        protected const int MIN_HEIGHT = 150;
        
        /// <summary>
        /// горизонтальный и вертикальный отступы
        /// </summary>
        protected const int margin = 10;
        
        /// <summary>
        /// графический буфер
        /// </summary>
        protected Bitmap m_memoryBitmap;

        /// <summary>
        /// граф. поверхность буфера
        /// </summary>
        protected Graphics m_memoryGraphics;

        /// <summary>
        /// объект дл€ отрисовки исходных спектральных данных
        /// </summary>
        protected SourcePlotter m_sourcePlotter;
        
        /// <summary>
        /// объект дл€ отрисовки спектра
        /// </summary>
        protected SpectrumPlotter m_spectrumPlotter;
        
        /// <summary>
        /// объект дл€ отрисовки взаимокорр€ции
        /// </summary>
        protected SpectrumPlotter m_corrPlotter;
		
        /// <summary>
        /// данные
        /// </summary>
        protected Generic1d m_spectrum;
        
        /// <summary>
        /// коэффициент усилени€
        /// </summary>
        protected const float MAX_AMPLIFICATION = 10.0f;

        /// <summary>
        /// минимальный коэффициент ослаблени€
        /// </summary>
        protected const float MIN_AMPLIFICATION = 0.1f;

        /// <summary>
        /// иконка дл€ кнопки смены режима просмотра
        /// </summary>
        protected Image button1Image;
        
        /// <summary>
        /// текст дл€ кнопки смены режима просмотра
        /// </summary>
        protected string button1Text;
        
        /// <summary>
        /// флаг режима слежени€
        /// </summary>
        protected bool m_onTimer = false;
		
        /// <summary>
        /// флаг означает производ€щийс€ выбор участка сигнала
        /// </summary>
        private bool m_inSelection = false;
        
        /// <summary>
        /// тек. ширина участка
        /// </summary>
		private int m_sltBound;
		
        /// <summary>
        /// режим просмотра
        /// </summary>
        protected Mode m_mode;
        
        /// <summary>
        /// данные, если задана взаимокореол€ци€
        /// </summary>
        protected Correlation1d m_corr;
		
        /// <summary>
        /// кол-во накапливаемых данных
        /// </summary>
        protected int m_nSamples;
        
        /// <summary>
        /// головна€ форма
        /// </summary>
        protected MainForm m_parent;

        /// <summary>
        /// флаг заиси
        /// </summary>
        protected bool mf_recording;

        /// <summary>
        /// массив дл€ контрол линий
        /// </summary>
        private int[] m_controlLines = new int[2];
        
        /// <summary>
        /// окно статистики
        /// </summary>
        private StatisticsForm m_statForm;

        // UI members
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// “улбар
        /// </summary>
        private ToolStrip toolStrip1;
        /// <summary>
        /// кнопка смены режима просмотра
        /// </summary>
        protected ToolStripButton toolStripButton1;
        /// <summary>
        /// поле дл€ задани€ шага сглаживани€
        /// </summary>
        protected NumericUpDown numericUpDown1;
        /// <summary>
        /// панель дополнительных настроек
        /// </summary>
        protected Panel panelTools;
        
        /// <summary>
        /// регул€тор дл€ коррекции яркости
        /// </summary>
        private TrackBar trbAmplifier;
        
        /// <summary>
        /// кнопка дополнительных настроек
        /// </summary>
        private ToolStripButton toolStripButton2;
        /// <summary>
        /// панель информации о значени€х фунции в курсоре
        /// </summary>
        protected Panel panelInfo;
        
        /// <summary>
        /// кнопка переключени€ автоматического/ручного задани€ амплитуд. шкалы
        /// </summary>
        private ToolStripButton toolStripButton3;

        /// <summary>
        /// кнопка переключени€ линейной/логарифмической шкалы амплитуд
        /// </summary>
        private ToolStripButton toolStripButton4;

        /// <summary>
        /// кнопка, открывающа€ выбор файла с данными
        /// </summary>
		protected ToolStripButton toolStripButton5;
        /// <summary>
        /// кнопка удалени€ линий интерпол€ции интеграла
        /// </summary>
		private ToolStripButton toolStripButton6;

        private HelpProvider CNetHelpProvider;

        /// <summary>
        /// кнопка записи/останова спектра
        /// </summary>
		protected ToolStripButton tsbRecord;

        /// <summary>
        /// Readout control that subclasses fill through SetInfo; cleared whenever the cursor leaves
        /// the plot, and its drop-down button is hidden in the constructor.
        /// </summary>
        protected InfoControl info;
        /// <summary>
        /// Saves the correlation result in Correlation mode and the plain result otherwise; Ctrl+S
        /// in ProcessCmdKey does the same.
        /// </summary>
        private ToolStripButton tsbSave;
        /// <summary>
        /// Opens the statistics window on first click and brings it forward on later clicks.
        /// </summary>
        private ToolStripButton toolStripButton9;

        /// <summary>
        /// конструктор формы
        /// </summary>
        /// <param name="sp">данные</param>
        /// <param name="plotter">объект для отрисовки исходных данных</param>
        protected Generic1dView(Generic1d sp, SourcePlotter plotter)
        {
            // A value of -1 means no line is drawn, and DrawControlLines skips negative positions,
            // so the view starts with no control lines.
            m_controlLines[0] = m_controlLines[1] = -1;
            m_spectrum = sp;
            m_sourcePlotter = plotter;

            // Must run before any control field is touched below; every toolbar, panel and
            // trackbar object is created here.
            InitializeComponent();

            // The trackbar range is 1..100, so this sets it to (100-1)/2 = 49, the position that
            // trbAmplifier_Scroll maps to an amplification of exactly 1.
            trbAmplifier.Value = (trbAmplifier.Maximum - trbAmplifier.Minimum) / 2;

            // Spectrum and correlation get separate plotters, so each mode keeps its own autoscale
            // and amplifier settings across mode switches.
            m_spectrumPlotter = new SpectrumPlotter();
            m_corrPlotter = new SpectrumPlotter();
            m_spectrumPlotter.m_autoscale = true;
            m_corrPlotter.m_autoscale = true;

            // Creates the bitmap at the current form size; UpdateViewCore and Paint both draw from
            // it.
            InitBuffer();

            // The NumericUpDown is built from child controls that receive the hover, so the
            // tooltip is set on each child rather than on the outer control.
            ToolTip toolTip = new ToolTip();
            foreach (Control c in numericUpDown1.Controls)
                toolTip.SetToolTip(c, Strings.StrSmoothingWindowWidth);

            // The amplifier only affects the spectrum and correlation plotters, so it is disabled
            // while the model is fetching source data.
            trbAmplifier.Enabled = !m_spectrum.m_getSource;
            toolStripButton3.Checked = m_sourcePlotter.m_mode == SourcePlotter.Mode.Autoscale;
            toolStripButton4.Checked = m_spectrum.SpectrumInDecibels;
            // The decibel and interpolation-removal buttons apply only to Spectrum mode;
            // toolStripButton1_Click enables them when that mode is entered.
            toolStripButton4.Enabled = false;
            toolStripButton6.Enabled = false;

            m_mode = Mode.Source;
            // Sample count handed to the Correlation1d constructor the first time Correlation mode
            // is entered.
            m_nSamples = 4;

            info.DropDownButton.Visible = false;

            tsbSave.Text = Strings.StrSaveResult;
            toolStripButton1.Text = Strings.Str1dSpectrum;
            tsbRecord.Text = Strings.StrBeginRecording;
        }

        #region Window resize handling and painting routines
        /// <summary>
        /// область вывода спектра
        /// </summary>
        protected Rectangle DrawingRectangle
        {
            get
            {
                // The plot area is the client area below the toolbar, minus the heights of
                // whichever bottom panels are visible. Example: client 400x300, toolbar 25, tools
                // panel 40 visible, info panel hidden gives Y=25 and Height=235.
                Rectangle rect = this.ClientRectangle;
                rect.Y += toolStrip1.Height;
                rect.Height -= toolStrip1.Height;
                if (panelTools.Visible)
                    rect.Height -= panelTools.Height;
                if (panelInfo.Visible)
                    rect.Height -= panelInfo.Height;
                return rect;
            }
        }
        
        /// <summary>
        /// Full redraw. Clears the plot area in the bitmap and draws the current mode's data. Then
        /// it works out the cursor and selection lines and the readout, copies the bitmap to the
        /// window, XOR-draws the lines, and refreshes the statistics window if it is open.
        /// </summary>
        protected virtual void UpdateViewCore()
        {
            // Result holds one or more rows. Source mode draws every row, while Spectrum mode and
            // the cursor logic below use only row 0, so at least one row must exist.
            float[][] sp = m_spectrum.Result;   // res
            m_memoryGraphics.FillRectangle(
				Brushes.White, DrawingRectangle);

            // The scaleogram may be null; the reconstructed overlay is drawn only when one exists
            // with reconstruction enabled.
            Scaleogram scg = m_spectrum.GetScaleogram();

            if (m_mode == Mode.Source)
            {
                // Every row goes through the same plotter into the same rectangle, so the rows are
                // overlaid rather than stacked.
                for (int i = 0; i < sp.Length; i++)
                    m_sourcePlotter.Draw(m_memoryGraphics, DrawingRectangle, sp[i], 0);

                if (scg != null && scg.ReconstructionEnabled)
                    m_sourcePlotter.DrawAux(m_memoryGraphics, DrawingRectangle,
                        scg.ReconstructedSignal, 0);
            }
            else if (m_mode == Mode.Spectrum)
            {
                // The spectrum is scaled with the model's current maximum and minimum, and the
                // zero-frequency index is passed so the plotter can place zero frequency.
                m_spectrumPlotter.Draw(m_memoryGraphics, DrawingRectangle, sp[0],
                    m_spectrum.Maximum, m_spectrum.Minimum, m_spectrum.ZeroFrequencyIndex);
                
                if (scg != null && scg.ReconstructionEnabled)
                    m_spectrumPlotter.DrawAux(m_memoryGraphics, DrawingRectangle,
                        m_spectrum.ReconstructedSpectrum, 0);
            }
            else
            {
                // m_corr is created on the first switch into Correlation mode. Its Result and
                // ResultRec stay null until a calculation finishes, so each one is drawn only once
                // it exists.
                if(m_corr.Result != null)
					m_corrPlotter.Draw(m_memoryGraphics, DrawingRectangle, m_corr.Result,
						m_corr.Maximum, m_corr.Minimum, m_corr.ZeroIndex);

				if(m_corr.ResultRec != null)
					m_corrPlotter.DrawAux(m_memoryGraphics, DrawingRectangle, 
						m_corr.ResultRec, m_corr.ZeroIndex);
			}
			
            Point p = PointToClient(Cursor.Position);
            // Samples are centred one pixel each, starting at x = shift. Example: width 400 and
            // 256 samples give shift = 200 - 128 = 72, so samples cover x = 72..327.
            Rectangle r = DrawingRectangle;
			// меру числа отсчЄтов по горизонтали
			// объ€вл€ем т.к. маркер выбора участка не должен быть вне границ
			int shift = r.Width / 2 - sp[0].Length / 2;	

            // The bitmap copy below wipes every XOR line from the window. The remembered positions
            // are cleared so DrawControlLines draws fresh lines instead of XOR-ing the old spots
            // back on.
            m_controlLines[0] = m_controlLines[1] =-1;

            int x1 = -1, x2 = -1;

            // Over a sample, the cursor line goes at that pixel and the readout shows that sample.
            // Outside the sample span, a line is drawn only during a drag, clamped to
            // shift..shift+length.
            if (r.Contains(p))
            {
                if (p.X >= shift && p.X< shift+sp[0].Length)
                {
                    x2 = p.X;
                    SetInfo(p.X - shift, sp[0][p.X - shift]);
                }
                else
                { //ограничение маркера верней границей
                    if(m_inSelection)
                        x2 = Math.Max(shift, Math.Min(shift + sp[0].Length, p.X));
                }
            }
            else
            {
                // Outside the plot, the readout falls back to the correlation maximum (once
                // computed) or the spectrum maximum; Source mode leaves it empty.
                info.Clear();
                //отрисовка во врем€ слежени€ экстремума взаимокорр€ции
                if(m_mode == Mode.Correlation && m_corr.Result != null)
                    SetInfo(m_corr.MaximumIndex, m_corr.Result[m_corr.MaximumIndex]);
                else if(m_mode == Mode.Spectrum)
					SetInfo(m_spectrum.MaximumIndex, m_spectrum.Maximum);
            }
            
            // The drag anchor becomes x1. If the cursor sits on the anchor, x2 is dropped, because
            // toggling the same x twice in DrawControlLines would cancel and leave no line.
            if(m_inSelection)
            {
                x1 = m_sltBound + shift;
                if(x2 == x1)x2 = -1;
            }

            // Draws straight to the window instead of invalidating it, then disposes the temporary
            // Graphics.
            Graphics g = this.CreateGraphics();
            g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
            DrawControlLines(g, x1, x2);
            g.Dispose();

            // Statistics and histogram are pushed to the open statistics window on every redraw.
            if(m_statForm != null)
                m_statForm.SetStatistics(m_spectrum.Statistics, m_spectrum.Histogram);
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// переключатель "спектр / взаимокорр€ци€"
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Cycles Source → Spectrum → Correlation → Source. Each step resets the mode-dependent
            // buttons, the smoothing field and the trackbar to match the new mode.
            if(m_mode == Mode.Source)
            {
                // режим просмотра — спектр
                m_mode = Mode.Spectrum;
                // With m_getSource false, smoothing edits go to SpectrumSmoothingWindow and
                // MouseDown may start a range selection.
                m_spectrum.m_getSource = false;

                trbAmplifier.Enabled = true;

                // Setting Value raises numericUpDown1_ValueChanged, which writes the same value
                // back and may recalculate. The stored window must lie within the field's 1..99
                // range.
                numericUpDown1.Value = m_spectrum.SpectrumSmoothingWindow;

                toolStripButton1.Image = QAVIS.Resource1.Image21;
                toolStripButton1.Text = Strings.StrCapCorrelation;

				// The interpolation-removal button is enabled only if an interpolation range is
				// already set on the model.
				if(m_spectrum.IsInterpolated())
					toolStripButton6.Enabled = true;

                toolStripButton4.Enabled = true;
                toolStripButton4.Checked = m_spectrum.SpectrumInDecibels;

                toolStripButton3.Checked = m_spectrumPlotter.m_autoscale;
            }
            else if(m_mode == Mode.Spectrum)
            {
                // режим просмотра — взаимокорр€ци€
                m_mode = Mode.Correlation;
                // Setting m_getSource back to true routes smoothing edits to SourceSmoothingWindow
                // and blocks new range selections.
                m_spectrum.m_getSource = true;

                numericUpDown1.Value = m_spectrum.SourceSmoothingWindow;

                toolStripButton1.Image = button1Image;
                toolStripButton1.Text = button1Text;

                // Recording is offered only while tracking (m_onTimer true).
                tsbRecord.Enabled = m_onTimer;
                
                toolStripButton6.Enabled = false;

                toolStripButton4.Enabled = false;
                toolStripButton4.Checked = false;

                toolStripButton3.Checked = m_corrPlotter.m_autoscale;
				
				// The correlation model is built once and reused on later visits. Its Calculated
				// event triggers UpdateViewCore, it is registered with the parent form, and it is
				// restarted on every entry.
				if(m_corr == null)
				{
					m_corr = new Correlation1d(m_spectrum, m_nSamples);
					m_corr.Calculated += this.m_corr_Calculated;
					m_corr.SetUpdateMode(m_onTimer);
                    m_parent.NewRecordableModel(m_corr);
				}
				m_corr.Start();
			}
            else if(m_mode == Mode.Correlation)
            {
                // режим исходных данных
				m_corr.Stop();

                // Any recording in progress is stopped in both the view and the model before
                // leaving Correlation mode.
                if (mf_recording)
                { 
                    StopRecording();
                    m_corr.StopRecording();
                }

                m_mode = Mode.Source;
                
                toolStripButton1.Image = QAVIS.Resource1.Image1;
                toolStripButton1.Text = Strings.Str1dSpectrum;

                // In Source mode recording stays available only for the exact PointView type while
                // tracking.
                tsbRecord.Enabled = GetType() == typeof(PointView) && m_onTimer;

                toolStripButton6.Enabled = false;
                toolStripButton4.Enabled = false;
                toolStripButton4.Checked = false;

                toolStripButton3.Checked = m_sourcePlotter.m_mode == SourcePlotter.Mode.Autoscale;

                trbAmplifier.Enabled = false;
            }

            // Moves the trackbar to the new mode's plotter amplification, or to the middle in
            // Source mode.
            SetTrack();
			
            // если нет трека - обновл€ем спектр
			if(!m_onTimer)
			{
                // The exact-type checks mean only Spectrum0d and Spectrum1d instances are
                // recalculated here; any other Generic1d type is left as is.
                if (m_spectrum.GetType() == typeof(Spectrum0d))
                    ((Spectrum0d)m_spectrum).Calculate();
                if (m_spectrum.GetType() == typeof(Spectrum1d))
                    ((Spectrum1d)m_spectrum).Calculate();
			}
        }

        /// <summary>
        /// включить режим записи взаимокорр. данных в файл
        /// </summary>
        protected void StartRecording()
        {
            // Updates only the view's flag and button; tsbRecord_Click starts recording on the
            // correlation model itself.
            mf_recording = true;

            tsbRecord.Image = QAVIS.Resource1.Image25;
            tsbRecord.Text = Strings.StrStopRecording;
        }

        /// <summary>
        /// закончить режим записи
        /// </summary>
        protected void StopRecording()
        {
            mf_recording = false;

            tsbRecord.Image = QAVIS.Resource1.Image24;
            tsbRecord.Text = Strings.StrBeginRecording;
        }

        /// <summary>
        /// на событие обновлени€ взаимокорреол€ционной функции
        /// </summary>
        private void m_corr_Calculated(object sender, EventArgs e)
        {
            // Redraws each time the correlation model reports a finished calculation.
            this.UpdateViewCore();
        }

        /// <summary>
        /// на событие Resize - реинициализаци€ буфера отрисовки
        /// </summary>
        private void Generic1dView_Resize(object sender, EventArgs e)
        {
            // The bitmap must match the new form size before redrawing, or part of the window
            // would be left undrawn.
            InitBuffer();
            this.UpdateViewCore();
        }

        /// <summary>
        /// на событие изменени€ шага сглаживани€
        /// </summary>
        private void numericUpDown1_ValueChanged(object sender, EventArgs e)
        {
            // Routes the value to the smoothing window of whatever m_getSource currently selects.
            if(m_spectrum.m_getSource)
                m_spectrum.SourceSmoothingWindow = (int)numericUpDown1.Value;
            else
                m_spectrum.SpectrumSmoothingWindow = (int)numericUpDown1.Value;
			
            if(!m_onTimer)
			{
                if(m_spectrum.GetType() == typeof(Spectrum0d))
                    ((Spectrum0d)m_spectrum).Calculate();
                if(m_spectrum.GetType() == typeof(Spectrum1d))
                    ((Spectrum1d)m_spectrum).Calculate();
            }
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// инициализаци€ буфера отрисовки
        /// </summary>
        protected void InitBuffer()
        {
            // Old bitmap and graphics are released before being replaced, since each resize calls
            // this again.
            if(m_memoryBitmap != null)m_memoryBitmap.Dispose();
            if(m_memoryGraphics != null)m_memoryGraphics.Dispose();

            // Sized to the whole form, so the copy at (0,0) always covers the client area.
            m_memoryBitmap = new Bitmap(Width, Height);
            m_memoryGraphics = Graphics.FromImage(m_memoryBitmap);
        }

        /// <summary>
        /// расчет положени€ регул€тора коррекции
        /// </summary>
        private void SetTrack()
        {
            // Inverse of trbAmplifier_Scroll. Example with mid = 49: amplifier 0.55 gives
            // (int)(-0.45/0.9*49) + 49 = -24 + 49 = 25, and amplifier 10 gives 49 + 49 = 98.
            int mid = (trbAmplifier.Maximum - trbAmplifier.Minimum) / 2;

            if (m_mode == Mode.Source)
            {
                trbAmplifier.Value = mid;
                return;
            }

            float x = m_mode == Mode.Spectrum ? 
                m_spectrumPlotter.m_amplifier : m_corrPlotter.m_amplifier;

            // Below 1, the value is scaled over the MIN_AMPLIFICATION..1 span; from 1 up, over the
            // 1..MAX_AMPLIFICATION span, so each half of the trackbar covers one side.
            if (x < 1)
                trbAmplifier.Value = (int)((x - 1) / (1 - MIN_AMPLIFICATION) * mid) + mid;
            else
                trbAmplifier.Value = (int)((x - 1) / (MAX_AMPLIFICATION - 1) * mid) + mid;
        }

        /// <summary>
        /// на событие, возникающее при изменении положени€ регул€тора коррекции
        /// </summary>
        private void trbAmplifier_Scroll(object sender, EventArgs e)
        {
            // Piecewise linear mapping centred on mid: positions below mid give
            // MIN_AMPLIFICATION..1, positions from mid up give 1..MAX_AMPLIFICATION. Example:
            // position 25 gives 0.9/49*(-24)+1 ≈ 0.56, and position 98 gives 9/49*49+1 = 10.
            int mid = (trbAmplifier.Maximum - trbAmplifier.Minimum) / 2;

            float amp;

            if (trbAmplifier.Value < mid)
                amp = (1.0f - MIN_AMPLIFICATION) / mid * (trbAmplifier.Value - mid) + 1;
            else
                amp = (MAX_AMPLIFICATION - 1.0f) / mid * (trbAmplifier.Value - mid) + 1;

            // Only the plotter for the current mode takes the value; in Source mode it is computed
            // but not applied.
            if(m_mode == Mode.Correlation)
                m_corrPlotter.m_amplifier = amp;

            if (m_mode == Mode.Spectrum)
                m_spectrumPlotter.m_amplifier = amp;
			
			if(!m_onTimer)
			{
                if (m_spectrum.GetType() == typeof(Spectrum0d))
                    ((Spectrum0d)m_spectrum).Calculate();
                if (m_spectrum.GetType() == typeof(Spectrum1d))
                    ((Spectrum1d)m_spectrum).Calculate();
			}
        }

        private void toolStripButton2_Click_1(object sender, EventArgs e)
        {
            // Subclasses decide what the options button shows.
            ShowOptions();
        }
        #endregion

        #region Control lines add/remove

        /// <summary>
        /// добавить/удалить линии заданного примоугольного диапазона
        /// </summary>
        /// <param name="g">граф.объект</param>
        /// <param name="x1">лева€ граница диапозона</param>
        /// <param name="x2">права€ граница диапозона</param>
        protected void DrawControlLines(Graphics g, int x1, int x2)
        {
            // XOR drawing erases a line when it is drawn a second time. The list collects the old
            // and new positions, removing any that appear twice. Lines that did not move are left
            // alone, old ones are erased, and new ones are drawn.
            Rectangle r = DrawingRectangle;

            XORPlotter xorPlotter = new XORPlotter(g);
            xorPlotter.Begin();
            xorPlotter.SelectPen(Color.Cyan);
            
            // Example: old {100, -1}, new x1=100, x2=150. Toggling gives [100] → [100,-1] → [-1] →
            // [-1,150], so only 150 is drawn and the line at 100 stays.
            List<int> controlLines = new List<int>(
                new int[] { m_controlLines[0]});
            
            if (controlLines.Contains(m_controlLines[1]))
                controlLines.Remove(m_controlLines[1]);
            else
                controlLines.Add(m_controlLines[1]);

            if (controlLines.Contains(x1))
                controlLines.Remove(x1);
            else
                controlLines.Add(x1);
            
            if (controlLines.Contains(x2))
                controlLines.Remove(x2);
            else controlLines.Add(x2);

            // Negative entries mean no line; lines stop one pixel inside the top and bottom of the
            // plot.
            foreach (int x in controlLines)
                if(x >= 0) xorPlotter.DrawLine(x, r.Top + 1, x, r.Bottom - 1);
            
            // Must match what is now on screen, since the next call XORs these positions again to
            // erase them.
            m_controlLines[0] = x1;
            m_controlLines[1] = x2;
            xorPlotter.End();
        }

        /// <summary>
        /// —обытие - перемещение курсора
        /// </summary>
        private void Generic1dView_MouseMove(object sender, MouseEventArgs e)
        {
            // Repeats UpdateViewCore's cursor logic but only moves the XOR lines, without copying
            // the bitmap, so it stays cheap on every mouse move.
            Point p = e.Location;
            Rectangle r = DrawingRectangle; 
            float[] sp = m_spectrum.Result[0];
			
            // границы выбранного участка
			int shift = r.Width / 2 - sp.Length / 2;
			int x1 = -1, x2 = -1;

            // During a drag the anchor line is redrawn as x1 on every move, so it survives the
            // toggling in DrawControlLines.
            if (m_inSelection)
            {
                x1 = m_sltBound + shift;
            }

			if(r.Contains(p))
            {
                if (p.X >= shift && p.X < shift + sp.Length)
                {
                    x2 = p.X;
                    SetInfo(p.X - shift, sp[p.X - shift]);
                }
                else
                {
                    if (m_inSelection)
                        x2 = Math.Max(shift, Math.Min(shift + sp.Length, p.X));
                }
            }
            else
            {
                // Outside the plot only the correlation maximum is shown here; UpdateViewCore also
                // shows the spectrum maximum.
                info.Clear();
                if (m_mode == Mode.Correlation && m_corr.Result != null)
                    SetInfo(m_corr.MaximumIndex, m_corr.Result[m_corr.MaximumIndex]);
            }

            using (Graphics g = CreateGraphics()) { DrawControlLines(g, x1, x2); }
        }

        /// <summary>
        /// —обытие - курсор покинул форму
        /// </summary>
        private void Generic1dView_MouseLeave(object sender, EventArgs e)
        {
            // Copying the bitmap wipes all XOR lines, so the stored positions are reset to match
            // the screen.
            using (Graphics g = CreateGraphics()) { g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0)); }
            m_controlLines[0] = m_controlLines[1] = -1;
            info.Clear();
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// кнопка Autoscale
        /// </summary>
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            // Toggles autoscale on the current mode's plotter. In Source mode it switches between
            // Autoscale and OriginalRange and resets the amplifier to 1 with the trackbar centred.
            if (m_mode == Mode.Source)
            {
                m_sourcePlotter.m_mode = 
                    m_sourcePlotter.m_mode == SourcePlotter.Mode.Autoscale ?
                    SourcePlotter.Mode.OriginalRange : SourcePlotter.Mode.Autoscale;

                trbAmplifier.Value = (trbAmplifier.Maximum - trbAmplifier.Minimum) / 2;
                m_sourcePlotter.m_amplifier = 1.0f;
            }

            if (m_mode == Mode.Spectrum)
                m_spectrumPlotter.m_autoscale = !m_spectrumPlotter.m_autoscale;
            
            if (m_mode == Mode.Correlation && m_corrPlotter != null)
               m_corrPlotter.m_autoscale = !m_corrPlotter.m_autoscale;
  
            // Flips the check mark rather than reading the plotter state; mode switches set it
            // from the plotter so the two stay aligned.
            this.toolStripButton3.Checked = !toolStripButton3.Checked;
			
			if(!m_onTimer)
			{
                if (m_spectrum.GetType() == typeof(Spectrum0d))
                    ((Spectrum0d)m_spectrum).Calculate();
                if (m_spectrum.GetType() == typeof(Spectrum1d))
                    ((Spectrum1d)m_spectrum).Calculate();
			}
        }

        /// <summary>
        /// кнопка Decibel
        /// </summary>
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            // Model and plotter decibel flags are kept equal, so the data and its scale change
            // together.
            this.m_spectrum.SpectrumInDecibels = !this.m_spectrum.SpectrumInDecibels;
           
            this.m_spectrumPlotter.SpectrumInDecibels = this.m_spectrum.SpectrumInDecibels;
            
            this.toolStripButton4.Checked = this.m_spectrum.SpectrumInDecibels;
            
            if(!m_onTimer)
			{
                if (m_spectrum.GetType() == typeof(Spectrum0d))
                    ((Spectrum0d)m_spectrum).Calculate(); 
                if (m_spectrum.GetType() == typeof(Spectrum1d))
                    ((Spectrum1d)m_spectrum).Calculate();
			}
        }

        private void toolStripButton5_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// на событие отрисовки формы
        /// </summary>
        private void Generic1dView_Paint(object sender, PaintEventArgs e)
        {
            // Only repaints from the bitmap when not tracking.
            if (!m_onTimer)
                e.Graphics.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
        }

        private void Generic1dView_MouseDown(object sender, MouseEventArgs e)
        {
            // Selection needs the left button and m_getSource false, which toolStripButton1_Click
            // sets on entering Spectrum mode.
            if (e.Button != MouseButtons.Left)
                return;

            if (m_spectrum.m_getSource)
                return;
            
            Rectangle r = DrawingRectangle;
            int len = m_spectrum.Result[0].Length;
            int shift = r.Width / 2 - len / 2;

            Point p = e.Location;
            if (r.Contains(p))
            {
                m_inSelection = true;
                // Clamps the press to shift..shift+len, so m_sltBound is a sample index from 0 to
                // len.
                p.X = Math.Max( Math.Min(p.X, shift + len), shift);

                m_sltBound = p.X - shift;
                using (Graphics g = this.CreateGraphics())
                {
                    // Shows the anchor line alone until the cursor moves.
                    DrawControlLines(g, m_sltBound + shift, -1);
                }
            }
        }

        /// <summary>
        /// Ends a drag started in MouseDown and turns it into an interpolation range on the model.
        /// </summary>
        private void Generic1dView_MouseUp(object sender, MouseEventArgs e)
        {
            if (!m_inSelection)
                return;
            
            Rectangle r = DrawingRectangle;
            int len = m_spectrum.Result[0].Length;
            int shift = r.Width / 2 - len / 2;

            Point p = e.Location;
            if (r.Contains(p))
            {
                p.X = Math.Max(Math.Min(p.X, shift + len), shift);
                int x = p.X - shift;

                // Point count handed to the model is the plot width minus 14; example: width 400
                // gives 386.
                int pointCount = DrawingRectangle.Width - 14;

                // The lower index always goes first; example: anchor 120 released at 40 gives (40,
                // 120).
                if (x < m_sltBound)
                {
                    m_spectrum.SetInterpolationParam(x, m_sltBound, pointCount);
                }
                else
                {
                    m_spectrum.SetInterpolationParam(m_sltBound, x, pointCount);
                }

                // A click without a drag still sets a zero-width range but does not enable the
                // removal button.
                if (x != m_sltBound)
                    toolStripButton6.Enabled = true;

                if (!m_onTimer)
                {
                    if (m_spectrum.GetType() == typeof(Spectrum0d))
                        ((Spectrum0d)m_spectrum).Calculate();
                    if (m_spectrum.GetType() == typeof(Spectrum1d))
                        ((Spectrum1d)m_spectrum).Calculate(); 
                }
            }

            // The drag ends even when released outside the plot, in which case no range is set.
            m_inSelection = false;
        }

        private void toolStripButton6_Click(object sender, EventArgs e)
        {
            // Clears the model's interpolation range and disables the button until a new range is
            // dragged.
            m_spectrum.NoInterpolation();
            toolStripButton6.Enabled = false;

            if (!m_onTimer)
            {
                if (m_spectrum.GetType() == typeof(Spectrum0d))
                    ((Spectrum0d)m_spectrum).Calculate();
                if (m_spectrum.GetType() == typeof(Spectrum1d))
                    ((Spectrum1d)m_spectrum).Calculate();
            }
        }
        
        /// <summary>
        /// Recording applies only to the correlation model, so the button does nothing in other
        /// modes.
        /// </summary>
        private void tsbRecord_Click(object sender, EventArgs e)
        {
            if(m_mode != Mode.Correlation)
                return;

            if (mf_recording)
            {
                m_corr.StopRecording();
                StopRecording();
            }
            else
            {
                // Duration argument is actualInterval * (NumberOfSamples - 1) / 1000; example:
                // interval 50 and 4 samples give 150 / 1000 = 0.15.
                m_corr.StartRecording(AppSettings.CurrentFrequency.actualInterval * 
                    (m_corr.NumberOfSamples - 1) / 1000.0);
                StartRecording();
            }
		}

        /// <summary>
        /// оставновка расчета взаимокорр. функции и записи
        /// </summary>
        private void Generic1dView_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Releases the correlation model and closes the statistics window, switching
            // statistics off on the model.
            if (m_corr != null)
				m_corr.DisposeModel();
            
            if (m_statForm != null)
            {
                m_statForm.Close();
                m_statForm = null;
                m_spectrum.CalculateStats = false;
            }
        }

        private void tsbSave_Click(object sender, EventArgs e)
        {
            if (m_mode == Mode.Correlation)
            {
                // Correlation mode saves the correlation result through the model instead of the
                // spectrum.
                m_spectrum.SaveCorrResult(m_corr);
                return;
            }

            m_spectrum.SaveResult();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // KeyPreview is on, so Ctrl+S is caught here wherever focus is; base processing still
            // runs afterwards.
            if (msg.Msg == Win32.WM_KEYDOWN || msg.Msg == Win32.WM_SYSKEYDOWN)
            {
                if (keyData == (Keys.S | Keys.Control))
                {
                    if (m_mode == Mode.Correlation)
                        m_spectrum.SaveCorrResult(m_corr);
                    else
                        m_spectrum.SaveResult();
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void toolStripButton9_Click(object sender, EventArgs e)
        {
            // Statistics and histogram are switched on before the window exists, so the next
            // redraw has data to push.
            m_spectrum.CalculateStats = true;
            m_spectrum.CalculateHistogram = true;
            
            if (m_statForm == null)
            {
                m_statForm = new StatisticsForm();
                m_statForm.Text = Text + ": " + Strings.StrStatistics;
                Point p = DesktopLocation;

                // Places the window to the left if it fits on screen, otherwise to the right if it
                // fits on the primary monitor, otherwise at this form's own position. Example:
                // form at X=500 and statistics width 300 give X=200.
                if (p.X - m_statForm.Width > 0) p.X -= m_statForm.Width;
                else if (p.X + Width + m_statForm.Width 
                    < SystemInformation.PrimaryMonitorSize.Width) p.X += Width;

                m_statForm.DesktopLocation = p;
                m_statForm.Visible = true;
                // The handlers keep the model's histogram flag in step with the window and clear
                // both flags when it closes.
                m_statForm.FormClosed += new FormClosedEventHandler(m_statForm_FormClosed);
                m_statForm.HistogramDisabled += new EventHandler(m_statForm_HistogramDisabled);
                m_statForm.HistogramEnabled += new EventHandler(m_statForm_HistogramEnabled);
                return;
            }

            // Hiding and re-showing brings an existing window to the front instead of creating a
            // second one.
            m_statForm.Visible = false;
            m_statForm.Visible = true;
        }

        private void m_statForm_HistogramEnabled(object sender, EventArgs e)
        {
            m_spectrum.CalculateHistogram = true;
        }

        private void m_statForm_HistogramDisabled(object sender, EventArgs e)
        {
            m_spectrum.CalculateHistogram = false;
        }

        private void m_statForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing the reference lets the next click build a new window.
            m_statForm = null;
            m_spectrum.CalculateStats = false;
            m_spectrum.CalculateHistogram = false;
        }

        private void Generic1dView_MouseClick(object sender, MouseEventArgs e)
        {
            // A right click asks the model to show phase.
            if (e.Button == MouseButtons.Right)
                m_spectrum.ShowPhase();
        }

		/// <summary>
		/// отображение информации
		/// </summary>
        /// <param name="i">€чейка, выбраннаЯ курсором</param>
        protected abstract void SetInfo(int i, float d);
        
		#endregion

        /// <summary>
        /// Called by the options toolbar button; each subclass supplies its own panel or dialog.
        /// </summary>
        protected abstract void ShowOptions();
        protected override void Dispose(bool disposing)
        {
            // Disposes designer components; the drawing buffer is managed separately by
            // InitBuffer.
            if (disposing && (components != null))
                components.Dispose();
            
            base.Dispose(disposing);
        }
        
        /// <summary>
        /// Builds the toolbar, the panels and the designer event wiring. It sets the trackbar range
        /// to 1..100 and the smoothing field to 1..99 in steps of 2, ranges that SetTrack,
        /// trbAmplifier_Scroll and the smoothing code depend on.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QAVIS.Generic1dView));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton5 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton6 = new System.Windows.Forms.ToolStripButton();
            this.tsbRecord = new System.Windows.Forms.ToolStripButton();
            this.tsbSave = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton9 = new System.Windows.Forms.ToolStripButton();
            this.numericUpDown1 = new System.Windows.Forms.NumericUpDown();
            this.panelTools = new System.Windows.Forms.Panel();
            this.trbAmplifier = new System.Windows.Forms.TrackBar();
            this.panelInfo = new System.Windows.Forms.Panel();
            this.info = new QAVIS.InfoControl();
            this.CNetHelpProvider = new System.Windows.Forms.HelpProvider();
            this.toolStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).BeginInit();
            this.panelTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbAmplifier)).BeginInit();
            this.panelInfo.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.CNetHelpProvider.SetHelpKeyword(this.toolStrip1, resources.GetString("toolStrip1.HelpKeyword"));
            this.CNetHelpProvider.SetHelpNavigator(this.toolStrip1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("toolStrip1.HelpNavigator"))));
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton5,
            this.toolStripButton3,
            this.toolStripButton4,
            this.toolStripButton2,
            this.toolStripButton6,
            this.tsbRecord,
            this.tsbSave,
            this.toolStripButton9});
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Name = "toolStrip1";
            this.CNetHelpProvider.SetShowHelp(this.toolStrip1, ((bool)(resources.GetObject("toolStrip1.ShowHelp"))));
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = global::QAVIS.Resource1.Image1;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton5
            // 
            this.toolStripButton5.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton5.Image = global::QAVIS.Resource1.Image12;
            resources.ApplyResources(this.toolStripButton5, "toolStripButton5");
            this.toolStripButton5.Name = "toolStripButton5";
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton3.Image = global::QAVIS.Resource1.Image15;
            resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.Image = global::QAVIS.Resource1.image14;
            resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = global::QAVIS.Resource1.Image4;
            resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click_1);
            // 
            // toolStripButton6
            // 
            this.toolStripButton6.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton6.Image = global::QAVIS.Resource1.Image18;
            resources.ApplyResources(this.toolStripButton6, "toolStripButton6");
            this.toolStripButton6.Name = "toolStripButton6";
            this.toolStripButton6.Click += new System.EventHandler(this.toolStripButton6_Click);
            // 
            // tsbRecord
            // 
            this.tsbRecord.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRecord.Image = global::QAVIS.Resource1.Image24;
            resources.ApplyResources(this.tsbRecord, "tsbRecord");
            this.tsbRecord.Name = "tsbRecord";
            this.tsbRecord.Click += new System.EventHandler(this.tsbRecord_Click);
            // 
            // tsbSave
            // 
            this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSave.Image = global::QAVIS.Resource1.Image26;
            resources.ApplyResources(this.tsbSave, "tsbSave");
            this.tsbSave.Name = "tsbSave";
            this.tsbSave.Click += new System.EventHandler(this.tsbSave_Click);
            // 
            // toolStripButton9
            // 
            this.toolStripButton9.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton9.Image = global::QAVIS.Resource1.Image28;
            resources.ApplyResources(this.toolStripButton9, "toolStripButton9");
            this.toolStripButton9.Name = "toolStripButton9";
            this.toolStripButton9.Click += new System.EventHandler(this.toolStripButton9_Click);
            // 
            // numericUpDown1
            // 
            this.numericUpDown1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.numericUpDown1, "numericUpDown1");
            this.CNetHelpProvider.SetHelpKeyword(this.numericUpDown1, resources.GetString("numericUpDown1.HelpKeyword"));
            this.CNetHelpProvider.SetHelpNavigator(this.numericUpDown1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("numericUpDown1.HelpNavigator"))));
            this.numericUpDown1.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.numericUpDown1.Maximum = new decimal(new int[] {
            99,
            0,
            0,
            0});
            this.numericUpDown1.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.Name = "numericUpDown1";
            this.CNetHelpProvider.SetShowHelp(this.numericUpDown1, ((bool)(resources.GetObject("numericUpDown1.ShowHelp"))));
            this.numericUpDown1.Tag = global::QAVIS.Strings.StrInfShiftVelocityOY;
            this.numericUpDown1.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown1.ValueChanged += new System.EventHandler(this.numericUpDown1_ValueChanged);
            // 
            // panelTools
            // 
            this.panelTools.BackColor = System.Drawing.SystemColors.Control;
            this.panelTools.Controls.Add(this.trbAmplifier);
            this.panelTools.Controls.Add(this.numericUpDown1);
            resources.ApplyResources(this.panelTools, "panelTools");
            this.CNetHelpProvider.SetHelpKeyword(this.panelTools, resources.GetString("panelTools.HelpKeyword"));
            this.CNetHelpProvider.SetHelpNavigator(this.panelTools, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("panelTools.HelpNavigator"))));
            this.panelTools.Name = "panelTools";
            this.CNetHelpProvider.SetShowHelp(this.panelTools, ((bool)(resources.GetObject("panelTools.ShowHelp"))));
            // 
            // trbAmplifier
            // 
            resources.ApplyResources(this.trbAmplifier, "trbAmplifier");
            this.CNetHelpProvider.SetHelpKeyword(this.trbAmplifier, resources.GetString("trbAmplifier.HelpKeyword"));
            this.CNetHelpProvider.SetHelpNavigator(this.trbAmplifier, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("trbAmplifier.HelpNavigator"))));
            this.trbAmplifier.LargeChange = 10;
            this.trbAmplifier.Maximum = 100;
            this.trbAmplifier.Minimum = 1;
            this.trbAmplifier.Name = "trbAmplifier";
            this.CNetHelpProvider.SetShowHelp(this.trbAmplifier, ((bool)(resources.GetObject("trbAmplifier.ShowHelp"))));
            this.trbAmplifier.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trbAmplifier.Value = 1;
            this.trbAmplifier.Scroll += new System.EventHandler(this.trbAmplifier_Scroll);
            // 
            // panelInfo
            // 
            this.panelInfo.BackColor = System.Drawing.SystemColors.Control;
            this.panelInfo.Controls.Add(this.info);
            resources.ApplyResources(this.panelInfo, "panelInfo");
            this.CNetHelpProvider.SetHelpKeyword(this.panelInfo, resources.GetString("panelInfo.HelpKeyword"));
            this.CNetHelpProvider.SetHelpNavigator(this.panelInfo, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("panelInfo.HelpNavigator"))));
            this.panelInfo.Name = "panelInfo";
            this.CNetHelpProvider.SetShowHelp(this.panelInfo, ((bool)(resources.GetObject("panelInfo.ShowHelp"))));
            // 
            // info
            // 
            resources.ApplyResources(this.info, "info");
            this.info.Name = "info";
            this.CNetHelpProvider.SetShowHelp(this.info, ((bool)(resources.GetObject("info.ShowHelp"))));
            // 
            // CNetHelpProvider
            // 
            resources.ApplyResources(this.CNetHelpProvider, "CNetHelpProvider");
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panelTools);
            this.Controls.Add(this.panelInfo);
            this.Controls.Add(this.toolStrip1);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.CNetHelpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.CNetHelpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Generic1dView";
            this.CNetHelpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Generic1dView_FormClosing);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Generic1dView_Paint);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Generic1dView_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Generic1dView_MouseDown);
            this.MouseLeave += new System.EventHandler(this.Generic1dView_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Generic1dView_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.Generic1dView_MouseUp);
            this.Resize += new System.EventHandler(this.Generic1dView_Resize);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown1)).EndInit();
            this.panelTools.ResumeLayout(false);
            this.panelTools.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trbAmplifier)).EndInit();
            this.panelInfo.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}
}
