/*
 * Acts as the toolbar window that creates measurement models and their views and drives their
 * recalculation. Each toolbar handler builds a selector and a model, adds the model to
 * m_modelList, and opens a view through AddView, which places the view, wires its events and adds
 * it to m_viewList. Models with no parent model are recalculated on each m_timer tick in timer
 * mode (m_onTimer true), or on selector drag or reshape in manual mode. Closing a view lowers its
 * selector's reference count and calls CloseModel, which disposes models up the parent chain once
 * nothing depends on them. Options accepted in the ViewParamMediator dialog come back through
 * m_mediator_ApplyChanges, which updates AppSettings and the native palette and saves the
 * settings.
 */
using System.Diagnostics;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace QAVIS
{
    /// <remarks>
    /// Главная форма сканера, родительская форма для всех окон всех представлений хранит в себе колекции объектов, 
    /// служит для инициализации ядра сканера
    /// </remarks>
	public partial class MainForm : Form
	{
		public delegate void FrequencyChangedEventHandler(object sender, Double previousFrequency);

		/// <summary>
		/// Raised from m_mediator_ApplyChanges after the timer interval has been changed. The
		/// Double passed is the actualInterval measured for the previously selected frequency
		/// entry.
		/// </summary>
		public event FrequencyChangedEventHandler FrequencyChanged;

        /// <summary>
        /// Коллекция объектов, которые производят рассчет спектра
        /// </summary>
        private ArrayList m_modelList;

        /// <summary>
        /// Коллекция открытых окон представлений
        /// </summary>
        private ArrayList m_viewList;

		/// <summary>
		/// Defaults for new SourcePlotter ranges and LineSelector widths. DefaultParamChanged
		/// updates them, so later views start from the values the user last set.
		/// </summary>
		private float m_defGraphMax;
		private float m_defGraphMin;
		private int m_defSectionWidth;
		/// <summary>
		/// True means views are refreshed by m_timer ticks. False means manual mode: models are
		/// calculated when a view opens and when a selector is dragged or reshaped.
		/// </summary>
		private	bool m_onTimer;
		/// <summary>
		/// Shared options dialog. Its ApplyChanges event carries a receiver, and this form acts
		/// only when the receiver is itself.
		/// </summary>
		public ViewParamMediator m_mediator;
		/// <summary>
		/// Neither field is read in this class; m_timerTicks is only reset to zero when the
		/// frequency changes.
		/// </summary>
		private int m_systemTicks;
		private int m_timerTicks;
		
		public Filter[] m_filters;
		
		/// <summary>
		/// Passed to the native side through SetSourceType and copied into every Spectrum1d on
		/// refresh. It changes only in the NoPalette branch of m_mediator_ApplyChanges.
		/// </summary>
		public int m_sourceType;

        /// <summary>
        /// Количество моделей, ведущих запись
        /// </summary>
        private int recordingModels;

        /// <summary>
        /// Ёмкость буфера отметок времени
        /// </summary>
        private const int m_timeStampBufferCapacity = 100;
        /// <summary>
        /// Holds Environment.TickCount stamps of recent ticks, at most m_timeStampBufferCapacity of
        /// them, so m_timer_Tick can measure the real tick interval.
        /// </summary>
        protected Queue<int> m_timeStampBuffer;

        #region WINAPI dlls import

        /// <summary>
        /// Native functions exported by QAVISwin32.dll. The managed signatures must match the
        /// native ones, because a mismatch corrupts the call rather than failing cleanly.
        /// </summary>
        [DllImport("QAVISwin32.dll")]
        private static extern void SetSourceType(int sourceType);

        [DllImport("QAVISwin32.dll")]
        private static extern bool SetSourcePalette(string fileName, float minValue, float maxValue, float defaultValue, int minPaletteI, int maxPaletteI);

        [DllImport("QAVISwin32.dll")]
        private static extern void LoadScreenColorTable(RECT initialRect, float minValue, float maxValue, float defaultValue, bool exactBorders);

        [DllImport("QAVISwin32.dll")]
        private static extern void SetExcludeSelectors(bool value);
        
        #endregion

        #region Дефаултный конструктор и дестркутор

        public MainForm()
		{
			m_modelList = new ArrayList();
            m_viewList = new ArrayList();
        
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Set after InitializeComponent, because ApplyResources there would overwrite the
			// button text.
			tsbTimebase.Text = global::QAVIS.Strings.StrTimebase;
			
			Size monSz = SystemInformation.PrimaryMonitorSize;
			// Places the toolbar at the right edge of the primary monitor, 100 pixels from the
			// top. DefaultLocation later uses this position to decide where views go.
			this.DesktopLocation = new Point(monSz.Width - this.Width, 100);
			
			m_defGraphMax = 255f;
			m_defGraphMin = 0f;
			m_defSectionWidth = 9;

			// The same three handlers are attached to every view in AddView, so the capture and
			// click-through behaviour works on all windows.
			Activated += new System.EventHandler(this.AnyForm_Activated);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.AnyForm_MouseUp);
            this.Deactivate += new System.EventHandler(this.AnyForm_Deactivate);

            m_onTimer = true;
			
			// The timer is only configured here. It is first enabled when a toolbar handler opens
			// a view in timer mode.
			m_timer.Interval = AppSettings.CurrentFrequency.interval;
			m_mediator = new ViewParamMediator();
			m_mediator.ApplyChanges += new ViewParamMediator.ApplyChangesEventHandler(m_mediator_ApplyChanges);
			
			// The elements are written field by field, which relies on Filter being a value type,
			// so each slot already exists with default fields. Index 0 means no filtering, and the
			// low-pass and high-pass entries set only cutoff1 or only cutoff2.
			m_filters = new Filter[4];
			m_filters[0].type = FilterType.None;
			m_filters[0].name = " ";
			m_filters[1].type = FilterType.Lowpass;
			m_filters[1].order = 1;
			m_filters[1].cutoff1 = 0.125;
			m_filters[1].name = "LP";
			m_filters[2].type = FilterType.Bandpass;
			m_filters[2].order = 1;
			m_filters[2].cutoff1 = 0.125;
			m_filters[2].cutoff2 = 0.425;
			m_filters[2].name = "BP";
			m_filters[3].type = FilterType.Highpass;
			m_filters[3].order = 1;
			m_filters[3].cutoff2 = 0.5;
			m_filters[3].name = "HP";
			
			m_sourceType = SourceTypes.Intensity; // no selected processing
			
            m_timeStampBuffer = new Queue<int>(m_timeStampBufferCapacity);

			// The palette file is loaded at startup only for the FilePalette option. If loading
			// fails, a message is shown and startup continues.
			if (AppSettings.paletteOption == PaletteOptions.FilePalette)
			{
				if (!SetSourcePalette(AppSettings.paletteFileName
					                  , AppSettings.minValue, AppSettings.maxValue, 0f, AppSettings.minPaletteInd, AppSettings.maxPaletteInd))
				{
					MessageBox.Show("Палитра не может быть загружена");
				}
			}
			
			// Brings the native selector-exclusion flag in line with the marker settings loaded
			// from AppSettings.
			ExcludeSelectors();
		}

        /// <summary>
        /// Вызов метода Calculate для каждой модели в контейнере, кроме Ifc и Isc, каждый раз по таймауту
        /// </summary>
        /// <param name="sender">Тот, кто предоставляет событие</param>
        /// <param name="e">Содержит Timeout</param>
        private void m_multTimer_Tick(object sender, EventArgs e)
		{
			// Skips Ifc and Isc by exact type, whereas m_timer_Tick skips every model that has a
			// parent. A subclass of either type would still be calculated here.
			try
			{
				foreach (IModel s in m_modelList)
				{
					// не вызываем расчет для зависимых объектов, и не для тех, у кого видимая область командует
					if ((s.GetType() != typeof(Ifc)) && (s.GetType() != typeof(Isc)))
					{
						s.Calculate();
					}
				}
			}
			catch (MemoryException err)
			{
				// The timer is stopped before the modal message box, because its ticks keep
				// arriving while the box pumps messages and would try the failing calculation
				// again.
				m_timer.Enabled = false;
				MessageBox.Show(err.Message);
				Close();
			}
			
		}

        #endregion

        #region Procedures to support hourglass cursor while i'm dragging the form

        /// <summary>
        /// Hides 'hourglass' cursor if i lost focus while dragging the form
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnyForm_Deactivate(object sender, EventArgs e)
		{
			((Form)sender).Tag = "No hourglass shaped cursor";
		}

        /// <summary>
        /// Hides 'hourglass' cursor when user releases the mouse button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnyForm_MouseUp(object sender, MouseEventArgs e)
		{
			// Acts only while the form holds the mouse capture taken in AnyForm_Activated, so
			// ordinary mouse-ups are ignored. Releasing the capture first keeps it from being
			// stuck on the form after an early return.
			Form f = (Form)sender;

			if (!f.Capture)
				return;
			f.Capture = false;
			
			if (e.Button != MouseButtons.Left)
			{
				return;
			}

            // Only direct children are searched. Windows without a toolStrip1 child return an
            // empty array and stop here.
            Control[] configPanels = f.Controls.Find("toolStrip1", false);

            if (configPanels.Length == 0)
            {
                return;
            }
				
			foreach (ToolStripItem item in ((ToolStrip)configPanels[0]).Items)
			{
				if (item.GetType() == typeof(ToolStripButton))
				{
					// The cursor is converted to this form's client coordinates before it is
					// tested against each button's bounds. At most one button is clicked.
					if (item.Bounds.Contains(f.PointToClient(Cursor.Position)))
					{
						item.PerformClick();
						return;
					}
				}
			}
		}

        /// <summary>
        /// Sets 'hourglass' cursor whez i restore the window if cursor is below the caption's strap
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AnyForm_Activated(object sender, EventArgs e)
		{
			// A non-null Tag means the form has been deactivated at least once, since
			// AnyForm_Deactivate sets it and nothing clears it. Capture is taken only when the
			// cursor is over the form, so the following mouse-up can click a toolbar button.
			Form f  = (Form)sender;
			if (f.Tag == null)
			{
				return;
			}
			if (!f.Bounds.Contains(Cursor.Position))
				return;
			f.Capture = true;
		}

        #endregion

        #region Procedures to manage open views and models

        /// <summary>
        /// Обработка закрытия окна представления
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ViewClosing(Object sender, FormClosingEventArgs e)
		{
			// The selector reference comes from the view, so it is released here and not in
			// CloseModel. When the last view closes, the timer stops even if models remain in
			// m_modelList.
			IView v = (IView)sender;
			IModel m = v.GetModel();
			Selector s = v.GetSelector();
			if (s != null)
			{
				s.RefCountDec();
			}
			m_viewList.Remove(sender);
			CloseModel(m);
			if (m_viewList.Count == 0)
			{
				m_timer.Enabled = false;
			}
			m_mediator.Close((Form)v);
		}

		/// <summary>
		/// Reuses an open view for the model if there is one. Otherwise it sets the plot mode back
		/// to Spectrum, because CloseModel switches it to None when a spectrum view closes while
		/// dependents keep the model alive.
		/// </summary>
		public void OpenSpectrum2dView(Spectrum2d sp)
		{
			IView oldV = FindView(sp);
			if (oldV != null)
			{
				((Form)oldV).Activate();
				return;
			}
			sp.m_plotMode = Spectrum2d.PlotMode.Spectrum;
			SpectrumView v = new SpectrumView(sp, this);
			AddView(v);
			sp.GetSelector().RefCountInc();
		}

		/// <summary>
		/// Starts directly below the toolbar when a view placed at the top-right corner would cover
		/// it, otherwise at the top-right corner of the monitor. It then scans candidate cells
		/// column by column leftward, one view width at a time, and top to bottom, one view height
		/// at a time. Each cell's penalty is the sum of its overlap areas with open views, and a
		/// cell that would fully cover an open view is never chosen. Example: monitor 1920 wide,
		/// new view 400x300, one open view at (1520,0,400,300). Cell (1520,0) covers it and is
		/// rejected, while (1520,300) has penalty 0 and is returned.
		/// </summary>
		private Point DefaultLocation(Size viewSize)
		{
			Size monSz = SystemInformation.PrimaryMonitorSize;
			int y;
			int x;
			if (Right > monSz.Width - viewSize.Width && Top < viewSize.Height)
			{
				y = Bottom;
				x = Left;
			}
			else
			{
				y = 0;
				x = monSz.Width - viewSize.Width;
			}
			int xBest = x;
			int yBest = y;
			// If every cell overlaps something, the cell with the smallest penalty wins. If x
			// starts at zero or below, no cell is scanned and the starting point is returned.
			int penaltyBest = int.MaxValue;
			while (x > 0)
			{
				while (y < monSz.Height - viewSize.Height)
				{
					bool vertIn = false;
					bool horIn = false;
					int penalty = 0;
					foreach (Form cv in  m_viewList)
					{
						int intersectWidth = 0;
						int intersectHeight = 0;
						if ((cv.Left >= x) && (cv.Right <= x + viewSize.Width))
						{
							intersectWidth = cv.Width;
							horIn = true;
						}
						else if ((cv.Left >= x) && (cv.Left < x + viewSize.Width))
						{
							intersectWidth = x + viewSize.Width - cv.Left;
						}
						else if ((cv.Right > x) && (cv.Right <= x + viewSize.Width))
						{
							intersectWidth = cv.Right - x;
						}
						if ((cv.Top >= y) && (cv.Bottom <= y + viewSize.Height))
						{
							vertIn = true;
							if (horIn)
								break;
							intersectHeight = cv.Height;
						}
						else if ((cv.Top >= y) && (cv.Top < y + viewSize.Height))
						{
							intersectHeight = y + viewSize.Height - cv.Top;
						}
						else if ((cv.Bottom > y) && (cv.Bottom <= y + viewSize.Height))
						{
							intersectHeight = cv.Bottom - y;
						}
						vertIn = false;
						horIn = false;
						penalty += (intersectWidth * intersectHeight);
					}
					if (!(vertIn && horIn))
					{
						if (penalty == 0)
						{
							return new Point(x, y);
						}
						else if (penalty < penaltyBest)
						{
							xBest = x;
							yBest = y;
							penaltyBest = penalty;
						}
					}
					y += viewSize.Height;
				}
				// Only the first column can start below the toolbar; every later column starts at
				// the top of the screen.
				y = 0;
				x -= viewSize.Width;
			}
			return new Point(xBest, yBest);
		}

		private void AddView(IView view)
		{
			Form v = (Form)view;
			Point defLoc = DefaultLocation(v.Size);
			v.SetDesktopLocation(defLoc.X, defLoc.Y);
			// The update mode is set before Show, so the view comes up already in timer or manual
			// mode.
			view.SetUpdateMode(m_onTimer);
			v.Show();
			v.FormClosing += new FormClosingEventHandler(ViewClosing);
			v.Activated += new System.EventHandler(this.AnyForm_Activated);
			v.Deactivate += new System.EventHandler(this.AnyForm_Deactivate);
			v.MouseUp += new System.Windows.Forms.MouseEventHandler(this.AnyForm_MouseUp);
			m_viewList.Add(view);
			// In manual mode no tick will come to draw the new view, so it is updated once here.
			if (!m_onTimer)
			{
				view.UpdateView();
			}
		}

		/// <summary>
		/// Matches an open view through the model's current scaleogram. Each new scaleogram adds a
		/// reference to its selector, which ViewClosing releases later. The cast below expects sp
		/// to be exactly Spectrum0d or else a Spectrum1d; in manual mode the source is calculated
		/// so the scaleogram has data to show.
		/// </summary>
		public void OpenScaleogramView(Generic1d sp)
		{
			IView oldV = FindView(sp.GetScaleogram());
			if (oldV != null)
			{
				((Form)oldV).Activate();
				return;
			}
			Scaleogram s = sp.NewScaleogram();
			s.GetSelector().RefCountInc();
			m_modelList.Add(s);
			if (!m_onTimer)
			{
				if (sp.GetType() == typeof(Spectrum0d))
				{
					((Spectrum0d)sp).Calculate();
				}
				else
				{
					((Spectrum1d)sp).Calculate();
				}
			}
			ScaleogramView v = new ScaleogramView(s, this);
			AddView(v);
		}

		/// <summary>
		/// Both the model and the exact view type are compared, so only an open SectionView of this
		/// model is reused and views of other types are ignored.
		/// </summary>
		public void OpenSectionView(Spectrum1d sp)
		{
			// is open?
			foreach (IView v in m_viewList)
			{
				if (v.GetModel().Equals(sp) && v.GetType() == typeof(SectionView))
				{
					((Form)v).Activate();
					return;
				}
			}
			// increment selector reference counter to prevent it from closing when
			// at least one of his descendants is Open
			sp.GetSelector().RefCountInc();
			
			// Starts from the current default range. MinMaxChanged sends the user's changes back
			// into m_defGraphMin and m_defGraphMax.
			SourcePlotter graph = new SourcePlotter(m_defGraphMin, m_defGraphMax);
			graph.MinMaxChanged += new DefaultsChangedEventHandler(DefaultParamChanged);
			SectionView sv = new SectionView(sp, graph, this);
			AddView(sv);
		}

		public void OpenPointView(Spectrum0d sp)
		{
			foreach (IView v in m_viewList)
			{
				if (v.GetModel().Equals(sp) && v.GetType() == typeof(PointView))
				{
					((Form)v).Activate();
					return;
				}
			}
			sp.GetSelector().RefCountInc();
			
			SourcePlotter graph = new SourcePlotter(m_defGraphMin, m_defGraphMax);
			graph.MinMaxChanged += new DefaultsChangedEventHandler(DefaultParamChanged);
			PointView pv = new PointView(sp, graph, this);
			AddView(pv);
		}

		/// <summary>
		/// Returns the already open IfcView if there is one. Otherwise the new Ifc takes a
		/// reference on the parent's rectangle selector and is registered for recording events. In
		/// manual mode the parent Spectrum2d is calculated, since the Ifc is not calculated on its
		/// own.
		/// </summary>
		public IfcView OpenIfcView(Spectrum2d sp)
		{
			IView oldV = FindView(sp.GetIfc());
			if (oldV != null)
			{
				((Form)oldV).Activate();
			    return (IfcView)oldV;
			}
			((RectSelector)sp.GetSelector()).RefCountInc();
			Ifc m = sp.NewIfc();
            NewRecordableModel(m);
			m_modelList.Add(m);
			IfcView v = new IfcView(m, this);
			AddView(v);
			if (!m_onTimer)
			{
				sp.Calculate();
			}
		    return v;
		}

		/// <summary>
		/// Each model is counted in recordingModels from the start of its recording to its stop, so
		/// start and stop events must come in pairs.
		/// </summary>
		public void NewRecordableModel(IModel model)
		{
            model.RecordingStarted += Model_RecordingStarted;
            model.RecordingStopped += Model_RecordingStopped;
		}

		#region Dependencies events processing

		private void Model_RecordingStopped(object sender, EventArgs e)
		{
			// The minimize button comes back once no model is recording. Minimizing calls
			// StopActivity on every model in MainForm_SizeChanged, so it stays off during
			// recording.
			recordingModels--;
			if (recordingModels == 0)
			{
				MinimizeBox = true;
			}
		}

		private void Model_RecordingStarted(object sender, EventArgs e)
		{
			recordingModels++;
			if (recordingModels > 0)
			{
				MinimizeBox = false;
			}
		}

		#endregion

		public IscView OpenIscView(Spectrum2d sp)
		{
			IView oldV = FindView(sp.GetIsc());
			if (oldV != null)
			{
				((Form)oldV).Activate();
				return (IscView)oldV;
			}
			((RectSelector)sp.GetSelector()).RefCountInc();
			Isc m = sp.NewIsc();
            NewRecordableModel(m);
			m_modelList.Add(m);
			IscView v = new IscView(m, this);
			AddView(v);
			if (!m_onTimer)
			{
				sp.Calculate();
			}
		    return v;
		}

		/// <summary>
		/// Returns the first view whose model equals the argument, or null for a null model or when
		/// none matches.
		/// </summary>
		public IView FindView(IModel model)
		{
			if (model == null)
			{
				return null;
			}
			foreach (IView v in m_viewList)
			{
				if (v.GetModel().Equals(model))
				{
					return v;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns false as soon as any model in m_modelList names this model as its parent.
		/// </summary>
		private bool NoDependencies(IModel model)
		{
			foreach (IModel m in m_modelList)
			{
				if ((m.GetParentModel() != null) && m.GetParentModel().Equals(model))
					 return false;
			}
			return true;
		}

		/// <summary>
		/// If nothing depends on the model, it is removed and disposed, and its parent is closed
		/// the same way when no view shows the parent. Example: closing the only IfcView of a
		/// Spectrum2d that has no SpectrumView removes the Ifc, then closes and disposes the
		/// Spectrum2d. If dependents remain, the model stays alive and only its own output is
		/// switched off, and only exact types are matched.
		/// </summary>
		private void CloseModel(IModel model)
		{
			if (NoDependencies(model))
			{
				m_modelList.Remove(model);
				if ((model.GetParentModel() != null) && (FindView(model.GetParentModel()) == null))
				{
					CloseModel(model.GetParentModel());
				}
				
				if (model.GetType() == typeof(Scaleogram))
				{
					((Scaleogram)model).Source.CloseScaleogram();
				}
				model.DisposeModel();
				return;
			}
			if (model.GetType() == typeof(Spectrum2d))
			{
				((Spectrum2d)model).m_plotMode = Spectrum2d.PlotMode.None;
			}
			if (model.GetType() == typeof(Spectrum1d))
			{
				((Spectrum1d)model).m_getSource = true;
			}
			if (model.GetType() == typeof(Spectrum0d))
			{
				((Spectrum0d)model).m_getSource = true;
			}
		}

		/// <summary>
		/// The model takes one reference on its new selector. Callers that open a dependent view,
		/// which adds a reference of its own, release this one afterwards.
		/// </summary>
		private Spectrum2d NewSpectrum2dModel()
		{
			RectSelector sel = new RectSelector();
			sel.RefCountInc();
			sel.Show();
			sel.SelectorDrag += new EventHandler(SelectorDragReshape);
			sel.SelectorReshape += new EventHandler(SelectorDragReshape);
			Spectrum2d sp = new Spectrum2d(sel);
			m_modelList.Add(sp);
			return sp;
		}

        /// <summary>
        /// Рассчитывает спектр или автокорреляцию, если пользователь перемещает или изменяет размер объекта, который ограничивает поиск спектра или автокорреляции
        /// </summary>
        /// <param name="sender">Тот, кто запустил события</param>
        /// <param name="e">Параметры события</param>
        private void SelectorDragReshape(object sender, EventArgs e)
		{
			// In timer mode the next tick recalculates anyway. In manual mode only root models
			// whose selector raised the event are calculated.
			if (m_onTimer)
				return;
			foreach (IModel m in m_modelList)
			{
				if (m.GetParentModel() == null)
				{
					Selector sel = m.GetSelector();
					if ((sel != null)  && (sel.Equals(sender)))
					{
						m.Calculate();
					}
				}
			}
		}


		/// <summary>
		/// Обработчик генератора событий о изменениях свойств отображения кривых
		/// </summary>
		/// <param name="sender">тот, кто запустил события</param>
		/// <param name="e">тип события</param>
		private void DefaultParamChanged(object sender, DefaultsChangedEventArg e)
		{
			// Parameters other than the three listed are ignored.
			switch (e.parameter)
			{
				case DefaultParameter.OneDGraphMax:
					m_defGraphMax = (float)e.pvalue;
					break;
					
				case DefaultParameter.OneDGraphMin:
					m_defGraphMin = (float)e.pvalue;
					break;

                case DefaultParameter.SectionWidth:
					m_defSectionWidth = (int)e.pvalue;
					break;
			}
		}

		#endregion

		private void tsbSpectrum_Click(object sender, EventArgs e)
		{
			Spectrum2d sp = NewSpectrum2dModel();
			sp.m_plotMode = Spectrum2d.PlotMode.Spectrum;
			if (!m_onTimer)
			{
				sp.Calculate();
			}
			SpectrumView v = new SpectrumView(sp, this);
			AddView(v);
			if (m_onTimer)
				m_timer.Enabled = true;
		}

		/// <summary>
		/// The plot mode is None because only the Ifc view is opened. RefCountDec balances the
		/// reference taken in NewSpectrum2dModel, so the selector ends up held only by the Ifc.
		/// </summary>
		private void tsbIfc_Click(object sender, EventArgs e)
		{
			Spectrum2d sp = NewSpectrum2dModel();
			sp.m_plotMode = Spectrum2d.PlotMode.None;
			if (!m_onTimer)
			{
				sp.Calculate();
			}
			OpenIfcView(sp);
			sp.GetSelector().RefCountDec();
			if (m_onTimer)
				m_timer.Enabled = true;
		}

		private void tsbIsc_Click(object sender, EventArgs e)
		{
			Spectrum2d sp = NewSpectrum2dModel();
			sp.m_plotMode = Spectrum2d.PlotMode.None;
			if (!m_onTimer)
			{
				sp.Calculate();
			}
			OpenIscView(sp);
			sp.GetSelector().RefCountDec();
			if (m_onTimer)
				m_timer.Enabled = true;
		}

		/// <summary>
		/// Creates a horizontal 200-pixel line centred on the primary monitor; for example, at
		/// 1920x1080 it runs from (860,540) to (1060,540). The selector's width changes also update
		/// m_defSectionWidth.
		/// </summary>
		private Spectrum1d NewSpectrum1dModel()
		{
			Size monSz = SystemInformation.PrimaryMonitorSize;

			LineSelector sel = new LineSelector(new Point(monSz.Width / 2 - 100, monSz.Height / 2),
			                                    new Point(monSz.Width / 2 + 100, monSz.Height / 2), m_defSectionWidth);
			sel.SectionWidthChanged += new DefaultsChangedEventHandler(DefaultParamChanged);
			sel.Show();
			sel.SelectorDrag += new EventHandler(SelectorDragReshape);
			sel.SelectorReshape += new EventHandler(SelectorDragReshape);
			Spectrum1d sp = new Spectrum1d(sel);
			sp.m_getSource = true;
			m_modelList.Add(sp);
			return sp;
		}

		/// <summary>
		/// The model is calculated before the view exists, so in manual mode the first UpdateView
		/// in AddView has data to draw.
		/// </summary>
		private void toolStripButton4_Click(object sender, EventArgs e)
		{
			Spectrum1d sp = NewSpectrum1dModel();
			if (!m_onTimer)
			{
				sp.Calculate();
			}
			sp.GetSelector().RefCountInc();
			SourcePlotter graph = new SourcePlotter(m_defGraphMin, m_defGraphMax);
			graph.MinMaxChanged += new DefaultsChangedEventHandler(DefaultParamChanged);
			SectionView v = new SectionView(sp, graph, this);
			AddView(v);
			if (m_onTimer)
				m_timer.Enabled = true;
		}

        /// <summary>
        /// Minimizing stops the timer, hides every view and its selector, and stops activity in all
        /// models. Restoring shows them again and restarts the timer only in timer mode.
        /// </summary>
        private void MainForm_SizeChanged(object sender, EventArgs e)
        {
            // if minimized hide all views
            if (this.WindowState == FormWindowState.Minimized)
            {
                m_timer.Enabled = false;
                foreach (IView v in m_viewList)
                {
                    ((Form)v).Hide();
                    if (v.GetSelector() != null)
                        v.GetSelector().Hide();
                }
                foreach (IModel m in m_modelList)
                {
                    m.StopActivity();
                }
            }
            else
            {
                foreach (IView v in m_viewList)
                {
                    ((Form)v).Show();
                    if (v.GetSelector() != null)
                        v.GetSelector().Show();
                }
                if (m_onTimer)
                {
                    m_timer.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Процедура, которая тригерит замер сканирования в зависимости от пользовательских настроек
        /// </summary>
        /// <param name="sender">Тот, кто предоставляет событие</param>
        /// <param name="e">Содержит Timeout</param>
        private void m_timer_Tick(object sender, EventArgs e)
        {
            // The actual interval is the time since the oldest stored stamp divided by the number
            // of stamps. Example: 100 stamps 50 ms apart give 5000 / 100 = 50 ms. The oldest stamp
            // is dropped when the queue is full, so the average covers the last 100 ticks. The int
            // subtraction still gives the right difference after TickCount wraps around.
            int timeStampTicks = Environment.TickCount;
            if (m_timeStampBuffer.Count > 0)
            {
                int oldestTimeStampTicks = m_timeStampBuffer.Peek();
                AppSettings.CurrentFrequency.actualInterval = 
                    (double)(timeStampTicks - oldestTimeStampTicks) / m_timeStampBuffer.Count;
                if (m_timeStampBuffer.Count == m_timeStampBufferCapacity)
                {
                    m_timeStampBuffer.Dequeue();
                }
            }
            m_timeStampBuffer.Enqueue(timeStampTicks);

            try
            {
                // Only root models are calculated; models that have a parent are not calculated
                // directly here.
                foreach (IModel m in m_modelList)
                {
                    if (m.GetParentModel() == null)
                    {
                        m.Calculate();
                    }
                }
            }
            catch (MemoryException err)
            {
                m_timer.Enabled = false;
                MessageBox.Show(err.Message);
                Close();
            }
        }

        #region Procedures to open views of new models

		/// <summary>
		/// Places a point selector of size 9 at three quarters of the screen width and one quarter
		/// of its height. The model receives the update mode directly because it has no view yet.
		/// </summary>
		private void tsbTimebase_Click(object sender, EventArgs e)
		{
			Size monSz = SystemInformation.PrimaryMonitorSize;
			PointSelector psel = new PointSelector(new Point(monSz.Width / 4 * 3, monSz.Height / 4), 9);
			psel.RefCountInc();
			psel.Show();
			psel.SelectorDrag += new EventHandler(SelectorDragReshape);
			psel.SelectorReshape += new EventHandler(SelectorDragReshape);
			Spectrum0d s0 = new Spectrum0d(psel);
			s0.SetUpdateMode(m_onTimer);
			m_modelList.Add(s0);
			s0.RecordingStarted += new EventHandler(Model_RecordingStarted);
			s0.RecordingStopped += new EventHandler(Model_RecordingStopped);
			if (!m_onTimer)
			{
				s0.Calculate();
			}
			if (m_onTimer)
				m_timer.Enabled = true;
			SourcePlotter graph = new SourcePlotter(m_defGraphMin, m_defGraphMax);
			PointView v = new PointView(s0, graph, this);
			AddView(v);
		}

		#endregion

		private void MainForm_MouseDown(object sender, MouseEventArgs e)
		{
		}

		private void MainForm_Click(object sender, EventArgs e)
		{
		}

		private void MainForm_Enter(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Works like AnyForm_MouseUp but does not check which mouse button was released.
		/// </summary>
		private void MainForm_MouseUp(object sender, MouseEventArgs e)
		{
			if (!this.Capture)
				return;
			this.Capture = false;
			Trace.WriteLine("u");
			foreach (ToolStripItem item in toolStrip1.Items)
			{
				if (item.GetType() == typeof(ToolStripButton))
				{
					if (item.Bounds.Contains(this.PointToClient(Cursor.Position)))
					{
						item.PerformClick();
						return;
					}
				}
			}
		}

		private void MainForm_MouseClick(object sender, MouseEventArgs e)
		{
		}
		
		/// <summary>
		/// Switches between timer and manual mode. The timer runs only when there is at least one
		/// model, and every open view is told the new mode.
		/// </summary>
		private void toolStripButton8_Click(object sender, EventArgs e)
		{
			m_onTimer = !m_onTimer;
			if (m_onTimer)
			{
			    toolStripButton8.Text = Strings.StrPause;
			    toolStripButton8.Image = global::QAVIS.Resource1.Image19;
			}
			else
			{
			    toolStripButton8.Text = Strings.StrStart;
			    toolStripButton8.Image = global::QAVIS.Resource1.Image20;
			}
			m_timer.Enabled = m_onTimer && (m_modelList.Count > 0);
			foreach (IView v in m_viewList)
			{
				v.SetUpdateMode(m_onTimer);
			}
		}

		public int SourceType
		{
			get
			{
				return m_sourceType;
			}
		}
		
		private void toolStripButton6_Click(object sender, EventArgs e)
		{
			m_mediator.Open(this,	
			                m_sourceType
			               );
		}
		
		/// <summary>
		/// Ignores changes aimed at another receiver. Each group of settings is compared with
		/// AppSettings first, so that costly native reloads and recalculation happen only when
		/// something has actually changed.
		/// </summary>
		private void m_mediator_ApplyChanges(object sender, System.Object receiver, System.Object param)
		{
			if (!(receiver.Equals(this)))
				return;
			
			MainOptions paramCurrent = (MainOptions)param;
			if (AppSettings.PixelLength != paramCurrent.PixelLength || AppSettings.PixelUnits != paramCurrent.PixelUnits)
			{
				AppSettings.SetPixelSize(paramCurrent.PixelLength, paramCurrent.PixelUnits);
			}

			// Spectrum0d buffers are cleared because samples taken at the old interval would be
			// mixed with new ones. Listeners receive the old entry's measured interval.
			if (AppSettings.m_curFreqIndex != paramCurrent.SelectedFrequency)
			{
				// refresh timer frequency
				int oldIndex = AppSettings.m_curFreqIndex;
				AppSettings.m_curFreqIndex = paramCurrent.SelectedFrequency;
				foreach (IModel sp0 in m_modelList)
				{
					if (sp0.GetType() == typeof(Spectrum0d))
					{
						((Spectrum0d)sp0).ClearBuffer();
					}
				}
				m_timer.Interval = AppSettings.CurrentFrequency.interval;
				m_timerTicks = 0;
				if (FrequencyChanged != null)
				{
					FrequencyChanged(this, AppSettings.Frequencies[oldIndex].actualInterval);
				}
			
			}
			
			bool refresh = false;
			switch (paramCurrent.PaletteOption)
			{
				case PaletteOptions.FilePalette:
					// The file palette is reloaded when the option, file or value range has
					// changed. The palette indices are stored even when nothing is reloaded.
					if ((AppSettings.paletteOption != PaletteOptions.FilePalette) || 
					     (AppSettings.paletteFileName != paramCurrent.PaletteFile) ||
					     (AppSettings.maxValue != paramCurrent.MaxValue) ||
					     (AppSettings.minValue != paramCurrent.MinValue) ) 
					{
						if (!SetSourcePalette(paramCurrent.PaletteFile, paramCurrent.MinValue, paramCurrent.MaxValue, 0f
						                      , paramCurrent.MinPaletteIndex, paramCurrent.MaxPaletteIndex))
						{
							MessageBox.Show("Палитра не может быть загружена");
						}
						refresh = true;
					}
					AppSettings.paletteFileName = paramCurrent.PaletteFile;
					AppSettings.minPaletteInd = paramCurrent.MinPaletteIndex;
					AppSettings.maxPaletteInd = paramCurrent.MaxPaletteIndex;
					break;
					
				case PaletteOptions.NoPalette:
					if ((m_sourceType != paramCurrent.SelectedSource) || (AppSettings.paletteOption != PaletteOptions.NoPalette))
					{
						m_sourceType = paramCurrent.SelectedSource;
						SetSourceType(m_sourceType);
						refresh = true;
					}
					break;
					
				// The screen palette is reloaded and a refresh forced on every apply, without
				// comparing it to the previous settings.
				case PaletteOptions.ScreenPalette:
						LoadScreenColorTable(new RECT(paramCurrent.PaletteRectangle)
						                     , paramCurrent.MinValue, paramCurrent.MaxValue, 0f, true);
						AppSettings.screenPaletteRect = paramCurrent.PaletteRectangle;
						refresh = true;
					break;
			}
			
			// These values are stored after the switch, because the comparisons above need the
			// previous option and range.
			AppSettings.paletteOption = paramCurrent.PaletteOption;
			AppSettings.maxValue = paramCurrent.MaxValue;
			AppSettings.minValue = paramCurrent.MinValue;
			// On refresh each Spectrum1d takes the current source type, Spectrum0d buffers are
			// cleared, and root models are recalculated in this pass.
			if (refresh)
			{
				foreach (IModel m in m_modelList)
				{
					if (m.GetType() == typeof(Spectrum0d))
					{
						((Spectrum0d)m).ClearBuffer();
					}
					if (m.GetType() == typeof(Spectrum1d))
					{
						((Spectrum1d)m).m_sourceType = m_sourceType;
					}
					if (m.GetParentModel() == null)
					{
						m.Calculate();
					}
				}
			}
			
			AppSettings.UseSpectrumMarkers = paramCurrent.UseSpectrumMarkers;
			AppSettings.UseSectionMarkers = paramCurrent.UseSectionMarkers;
			AppSettings.UseCorrelationMarkers = paramCurrent.UseCorrelationMarkers;

			ExcludeSelectors();
			
			Color newFrameColor = Color.FromName(paramCurrent.FrameColor);
			Color newMarkerColor = Color.FromName(paramCurrent.MarkerColor);
			// Define if refresh is important
			bool refreshSel = (AppSettings.FrameContrast != paramCurrent.FrameContrast) ||
			                   (AppSettings.FrameThickness != paramCurrent.FrameThickness) ||
			                   (AppSettings.FrameColor != newFrameColor) ||
			                   (AppSettings.MarkerColor != newMarkerColor) ||
			                   (AppSettings.ArrowStretchFactor != paramCurrent.ArrowStretchFactor);
			
			AppSettings.FrameColor = newFrameColor;
			AppSettings.FrameContrast = paramCurrent.FrameContrast;
			AppSettings.FrameThickness = paramCurrent.FrameThickness;
			AppSettings.MarkerColor = newMarkerColor;
			AppSettings.ArrowStretchFactor = paramCurrent.ArrowStretchFactor;
			// The frame parameters are always pushed to Selector, but open selectors are redrawn
			// only when a frame or marker setting has changed.
			Selector.SetFrameParam(AppSettings.FrameColor, AppSettings.MarkerColor, AppSettings.FrameThickness);
			
			if (refreshSel)
			{
				foreach (IModel m in m_modelList)
				{
					if (m.GetSelector() != null)
						m.GetSelector().Refresh();
				}
			}
			
			AppSettings.Save();
		}

		/// <summary>
		/// Exclusion is turned on only when Selector reports composition enabled and at least one
		/// kind of marker is in use.
		/// </summary>
		private void ExcludeSelectors()
		{
			if (Selector.IsCompositionEnabled())
			{
				SetExcludeSelectors(AppSettings.UseCorrelationMarkers || AppSettings.UseSectionMarkers
				                    || AppSettings.UseSpectrumMarkers);
			}
			else
			{
				SetExcludeSelectors(false);
			}
		}
		
		/// <summary>
		/// Opens only a scaleogram view. The Spectrum1d gets no view of its own and stays as the
		/// parent model, so CloseModel disposes it when the scaleogram closes.
		/// </summary>
		private void toolStripButton7_Click(object sender, EventArgs e)
		{
			Spectrum1d sp = NewSpectrum1dModel();
			OpenScaleogramView(sp);
			if (m_onTimer)
				m_timer.Enabled = true;
		}
		
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
		}
		
		/// <summary>
		/// The drag and reshape handlers are attached after the view is open. In manual mode the
		/// correlation is calculated before its view is created.
		/// </summary>
		private void toolStripButton9_Click(object sender, EventArgs e)
		{
			RectSelector sel = new RectSelector();
			sel.RefCountInc();
			sel.Visible = true;
			Correlation cor = new Correlation(sel, 5);
            cor.RecordingStarted += new EventHandler(Model_RecordingStarted);
            cor.RecordingStopped += new EventHandler(Model_RecordingStopped);
			m_modelList.Add(cor);
			if (!m_onTimer)
			{
				cor.Calculate();
			}
			if (m_onTimer)
				m_timer.Enabled = true;
			CorrelationView v = new CorrelationView(cor, this);
			AddView(v);
			sel.SelectorDrag += new EventHandler(SelectorDragReshape);
			sel.SelectorReshape += new EventHandler(SelectorDragReshape);
		}
		
		private void toolStripButton10_Click(object sender, EventArgs e)
		{
		}
		
		/// <summary>
		/// The magnifier is created without a selector. It joins m_modelList, so m_timer_Tick
		/// calculates it whenever its GetParentModel returns null.
		/// </summary>
		private void toolStripButton2_Click(object sender, EventArgs e)
		{
			Magnifier model = new Magnifier();
			MagnifierView v = new MagnifierView(model, this);
			m_modelList.Add(model);
			AddView(v);
			if (m_onTimer)
				m_timer.Enabled = true;
		}
	}
}
