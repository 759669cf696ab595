/*
 * Shows the scaleogram bitmap from a Scaleogram model in a tool window, with a crosshair, a
 * row-range selection and reconstruction markers drawn over it. The constructor subscribes to the
 * model's Calculated event, and each notification calls UpdateView, which turns the model's
 * HBITMAP into m_bmp, centres it in DrawingRectangle and draws the overlays. The toolbar, slider,
 * mouse selection and options dialog change model settings and then call Calculate on the parent
 * model, unless m_onTimer is set. UpdateView stores the drawn position in m_imageRect, and the
 * mouse handlers and RemoveMarkers use it for hit tests and coordinate conversion.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QAVIS
{
	public partial class ScaleogramView : System.Windows.Forms.Form, IView
	{
		/// <summary>
		/// Taken from the model once, in the constructor, and returned unchanged by GetSelector.
		/// </summary>
		private Selector m_selector;	
		private Scaleogram m_model;
		private MainForm m_parent;

		private Bitmap	m_bmp;								//спектрограмма
		/// <summary>
		/// Client-space rectangle of the last bitmap drawn. It stays empty until UpdateView first
		/// draws, so every Contains test on it fails until then.
		/// </summary>
		private Rectangle	m_imageRect;
		/// <summary>
		/// UpdateView compares this with the model's ImageWidth to notice a width change and rerun
		/// SetViewSize.
		/// </summary>
		private int m_selectedLength;						//размер выделения в точках
		/// <summary>
		/// The slider maps to a gain between these bounds, and the gain is then squared before it
		/// reaches the model.
		/// </summary>
		private const float MAX_AMPLIFICATION = 5F;
		private const float MIN_AMPLIFICATION = 0.2F;
		private const int MIN_WIDTH = 150;
		private const int MIN_HEIGHT = 150;

		/// <summary>
		/// True from a MouseDown inside the image until the next MouseUp. m_y1 is the start row,
		/// measured from the image top.
		/// </summary>
		private bool m_inSelection = false;
		private int m_y1;

		/// <summary>
		/// When true, handlers skip Calculate and Paint skips UpdateView, so redrawing depends on
		/// the model's Calculated event.
		/// </summary>
		private bool m_onTimer = false;

		/// <summary>
		/// Null until the options button has been used, which is why MouseUp checks it before
		/// writing the selection into it.
		/// </summary>
		private ScaleogramViewOptions m_options;

		public void SetUpdateMode(bool onTimer)
		{
			m_onTimer = onTimer;
		}

		/// <summary>
		/// Reads m_model and m_parent and touches the designer controls, so it must run after the
		/// fields are set and after InitializeComponent.
		/// </summary>
		private void Init()
		{
			m_selectedLength = m_model.ImageWidth;

			tsbAutoscale.Checked = m_model.Autoscale;

			InitBuffer();

			// With Minimum 1 and Maximum 100 this is 49, which trackBar1_Scroll maps to gain 1.
			// The model's amplifier itself is not set here.
			trackBar1.Value = (trackBar1.Maximum - trackBar1.Minimum)/2;

			SetViewSize();

			//load curosr
			string resFile = System.IO.Path.GetTempFileName();
			// LoadCursorFromFile takes a path, so the cursor resource is written to a temporary
			// file, loaded, and then deleted.
			System.IO.File.WriteAllBytes(resFile,Resource1.RedCross2);
			Cursor = new System.Windows.Forms.Cursor(LoadCursorFromFile(resFile));
			System.IO.File.Delete(resFile);

			// The child controls get the default cursor back, so the custom cursor shows only over
			// the drawing area.
			toolStrip1.Cursor = System.Windows.Forms.Cursors.Default;
			panelTools.Cursor = System.Windows.Forms.Cursors.Default;
			panelInfo.Cursor = System.Windows.Forms.Cursors.Default;

			info.ToolTips[0] = Strings.StrInfWValue;
			info.ToolTips[1] = Strings.StrInfWDistance;
			info.ToolTips[2] = Strings.StrInfWPeriod;

			tsbReal.Checked = !m_model.Modulus;

			m_parent.m_mediator.ApplyChanges +=new ViewParamMediator.ApplyChangesEventHandler(m_mediator_ApplyChanges);

			// This is an exact type match, so a subclass of Spectrum0d takes the else branch.
			if (m_model.Source.GetType() == typeof(Spectrum0d))
			{
				tsbSource.Image = Resource1.Image13;
				tsbSource.Text = Strings.StrTimebase;
				info.ToolTips[1] = Strings.StrInfWTime;
			}
			else
			{
				tsbSource.Text = Strings.StrSmoothingWindowWidth;
			}

			tsbSave.Text = Strings.StrSaveResult;

			info.DropDownButton.Click += new EventHandler(DropDownButton_Click);
		}

		private void DropDownButton_Click(object sender, EventArgs e)
		{
			// Places the menu just below the info control, with its right edge lined up with the
			// control's right edge.
			contextMenuStrip1.Show(info, info.Width-contextMenuStrip1.Width, info.Height);
		}

		public ScaleogramView(Scaleogram model, MainForm parent)
		{
			m_selector = model.GetSelector();
			m_model = model;
			m_parent = parent;
			model.Calculated += new EventHandler(model_Calculated);

			InitializeComponent();

			Init();
		}
		
		/*********************** recalculation events handlers ***********************/
		private void model_Calculated(object sender, System.EventArgs e)
		{
			UpdateView();
		}
		/***************************************************************************/

		private void SetViewSize()
		{
			// The window width is at least MIN_WIDTH, or the image width if that is larger. The
			// client width only grows, when the drawing area is narrower than the image. Example:
			// image width 400, monitor width 1920, window at x=1700 and 420 wide gives a new x of
			// 1500.
			int drawWidth = Math.Max(MIN_WIDTH, m_model.ImageWidth);

			if (DrawingRectangle.Width<m_model.ImageWidth)
			{
				SetClientSizeCore(drawWidth, ClientRectangle.Height);
			}
			MinimumSize = new Size(drawWidth, MinimumSize.Height);
			if (DesktopLocation.X+Width>SystemInformation.PrimaryMonitorSize.Width)
			{
				int x = SystemInformation.PrimaryMonitorSize.Width-Width;
				DesktopLocation = new Point(x, DesktopLocation.Y);
			}
		}

		public Selector GetSelector()
		{
			return m_selector;
		}

		public IModel GetModel()
		{
			return m_model;
		}

		/// <summary>
		/// Client area minus the toolbar height, taken off the top, and minus the heights of the
		/// panels that are visible.
		/// </summary>
		private Rectangle DrawingRectangle
		{
			get
			{
				Rectangle rect = ClientRectangle;
				rect.Y += toolStrip1.Height;
				rect.Height -= toolStrip1.Height;
				if (panelTools.Visible)
				{
					rect.Height -= panelTools.Height;
				}
				if (panelInfo.Visible)
				{
					rect.Height -= panelInfo.Height;
				}
				return rect;
			}
		}

		//отображение данных
		public void UpdateView()
		{
			if (IsDisposed)
			{
				return;
			}

			// The model width changed since the last draw, so the window size is checked again.
			if (m_selectedLength != m_model.ImageWidth )
			{
				SetViewSize();
				m_selectedLength = m_model.ImageWidth;
			}

			Graphics	graph = CreateGraphics();

			Rectangle drawRectangle = DrawingRectangle;
			int imageWidth = m_model.ImageWidth;

			if (m_bmp!=null)
			{
				// The bitmap size changed, so the old area is painted white first. Otherwise a
				// larger previous image would leave pixels at the edges.
				if (m_bmp.Height!=m_model.ImageHeight || m_bmp.Width!=imageWidth)
				{
					graph.FillRectangle(System.Drawing.Brushes.White, drawRectangle);
				}
			}

			IntPtr bmp = m_model.Bitmap;
			if (m_bmp != null)
			{
				m_bmp.Dispose();
				m_bmp = null;
			}
			// If the model has no bitmap, nothing is drawn and m_bmp stays null.
			if (bmp == IntPtr.Zero)
			{
				graph.Dispose();
				return;
			}

			m_bmp = System.Drawing.Image.FromHbitmap(bmp);
			Graphics gBmp = Graphics.FromImage(m_bmp);

			// Example: drawing width 500 and image width 300 give drawLeft 100. Top 25, height 400
			// and image height 350 give drawTop 25+200-175=50.
			int drawLeft = drawRectangle.Width/2 - imageWidth/2;
			int drawTop = drawRectangle.Top + drawRectangle.Height/2 - m_model.ImageHeight/2;
		
			m_imageRect = new Rectangle(drawLeft, drawTop, imageWidth, m_model.ImageHeight);

			//selecion
			if (m_inSelection)
			{
				// m_y1 is already relative to the image, but the live cursor Y is in client space,
				// so drawTop is subtracted from it.
				gBmp.DrawLine(Pens.Red, 0, m_y1, m_imageRect.Width-1, m_y1);
				int y2 = PointToClient(Cursor.Position).Y;
				gBmp.DrawLine(Pens.Red, 0, y2-drawTop, m_imageRect.Width-1, y2-drawTop);
			}

			//if reconstruction
			if (m_model.ReconstructionEnabled)
			{
				// The markers sit in the side margins, halfway between the window edge and the
				// image. They are drawn on the window, not on m_bmp, and the red segments cover
				// rows m_recY1 to m_recY2.
				graph.DrawLine(System.Drawing.Pens.DarkGray, drawLeft/2, drawRectangle.Top, drawLeft/2, drawRectangle.Bottom);
				graph.DrawLine(System.Drawing.Pens.DarkGray, m_imageRect.Right+drawLeft/2, drawRectangle.Top, m_imageRect.Right+drawLeft/2, drawRectangle.Bottom);
				Pen redPen = new Pen(Color.Red, 2);
				graph.DrawLine(redPen, drawLeft/2, m_model.m_recY1+m_imageRect.Top, drawLeft/2, m_model.m_recY2+m_imageRect.Top+1);
				graph.DrawLine(redPen, m_imageRect.Right+drawLeft/2, m_model.m_recY1+m_imageRect.Top, m_imageRect.Right+drawLeft/2, m_model.m_recY2+m_imageRect.Top+1);
				redPen.Dispose();
			}

			//info
			Point p = PointToClient(Cursor.Position);
			if (m_imageRect.Contains(p))
			{
				SetInfo(p);
				// The crosshair is drawn only when no selection is being dragged, so it does not
				// clutter the two selection lines.
				if (!m_inSelection)
				{
					gBmp.DrawLine(System.Drawing.Pens.Red, 0, p.Y-drawTop, m_imageRect.Width-1, p.Y-drawTop);
					gBmp.DrawLine(System.Drawing.Pens.Red, p.X-drawLeft, 0, p.X-drawLeft, m_imageRect.Height-1);
				}
			}

			graph.DrawImageUnscaled(m_bmp,new Point(drawLeft, drawTop));
			graph.Dispose();
			gBmp.Dispose();
		}

		//buffer
		private void InitBuffer()
		{
			
		}

		//размер view поменялся
		private void ScaleogramView_Resize(object sender, System.EventArgs e)
		{
			InitBuffer();
			
			// The model's image height becomes the client height minus the toolbar and both panel
			// heights. The area is then cleared and redrawn.
			int height = ClientRectangle.Height;
			height-=toolStrip1.Height;
			height-=panelInfo.Height;
			height-=panelTools.Height;
			m_model.ImageHeight = height;

			Graphics graph = CreateGraphics();
			graph.FillRectangle(System.Drawing.Brushes.White, DrawingRectangle);
			UpdateView();
			graph.Dispose();
		}

		private void ScaleogramView_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
		}

		private void toolStripButton2_Click(object sender, System.EventArgs e)
		{
			// Any parent that is not exactly Spectrum1d is cast to Spectrum0d, which throws
			// InvalidCastException if it is not one.
			if (m_model.GetParentModel().GetType() == typeof(Spectrum1d))
			{
				m_parent.OpenSectionView((Spectrum1d)m_model.GetParentModel());
			}
			else
			{
				m_parent.OpenPointView((Spectrum0d)m_model.GetParentModel());
			}
		}

		private void toolStripButton3_Click(object sender, System.EventArgs e)
		{
			m_model.Autoscale = !m_model.Autoscale;
			// The button state is read back from the model, so it always matches the model's
			// value.
			tsbAutoscale.Checked = m_model.Autoscale;
			if (!m_onTimer)
			{
				m_model.GetParentModel().Calculate();
			}
		}

		private void trackBar1_Scroll(object sender, System.EventArgs e)
		{
			// Piecewise-linear in two halves around 49. Value 1 gives 1-0.8*48/49≈0.216, squared
			// ≈0.047. Value 49 gives 1. Value 100 gives 1+4*51/49≈5.16, squared ≈26.7.
			int maxDelta = (trackBar1.Maximum - trackBar1.Minimum)/2;
			float ampl;
			if (trackBar1.Value<maxDelta)
			{
				ampl = (1-MIN_AMPLIFICATION)/maxDelta*(trackBar1.Value-maxDelta) + 1;
			}
			else
			{
				ampl = (MAX_AMPLIFICATION-1)/maxDelta*(trackBar1.Value-maxDelta) + 1;
			}
			m_model.m_wvAmplifier = ampl*ampl;

			if (!m_onTimer)
			{
				m_model.GetParentModel().Calculate();
			}
		}

		private void m_mediator_ApplyChanges(object sender, object receiver, object param)
		{
			// The mediator event is shared, so any call meant for another receiver is ignored.
			if (!receiver.Equals(this))
			{
				return;
			}

			ScaleogramViewOptions options = (ScaleogramViewOptions)param;

			panelInfo.Visible = options.ShowInfo;
			panelTools.Visible = options.ShowTools;

			// Panel visibility has just changed, so markers drawn for the old layout are painted
			// over before recalculating.
			RemoveMarkers();

			if (!m_onTimer)
			{
				m_model.GetParentModel().Calculate();
			}
		}

		private void toolStripButton1_Click(object sender, System.EventArgs e)
		{
			// The returned options object is kept so that MouseUp can write the selected rows into
			// it.
			m_options = (ScaleogramViewOptions)m_parent.m_mediator.Open(this, m_model, panelInfo.Visible, panelTools.Visible);
		}

		private void ScaleogramView_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
		}

		private void ScaleogramView_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode==Keys.Left || e.KeyCode==Keys.Right)
			{
				if (e.Control)
				{
					// Ctrl+Left or Right recentres the slider and sets the gain it shows.
					trackBar1.Value = (trackBar1.Maximum - trackBar1.Minimum)/2;
					trackBar1_Scroll(trackBar1, EventArgs.Empty);
				}
			}

		}

		private void toolStripButton4_Click(object sender, System.EventArgs e)
		{
			m_model.Modulus = !m_model.Modulus;
			tsbReal.Checked = !m_model.Modulus;
			if (!m_onTimer)
			{
				m_model.GetParentModel().Calculate();
			}
		}

		/// <summary>
		/// Remembers whether the last redraw included a crosshair, so that leaving the image
		/// triggers exactly one redraw to erase it.
		/// </summary>
		bool m_crosshairShown = false;

		private void ScaleogramView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (m_imageRect.Contains(e.Location))
			{
				SetInfo(e.Location);
				// Each move inside the image redraws the whole bitmap so the crosshair follows the
				// cursor.
				UpdateView();
				m_crosshairShown = true;
			}
			else
			{
				info.Clear();
				if (m_crosshairShown && !m_onTimer)
				{
					UpdateView();
				}
				m_crosshairShown = false;
			}
		}

		private void ScaleogramView_MouseLeave(object sender, System.EventArgs e)
		{
			info.Clear();
			if (m_crosshairShown && !m_onTimer)
			{
				UpdateView();
			}
			m_crosshairShown = false;
		}

		private void SetInfo(Point p)
		{
			// Converts client coordinates to bitmap coordinates, which GetResult and YToScale
			// expect.
			int x = p.X-m_imageRect.Left;
			int y = p.Y-m_imageRect.Top;

			float wv = m_model.GetResult(x,y);
			if (float.IsNaN(wv))
			{
				info[0]="";
			}
			else
			{
				info[0]= "W="+ Math.Round(wv,0);
			}

			double interval;
			string units;
			double dispTime;
			double dispTime2;
			if (m_model.GetParentModel().GetType()==typeof(Spectrum1d))
			{
				interval = AppSettings.PixelLength;
				units = AppSettings.PixelUnits;
				// Example: x=250 with a pixel length of 0.5 shows 125 followed by the units.
				dispTime = Math.Round(x*interval,2);
				info[1]="x="+dispTime+units;
			}
			else
			{
				interval = AppSettings.CurrentFrequency.interval/1000.0;
				units = "c.";
				dispTime2 = Math.Round(x*interval,2);
				info[1]="t="+dispTime2+units;
			}
			// In scale mode this rounded value is shown directly. In period mode it is multiplied
			// by the factor below and rounded again.
			double scale = Math.Round(m_model.YToScale(y) * interval, 2);
			if (miScale.Checked)
			{
				info[2]="M="+scale+units;
			}
			else
			{
				double period = scale;
				// Morlet and Sombrero scales are multiplied by a wavelet-specific factor to show a
				// period; other wavelets show the scale unchanged.
				if (m_model.Wavelet==(int)WaveletType.Morlet)
				{
					period*=1.03304;
				}
				else if (m_model.Wavelet==(int)WaveletType.Sombrero)
				{
					period*=3.9738;
				}
				info[2]="P="+Math.Round(period,2)+units;
			}
		}

		private void ScaleogramView_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (!m_onTimer)
			{
				UpdateView();
			}
		}

		private void label1_MouseHover(object sender, EventArgs e)
		{
			
		}

		private void ScaleogramView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (m_imageRect.Contains(e.Location))
			{
				m_inSelection = true;
				// The selection can only start inside the image. The start row is stored relative
				// to the image top.
				m_y1 = e.Location.Y-m_imageRect.Top;
			}
		}

		private void RemoveMarkers()
		{
			//remove markers
			Pen delPen = new Pen(Color.White, 2);
			Graphics delGraph = CreateGraphics();
			Rectangle drawRectangle = DrawingRectangle;
			// Paints 2-pixel white lines at the same x positions UpdateView uses for the markers,
			// with m_imageRect.Left equal to drawLeft, so it erases markers from the last layout.
			delGraph.DrawLine(delPen, m_imageRect.Left/2, drawRectangle.Top, m_imageRect.Left/2, drawRectangle.Bottom);
			delGraph.DrawLine(delPen, m_imageRect.Right+m_imageRect.Left/2, drawRectangle.Top, m_imageRect.Right+m_imageRect.Left/2, drawRectangle.Bottom);
			delPen.Dispose();
			delGraph.Dispose();
		}

		private void ScaleogramView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (!m_inSelection)
			{
				return;
			}

			m_inSelection = false;

			RemoveMarkers();

			//иначе рисуем новые
			if (m_imageRect.Contains(e.Location))
			{
				int y2 = e.Location.Y-m_imageRect.Top;
				// Min and Max make the drag direction irrelevant. Example: a start at 120 and a
				// release at 40 give rows 40 to 120.
				m_model.m_recY1 = Math.Min(y2, m_y1);
				m_model.m_recY2 = Math.Max(y2, m_y1);
				m_model.ReconstructionEnabled = true;

				if(m_options!=null)
				{
					m_options.Y1 = m_model.m_recY1;
					m_options.Y2 = m_model.m_recY2;
				}

				if (!m_onTimer)
				{
					m_model.GetParentModel().Calculate();
				}
			}
			else
			{
				// Releasing outside the image turns reconstruction off instead of setting a range.
				m_model.ReconstructionEnabled = false;
				if (m_options != null)
				{
					m_options.DoReconstruction = false;
				}
				if (!m_onTimer)
				{
					m_model.GetParentModel().Calculate();
				}
			}
		}

		private void miPeriod_Click(object sender, System.EventArgs e)
		{
			// The two items behave like radio buttons, and the choice affects the next SetInfo
			// label.
			miPeriod.Checked = true;
			miScale.Checked = false;
			info.ToolTips[2] = Strings.StrInfWPeriod;
		}

		private void miScale_Click(object sender, System.EventArgs e)
		{
			miPeriod.Checked = false;
			miScale.Checked = true;
			info.ToolTips[2] = Strings.StrInfWScale;
		}

		private void toolStripButton5_Click(object sender, System.EventArgs e)
		{
			m_model.SaveResult();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Catch Ctrl+S and save the result
			if (msg.Msg == Win32.WM_KEYDOWN || msg.Msg == Win32.WM_SYSKEYDOWN)
			{
				// The result is saved, but the key still goes to the base class, and its return
				// value is passed on.
				if (keyData == (Keys.Control | Keys.S))
				{
					m_model.SaveResult();
				}
			}
			// Let the base class handle the keys.
			return base.ProcessCmdKey(ref msg, keyData);
		}
	}
}
