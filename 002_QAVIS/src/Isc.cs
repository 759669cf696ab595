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
	/// Класс, реализующий интегральную пространственную характеристику.
	/// </summary>
	public class Isc : IDisposable, IModel
	{
		IntPtr m_ptr;//Здесь хранится указатель на структуру CIsc.
		Spectrum2d m_sp;//Указатель на модель двумерного спектра яркости.
		int m_width;//Ширина последнего увиденного изображения области анализа.
		int m_height;//Высота последнего увиденного изображения области анализа.
		//Параметры ИПХ.
		IscParamX m_param;
		//Здесь хранится массив с результатами.
		float[] m_result;
		//Область в кадре, по которой производится выборка данных.
		RectSelector m_selector;
		//Объект, управляющий записью результатов в случае записи.
		PoiTextFile m_rec;
		//Функции в DLL.
		[DllImport("QAVISwin32.dll")]
		static extern IntPtr CreateCIsc(int cx, int cy, IscParam param);
		[DllImport("QAVISwin32.dll")]
		static extern void DisposeCIsc(IntPtr ptr);
		[DllImport("QAVISwin32.dll")]
		static extern void CIscCalculate(IntPtr ptr, IntPtr sp,[In, Out] float[] output);
		/// <summary>
		/// Возвращает массив с результатами.
		/// </summary>
		public float[] Result
		{
			// The array is replaced when ParamX is set, so a reference taken earlier stops
			// updating.
			get {return m_result;}
		}
		/// <summary>
		/// Возвращает двумерный спектр яркости, по которому производится вычисление значения.
		/// </summary>
		public Spectrum2d Spectrum2d
		{
			get {return m_sp;}
		}
		/// <summary>
		/// Возвращает модель, с которой обрабатывались координаты мыши. Это модель, возвращаемая методом
		/// GetModel() объекта GetSelector(), который был передан в конструктор модели.
		/// </summary>
		/// <returns>Ссылку на модель.</returns>
		public IModel GetParentModel()
		{
			// The parent model is the brightness spectrum, and LastSamplingTime is taken from it.
			return m_sp;
		}
		/// <summary>
		/// Событие вычисления значения.
		/// </summary>
		public event EventHandler Calculated;
		/// <summary>
		/// Событие начала записи.
		/// </summary>
		public event EventHandler	RecordingStarted;
		/// <summary>
		/// Событие конца записи.
		/// </summary>
		public event EventHandler	RecordingStopped;
		/// <summary>
		/// Конструктор класса.
		/// </summary>
		/// <param name="sp">Двумерный спектр яркости.</param>
		/// <param name="slt">Область в кадре, по которой производится выборка данных.</param>
		/// <param name="p">Параметры ИПХ.</param>
		public Isc(Spectrum2d sp, RectSelector slt, IscParam p)
		{
			m_width=sp.SpectrumWidth;
			m_height=sp.SpectrumHeight;
			m_ptr=CreateCIsc(m_width,m_height,p);
			//Пересчитываем параметры, чтобы наиболее удачно отобразить их в окошке настройки.
			m_param=new IscParamX(p,(Math.Min(m_width,m_height))/2);
			m_result=new float[p.N];
			m_sp=sp;
			m_selector=slt;
			// Every recalculation of the spectrum drives one calculation here.
			sp.Calculated+=new EventHandler(sp_Calculated);
		}
		void sp_Calculated(object sender, EventArgs e)
		{
			Calculate();
		}
		//Освобождает CИsc, связанный с объектом, из памяти.
		public void Dispose()
		{
			Dispose(true);
		}
		/// <summary>
		/// Вызывается при удалении объекта.
		/// </summary>
		/// <param name="bDisposing">true.</param>
		protected virtual void Dispose(bool bDisposing)
		{
			// m_ptr is zeroed after release, so a repeated Dispose or the finalizer frees the
			// native object only once.
			if (m_ptr!=IntPtr.Zero)
			{
				DisposeCIsc(m_ptr);
				m_ptr=IntPtr.Zero;
			}
			if (bDisposing)
			{
				GC.SuppressFinalize(this);
			}
		}

		~Isc()
		{
			Dispose(false);
		}

		/// <summary>
		/// Вычисляет последнее значение.
		/// </summary>
		public void Calculate()
		{
			// After disposal, calculation does nothing.
			if (m_ptr==IntPtr.Zero)
				return;
			// The native object is sized to the spectrum when it is created, so a size change
			// forces a rebuild before the next calculation.
			if (m_width!=m_sp.SpectrumWidth || m_height!=m_sp.SpectrumHeight)
			{
				DisposeCIsc(m_ptr);
				m_width=m_sp.SpectrumWidth;
				m_height=m_sp.SpectrumHeight;
				//Y преобразуем радиусы кольца в пиксели.
				m_param.MaximumRadius=(Math.Min(m_width,m_height))/2;
				m_ptr=CreateCIsc(m_width,m_height,m_param.Param);
			}
			// The native call fills m_result, so its length must equal the sector count the native
			// object was built with. The constructor and the ParamX setter keep the two in step.
			CIscCalculate(m_ptr,m_sp.pSpectrum,m_result);
			// A row is written after each calculation, before the Calculated handlers run.
			if (m_rec!=null)
				m_rec.NewRow(LastSamplingTime,m_result);
			//Если подключены, вызывает обработчики события Calculated.
			if (Calculated!=null)
				Calculated(this,new System.EventArgs());
		}
		/// <summary>
		/// Возвращает или задаёт параметры ИПХ.
		/// </summary>
		public IscParamX ParamX
		{
			get {return m_param;}
			set
			{
				m_param=value;
				// The native object is rebuilt first, and then the result array is resized to the
				// new sector count.
				DisposeCIsc(m_ptr);
				m_ptr=CreateCIsc(m_sp.SpectrumWidth,m_sp.SpectrumHeight,m_param.Param);
				m_result=new float[m_param.N];
			}
		}
		/// <summary>
		/// Возвращает область в кадре, по которой производится выборка данных.
		/// </summary>
		/// <returns></returns>
		public Selector GetSelector()
		{
			return m_selector;
		}
		/// <summary>
		/// Вызывает код освобождения объекта.
		/// </summary>
		public void DisposeModel()
		{
			Dispose();
		}
		/// <summary>
		/// Возвращает шапку файла вывода.
		/// </summary>
		/// <param name="nfi">Формат чисел.</param>
		private string FileHeader(NumberFormatInfo nfi)
		{
			string s="# Интегральная пространственная характеристика\n";
			double pixelLength=AppSettings.PixelLength;
			string pixelUnits=AppSettings.PixelUnits;
			double selwidth=m_selector.SelectedRectangle.Width*pixelLength;
			double selheight=m_selector.SelectedRectangle.Height*pixelLength;
			string sel=selwidth.ToString(nfi)+pixelUnits+" x "+selheight.ToString(nfi)+pixelUnits;
			s+="# Размер маркера = "+sel+"\n";
			s+="# Количество секторов = "+m_param.N.ToString(nfi)+"\n";
			s+="# Радиус первого кольца = "+m_param.Radius1P.ToString(nfi)+"%\n";
			s+="# Радиус последнего кольца = "+m_param.Radius2P.ToString(nfi)+"%";
			return s;
		}
		/// <summary>
		/// Сохраняет последний результат в файл.
		/// </summary>
		public void SaveResult()
		{
			string dirname="ИПХ";
			if (!Directory.Exists(dirname))
				Directory.CreateDirectory(dirname);
			// The name has one-second resolution and append is off, so two saves in the same
			// second write the same file. The directory is relative to the current working
			// directory.
			StreamWriter wr=new StreamWriter(dirname+"\\ИПХ "+DateTime.Now.ToString("yyyyMMdd-HHmmss")+".txt", false, Encoding.Default);
			NumberFormatInfo nfi=new NumberFormatInfo();
			// A fixed decimal point keeps the files independent of the system locale.
			nfi.NumberDecimalSeparator=".";
			wr.WriteLine(FileHeader(nfi));
			wr.WriteLine("# Количество каналов");
			wr.WriteLine(1);
			wr.WriteLine("# Количество точек");
			wr.WriteLine(m_result.Length.ToString());
			wr.WriteLine("# Частота дискретизации (1/градус)");
			// This is samples per degree; N=36 gives 0.1.
			wr.WriteLine(Math.Round((double)m_param.N/360,2).ToString(nfi));
			string date=DateTime.Now.ToString("dd-MM-yyyy");
			wr.WriteLine("# Дата начала записи ("+date+")");
			wr.WriteLine(date);
			string time=DateTime.Now.ToString("HH:mm:ss");
			wr.WriteLine("# Время начала записи ("+time+")");
			wr.WriteLine(time);
			wr.WriteLine("# Названия каналов");
			wr.WriteLine("ИПХ");
			wr.WriteLine("# Значения");
			for(int i=0;i<m_result.Length;i++)
				wr.WriteLine(Math.Round(m_result[i],2).ToString(nfi));
			wr.Close();
			wr.Dispose();
		}
		//Начинает запись.
		public void StartRecording()
		{
			NumberFormatInfo nfi=new NumberFormatInfo();
			nfi.NumberDecimalSeparator=".";
			// A running recording is closed before a new file is opened.
			if (m_rec!=null)
				m_rec.Close();
			string header=FileHeader(nfi);
			string names="";
			for (int i=0;i<m_param.Param.N;i++)
			{
				// The sector's direction in degrees, N=48 gives the columns 0;7.5;...;352.5;.
				double fi=Math.Round(360.0*i/m_param.Param.N,2);
				names+=fi.ToString(nfi)+";";
			}
			m_rec=new PoiTextFile("ИПХ","ИПХ",header,m_param.Param.N,names);
			if (RecordingStarted!=null)
				RecordingStarted(this,new EventArgs());
		}
		/// <summary>
		/// Останавливает запись.
		/// </summary>
		public void StopRecording()
		{
			if (m_rec==null)
				return;
			m_rec.Close();
			m_rec=null;
			if (RecordingStopped!=null)
				RecordingStopped(this,new EventArgs());
		}
		/// <summary>
		/// Возвращает последнее время выборки.
		/// </summary>
		public int LastSamplingTime
		{
			get
			{
				return GetParentModel().LastSamplingTime;
			}
		}
		public void StopActivity()
		{
			StopRecording();
		}
	} //Isc
	/// <summary>
	/// Параметры ИПХ, передаются в QAVISwin32 по значению: число секторов и радиусы кольца в пикселях спектра.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct IscParam
	{
		public int N, radius1, radius2;
	}
	/// <summary>
	/// Описывает параметры ИПХ с возможностью задавать радиусы колец в процентах.
	/// </summary>
	public struct IscParamX
	{
		private IscParam param;
		public bool preserveRatio;
		//Радиус первого кольца в процентах.
		private double radius1P;
		//Радиус второго кольца в процентах.
		private double radius2P;
		//Максимальный радиус.
		private double maxR;
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="param">Параметры ИПХ.</param>
		/// <param name="maxR">Максимальное расстояние</param>
		public IscParamX(IscParam param, int maxR)
		{
			this.param=param;
			// default(IscParamX) leaves preserveRatio false; only this constructor sets it.
			preserveRatio=true;
			this.maxR=maxR;
			// A maxR of 0 gives infinite or NaN percentages in double arithmetic, not an
			// exception.
			radius1P=(double)param.radius1/maxR*100;
			radius2P=(double)param.radius2/maxR*100;
		}
		/// <summary>
		/// Возвращает или задаёт количество секторов.
		/// </summary>
		public int N
		{
			get {return param.N;}
			set {param.N=value;}
		}
		/// <summary>
		/// Возвращает или задаёт радиус первого кольца в пикселях.
		/// </summary>
		public int Radius1
		{
			get {return param.radius1;}
			set
			{
				param.radius1=value;
				radius1P=param.radius1/maxR*100;
			}
		}
		/// <summary>
		/// Возвращает или задаёт радиус второго кольца в пикселях.
		/// </summary>
		public int Radius2
		{
			get {return param.radius2;}
			set
			{
				param.radius2=value;
				radius2P=param.radius2/maxR*100;
			}
		}
		/// <summary>
		/// Возвращает или задаёт максимальный радиус.
		/// При этом первый и второй радиусы пересчитываются либо с сохранением соотношеня, либо в пикселях.
		/// </summary>
		public int MaximumRadius
		{
			get {return (int)maxR;}
			set
			{
				maxR=value;
				if (preserveRatio)
				{
					param.radius1=(int)(radius1P/100*maxR);
					param.radius2=(int)(radius2P/100*maxR);
				}
				else
				{
					radius1P=param.radius1/maxR*100;
					radius2P=param.radius2/maxR*100;
				}
			}
		}
		/// <summary>
		/// Возвращает или задаёт радиус первого кольца в процентах от максимального.
		/// </summary>
		public int Radius1P
		{
			// Percentages are stored as double and truncated here, so 19.9 reads as 19.
			get {return (int)radius1P;}
			set
			{
				radius1P=value;
				param.radius1=(int)(radius1P/100*maxR);
			}
		}
		/// <summary>
		/// Возвращает или задаёт радиус второго кольца в процентах от максимального.
		/// </summary>
		public int Radius2P
		{
			get {return (int)radius2P;}
			set
			{
				radius2P=value;
				param.radius2=(int)(radius2P/100*maxR);
			}
		}
		/// <summary>
		/// Возвращает объект типа IscParam.
		/// </summary>
		public IscParam Param
		{
			get {return param;}
		}
	} //IscParamX
	/// <summary>
	/// Описывает окно отображения и поведения ИПХ.
	/// </summary>
	public class IscView : Form, IView
	{
		RectSelector m_selector;
		Isc m_isc;
		//Указатель на родителя.
		MainForm m_parent;
		//Врем рисования. Нужно, чтобы не мигало.
		Bitmap m_memoryBitmap;
		Graphics m_memoryGraphics;
		//Элементы управления. Декларированы здесь, а не в InitializeComponents() для возможности управления.
		private System.Windows.Forms.ToolStrip toolStrip1;
		private ToolStripButton tsbSpectrum;
		private ToolStripButton tsbIFC;
		private ToolStripButton tsbOptions;
		private Panel panelInfo;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.HelpProvider CNetHelpProvider;
		private InfoControl info;
		private ToolStripButton tsbSave;
		private ToolStripButton tsbRecord;
		bool m_onTimer;//Для обнуляния времени.
		int m_hiSector;//Сектор, подсвечиваемый мышью
		bool m_recording;//Идёт ли запись. Нужно для пересчитывания таблицы при изменении параметров.
		public void SetUpdateMode(bool onTimer)
		{
			m_onTimer=onTimer;
		}
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="isc">Указатель на ИПХ.</param>
		/// <param name="parent">Указатель на родителя.</param>
		public IscView(Isc isc, MainForm parent)
		{
			m_isc=isc;
			m_selector=(RectSelector)isc.GetSelector();
			m_parent=parent;
			InitializeComponent();
			InitBuffer();
			isc.Calculated+=new EventHandler(isc_Calculated);
			m_parent.m_mediator.ApplyChanges+=new ViewParamMediator.ApplyChangesEventHandler(m_mediator_ApplyChanges);
			//Присваиваем иконки и тултипы элементам управления.
			//InfoControl.
			info.DropDownButton.Visible=false;
			info.ToolTips[0]=Strings.StrIsc;
			info.ToolTips[1]=Strings.StrInfSpectrumDirection;
			//ToolStrip
			tsbIFC.Text=Strings.StrIfc;
			tsbOptions.Text=Strings.StrOptions;
			tsbRecord.Text=Strings.StrBeginRecording;
			tsbSave.Text=Strings.StrSaveResult;
			tsbSpectrum.Text=Strings.Str2dSpectrum;
		}
		void isc_Calculated(object sender, EventArgs e)
		{
			UpdateView();
		}
		~IscView()
		{
			m_memoryGraphics.Dispose();
			m_memoryBitmap.Dispose();
		}
		public Selector GetSelector()
		{
			return m_selector;
		}
		public IModel GetModel()
		{
			return m_isc;
		}
		/// <summary>
		/// Обновляет окно.
		/// </summary>
		public void UpdateView()
		{
			Point p=this.PointToClient(Cursor.Position);
			Rectangle rect=DrawingRectangle;
			m_memoryGraphics.FillRectangle(Brushes.White,rect);
			Point center=new Point(rect.Width/2+rect.Left,rect.Height/2+rect.Top);
			float[] result=m_isc.Result;
			float maxData=result[0];
			for(int i=1;i<m_isc.ParamX.N;i++)
				if (maxData<result[i])
					maxData=result[i];
			// A zero maximum would make the scale infinite, so only the cleared buffer is shown.
			if (maxData==0)
			{
				CreateGraphics().DrawImageUnscaled(m_memoryBitmap,new Point(0,0));
				return;
			}
			// Scales so that the largest value reaches half the shorter side minus a 10 px margin.
			// A 300x200 area with a maximum of 5 gives (100-10)/5 = 18 px per unit.
			double k=(Math.Min(rect.Width,rect.Height)*0.5-10)/maxData;
			// A NaN result makes k NaN, and then nothing is drawn to the screen.
			if (double.IsNaN(k))
				return;
			Point[] points=new Point[m_isc.ParamX.N+1];
			//Угловой размер сектора.
			double step=2*Math.PI/m_isc.ParamX.N;
			Pen pen=new Pen(Color.Black,1.3f);
			//Угол, под которым находится мышь.
			double mouseAngle=Math.Atan2(-p.Y+center.Y,p.X-center.X);
			// Brings the angle into [0, 2π) so it can be compared with the sector angles.
			if (mouseAngle<0)
				mouseAngle+=2*Math.PI;
			if (mouseAngle>2*Math.PI-step)
				mouseAngle-=2*Math.PI;
			double angle=0;
			Pen rayPen=Pens.Silver;
			Pen hiPen=new Pen(Color.Yellow,3);
			info.Clear();
			for(int i=0;i<m_isc.ParamX.N;i++)
			{
				double r=result[i]*k;
				points[i].X=center.X+(int)(Math.Cos(angle)*r);
				points[i].Y=center.Y-(int)(Math.Sin(angle)*r);
				m_memoryGraphics.DrawLine(rayPen,center,points[i]);
				// A sector is highlighted when the cursor is within half a sector of its ray,
				// inside the plot, and the info panel is shown.
				if (panelInfo.Visible && rect.Contains(p) && Math.Abs(mouseAngle-angle)<step/2)
				{
					SetInfo(i,result[i]);
					m_memoryGraphics.DrawLine(hiPen,center,points[i]);
					m_hiSector=i;
				}
				angle+=step;
			}
			// Repeating the first point closes the outline, which is why the array has N+1 points.
			points[m_isc.ParamX.N]=points[0];
			m_memoryGraphics.DrawLines(pen,points);
			pen.Dispose();
			hiPen.Dispose();
			Graphics g=CreateGraphics();
			g.DrawImageUnscaled(m_memoryBitmap,new Point(0,0));
			g.Dispose();
		}
		private void IscView_Paint(object sender, PaintEventArgs e)
		{
			// In timer mode, repainting is left to the timed updates.
			if (!m_onTimer)
				UpdateView();
		}
		private void m_mediator_ApplyChanges(object sender, object receiver, object param)
		{
			// Changes are broadcast to every view, and only the addressed one reacts.
			if (!receiver.Equals(this))
				return;
			IscParamForm form=(IscParamForm)param;
			panelInfo.Visible=form.ShowInfo;
			// IscParamX is a struct, so Equals compares its fields. Unchanged parameters skip
			// rebuilding the native object.
			if (form.ParamX.Equals(m_isc.ParamX))
				return;
			m_isc.ParamX=form.ParamX;
			//При записи перезапускаем её, чтобы обновить таблицу.
			if (m_recording)
			{
				// Restarting rewrites the file header and the column list for the new sector
				// count.
				StopRecording();
				StartRecording();
			}
			if (IscParamChanged!=null)
				IscParamChanged(this,new EventArgs());
			// In timer mode, the next tick does the recalculation.
			if (!m_onTimer)
				m_isc.Calculate();
		}
		/// <summary>
		/// Событие изменения параметров ИПХ.
		/// </summary>
		public event EventHandler IscParamChanged;
		private void tsbSpectrum_Click(object sender, EventArgs e)
		{
			m_parent.OpenSpectrum2dView(m_isc.Spectrum2d);
		}
		private void tsbIFC_Click(object sender, EventArgs e)
		{
			m_parent.OpenIfcView(m_isc.Spectrum2d);
		}
		//Пересоздаёт буфер рисования по размеру окна.
		private void InitBuffer()
		{
			if (m_memoryBitmap!=null)
				m_memoryBitmap.Dispose();
			if (m_memoryGraphics!=null)
				m_memoryGraphics.Dispose();
			// The buffer covers the whole window and is rebuilt on every resize.
			m_memoryBitmap=new Bitmap(this.Width,this.Height);
			m_memoryGraphics=Graphics.FromImage(m_memoryBitmap);
		}
		private void IscView_Resize(object sender, EventArgs e)
		{
			InitBuffer();
		}
		//Выводит значение и направление сектора в информационную панель.
		private void SetInfo(int index, double data)
		{
			info[0]=Strings.StrIsc+"="+Convert.ToString(Math.Round(data,2));
			// The same angle as the recording columns, so the panel and the file agree.
			double fi=Math.Round(360.0*index/m_isc.ParamX.N,2);
			info[1]="Fi="+Convert.ToString(fi);
		}
		//Область окна, в которой производится рисование.
		private Rectangle DrawingRectangle
		{
			get
			{
				Rectangle rect=this.ClientRectangle;
				// The plot area excludes the tool strip above it and the info panel below it when
				// the panel is shown.
				rect.Y+=toolStrip1.Height;
				rect.Height-=toolStrip1.Height;
				if (panelInfo.Visible)
					rect.Height-=panelInfo.Height;
				return rect;
			}
		}
		private void IscView_MouseLeave(object sender, EventArgs e)
		{
			info.Clear();
		}
		private void IscView_MouseMove(object sender, MouseEventArgs e)
		{
			if (!panelInfo.Visible)
				return;
			if (!DrawingRectangle.Contains(e.Location))
			{
				info.Clear();
				return;
			}
			// In timer mode, the highlight follows on the next tick.
			if (m_onTimer)
				return;
			Rectangle rect=DrawingRectangle;
			Point center=new Point(rect.Width/2+rect.Left,rect.Height/2+rect.Top);
			double step=2*Math.PI/m_isc.ParamX.N;
			double mouseAngle=Math.Atan2(-e.Location.Y+center.Y,e.Location.X-center.X);
			if (mouseAngle<0)
				mouseAngle+=2*Math.PI;
			if (mouseAngle>2*Math.PI-step)
				mouseAngle-=2*Math.PI;
			//Перерисовываем, только если мышь перешла в другой сектор.
			if ((int)(mouseAngle/step+0.5)!=m_hiSector)
				UpdateView();
		}
		private void tsbOptions_Click(object sender, EventArgs e)
		{
			m_parent.m_mediator.Open(this,new object[]{m_isc.ParamX,panelInfo.Visible});
		}
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (msg.Msg==Win32.WM_KEYDOWN || msg.Msg==Win32.WM_SYSKEYDOWN)
			{
				// Ctrl+S saves, and the key is still passed on to the base handler.
				if (keyData==(Keys.Control|Keys.S))
					m_isc.SaveResult();
			}
			return base.ProcessCmdKey(ref msg,keyData);
		}
		private void tsbSave_Click(object sender, EventArgs e)
		{
			m_isc.SaveResult();
		}
		private void StartRecording()
		{
			m_recording=true;
			tsbRecord.Image=Resource1.Image25;
			tsbRecord.Text=Strings.StrStopRecording;
			m_isc.StartRecording();
		}
		private void StopRecording()
		{
			m_recording=false;
			tsbRecord.Image=Resource1.Image24;
			tsbRecord.Text=Strings.StrBeginRecording;
			m_isc.StopRecording();
		}
		private void tsbRecord_Click(object sender, EventArgs e)
		{
			if (m_recording)
				StopRecording();
			else
				StartRecording();
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components!=null)
				components.Dispose();
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources=new System.ComponentModel.ComponentResourceManager(typeof(IscView));
			this.toolStrip1=new System.Windows.Forms.ToolStrip();
			this.tsbSpectrum=new System.Windows.Forms.ToolStripButton();
			this.tsbIFC=new System.Windows.Forms.ToolStripButton();
			this.tsbOptions=new System.Windows.Forms.ToolStripButton();
			this.tsbSave=new System.Windows.Forms.ToolStripButton();
			this.tsbRecord=new System.Windows.Forms.ToolStripButton();
			this.panelInfo=new System.Windows.Forms.Panel();
			this.info=new InfoControl();
			this.CNetHelpProvider=new System.Windows.Forms.HelpProvider();
			this.toolStrip1.SuspendLayout();
			this.panelInfo.SuspendLayout();
			this.SuspendLayout();
			//
			// toolStrip1
			//
			this.CNetHelpProvider.SetHelpKeyword(this.toolStrip1,resources.GetString("toolStrip1.HelpKeyword"));
			this.CNetHelpProvider.SetHelpNavigator(this.toolStrip1,(System.Windows.Forms.HelpNavigator)resources.GetObject("toolStrip1.HelpNavigator"));
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.tsbSpectrum,
				this.tsbIFC,
				this.tsbOptions,
				this.tsbSave,
				this.tsbRecord});
			resources.ApplyResources(this.toolStrip1,"toolStrip1");
			this.toolStrip1.Name="toolStrip1";
			this.CNetHelpProvider.SetShowHelp(this.toolStrip1,(bool)resources.GetObject("toolStrip1.ShowHelp"));
			//
			// tsbSpectrum
			//
			this.tsbSpectrum.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSpectrum.Image=Resource1.Image1;
			resources.ApplyResources(this.tsbSpectrum,"tsbSpectrum");
			this.tsbSpectrum.Name="tsbSpectrum";
			this.tsbSpectrum.Click+=new System.EventHandler(this.tsbSpectrum_Click);
			//
			// tsbIFC
			//
			this.tsbIFC.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbIFC.Image=Resource1.Image2;
			resources.ApplyResources(this.tsbIFC,"tsbIFC");
			this.tsbIFC.Name="tsbIFC";
			this.tsbIFC.Click+=new System.EventHandler(this.tsbIFC_Click);
			//
			// tsbOptions
			//
			this.tsbOptions.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbOptions.Image=Resource1.Image4;
			resources.ApplyResources(this.tsbOptions,"tsbOptions");
			this.tsbOptions.Name="tsbOptions";
			this.tsbOptions.Click+=new System.EventHandler(this.tsbOptions_Click);
			//
			// tsbSave
			//
			this.tsbSave.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSave.Image=Resource1.Image26;
			resources.ApplyResources(this.tsbSave,"tsbSave");
			this.tsbSave.Name="tsbSave";
			this.tsbSave.Click+=new System.EventHandler(this.tsbSave_Click);
			//
			// tsbRecord
			//
			this.tsbRecord.DisplayStyle=System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbRecord.Image=Resource1.Image24;
			resources.ApplyResources(this.tsbRecord,"tsbRecord");
			this.tsbRecord.Name="tsbRecord";
			this.tsbRecord.Click+=new System.EventHandler(this.tsbRecord_Click);
			//
			// panelInfo
			//
			this.panelInfo.BackColor=System.Drawing.SystemColors.Control;
			this.panelInfo.Controls.Add(this.info);
			resources.ApplyResources(this.panelInfo,"panelInfo");
			this.CNetHelpProvider.SetHelpKeyword(this.panelInfo,resources.GetString("panelInfo.HelpKeyword"));
			this.CNetHelpProvider.SetHelpNavigator(this.panelInfo,(System.Windows.Forms.HelpNavigator)resources.GetObject("panelInfo.HelpNavigator"));
			this.panelInfo.Name="panelInfo";
			this.CNetHelpProvider.SetShowHelp(this.panelInfo,(bool)resources.GetObject("panelInfo.ShowHelp"));
			//
			// info
			//
			resources.ApplyResources(this.info,"info");
			this.info.Name="info";
			this.CNetHelpProvider.SetShowHelp(this.info,(bool)resources.GetObject("info.ShowHelp"));
			//
			// CNetHelpProvider
			//
			resources.ApplyResources(this.CNetHelpProvider,"CNetHelpProvider");
			//
			// IscView
			//
			resources.ApplyResources(this,"$this");
			this.AutoScaleMode=System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor=System.Drawing.Color.White;
			this.Controls.Add(this.panelInfo);
			this.Controls.Add(this.toolStrip1);
			this.FormBorderStyle=System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.CNetHelpProvider.SetHelpKeyword(this,resources.GetString("$this.HelpKeyword"));
			this.CNetHelpProvider.SetHelpNavigator(this,(System.Windows.Forms.HelpNavigator)resources.GetObject("$this.HelpNavigator"));
			this.MaximizeBox=false;
			this.MinimizeBox=false;
			this.Name="IscView";
			this.CNetHelpProvider.SetShowHelp(this,(bool)resources.GetObject("$this.ShowHelp"));
			this.ShowInTaskbar=false;
			this.TopMost=true;
			this.Paint+=new System.Windows.Forms.PaintEventHandler(this.IscView_Paint);
			this.MouseLeave+=new System.EventHandler(this.IscView_MouseLeave);
			this.MouseMove+=new System.Windows.Forms.MouseEventHandler(this.IscView_MouseMove);
			this.Resize+=new System.EventHandler(this.IscView_Resize);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.panelInfo.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	} //IscView
}
