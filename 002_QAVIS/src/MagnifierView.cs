using System;
using System.Drawing;
using System.Windows.Forms;

namespace QAVIS
{
	public class MagnifierView : Form, IView
	{
		/// <summary>
		/// Модель.
		/// </summary>
		Magnifier m_model;
		/// <summary>
		/// Флаг заказанного обновления.
		/// </summary>
		bool m_onTimer;
		/// <summary>
		/// Растровое изображение для отображения.
		/// </summary>
		Bitmap m_bmp;
		/// <summary>
		/// Ссылка на главное окно (для доступа к видам источников и т.п).
		/// </summary>
		MainForm m_parent;

		private System.ComponentModel.IContainer components;
		private InfoControl infoControl1;
		private System.Windows.Forms.Timer timer1;
		private ToolStrip toolStrip1;
		private ToolStripButton toolStripButton1;
		private ToolStripButton toolStripButton2;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="model">Модель.</param>
		/// <param name="parent">Ссылка на главное окно.</param>
		public MagnifierView( Magnifier model, MainForm parent )
		{
			this.m_model = model;
			m_parent = parent;
			m_model.Calculated += new EventHandler( m_model_Calculated );
			InitializeComponent();
			SetMinimumSize();
			infoControl1.ToolTips[0] = "X";
			infoControl1.ToolTips[1] = "Y";
			infoControl1.ToolTips[2] = Strings.StrIntensity;
			infoControl1.DropDownButton.Visible = false;
		}
		/// <summary>
		/// Обработчик пересчета.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void m_model_Calculated( object sender, EventArgs e )
		{
			UpdateView();
		}
		/// <summary>
		/// Получить ссылку на объект модели.
		/// </summary>
		/// <returns>Ссылка на объект модели.</returns>
		public IModel GetModel()
		{
			return m_model;
		}
		/// <summary>
		/// Метод получения выделителя области.
		/// </summary>
		/// <returns></returns>
		public Selector GetSelector()
		{
			return null;
		}
		/// <summary>
		/// Метод установки метода обновления данных.
		/// </summary>
		/// <param name="onTimer">Надо обновлять по таймеру?</param>
		public void SetUpdateMode( bool onTimer )
		{
			//Модель увеличения обновляется только по таймеру,
			//поэтому независимо от параметра таймер включается.
			if( !m_onTimer )
				timer1.Enabled = true;
		}

		private void timer1_Tick( object sender, EventArgs e )
		{
			m_model.Calculate();
		}
		/// <summary>
		/// Обновление представления объекта.
		/// </summary>
		public void UpdateView()
		{
			//получение актуального растра
			Rectangle rect = DrawingRectangle;
			// The bitmap is smaller than the form, so it is drawn straight onto the window rather
			// than through OnPaint.
			Graphics g = CreateGraphics(); //т.к. содержимое не заполняет форму
			IntPtr ptr = m_model.Bitmap;
			// The previous bitmap is released before the null check, so a missing raster still
			// frees the old one and leaves m_bmp disposed but not null.
			if( m_bmp != null )
				m_bmp.Dispose();
			if( ptr == IntPtr.Zero ) //растра нет
				return;
			m_bmp = Bitmap.FromHbitmap( ptr );
			// Intensity is sampled one pixel right of and below the bitmap's centre and given as
			// the plain average of R, G and B.
			Color c = m_bmp.GetPixel( m_bmp.Width / 2 + 1, m_bmp.Height / 2 + 1 );
			// Centred horizontally across the whole width and vertically within the area between
			// the tool strip and the info bar.
			int x = rect.Width / 2 - m_bmp.Width / 2;
			int y = rect.Top + rect.Height / 2 - m_bmp.Height / 2;
			g.DrawImageUnscaled( m_bmp, new Point( x, y ) );
			g.Dispose();

			infoControl1[0] = "X = " + m_model.CursorPosition.X.ToString();
			infoControl1[1] = "Y = " + m_model.CursorPosition.Y.ToString();
			infoControl1[2] = "I = " + ( ( c.R + c.G + c.B ) / 3 ).ToString();
		}
		/// <summary>
		/// Получить область для отрисовки растра магнификатора.
		/// Зависит от состояния панели ToolStrip.
		/// </summary>
		private Rectangle DrawingRectangle
		{
			get
			{
				Rectangle rect = ClientRectangle;
				rect.Y += toolStrip1.Height;
				// The info bar is docked at the bottom and the tool strip at the top, so both
				// heights are removed from the drawing area.
				rect.Height -= infoControl1.Height + toolStrip1.Height;
				return rect;
			}
		}
		/// <summary>
		/// Обработчик окончания изменения размеров.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MagnifierView_ResizeEnd( object sender, EventArgs e )
		{
			//Стереть прежнее изображение
			CreateGraphics().FillRectangle( Brushes.White, DrawingRectangle );
			SetMinimumSize();
		}
		/// <summary>
		/// Установка минимальных размеров области просмотра,
		/// чтобы изображение влезало.
		/// </summary>
		private void SetMinimumSize()
		{
			// The difference between window and client size is the border and caption, added so
			// the client area fits the bitmap.
			int x = Width - ClientRectangle.Width;
			int y = Height - ClientRectangle.Height;
			MinimumSize = new Size( m_model.BitmapSize.Width + x + 2, m_model.BitmapSize.Height + toolStrip1.Height + infoControl1.Height + y + 2 ); //+2 - потому что 1 пиксел окантовка
		}

		private void toolStripButton1_Click( object sender, EventArgs e )
		{
			m_model.Increase();
		}

		private void toolStripButton2_Click( object sender, EventArgs e )
		{
			m_model.Decrease();
		}

		/// <summary>
		/// Метод перехвата выполнения команд.
		/// </summary>
		/// <param name="msg"></param>
		/// <param name="keyData"></param>
		/// <returns></returns>
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			// Only WM_KEYDOWN and WM_SYSKEYDOWN pass; without this filter a shortcut could
			// fire on other key messages too.
			if( msg.Msg == Win32.WM_KEYDOWN || msg.Msg == Win32.WM_SYSKEYDOWN )
			{
				if( keyData == ( Keys.I | Keys.Control ) )
					m_model.Increase();
				if( keyData == ( Keys.O | Keys.Control ) )
					m_model.Decrease();
			}
			// The key is always passed on, so zoom shortcuts do not consume it.
			return base.ProcessCmdKey( ref msg, keyData );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.infoControl1 = new InfoControl();
			this.timer1 = new System.Windows.Forms.Timer( this.components );
			this.toolStrip1 = new ToolStrip();
			this.toolStripButton1 = new ToolStripButton();
			this.toolStripButton2 = new ToolStripButton();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// infoControl1
			// 
			this.infoControl1.BackColor = SystemColors.Control;
			this.infoControl1.Dock = DockStyle.Bottom;
			this.infoControl1.Location = new Point( 0, 182 );
			this.infoControl1.Name = "infoControl1";
			this.infoControl1.Size = new Size( 220, 23 );
			this.infoControl1.TabIndex = 0;
			// 
			// timer1
			// 
			this.timer1.Interval = 10;
			this.timer1.Tick += new EventHandler( this.timer1_Tick );
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange( new ToolStripItem[] {
				this.toolStripButton1,
				this.toolStripButton2} );
			this.toolStrip1.Location = new Point( 0, 0 );
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new Size( 220, 25 );
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton1.Image = Resource1.Image30;
			this.toolStripButton1.ImageTransparentColor = Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new Size( 23, 22 );
			this.toolStripButton1.Text = "Увеличить (Ctrl+I)";
			this.toolStripButton1.Click += new EventHandler( this.toolStripButton1_Click );
			// 
			// toolStripButton2
			// 
			this.toolStripButton2.DisplayStyle = ToolStripItemDisplayStyle.Image;
			this.toolStripButton2.Image = Resource1.Image31;
			this.toolStripButton2.ImageTransparentColor = Color.Magenta;
			this.toolStripButton2.Name = "toolStripButton2";
			this.toolStripButton2.Size = new Size( 23, 22 );
			this.toolStripButton2.Text = "Уменьшить (Ctrl+O)";
			this.toolStripButton2.Click += new EventHandler( this.toolStripButton2_Click );
			// 
			// MagnifierView
			// 
			this.AutoScaleDimensions = new SizeF( 6F, 13F );
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = Color.White;
			this.ClientSize = new Size( 220, 205 );
			this.Controls.Add( this.toolStrip1 );
			this.Controls.Add( this.infoControl1 );
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MagnifierView";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.Text = "Увеличение";
			this.TopMost = true;
			this.ResizeEnd += new EventHandler( this.MagnifierView_ResizeEnd );
			this.toolStrip1.ResumeLayout( false );
			this.toolStrip1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();
		}
	}
}
