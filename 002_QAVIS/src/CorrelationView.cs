/*
 * Shows the result of a Correlation model as a bitmap centred below the toolbar, draws axes and a
 * red line from the centre to the maximum on it, and reports the value and shift under the cursor
 * in the info panel. The model's Calculated event drives UpdateView. Toolbar buttons, the
 * amplification slider and the mediator's ApplyChanges change model or view settings, and they
 * recalculate at once only when the view is not in timer mode. When the selector's rectangle
 * changes size, the window is resized to fit it. Recording state lives in mf_recording and is kept
 * in step with the record button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QAVIS
{
	public class CorrelationView : Form, IView
	{
		/// <summary>
		/// Lower bounds that ResizeView applies to the window's outer size when the selection is
		/// smaller.
		/// </summary>
		const int MIN_WIDTH = 220;
		const int MIN_HEIGHT = 232;
		protected const int margin = 10;
		Correlation m_model;
		/// <summary>
		/// Selection whose size the layout was last built for; UpdateView compares its size with
		/// the selector's current rectangle to detect a change.
		/// </summary>
		Rectangle m_selectedRectangle;
		RectSelector m_selector;
		MainForm m_parent;
		/// <summary>
		/// Overlay flags, both set to true in the constructor and changed only through
		/// ApplyChanges.
		/// </summary>
		bool m_drawAxis;
		bool m_drawVector;
		/// <summary>
		/// Bounds of the slider's amplification mapping; the model receives the square of the
		/// mapped value.
		/// </summary>
		const float MAX_AMPLIFICATION = 5;
		const float MIN_AMPLIFICATION = 0.2F;
		/// <summary>
		/// Client-area rectangle where the bitmap was last drawn, used to test whether the cursor
		/// is over the image.
		/// </summary>
		Rectangle m_imageRect;
		private Clocker m_clocker;
		/// <summary>
		/// When true, handlers skip calling Calculate after a setting changes.
		/// </summary>
		bool m_onTimer;
		bool mf_recording;

		private System.ComponentModel.IContainer components;
		private ToolStrip toolStrip1;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton2;
		private ToolStripButton toolStripButton3;
		private ToolStripButton toolStripButton4;
		private ToolStripButton toolStripButton5;
		protected Panel panelInfo;
		protected Panel panelTools;
		private TrackBar trackBar1;
		private ToolStripButton toolStripButton6;
		private ToolStripButton tsbRecord;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem miOrth;
		private ToolStripMenuItem miPolar;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem miSpeed;
		private ToolStripMenuItem miDistance;
		private InfoControl info;
		private ToolStripButton tsbSave;

		#region "Конструктор"
		/// <summary>
		/// InitializeComponent must run first because every later step uses the controls. The
		/// selector is cast to RectSelector, so the model must supply one.
		/// </summary>
		public CorrelationView(Correlation correlation, MainForm parent)
		{
			this.InitializeComponent();

			m_model = correlation; 
			m_model.Calculated += new System.EventHandler(m_model_Calculated);
			m_selector = (RectSelector) m_model.GetSelector();
			m_selectedRectangle = m_selector.SelectedRectangle;
			m_parent = parent;
			SetMinimumSize();
			
			this.toolStripButton1.Checked = m_model.m_autoscale;
			this.toolStripButton2.Checked = m_model.Apodization;
			m_drawAxis = true;
			m_drawVector = true;
			// With Minimum 1 and Maximum 100 this gives 49, which trackBar1_Scroll maps to
			// amplification 1; setting Value in code does not raise Scroll.
			this.trackBar1.Value = (this.trackBar1.Maximum-this.trackBar1.Minimum)/2;
			if (m_model.Mode == QAVIS.Correlation.CALC_MODE.FCS)
				this.toolStripButton5.Checked = true;
			else
				this.toolStripButton4.Checked = true;

            // LoadCursorFromFile needs a path, so the cursor resource is written to a temporary
            // file, loaded, and the file is deleted.
            string path = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllBytes(path, Resource1.RedCross2);
            this.Cursor = new Cursor(LoadCursorFromFile(path));
            System.IO.File.Delete(path);

			// Child controls get the default arrow, so the custom cursor appears only over the
			// drawing area.
			this.toolStrip1.Cursor = Cursors.Default;
			this.panelTools.Cursor = Cursors.Default;
			this.panelInfo.Cursor = Cursors.Default;
			SetToolTips();
			SetCaption();
			// The handler ignores ApplyChanges events whose receiver is not this view.
			m_parent.m_mediator.ApplyChanges += new QAVIS.ViewParamMediator.ApplyChangesEventHandler(m_mediator_ApplyChanges);
			this.m_parent.FrequencyChanged +=new MainForm.FrequencyChangedEventHandler(m_parent_FrequencyChanged);
			this.info.DropDownButton.Click +=new EventHandler(DropDownButton_Click);
			this.tsbRecord.Text = Strings.StrBeginRecording;
			this.tsbSave.Text = Strings.StrSaveResult;
		}
		#endregion

		#region "Функции доступа"
		void NewBenchFile()
		{
		}
		private void DropDownButton_Click(object sender, EventArgs e)
		{
			// Right-aligns the menu under the info control: x = info width minus menu width, y =
			// info height.
			this.contextMenuStrip1.Show(this.info, this.info.Width - this.contextMenuStrip1.Width, this.info.Height);
		}
		private void m_parent_FrequencyChanged(object sender, double previousFrequency)
		{
			this.m_model.StopRecording();
			this.StopRecording();
		}
		private void m_model_Calculated(object sender, EventArgs e)
		{
			UpdateView();
		}
		public IModel GetModel()
		{
			return m_model;
		}
		public Selector GetSelector()
		{
			return m_selector;
		}
		/// <summary>
		/// A running recording is stopped when the mode changes, and the record button is enabled
		/// only in timer mode.
		/// </summary>
		public void SetUpdateMode(bool onTimer)
		{
			m_onTimer = onTimer;
			this.m_model.SetUpdateMode(m_onTimer);
			if(this.mf_recording)
			{
				this.m_model.StopRecording();
				this.StopRecording();
			}
			this.tsbRecord.Enabled = onTimer;
		}
		/// <summary>
		/// Sizes are pixels times PixelLength, rounded to two places; a 64x32 selection with length
		/// 0.5 gives 32 x 16 units. In STATIC mode the duration interval*(samples-1)/1000 is
		/// appended: 40 and 26 samples give 1.
		/// </summary>
		private void SetCaption()
		{
			double pixel_length = AppSettings.PixelLength;
			String s_unit = AppSettings.PixelUnits;
			double width, height;
			width = Math.Round(pixel_length*m_selectedRectangle.Width,2);
			height = Math.Round(pixel_length*m_selectedRectangle.Height,2);
			this.Text = Strings.StrCapCorrelation +" (" + width.ToString("0.##########") + s_unit
				+ " x " +height.ToString("0.##########")+ s_unit + ") ";
			if(toolStripButton5.Checked)
				return;
			double duration = AppSettings.CurrentFrequency.actualInterval*(m_model.NumberOfSamples-1)/1000d;
			this.Text += Math.Round(duration, 2).ToString()+ Strings.StrUnitsSeconds;
		}
		/// <summary>
		/// Runs on every Calculated event. A zero bitmap handle draws nothing further. Overlays are
		/// drawn on a copy made by FromHbitmap and skipped in source mode. The image is centred in
		/// the drawing area: width 300, top 25, height 200 and a 64x64 selection put it at (118,
		/// 93).
		/// </summary>
		public void UpdateView()
		{
			if(this.IsDisposed)
				return;
			Rectangle selectedRect = m_selector.SelectedRectangle;
			Rectangle drawingRect= this.DrawingRectangle;
			Graphics form_gr =this.CreateGraphics();
			if(selectedRect.Size!=m_selectedRectangle.Size)
			{
				form_gr.FillRectangle(Brushes.White, drawingRect);
				ResizeView();
				m_selectedRectangle = selectedRect;
				NewBenchFile();
			}
			SetCaption();

			IntPtr correlation = m_model.Bitmap;
			if (correlation == IntPtr.Zero)
				return;

			Bitmap corrbitmap = Bitmap.FromHbitmap(correlation);
			Graphics gr = Graphics.FromImage(corrbitmap);
			int x0 = selectedRect.Width/2;
			int y0 = selectedRect.Height/2;
			if(this.m_drawAxis && ! m_model.m_getSource)
				Plotter.DrawAxis(gr, new Rectangle(0,0,selectedRect.Width,selectedRect.Height), x0, y0);
			if(this.m_drawVector && ! m_model.m_getSource)
			{
				Point maximum = this.m_model.Maximum;
				gr.DrawLine(Pens.Red,x0,y0,maximum.X,maximum.Y);
			}
			int x,y;
			x = drawingRect.Width/2-selectedRect.Width/2;
			y = drawingRect.Top + drawingRect.Height/2-selectedRect.Height/2;
			form_gr.DrawImageUnscaled(corrbitmap,new Point(x,y));
			form_gr.Dispose();
			gr.Dispose();
			corrbitmap.Dispose();
			m_imageRect = new Rectangle(x,y,selectedRect.Width, selectedRect.Height);
			
			// Over the image, values come from the cursor pixel relative to the image origin;
			// otherwise from the model's maximum.
			if(this.panelInfo.Visible)
			{
				Point p = this.PointToClient(Cursor.Position);
				if(m_imageRect.Contains(p))
					SetInfo(new Point(p.X-x,p.Y-y),false);
				else
					SetInfo(m_model.Maximum, true);
			}
		}
		/// <summary>
		/// Only redraws here outside timer mode.
		/// </summary>
		private void CorrelationView_ResizeEnd(object sender, EventArgs e)
		{
			this.CreateGraphics().FillRectangle(Brushes.White, DrawingRectangle);
			SetMinimumSize();
			if(!m_onTimer)
				UpdateView();
		}
		/// <summary>
		/// Minimum = selection + non-client frame + toolbar and visible panel heights + 2. For a
		/// 128x96 selection, frame 8x24, toolbar 25 and info panel 30, this gives 138 x 177.
		/// </summary>
		private void SetMinimumSize()
		{
			Rectangle selected_rect = m_selector.SelectedRectangle;
			int dw = this.Width - this.ClientRectangle.Width; 
			int dh = this.Height - this.ClientRectangle.Height; 
			int tool_h = toolStrip1.Height;
			if(panelInfo.Visible)
				tool_h += panelInfo.Height;
			if(panelTools.Visible)
				tool_h += panelTools.Height;
			this.MinimumSize = new Size(selected_rect.Width + dw+2, selected_rect.Height + tool_h + dh+2);
		}
		/// <summary>
		/// Client area with the toolbar removed from the top; visible panels reduce only the
		/// height.
		/// </summary>
		Rectangle DrawingRectangle
		{
			get
			{
				Rectangle drawingRect = this.ClientRectangle;
				drawingRect.Y = drawingRect.Y + toolStrip1.Height;
				drawingRect.Height = drawingRect.Height - toolStrip1.Height;
				if(panelTools.Visible)
					drawingRect.Height = drawingRect.Height - panelTools.Height;
				if(panelInfo.Visible)
					drawingRect.Height = drawingRect.Height - panelInfo.Height;
				return drawingRect;
			}
		}
		/// <summary>
		/// The minimum size is cleared first so SetBoundsCore can shrink the window below the old
		/// minimum. SetMinimumSize may then enlarge it again. The window is moved left if its right
		/// edge passes the primary monitor's width.
		/// </summary>
		private void ResizeView()
		{
			Rectangle selectedRect = m_selector.SelectedRectangle;
			int width = Math.Max(MIN_WIDTH,selectedRect.Width);
			int height = Math.Max(MIN_HEIGHT,selectedRect.Height);
			this.MinimumSize = new Size(0,0);
			this.SetBoundsCore(this.Left, this.Top,width,height, BoundsSpecified.Size);
			SetMinimumSize();
			if(this.DesktopLocation.X+this.Width > SystemInformation.PrimaryMonitorSize.Width)
			{
				int x = SystemInformation.PrimaryMonitorSize.Width - this.Width;
				this.DesktopLocation = new Point(x,DesktopLocation.Y);
			}
			this.CreateGraphics().Clear(Color.White);
		}
		#endregion

		#region "Обработчики событий"
		/// <summary>
		/// Toggles the model's autoscale flag and keeps the button's check state in step with it.
		/// </summary>
		private void toolStripButton1_Click(object sender, System.EventArgs e)
		{
			m_model.m_autoscale = !m_model.m_autoscale;
			this.toolStripButton1.Checked = m_model.m_autoscale;
			if(!m_onTimer)
				this.m_model.Calculate();
		}

		private void toolStripButton2_Click(object sender, System.EventArgs e)
		{
			this.m_model.Apodization = !m_model.Apodization;
			this.toolStripButton2.Checked = m_model.Apodization;
			if(!m_onTimer)
				this.m_model.Calculate();
		}
		
		/// <summary>
		/// Opens the parameter dialog with the model, filters, sampling interval, overlay flags and
		/// pixel size; the values come back through m_mediator_ApplyChanges.
		/// </summary>
		private void toolStripButton3_Click(object sender, System.EventArgs e)
		{
			m_parent.m_mediator.Open(this, new Object[]{m_model,
											 m_parent.m_filters,
											 AppSettings.CurrentFrequency.actualInterval, 
											 m_drawAxis, 
											 m_drawVector, 
											 AppSettings.PixelUnits,
											 AppSettings.PixelLength});
		}
		/// <summary>
		/// The parameter object must be a CorrelationParam. Filters go to the parent and pixel size
		/// to AppSettings, so both affect more than this view.
		/// </summary>
		private void m_mediator_ApplyChanges(object sender, Object receiver, Object param)
		{
			if(receiver.Equals(this))
			{
				CorrelationParam cp = (CorrelationParam) param;
				m_drawVector = cp.DrawVector;
				m_drawAxis = cp.DrawAxis;
				m_parent.m_filters = cp.Filters;
				AppSettings.SetPixelSize(cp.PixelLength, cp.PixelUnits);
				if(!m_onTimer)
					m_model.Calculate();
			}
		}
		/// <summary>
		/// STATIC and FCS are exclusive. Tooltips are refreshed because velocity labels apply only
		/// in STATIC mode.
		/// </summary>
		private void toolStripButton4_Click(object sender, System.EventArgs e)
		{
			this.m_model.Mode = Correlation.CALC_MODE.STATIC;
			this.toolStripButton5.Checked = false;
			this.toolStripButton4.Checked = true;
			SetToolTips();
			if(!m_onTimer)
				this.m_model.Calculate();
		}

		private void toolStripButton5_Click(object sender, System.EventArgs e)
		{
			this.m_model.Mode = Correlation.CALC_MODE.FCS;
			this.toolStripButton4.Checked = false;
			this.toolStripButton5.Checked = true;
			SetToolTips();
			if(!m_onTimer)
				this.m_model.Calculate();
		}
		
		/// <summary>
		/// Piecewise linear around mid = 49, then squared. Value 74 gives 4/49*25+1 ≈ 3.04, so the
		/// model gets about 9.25. The ends give about 0.22 at 1 and 5.16 at 100.
		/// </summary>
		private void trackBar1_Scroll(object sender, EventArgs e)
		{
			int mid = (trackBar1.Maximum-trackBar1.Minimum)/2;
			float amp;
			if(trackBar1.Value < mid)
				amp = (1-MIN_AMPLIFICATION)/mid*(trackBar1.Value-mid)+1;
			else
				amp = (MAX_AMPLIFICATION-1)/mid*(trackBar1.Value-mid)+1;
			m_model.m_amplifier = amp*amp;
			if(!m_onTimer)
				m_model.Calculate();
		}

		/// <summary>
		/// p is in image pixels. Offsets are measured from the selection centre with y pointing up.
		/// Nothing is shown in source mode or for a NaN result.
		/// </summary>
		private void SetInfo(Point p, bool max)
		{
			info.Clear();
			if(m_model.m_getSource)
				return;

			float val = m_model.GetResult(p.X, p.Y);
			if(float.IsNaN(val))
				return;

			info[0] = "B=" + Math.Round(val,2).ToString();

			int x0 = m_selector.SelectedRectangle.Width/2;
			int y0 = m_selector.SelectedRectangle.Height/2;
			int y = y0-p.Y;
			int x = p.X-x0;
			double fi, r, duration;
			string unit;
            duration = AppSettings.CurrentFrequency.actualInterval*(m_model.NumberOfSamples-1)/1000d;

			if(AppSettings.UseCorrelationMarkers)
			{
				// At the maximum in STATIC mode the marker sits at centre plus the shift divided
				// by duration, truncated: x=30, y=-10 and duration 2 give (x0+15, y0+5).
				if(m_model.Mode == Correlation.CALC_MODE.STATIC && max)
				{
					int x_shift = (int)(x/duration);
					int y_shift = (int)(y/duration);
					Point cm = new Point(x_shift, y_shift);
					cm.X = x0 + x_shift;
					cm.Y = y0 - y_shift;
					m_selector.SetCorrelationMarker(cm);
				}
				else
					m_selector.SetCorrelationMarker(p);
			}
			// At the centre the polar angle is undefined, so Fi is left blank.
			if(x == 0 && y == 0 && ! this.miOrth.Checked)
			{
				info[1] = "Fi=";
				if(this.miSpeed.Checked && this.toolStripButton4.Checked)
					info[2] = "V=0";
				else
					info[2] = "R=0";
				return;
			}
			unit = AppSettings.PixelUnits;
            double pixel_length = AppSettings.PixelLength;

			if(this.miOrth.Checked)
			{
				// Velocity is shift/duration*pixel length, shown only when speed is selected and
				// STATIC mode is on.
				if(this.miSpeed.Checked && this.toolStripButton4.Checked)
				{
					info[1] = "Vx=" + Math.Round(x/duration*pixel_length,2).ToString() + unit+ "/c";
					info[2] = "Vy=" + Math.Round(y/duration*pixel_length,2).ToString() + unit+ "/c";
				}
				else
				{
                    info[1] = "X=" + Math.Round(x * pixel_length, 2).ToString() + unit;
                    info[2] = "Y=" + Math.Round(y * pixel_length, 2).ToString() + unit;
				}
				return;
			}
			// Angle in degrees counterclockwise from +x, mapped to 0..360: (0,-5) gives -90, then
			// 270; (3,4) gives R 5.
			r = Math.Sqrt(x*x+y*y);
			fi = Math.Atan2(y,x)*180/Math.PI;
			if(fi < 0)
				fi = fi+360;
			info[1] = "Fi=" +System.Convert.ToString((int)fi);
			if(this.miSpeed.Checked && this.toolStripButton4.Checked)
				info[2] = "V=" +Math.Round(r/duration*pixel_length,2).ToString() + unit + "/c";
			else
				info[2] = "R=" + Math.Round(r*pixel_length,2).ToString() + unit;

		}
		private void CorrelationView_Load(object sender, EventArgs e)
		{
		}

		private void CorrelationView_MouseMove(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// When the pointer leaves, the panel falls back to the maximum.
		/// </summary>
		private void CorrelationView_MouseLeave(object sender, EventArgs e)
		{
			SetInfo(m_model.Maximum, true);
		}
		
		/// <summary>
		/// In source mode the slider is disabled and tooltips are cleared; UpdateView and SetInfo
		/// also skip overlays and values then.
		/// </summary>
		private void toolStripButton6_Click(object sender, EventArgs e)
		{
			m_model.m_getSource = !m_model.m_getSource;
			if(!m_model.m_getSource)
			{
				this.toolStripButton6.Text = Strings.StrSourceImage;
				this.trackBar1.Enabled = true;
				this.toolStripButton6.Image = Resource1.Image5;
				SetToolTips();
			}
			else
			{
				this.toolStripButton6.Text = Strings.StrCapCorrelation;
				this.trackBar1.Enabled = false;
				this.toolStripButton6.Image = Resource1.Image21;
				this.info.ToolTips.RemoveAll();
			}
			if(!m_onTimer)
				m_model.Calculate();
		}
		/// <summary>
		/// Switches model recording and the button image together.
		/// </summary>
		private void tsbRecord_Click(object sender, EventArgs e)
		{
			if(mf_recording)
			{
				this.m_model.StopRecording();
				this.mf_recording = false;
				this.tsbRecord.Image = Resource1.Image24;
			}
			else
			{
				this.m_model.StartRecording();
				this.mf_recording = true;
				this.tsbRecord.Image = Resource1.Image25;
			}
		}
		#endregion
		/// <summary>
		/// Updates only the view's state and button; callers start or stop the model separately.
		/// </summary>
		protected void StartRecording()
		{
			this.mf_recording = true;
			this.tsbRecord.Image = Resource1.Image25;
			this.tsbRecord.Text = Strings.StrStopRecording;
		}
		protected void StopRecording()
		{
			this.mf_recording = false;
			this.tsbRecord.Image = Resource1.Image24;
			this.tsbRecord.Text = Strings.StrBeginRecording;
		}
		[System.Runtime.InteropServices.DllImport("user32.dll",SetLastError = false)]
		static extern IntPtr LoadCursorFromFile(string lpFileName);

		#region "Обработчики информационной панели"

		private void button1_Paint(object sender, PaintEventArgs e)
		{

		}

		private void info_Load(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Orth/polar and speed/distance each act as a pair: a click checks one item, unchecks the
		/// other and refreshes the tooltips.
		/// </summary>
		private void miOrth_Click(object sender, EventArgs e)
		{
			this.miOrth.Checked = true;
			this.miPolar.Checked = false;
			SetToolTips();
		}

		private void miPolar_Click(object sender, EventArgs e)
		{
			this.miPolar.Checked = true;
			this.miOrth.Checked = false;
			SetToolTips();
		}

		private void miSpeed_Click(object sender, EventArgs e)
		{
			this.miSpeed.Checked = true;
			this.miDistance.Checked = false;
			SetToolTips();
		}

		private void miDistance_Click(object sender, EventArgs e)
		{
			this.miDistance.Checked = true;
			this.miSpeed.Checked = false;
			SetToolTips();
		}
		#endregion

		/// <summary>
		/// Tooltip labels follow the same branches as SetInfo: polar or orthogonal, and velocity
		/// only with speed in STATIC mode.
		/// </summary>
		private void SetToolTips()
		{
			info.ToolTips[0] = Strings.StrInfCorrelationValue;
			if(this.miPolar.Checked)
			{
				info.ToolTips[1] = Strings.StrInfShiftDirection;
				if(this.miSpeed.Checked && toolStripButton4.Checked)
					info.ToolTips[2] = Strings.StrInfShiftVelocity;
				else
					info.ToolTips[2] = Strings.StrInfDistance;
			}
			else
			{
				if(this.miSpeed.Checked && toolStripButton4.Checked)
				{
					info.ToolTips[1] = Strings.StrInfShiftVelocityOX;
					info.ToolTips[2] = Strings.StrInfShiftVelocityOY;
				}
				else
				{
					info.ToolTips[1] = Strings.StrInfShiftOX;
					info.ToolTips[2] = Strings.StrInfShiftOY;
				}
			}
		}

		/// <summary>
		/// Ctrl+S saves the result, and the key is still passed on to base processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if(msg.Msg == Win32.WM_SYSKEYDOWN || msg.Msg == Win32.WM_KEYDOWN)
			{
				if(keyData == (Keys.S | Keys.Control))
				{
					this.m_model.SaveResult();
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		private void tsbSave_Click(object sender, EventArgs e)
		{
			this.m_model.SaveResult();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls. Polar and speed start checked, the slider range is 1 to 100, and
		/// the form is a topmost sizable tool window outside the taskbar.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CorrelationView));
			this.toolStrip1 = new ToolStrip();
			this.toolStripButton4 = new ToolStripButton();
			this.toolStripButton5 = new ToolStripButton();
			this.toolStripButton1 = new ToolStripButton();
			this.toolStripButton2 = new ToolStripButton();
			this.toolStripButton3 = new ToolStripButton();
			this.toolStripButton6 = new ToolStripButton();
			this.tsbRecord = new ToolStripButton();
			this.tsbSave = new ToolStripButton();
			this.panelInfo = new Panel();
			this.info = new InfoControl();
			this.panelTools = new Panel();
			this.trackBar1 = new TrackBar();
			this.contextMenuStrip1 = new ContextMenuStrip(this.components);
			this.miOrth = new ToolStripMenuItem();
			this.miPolar = new ToolStripMenuItem();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.miSpeed = new ToolStripMenuItem();
			this.miDistance = new ToolStripMenuItem();
			this.toolStrip1.SuspendLayout();
			this.panelInfo.SuspendLayout();
			this.panelTools.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new ToolStripItem[] {
				this.toolStripButton4,
				this.toolStripButton5,
				this.toolStripButton1,
				this.toolStripButton2,
				this.toolStripButton3,
				this.toolStripButton6,
				this.tsbRecord,
				this.tsbSave});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			// 
			// toolStripButton4
			// 
			this.toolStripButton4.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton4.Image = Resource1.Image23;
			resources.ApplyResources(this.toolStripButton4, "toolStripButton4");
			this.toolStripButton4.Name = "toolStripButton4";
			this.toolStripButton4.Click += new EventHandler(this.toolStripButton4_Click);
			// 
			// toolStripButton5
			// 
			this.toolStripButton5.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton5.Image = Resource1.Image22;
			resources.ApplyResources(this.toolStripButton5, "toolStripButton5");
			this.toolStripButton5.Name = "toolStripButton5";
			this.toolStripButton5.Click += new EventHandler(this.toolStripButton5_Click);
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton1.Image = Resource1.Image15;
			resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Click += new EventHandler(this.toolStripButton1_Click);
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton2.Image = Resource1.Image16;
			resources.ApplyResources(this.toolStripButton2, "toolStripButton2");
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Click += new EventHandler(this.toolStripButton2_Click);
			// 
			// toolStripButton3
			// 
			this.toolStripButton3.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton3.Image = Resource1.Image4;
			resources.ApplyResources(this.toolStripButton3, "toolStripButton3");
			this.toolStripButton3.Name = "toolStripButton3";
			this.toolStripButton3.Click += new EventHandler(this.toolStripButton3_Click);
			// 
			// toolStripButton6
			// 
			this.toolStripButton6.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton6.Image = Resource1.Image5;
			resources.ApplyResources(this.toolStripButton6, "toolStripButton6");
			this.toolStripButton6.Name = "toolStripButton6";
			this.toolStripButton6.Click += new EventHandler(this.toolStripButton6_Click);
			// 
			// tsbRecord
			// 
			this.tsbRecord.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbRecord.Image = Resource1.Image24;
			resources.ApplyResources(this.tsbRecord, "tsbRecord");
			this.tsbRecord.Name = "tsbRecord";
			this.tsbRecord.Click += new EventHandler(this.tsbRecord_Click);
			// 
			// tsbSave
			// 
			this.tsbSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.tsbSave.Image = Resource1.Image26;
			resources.ApplyResources(this.tsbSave, "tsbSave");
			this.tsbSave.Name = "tsbSave";
			this.tsbSave.Click += new EventHandler(this.tsbSave_Click);
			// 
			// panelInfo
			// 
			this.panelInfo.BackColor = SystemColors.Control;
			this.panelInfo.Controls.Add(this.info);
			resources.ApplyResources(this.panelInfo, "panelInfo");
			this.panelInfo.Name = "panelInfo";
			// 
			// info
			// 
			resources.ApplyResources(this.info, "info");
			this.info.Name = "info";
			this.info.Load += new EventHandler(this.info_Load);
			// 
			// panelTools
			// 
			this.panelTools.BackColor = SystemColors.Control;
			this.panelTools.Controls.Add(this.trackBar1);
			resources.ApplyResources(this.panelTools, "panelTools");
			this.panelTools.Name = "panelTools";
			// 
			// trackBar1
			// 
			resources.ApplyResources(this.trackBar1, "trackBar1");
			this.trackBar1.LargeChange = 10;
			this.trackBar1.Maximum = 100;
			this.trackBar1.Minimum = 1;
			this.trackBar1.Name = "trackBar1";
			this.trackBar1.TickStyle = TickStyle.None;
			this.trackBar1.Value = 1;
			this.trackBar1.Scroll += new EventHandler(this.trackBar1_Scroll);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
				this.miOrth,
				this.miPolar,
				this.toolStripSeparator1,
				this.miSpeed,
				this.miDistance});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			// 
			// miOrth
			// 
			this.miOrth.Name = "miOrth";
			resources.ApplyResources(this.miOrth, "miOrth");
			this.miOrth.Click += new EventHandler(this.miOrth_Click);
			// 
			// miPolar
			// 
			this.miPolar.Checked = true;
			this.miPolar.CheckState = CheckState.Checked;
			this.miPolar.Name = "miPolar";
			resources.ApplyResources(this.miPolar, "miPolar");
			this.miPolar.Click += new EventHandler(this.miPolar_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// miSpeed
			// 
			this.miSpeed.Checked = true;
			this.miSpeed.CheckState = CheckState.Checked;
			this.miSpeed.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.miSpeed.Name = "miSpeed";
			resources.ApplyResources(this.miSpeed, "miSpeed");
			this.miSpeed.Click += new EventHandler(this.miSpeed_Click);
			// 
			// miDistance
			// 
			this.miDistance.Name = "miDistance";
			resources.ApplyResources(this.miDistance, "miDistance");
			this.miDistance.Click += new EventHandler(this.miDistance_Click);
			// 
			// CorrelationView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.Controls.Add(this.panelTools);
			this.Controls.Add(this.panelInfo);
			this.Controls.Add(this.toolStrip1);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CorrelationView";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Load += new EventHandler(this.CorrelationView_Load);
			this.ResizeEnd += new EventHandler(this.CorrelationView_ResizeEnd);
			this.MouseLeave += new EventHandler(this.CorrelationView_MouseLeave);
			this.MouseMove += new MouseEventHandler(this.CorrelationView_MouseMove);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.panelInfo.ResumeLayout(false);
			this.panelTools.ResumeLayout(false);
			this.panelTools.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
