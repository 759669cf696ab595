using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;

namespace EvneNo
{
    /// <summary>
    /// Форма, отключающая режим полного переноса окна на время активации
    /// и восстанавливающая его при деактивации
    /// </summary>
    public class MeddlesomeForm : Form
    {
        /// <summary>
        /// Action and flag codes for SystemParametersInfo. SPIF_UPDATEINIFILE writes the change to
        /// the user profile, so it outlives this process.
        /// </summary>
        private const uint SPI_SETDRAGFULLWINDOWS = 0x0025;
        private const uint SPIF_UPDATEINIFILE = 0x0001;

        private System.ComponentModel.IContainer components=null;
        private bool m_sysDragFullWindow;

        [DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern int SystemParametersInfo
        (
          uint uiAction,
          uint uiParam,
          string pvParam,
          uint fWinIni
        );

        public MeddlesomeForm()
        {	
		    InitializeComponent();
        }

        /// <summary>
        /// При активации
        /// </summary>
        /// <param name="e"></param>
	    protected override void OnActivated(EventArgs e)
        {
            // The system state is saved before turning full-window dragging off, so deactivation
            // can restore it. uiParam 0 means off.
            m_sysDragFullWindow = SystemInformation.DragFullWindows;
            SystemParametersInfo(SPI_SETDRAGFULLWINDOWS, 0, null, SPIF_UPDATEINIFILE);
            base.OnActivated(e);
        }

        /// <summary>
        /// При деактивации
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDeactivate(EventArgs e)
        {
            // Dragging is turned back on only if it was on before; otherwise it stays off.
            if (m_sysDragFullWindow)
                SystemParametersInfo(SPI_SETDRAGFULLWINDOWS, 1, null, SPIF_UPDATEINIFILE);
            base.OnDeactivate(e);
        }

        /// <summary>
		/// Очистка используемых ресурсов.
		/// </summary>
		protected override void Dispose(bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
		/// Требуемый метод для поддержки конструктора - не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "MeddlesomeForm";
		}
	}
}
