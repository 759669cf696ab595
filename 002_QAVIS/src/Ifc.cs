/*
 * Computes the integral frequency characteristic of a 2-D spectrum, the amplitude summed over
 * rings inside a sector, through a native object, and shows it in a tool window. Ifc subscribes to
 * its Spectrum2d's Calculated event, so each spectrum result runs Calculate, which rebuilds the
 * native object when the spectrum size has changed, fills the result array, appends a recording
 * row and raises its own Calculated. IfcView redraws on that event, takes new parameters from the
 * mediator and passes them to Ifc's ParamX setter, which rebuilds the native object and the result
 * array. Saving and recording go through Ifc's file methods.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Drawing;

namespace QAVIS
{
	/// <summary>
	/// Параметры ИЧХ, передаются в QAVISwin32 по значению: сектор с центром angle1 и шириной angle2
	/// (градусы, против часовой стрелки), N колец между radius1 и radius2 (пиксели спектра); full
	/// добавляет центрально-симметричный сектор.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct IfcParam
	{
		/// <summary>
		/// Sequential layout means the field order must match the native struct; the bool marshals
		/// as a 4-byte Win32 BOOL by default.
		/// </summary>
		public int angle1, angle2, N, radius1, radius2;
		public bool full;
	}

	/// <summary>
	/// Класс, реализующий интегральную частотную характеристику: сумму амплитуды спектра по
	/// кольцам внутри сектора.
	/// </summary>
	public class Ifc : IDisposable, IModel
	{
		IntPtr m_ptr;//Указатель на объект CIfc.
		Spectrum2d m_sp;//Двумерный спектр, по которому считается характеристика.
		int m_width;//Ширина последнего увиденного спектра.
		int m_height;//Высота последнего увиденного спектра.
		IfcParamX m_param;
		float[] m_result;
		RectSelector m_selector;
		PoiTextFile m_rec;
		/// <summary>
		/// output[j] - сумма линейной амплитуды по кольцу j (от radius1 + j*dR до radius1 + (j+1)*dR,
		/// dR = (radius2 - radius1)/N) внутри сектора angle1 ± angle2/2, при full - и в противоположном.
		/// </summary>
		[DllImport("QAVISwin32.dll")]
		static extern IntPtr CreateCIfc(int cx, int cy, IfcParam param);
		[DllImport("QAVISwin32.dll")]
		static extern void DisposeCIfc(IntPtr ptr);
		/// <summary>
		/// The array is copied back after the call, so it must hold at least N values; m_result is
		/// sized from N for this reason.
		/// </summary>
		[DllImport("QAVISwin32.dll")]
		static extern void CIfcCalculate(IntPtr ptr, IntPtr sp, [In, Out] float[] output);

		public float[] Result
		{
			get {return m_result;}
		}
		public Spectrum2d Spectrum2d
		{
			get {return m_sp;}
		}
		public IModel GetParentModel()
		{
			return m_sp;
		}
		public event EventHandler Calculated;
		public event EventHandler RecordingStarted;
		public event EventHandler RecordingStopped;

		public Ifc(Spectrum2d sp, RectSelector slt, IfcParam p)
		{
			m_width=sp.SpectrumWidth;
			m_height=sp.SpectrumHeight;
			m_ptr=CreateCIfc(m_width,m_height,p);
			// The largest usable radius is half the smaller spectrum side, e.g. 256 x 200 gives
			// 100.
			m_param=new IfcParamX(p,(Math.Min(m_width,m_height))/2);
			m_result=new float[p.N];
			m_sp=sp;
			m_selector=slt;
			// Calculation runs only when the spectrum raises Calculated.
			sp.Calculated+=new EventHandler(sp_Calculated);
		}
		void sp_Calculated(object sender, EventArgs e)
		{
			Calculate();
		}
		public void Dispose()
		{
			Dispose(true);
		}
		protected virtual void Dispose(bool bDisposing)
		{
			if (m_ptr!=IntPtr.Zero)
			{
				DisposeCIfc(m_ptr);
				m_ptr=IntPtr.Zero;
			}
			if (bDisposing)
				GC.SuppressFinalize(this);
		}
		~Ifc()
		{
			Dispose(false);
		}
		/// <summary>
		/// Как Isc: пересоздаёт объект CIfc при смене размера спектра, считает и пишет строку записи.
		/// </summary>
		public void Calculate()
		{
			// Once disposed, the model ignores further spectrum events.
			if (m_ptr==IntPtr.Zero)
				return;
			// The native object is sized by the spectrum, so a new spectrum size needs a new
			// object.
			if (m_width!=m_sp.SpectrumWidth || m_height!=m_sp.SpectrumHeight)
			{
				DisposeCIfc(m_ptr);
				m_width=m_sp.SpectrumWidth;
				m_height=m_sp.SpectrumHeight;
				// Set before Param is read for the new object.
				m_param.MaximumRadius=(Math.Min(m_width,m_height))/2;
				m_ptr=CreateCIfc(m_width,m_height,m_param.Param);
			}
			// Fills m_result in place, so anything holding Result sees the new values.
			CIfcCalculate(m_ptr,m_sp.pSpectrum,m_result);
			if (m_rec!=null)
				m_rec.NewRow(LastSamplingTime,m_result);
			if (Calculated!=null)
				Calculated(this,new System.EventArgs());
		}
		public IfcParamX ParamX
		{
			get {return m_param;}
			set
			{
				m_param=value;
				DisposeCIfc(m_ptr);
				// Rebuilt with the current spectrum size and the new parameters; the result is
				// reallocated because N may have changed.
				m_ptr=CreateCIfc(m_sp.SpectrumWidth,m_sp.SpectrumHeight,m_param.Param);
				m_result=new float[m_param.N];
			}
		}
		public Selector GetSelector()
		{
			return m_selector;
		}
		public void DisposeModel()
		{
			Dispose();
		}
		private string FileHeader(NumberFormatInfo nfi)
		{
			string s="# Интегральная частотная характеристика\n";
			double pixelLength=AppSettings.PixelLength;
			string pixelUnits=AppSettings.PixelUnits;
			s+="# Размер маркера = "+(m_selector.SelectedRectangle.Width*pixelLength).ToString(nfi)+pixelUnits+" x "
				+(m_selector.SelectedRectangle.Height*pixelLength).ToString(nfi)+pixelUnits+"\n";
			// angle2 is the full sector width, so half of it is shown as the tolerance, e.g. 90
			// gives ± 45.
			s+="# Сектор = "+m_param.angle1.ToString(nfi)+" ± "+(m_param.angle2/2).ToString(nfi)+(m_param.Full?" и противоположный\n":"\n");
			s+="# Количество колец = "+m_param.N.ToString(nfi)+"\n";
			s+="# Радиус первого кольца = "+m_param.Radius1P.ToString(nfi)+"%\n";
			s+="# Радиус последнего кольца = "+m_param.Radius2P.ToString(nfi)+"%";
			return s;
		}
		/// <summary>
		/// Сохраняет последний результат в файл, как Isc, в папку Strings.StrIfc.
		/// </summary>
		public void SaveResult()
		{
			string dirname=Strings.StrIfc;
			if (!Directory.Exists(dirname))
				Directory.CreateDirectory(dirname);
			// Named after its folder plus a yyyyMMdd-HHmmss stamp, and written in the system
			// default encoding.
			StreamWriter wr=new StreamWriter(dirname+"\\"+dirname+" "+DateTime.Now.ToString("yyyyMMdd-HHmmss")+".txt", false, Encoding.Default);
			NumberFormatInfo nfi=new NumberFormatInfo();
			nfi.NumberDecimalSeparator=".";
			wr.WriteLine(FileHeader(nfi));
			wr.WriteLine("# Количество каналов");
			wr.WriteLine(1);
			wr.WriteLine("# Количество точек");
			wr.WriteLine(m_result.Length.ToString());
			wr.WriteLine("# Названия каналов");
			wr.WriteLine(dirname);
			wr.WriteLine("# Значения");
			for(int i=0;i<m_result.Length;i++)
				wr.WriteLine(Math.Round(m_result[i],2).ToString(nfi));
			wr.Close();
		}
		public void StartRecording()
		{
			NumberFormatInfo nfi=new NumberFormatInfo();
			nfi.NumberDecimalSeparator=".";
			// An open file is closed directly, so restarting raises no RecordingStopped.
			if (m_rec!=null)
				m_rec.Close();
			string names="";
			for (int i=0;i<m_param.N;i++)
				names+=(i+1).ToString()+";";
			m_rec=new PoiTextFile(Strings.StrIfc,Strings.StrIfc,FileHeader(nfi),m_param.N,names);
			if (RecordingStarted!=null)
				RecordingStarted(this,new EventArgs());
		}
		public void StopRecording()
		{
			if (m_rec==null)
				return;
			m_rec.Close();
			m_rec=null;
			if (RecordingStopped!=null)
				RecordingStopped(this,new EventArgs());
		}
		public int LastSamplingTime
		{
			get {return GetParentModel().LastSamplingTime;}
		}
		public void StopActivity()
		{
			StopRecording();
		}
	} //Ifc

	/// <summary>
	/// Окно ИЧХ: значения по кольцам слева направо от внутреннего к внешнему.
	/// </summary>
	public class IfcView : Form, IView
	{
		const int margin=10;
		RectSelector m_selector;
		Ifc m_ifc;
		MainForm m_parent;
		Bitmap m_memoryBitmap;
		Graphics m_memoryGraphics;
		bool m_onTimer;
		bool m_recording;
		private ToolStrip toolStrip1;
		private ToolStripButton tsbSpectrum;
		private ToolStripButton tsbISC;
		private ToolStripButton tsbOptions;
		private ToolStripButton tsbSave;
		private ToolStripButton tsbRecord;
		private Panel panelInfo;
		private InfoControl info;

		public IfcView(Ifc ifc, MainForm parent)
		{
			m_ifc=ifc;
			m_selector=(RectSelector)ifc.GetSelector();
			m_parent=parent;
			InitializeComponent();
			InitBuffer();
			ifc.Calculated+=new EventHandler(ifc_Calculated);
			m_parent.m_mediator.ApplyChanges+=new ViewParamMediator.ApplyChangesEventHandler(m_mediator_ApplyChanges);
			info.DropDownButton.Visible=false;
			info.ToolTips[0]=Strings.StrInfIFC;
			info.ToolTips[1]=Strings.StrInfRingNumber;
		}
		void ifc_Calculated(object sender, EventArgs e)
		{
			UpdateView();
		}
		public void SetUpdateMode(bool onTimer)
		{
			m_onTimer=onTimer;
		}
		public Selector GetSelector()
		{
			return m_selector;
		}
		public IModel GetModel()
		{
			return m_ifc;
		}
		/// <summary>
		/// The area between the toolbar and the info panel, when the panel is shown.
		/// </summary>
		private Rectangle DrawingRectangle
		{
			get
			{
				Rectangle rect=ClientRectangle;
				rect.Y+=toolStrip1.Height;
				rect.Height-=toolStrip1.Height;
				if (panelInfo.Visible)
					rect.Height-=panelInfo.Height;
				return rect;
			}
		}
		/// <summary>
		/// Рисует значения колец ломаной; кольцо под курсором подсвечивается и выводится в панель.
		/// </summary>
		public void UpdateView()
		{
			if (IsDisposed)
				return;
			Point p=PointToClient(Cursor.Position);
			Rectangle rect=DrawingRectangle;
			m_memoryGraphics.FillRectangle(Brushes.White,rect);
			float[] result=m_ifc.Result;
			// Starting at 0 means an all-negative result is treated like an all-zero one.
			float maxData=0;
			foreach (float v in result)
				maxData=Math.Max(maxData,v);
			info.Clear();
			// A zero or NaN maximum leaves the cleared plot.
			if (maxData>0)
			{
				// Horizontal pixels per ring, e.g. width 220 with 10-pixel margins and 10 rings
				// gives 20.
				double kx=(double)(rect.Width-2*margin)/result.Length;
				// Scales the largest value up to the top margin.
				double ky=(rect.Height-2*margin)/maxData;
				// Ring column under the cursor, e.g. x = 55 with left 0 gives floor(45 / 20) = 2;
				// left of the margin gives a negative index that matches no ring.
				int hiRing=(int)Math.Floor((p.X-rect.Left-margin)/kx);
				Point[] points=new Point[result.Length];
				m_memoryGraphics.DrawLine(Pens.Silver,rect.Left+margin,rect.Bottom-margin,rect.Right-margin,rect.Bottom-margin);
				for (int i=0;i<result.Length;i++)
				{
					// Each point sits at the centre of its ring column, e.g. ring 2 at 10 + 2.5 *
					// 20 = 60.
					points[i]=new Point(rect.Left+margin+(int)((i+0.5)*kx),rect.Bottom-margin-(int)(result[i]*ky));
					if (panelInfo.Visible && rect.Contains(p) && hiRing==i)
					{
						m_memoryGraphics.DrawLine(Pens.Yellow,points[i].X,rect.Bottom-margin,points[i].X,points[i].Y);
						info[0]=Strings.StrIfc+"="+Convert.ToString(Math.Round(result[i],2));
						info[1]="N="+Convert.ToString(i+1);
					}
				}
				// DrawLines needs at least two points.
				if (points.Length>1)
					m_memoryGraphics.DrawLines(Pens.Black,points);
			}
			// The finished buffer is copied in one call, so the form never shows a half-drawn
			// plot.
			Graphics g=CreateGraphics();
			g.DrawImageUnscaled(m_memoryBitmap,new Point(0,0));
			g.Dispose();
		}
		private void InitBuffer()
		{
			if (m_memoryBitmap!=null)
				m_memoryBitmap.Dispose();
			if (m_memoryGraphics!=null)
				m_memoryGraphics.Dispose();
			// Bitmap rejects a zero size, so a collapsed form still gets a 1 x 1 buffer.
			m_memoryBitmap=new Bitmap(Math.Max(1,Width),Math.Max(1,Height));
			m_memoryGraphics=Graphics.FromImage(m_memoryBitmap);
		}
		private void IfcView_Resize(object sender, EventArgs e)
		{
			InitBuffer();
		}
		private void IfcView_Paint(object sender, PaintEventArgs e)
		{
			// In timer mode Calculated drives redraws; otherwise paints and mouse moves redraw
			// from the last result.
			if (!m_onTimer)
				UpdateView();
		}
		private void IfcView_MouseMove(object sender, MouseEventArgs e)
		{
			if (!m_onTimer)
				UpdateView();
		}
		private void m_mediator_ApplyChanges(object sender, object receiver, object param)
		{
			// The mediator raises ApplyChanges for every view, so this handler returns unless the
			// change is for this form.
			if (!receiver.Equals(this))
				return;
			IfcParamForm form=(IfcParamForm)param;
			panelInfo.Visible=form.ShowInfo;
			// Unchanged parameters skip rebuilding the native object; only the panel visibility is
			// applied.
			if (form.ParamX.Equals(m_ifc.ParamX))
				return;
			m_ifc.ParamX=form.ParamX;
			// Restarting the recording rewrites the header and the columns for the new ring count.
			if (m_recording)
			{
				m_ifc.StopRecording();
				m_ifc.StartRecording();
			}
			// Without the timer nothing else would recalculate, so the new parameters are applied
			// to the current spectrum at once.
			if (!m_onTimer)
				m_ifc.Calculate();
		}
		private void tsbSpectrum_Click(object sender, EventArgs e)
		{
			m_parent.OpenSpectrum2dView(m_ifc.Spectrum2d);
		}
		private void tsbISC_Click(object sender, EventArgs e)
		{
			m_parent.OpenIscView(m_ifc.Spectrum2d);
		}
		private void tsbOptions_Click(object sender, EventArgs e)
		{
			m_parent.m_mediator.Open(this,new object[]{m_ifc.ParamX,panelInfo.Visible});
		}
		private void tsbSave_Click(object sender, EventArgs e)
		{
			m_ifc.SaveResult();
		}
		private void tsbRecord_Click(object sender, EventArgs e)
		{
			m_recording=!m_recording;
			if (m_recording)
				m_ifc.StartRecording();
			else
				m_ifc.StopRecording();
			tsbRecord.Image=m_recording?Resource1.Image25:Resource1.Image24;
			tsbRecord.Text=m_recording?Strings.StrStopRecording:Strings.StrBeginRecording;
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Ctrl+S saves, and normal key handling still continues.
			if ((msg.Msg==Win32.WM_KEYDOWN || msg.Msg==Win32.WM_SYSKEYDOWN) && keyData==(Keys.Control|Keys.S))
				m_ifc.SaveResult();
			return base.ProcessCmdKey(ref msg,keyData);
		}
		private ToolStripButton NewButton(Image image, string text, EventHandler click)
		{
			ToolStripButton b=new ToolStripButton(text,image,click);
			b.DisplayStyle=ToolStripItemDisplayStyle.Image;
			return b;
		}
		private void InitializeComponent()
		{
			this.tsbSpectrum=NewButton(Resource1.Image1,Strings.Str2dSpectrum,tsbSpectrum_Click);
			this.tsbISC=NewButton(Resource1.Image3,Strings.StrIsc,tsbISC_Click);
			this.tsbOptions=NewButton(Resource1.Image4,Strings.StrOptions,tsbOptions_Click);
			this.tsbSave=NewButton(Resource1.Image26,Strings.StrSaveResult,tsbSave_Click);
			this.tsbRecord=NewButton(Resource1.Image24,Strings.StrBeginRecording,tsbRecord_Click);
			this.toolStrip1=new ToolStrip();
			this.toolStrip1.Items.AddRange(new ToolStripItem[] {tsbSpectrum,tsbISC,tsbOptions,tsbSave,tsbRecord});
			this.info=new InfoControl();
			this.info.Dock=DockStyle.Fill;
			this.panelInfo=new Panel();
			this.panelInfo.Dock=DockStyle.Bottom;
			this.panelInfo.Size=new Size(220,23);
			this.panelInfo.Controls.Add(this.info);
			this.ClientSize=new Size(220,208);
			this.Controls.Add(this.panelInfo);
			this.Controls.Add(this.toolStrip1);
			this.BackColor=Color.White;
			this.FormBorderStyle=FormBorderStyle.SizableToolWindow;
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.ShowInTaskbar=false;
			this.StartPosition=FormStartPosition.Manual;
			this.TopMost=true;
			this.Text=Strings.StrIfc;
			this.Paint+=new PaintEventHandler(this.IfcView_Paint);
			this.MouseMove+=new MouseEventHandler(this.IfcView_MouseMove);
			this.Resize+=new EventHandler(this.IfcView_Resize);
		}
	} //IfcView
}
