using System.Windows.Forms;
namespace QAVIS
{
	partial class ScaleogramView : IView
	{
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		[System.Runtime.InteropServices.DllImport("user32.dll")]
		static extern System.IntPtr LoadCursorFromFile(string lpFileName);

		private HelpProvider CNetHelpProvider;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleogramView));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsbSource = new System.Windows.Forms.ToolStripButton();
			this.tsbAutoscale = new System.Windows.Forms.ToolStripButton();
			this.tsbReal = new System.Windows.Forms.ToolStripButton();
			this.tsbOptions = new System.Windows.Forms.ToolStripButton();
			this.tsbSave = new System.Windows.Forms.ToolStripButton();
			this.panelInfo = new System.Windows.Forms.Panel();
			this.info = new QAVIS.InfoControl();
			this.panelTools = new System.Windows.Forms.Panel();
			this.trackBar1 = new System.Windows.Forms.TrackBar();
			this.CNetHelpProvider = new System.Windows.Forms.HelpProvider();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miPeriod = new System.Windows.Forms.ToolStripMenuItem();
			this.miScale = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStrip1.SuspendLayout();
			this.panelInfo.SuspendLayout();
			this.panelTools.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.CNetHelpProvider.SetHelpKeyword(this.toolStrip1, resources.GetString("toolStrip1.HelpKeyword"));
			this.CNetHelpProvider.SetHelpNavigator(this.toolStrip1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("toolStrip1.HelpNavigator"))));
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbSource,
            this.tsbAutoscale,
            this.tsbReal,
            this.tsbOptions,
            this.tsbSave});
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Name = "toolStrip1";
			this.CNetHelpProvider.SetShowHelp(this.toolStrip1, ((bool)(resources.GetObject("toolStrip1.ShowHelp"))));
			// 
			// tsbSource
			// 
			this.tsbSource.AutoToolTip = false;
			this.tsbSource.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSource.Image = global::QAVIS.Resource1.Image10;
			resources.ApplyResources(this.tsbSource, "tsbSource");
			this.tsbSource.Name = "tsbSource";
			this.tsbSource.Click += new System.EventHandler(this.toolStripButton2_Click);
			// 
			// tsbAutoscale
			// 
			this.tsbAutoscale.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbAutoscale.Image = global::QAVIS.Resource1.Image15;
			resources.ApplyResources(this.tsbAutoscale, "tsbAutoscale");
			this.tsbAutoscale.Name = "tsbAutoscale";
			this.tsbAutoscale.Click += new System.EventHandler(this.toolStripButton3_Click);
			// 
			// tsbReal
			// 
			this.tsbReal.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbReal.Image = global::QAVIS.Resource1.Image11;
			resources.ApplyResources(this.tsbReal, "tsbReal");
			this.tsbReal.Name = "tsbReal";
			this.tsbReal.Click += new System.EventHandler(this.toolStripButton4_Click);
			// 
			// tsbOptions
			// 
			this.tsbOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbOptions.Image = global::QAVIS.Resource1.Image4;
			resources.ApplyResources(this.tsbOptions, "tsbOptions");
			this.tsbOptions.Name = "tsbOptions";
			this.tsbOptions.Click += new System.EventHandler(this.toolStripButton1_Click);
			// 
			// tsbSave
			// 
			this.tsbSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSave.Image = global::QAVIS.Resource1.Image26;
			resources.ApplyResources(this.tsbSave, "tsbSave");
			this.tsbSave.Name = "tsbSave";
			this.tsbSave.Click += new System.EventHandler(this.toolStripButton5_Click);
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
			// panelTools
			// 
			this.panelTools.BackColor = System.Drawing.SystemColors.Control;
			this.panelTools.Controls.Add(this.trackBar1);
			resources.ApplyResources(this.panelTools, "panelTools");
			this.CNetHelpProvider.SetHelpKeyword(this.panelTools, resources.GetString("panelTools.HelpKeyword"));
			this.CNetHelpProvider.SetHelpNavigator(this.panelTools, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("panelTools.HelpNavigator"))));
			this.panelTools.Name = "panelTools";
			this.CNetHelpProvider.SetShowHelp(this.panelTools, ((bool)(resources.GetObject("panelTools.ShowHelp"))));
			// 
			// trackBar1
			// 
			resources.ApplyResources(this.trackBar1, "trackBar1");
			this.CNetHelpProvider.SetHelpKeyword(this.trackBar1, resources.GetString("trackBar1.HelpKeyword"));
			this.CNetHelpProvider.SetHelpNavigator(this.trackBar1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("trackBar1.HelpNavigator"))));
			this.trackBar1.LargeChange = 10;
			this.trackBar1.Maximum = 100;
			this.trackBar1.Minimum = 1;
			this.trackBar1.Name = "trackBar1";
			this.CNetHelpProvider.SetShowHelp(this.trackBar1, ((bool)(resources.GetObject("trackBar1.ShowHelp"))));
			this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBar1.Value = 1;
			this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
			// 
			// CNetHelpProvider
			// 
			resources.ApplyResources(this.CNetHelpProvider, "CNetHelpProvider");
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miPeriod,
            this.miScale});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.CNetHelpProvider.SetShowHelp(this.contextMenuStrip1, ((bool)(resources.GetObject("contextMenuStrip1.ShowHelp"))));
			resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
			// 
			// miPeriod
			// 
			this.miPeriod.Checked = true;
			this.miPeriod.CheckState = System.Windows.Forms.CheckState.Checked;
			this.miPeriod.Name = "miPeriod";
			resources.ApplyResources(this.miPeriod, "miPeriod");
			this.miPeriod.Click += new System.EventHandler(this.miPeriod_Click);
			// 
			// miScale
			// 
			this.miScale.Name = "miScale";
			resources.ApplyResources(this.miScale, "miScale");
			this.miScale.Click += new System.EventHandler(this.miScale_Click);
			// 
			// ScaleogramView
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.panelTools);
			this.Controls.Add(this.panelInfo);
			this.Controls.Add(this.toolStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.CNetHelpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.CNetHelpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ScaleogramView";
			this.CNetHelpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ScaleogramView_FormClosing);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ScaleogramView_Paint);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ScaleogramView_KeyDown);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ScaleogramView_KeyPress);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ScaleogramView_MouseDown);
			this.MouseLeave += new System.EventHandler(this.ScaleogramView_MouseLeave);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ScaleogramView_MouseMove);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ScaleogramView_MouseUp);
			this.Resize += new System.EventHandler(this.ScaleogramView_Resize);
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
		#endregion
		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton tsbOptions;
		protected Panel panelInfo;
		protected Panel panelTools;
		private TrackBar trackBar1;
		private ToolStripButton tsbSource;
		private ToolStripButton tsbAutoscale;
		private ToolStripButton tsbReal;
		private InfoControl info;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem miPeriod;
		private ToolStripMenuItem miScale;
		private ToolStripButton tsbSave;
	}
}
