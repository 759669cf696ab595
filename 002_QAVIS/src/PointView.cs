using System;
using System.Drawing;
using System.Windows.Forms;
using EvneNo;
using System.Drawing.Drawing2D;

namespace QAVIS
{
	/// <summary>
	/// Класс реализует окно с сечением в точке.
	/// </summary>
	public class PointView : Generic1dView, IView
	{
		PointSelector m_selector;
		public IModel GetModel()
		{
			return (Spectrum0d) this.m_spectrum;
		}
		public Selector GetSelector()
		{
			return m_selector;
		}
		/// <summary>
		/// Установить способ обновления данных представления.
		/// </summary>
		/// <param name="onTimer">Выключатель/включатель способа обновления данных по таймеру.</param>
		public void SetUpdateMode( bool onTimer )
		{
			// A change of update mode stops any recording in progress before the new mode takes
			// effect.
			m_onTimer = onTimer;
			( (Spectrum0d) m_spectrum ).SetUpdateMode( m_onTimer );
			if ( m_corr != null )
				m_corr.SetUpdateMode( m_onTimer );
			if ( mf_recording )
			{
				if ( m_mode == Mode.Correlation )
				{
					m_corr.StopRecording();
				}
				else
				{
					( (Spectrum0d) m_spectrum ).StopRecording();
				}
				StopRecording();
			}
			// Recording is allowed only with timer updates, and never in Spectrum mode.
			tsbRecord.Enabled = onTimer && m_mode != Mode.Spectrum; //Спектр не пишется при синхронном обновлении
		}
		/// <summary>
		/// Конструктор для инициализации.
		/// </summary>
		/// <param name="sp">Класс-источник данных (спектр).</param>
		/// <param name="p">Класс для отрисовки.</param>
		/// <param name="mf">Родительское окно.</param>
		public PointView( Spectrum0d sp,  SourcePlotter p, MainForm mf ) : base( sp, p )
		{
			//Считывание объектов основного окна и объектов для отрисовки
			m_selector = (PointSelector) sp.GetSelector();
			m_parent = mf;

			this.FormClosing += new FormClosingEventHandler( PointView_FormClosing );
			button1Image = Resource1.Image13;
			button1Text = Strings.StrCapTimebaseDeflection;
			SetCaption();
			sp.Calculated += new EventHandler( sp_Calculated ); //Подписка на обновления
			toolStripButton5.Click += new EventHandler( toolStripButton5_Click );
			
			info.ToolTips[0] = Strings.StrInfValue;
			info.ToolTips[1] = Strings.StrInfWTime;
			toolStripButton1.Click += new EventHandler( toolStripButton1_Click );

			m_parent.m_mediator.ApplyChanges += new ViewParamMediator.ApplyChangesEventHandler( m_mediator_ApplyChanges );
			m_parent.FrequencyChanged += new MainForm.FrequencyChangedEventHandler( m_parent_FrequencyChanged );

			tsbRecord.Click += new EventHandler( tsbRecord_Click );
		}

		void m_parent_FrequencyChanged( object sender, double previousFrequency )
		{
			//Смена частоты => смена длины буфера. Останавливаем запись.
			( (Spectrum0d) m_spectrum ).StopRecording();
			// The button follows the source recording; a correlation recording goes on.
			if ( m_mode != Mode.Correlation )
				StopRecording();
		}
		/// <summary>
		/// Установить подсказки для значений, зависящие от режима.
		/// </summary>
		private void SetToolTips()
		{
			if( m_mode == Mode.Source )
			{
				if( ( (Spectrum0d) m_spectrum ).ShowAverage ) //Показывается значение источника
					info.ToolTips[0] = Strings.StrInfValue;
				else //Только rmsd
					info.ToolTips[0] = Strings.StrInfRMSD;
				info.ToolTips[1] = Strings.StrInfWTime;

			}
			else if( m_mode == Mode.Spectrum )
			{
				info.ToolTips[0] = Strings.StrInfSpectrumValue;
				info.ToolTips[1] = Strings.StrInfWPeriod;

			}
			else //Correlation
			{
				info.ToolTips[0] = Strings.StrInfCorrelationValue;
				info.ToolTips[1] = Strings.StrInfCorrMaxShift;
				info.ToolTips[2] = Strings.StrInfCorrMaxShiftRec;
			}
		}
		void toolStripButton1_Click( object sender, EventArgs e )
		{
			SetToolTips();
			if( m_mode == Mode.Source )
				tsbRecord.Enabled = ( m_onTimer );
			else if( m_mode == Mode.Spectrum )
			{
				if ( mf_recording )
				{
					StopRecording();
					( (Spectrum0d) m_spectrum ).StopRecording();
				}
				tsbRecord.Enabled = false;
			}
			else
				tsbRecord.Enabled = ( m_onTimer );
		}
		
		/// <summary>
		/// Обработчик открытия скейлограммы по данному сечению.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void toolStripButton5_Click( object sender, EventArgs e )
		{
			m_parent.OpenScaleogramView( (Spectrum0d) m_spectrum );
		}
		/// <summary>
		/// Метод обработки пересчета.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void sp_Calculated( object sender, EventArgs e )
		{
			//Обновление будет только от spectrum, а от correlation - только если это сама correlation
			if( sender.GetType() == typeof( Spectrum0d ) && m_mode == Mode.Correlation ) //Корреляция обновит сама, если будет нужно
				return; //иначе зачем обновлять по пять раз
			UpdateView();
		}
		/// <summary>
		/// Обновить содержимое окна.
		/// </summary>
		public void UpdateView()
		{
			// Calculated can arrive after the window is disposed, for example while it is closing,
			// and drawing then would throw.
			if( this.IsDisposed ) //часто возникает перед закрытием, поэтому недопустимо
				return;
			SetCaption();
			UpdateViewCore();
		}
		/// <summary>
		/// Метод установки индикатора.
		/// </summary>
		/// <param name="index">Индекс выбранных данных.</param>
		/// <param name="data">Значения данных.</param>
		protected override void SetInfo( int index, float data )
		{
			// Non-finite values clear the readouts instead of showing NaN or Infinity text.
			if ( float.IsNaN( data ) || float.IsInfinity( data ) )
			{
				info[0] = "";
				info[1] = "";
				return;
			}
			//Тут warning о конвертировании в double, что он знает, что я сам это знаю, но хочу
			//отображать периоды с точностью до 2х знаков после запятой
			Spectrum0d spectrum = (Spectrum0d) m_spectrum;
			double period = AppSettings.CurrentFrequency.actualInterval;
			if( m_mode == Mode.Source )
			{
				if ( AppSettings.paletteOption != PaletteOptions.NoPalette )
					info[0] = "V=" + Convert.ToString( NeatValue.Round( data, 2 ) );
				else
				{
					if( spectrum.ShowAverage )
						info[0] = SourceTypes.Letter( m_parent.SourceType ) + "=" + Convert.ToString( Math.Round( data, 0 ) );
					else
						info[0] = "σ=" + Convert.ToString( NeatValue.Round( data, 2 ) );
				}
				// Index 0 is the oldest sample, so the time counts back from the newest; with a
				// buffer of 500, index 499 and a 20 ms interval, t = 0.
				double period1 = ( spectrum.BufferLength - index - 1) * period / 1000d;
				info[1] = "t=" + Math.Round( period1, 2 ).ToString() + "c.";
			}
			else if( m_mode == Mode.Spectrum )
			{
				//Преобразование из децибел
				if( m_spectrum.SpectrumInDecibels )
					data = (float)Math.Sqrt( Math.Pow( 10, data / 5 ) );

				info[0] = "S=" + Convert.ToString( Math.Round( data, 2 ) );
				double seconds = spectrum.Period( index );
				// An infinite period, such as the zero-frequency bin, shows as an empty T=
				// readout.
				if( double.IsInfinity( seconds ) )
					info[1] = "T=";
				else
					info[1] = "T=" + Convert.ToString( Math.Round( seconds * period / 1000d, 2 ) ) + "c.";
			}
			else //Correlation
			{
				if( m_corr.Result == null )
				{
					info.Clear();
					return;
				}
				// In Correlation mode the value comes from m_corr.Result, and the data argument is
				// replaced.
				data = m_corr.Result[index];
				if( float.IsInfinity( data ) || float.IsNaN( data ) ) //NaN возможен, если корреляционная матрица не вычислена
				{
					info[0] = "";
					return;
				}
				info[0] = "B=" + Convert.ToString( Math.Round( data, 2 ) );
			}
		}
		/// <summary>
		/// Метод реализации события ApplyChanges (обратный вызов).
		/// </summary>
		/// <param name="sender">Отправитель.</param>
		/// <param name="receiver">Получатель.</param>
		/// <param name="param">Параметры.</param>
		void m_mediator_ApplyChanges( object sender, object receiver, object param )
		{
			//Применяем только если данное окно - требуемый receiver
			if( !receiver.Equals( this ) )
				return;
			PointViewOptions options = (PointViewOptions) param;
			//Используемый объект - источник данных
			Spectrum0d spectrum = (Spectrum0d) m_spectrum;

			// A buffer length of zero in the options means "unchanged".
			if( spectrum.BufferLength != options.BufferLength && options.BufferLength != 0 ) //изменение размера буфера
			{
				spectrum.BufferLength = options.BufferLength;
				// One pixel per sample plus the plot margins on both sides sets the minimum width.
				this.MinimumSize = new Size(spectrum.BufferLength + 2*Plotter.margin, this.MinimumSize.Height ); //по горизонтали необходимый размер окна диктуется длиной буфера и полями
				if( DesktopLocation.X + Width > SystemInformation.PrimaryMonitorSize.Width ) //сдвиг влево, если не влезает в экран
				{
					// The window moves left so that its right edge meets the right edge of the
					// primary screen.
					int shift = SystemInformation.PrimaryMonitorSize.Width - Width; //обеспечить то, что дотянется до правого края
					DesktopLocation = new Point( shift, DesktopLocation.Y );
				}
				// The spin box maximum is forced to be odd, and stays at most half the buffer; a
				// buffer of 100 gives a maximum of 49.
				numericUpDown1.Maximum = spectrum.BufferLength / 2;
				if( numericUpDown1.Maximum % 2 == 0 ) //четные значения не годятся, нужны только нечетные
					numericUpDown1.Maximum--;
			}
			if( spectrum.ShowAverage != options.ShowAverage ) //изменение режима
			{
				// The correlation cache holds values from the old display mode and must be cleared
				// before the new mode is set.
				if( m_corr != null )
					//Изменился режим показа значения источника - кэш корреляции сбрасывается.
					m_corr.ClearCache();
			}
			spectrum.ShowAverage = options.ShowAverage;
			spectrum.ShowRmsd = options.ShowRmsd;

			SetToolTips(); //подсказки зависят от режима отображения

			//заменяет вызов метода invalidate и UpdateView от выделителя
			m_selector.SelectedDiameter = options.SelectorDiameter;
			
			//изменение окна с индикаторами
			if( options.ShowInfo )
				panelInfo.Visible = true;
			else
			{
				panelInfo.Visible = false;
				info.Clear();
			}

			panelTools.Visible = options.ShowTools;

			SetCaption();
			m_nSamples = options.CacheSize;
			if( m_corr != null )
				m_corr.NumberOfSamples = m_nSamples;

			// Without timer updates the view redraws only when Calculate is called, so the new
			// options are applied at once.
			if( !m_onTimer ) //синхронное обновление
				spectrum.Calculate();
		}
		/// <summary>
		/// Метод открытия окна настроек.
		/// </summary>
		protected override void ShowOptions()
		{
			Spectrum0d spectrum = (Spectrum0d) m_spectrum;
			m_parent.m_mediator.Open( this, new object[]{
				spectrum,
				panelInfo.Visible,
				panelTools.Visible,
				m_sourcePlotter,
				m_nSamples
			} );
		}
		/// <summary>
		/// Обработчик закрытия окна.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void PointView_FormClosing( object sender, FormClosingEventArgs e )
		{
		}
		/// <summary>
		/// Установить заголовок окна.
		/// </summary>
		private void SetCaption()
		{
			Spectrum0d sp = (Spectrum0d) m_spectrum;
			//длина интервала в мс
			double samplingInterval = AppSettings.CurrentFrequency.actualInterval;
			double seconds = Math.Round( sp.BufferLength * samplingInterval / 1000, 2 );
			string pUnits = AppSettings.PixelUnits;
			double pLength = AppSettings.PixelLength;
			// The caption shows the buffer duration in seconds and the selector diameter in
			// physical units: pixel length times the diameter in pixels.
			this.Text = Strings.StrCapTimebaseDeflection + " ("+ seconds + " c. D=" + (pLength * m_selector.SelectedDiameter ) + pUnits + ")";
		}
		/// <summary>
		/// Обработчик кнопки записи.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void tsbRecord_Click( object sender, EventArgs e )
		{
			if ( m_mode == Mode.Correlation )
				return;
			Spectrum0d s = (Spectrum0d) this.m_spectrum;

			if ( mf_recording )
			{
				s.StopRecording();
				StopRecording();
			}
			else
			{
				s.StartRecording();
				StartRecording();
			}
		}
	}
}
