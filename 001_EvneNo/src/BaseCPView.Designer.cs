namespace EvneNo
{
    partial class BaseCPView
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseCPView));
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbParameters = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton4 = new System.Windows.Forms.ToolStripButton();
            this.tsbAutoscale = new System.Windows.Forms.ToolStripButton();
            this.tsbRealModulus = new System.Windows.Forms.ToolStripButton();
            this.tsbLog = new System.Windows.Forms.ToolStripButton();
            this.tsbUnselect = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsbBottomView = new System.Windows.Forms.ToolStripDropDownButton();
            this.tsmiOption1 = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOption2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiNoBottomView = new System.Windows.Forms.ToolStripMenuItem();
            this.panelTools = new System.Windows.Forms.Panel();
            this.trackBar1 = new System.Windows.Forms.TrackBar();
            this.panel1 = new System.Windows.Forms.Panel();
            this.colorLegend1 = new EvneNo.ColorLegend();
            this.cmsLegend = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiLegendRange = new System.Windows.Forms.ToolStripMenuItem();
            this.bottomViewPanel = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.cmsBottomView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiOption1Bottom = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiOption2Bottom = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiSaveIntegratedQuantity = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCloseBottomView = new System.Windows.Forms.ToolStripMenuItem();
            this.panelPlot = new System.Windows.Forms.Panel();
            this.toolStrip1.SuspendLayout();
            this.panelTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).BeginInit();
            this.panel1.SuspendLayout();
            this.cmsLegend.SuspendLayout();
            this.cmsBottomView.SuspendLayout();
            this.SuspendLayout();
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar1.Location = new System.Drawing.Point(0, 439);
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Size = new System.Drawing.Size(1044, 14);
            this.hScrollBar1.TabIndex = 1;
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbParameters,
            this.toolStripSeparator1,
            this.toolStripButton4,
            this.tsbAutoscale,
            this.tsbRealModulus,
            this.tsbLog,
            this.tsbUnselect,
            this.toolStripSeparator2,
            this.tsbBottomView});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1044, 25);
            this.toolStrip1.TabIndex = 2;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // tsbParameters
            // 
            this.tsbParameters.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbParameters.Image = global::EvneNo.Properties.Resources.Image4;
            this.tsbParameters.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbParameters.Name = "tsbParameters";
            this.tsbParameters.Size = new System.Drawing.Size(23, 22);
            this.tsbParameters.Text = "Параметры";
            this.tsbParameters.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton4
            // 
            this.toolStripButton4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton4.Image = global::EvneNo.Properties.Resources.Image32;
            this.toolStripButton4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton4.Name = "toolStripButton4";
            this.toolStripButton4.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton4.Text = "Сетка";
            this.toolStripButton4.Click += new System.EventHandler(this.toolStripButton4_Click);
            // 
            // tsbAutoscale
            // 
            this.tsbAutoscale.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbAutoscale.Image = global::EvneNo.Properties.Resources.Image15;
            this.tsbAutoscale.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbAutoscale.Name = "tsbAutoscale";
            this.tsbAutoscale.Size = new System.Drawing.Size(23, 22);
            this.tsbAutoscale.Text = "Автомасштаб";
            this.tsbAutoscale.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // tsbRealModulus
            // 
            this.tsbRealModulus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRealModulus.Image = global::EvneNo.Properties.Resources.Image11;
            this.tsbRealModulus.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRealModulus.Name = "tsbRealModulus";
            this.tsbRealModulus.Size = new System.Drawing.Size(23, 22);
            this.tsbRealModulus.Text = "Вещественная часть";
            // 
            // tsbLog
            // 
            this.tsbLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbLog.Image = global::EvneNo.Properties.Resources.image14;
            this.tsbLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbLog.Name = "tsbLog";
            this.tsbLog.Size = new System.Drawing.Size(23, 22);
            this.tsbLog.Text = "Логарифм";
            this.tsbLog.ToolTipText = "Логарифмическая шкала масштаов";
            this.tsbLog.Click += new System.EventHandler(this.tsbLog_Click);
            // 
            // tsbUnselect
            // 
            this.tsbUnselect.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbUnselect.Image = global::EvneNo.Properties.Resources.Image18;
            this.tsbUnselect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbUnselect.Name = "tsbUnselect";
            this.tsbUnselect.Size = new System.Drawing.Size(23, 22);
            this.tsbUnselect.Text = "Вся полоса частот";
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // tsbBottomView
            // 
            this.tsbBottomView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbBottomView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOption1,
            this.tsmiOption2,
            this.toolStripSeparator4,
            this.tsmiNoBottomView});
            this.tsbBottomView.Image = ((System.Drawing.Image)(resources.GetObject("tsbBottomView.Image")));
            this.tsbBottomView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbBottomView.Name = "tsbBottomView";
            this.tsbBottomView.Size = new System.Drawing.Size(29, 22);
            this.tsbBottomView.Text = "Нижний график";
            this.tsbBottomView.ToolTipText = "Нижний график";
            this.tsbBottomView.Visible = false;
            // 
            // tsmiOption1
            // 
            this.tsmiOption1.Name = "tsmiOption1";
            this.tsmiOption1.Size = new System.Drawing.Size(228, 22);
            this.tsmiOption1.Text = "Scale-average Wavelet Power";
            // 
            // tsmiOption2
            // 
            this.tsmiOption2.Name = "tsmiOption2";
            this.tsmiOption2.Size = new System.Drawing.Size(228, 22);
            this.tsmiOption2.Text = "Фильтрация";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(225, 6);
            // 
            // tsmiNoBottomView
            // 
            this.tsmiNoBottomView.Name = "tsmiNoBottomView";
            this.tsmiNoBottomView.Size = new System.Drawing.Size(228, 22);
            this.tsmiNoBottomView.Text = "Не показывать";
            // 
            // panelTools
            // 
            this.panelTools.BackColor = System.Drawing.SystemColors.Control;
            this.panelTools.Controls.Add(this.trackBar1);
            this.panelTools.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelTools.Location = new System.Drawing.Point(0, 207);
            this.panelTools.Name = "panelTools";
            this.panelTools.Size = new System.Drawing.Size(1044, 22);
            this.panelTools.TabIndex = 7;
            // 
            // trackBar1
            // 
            this.trackBar1.Dock = System.Windows.Forms.DockStyle.Top;
            this.trackBar1.LargeChange = 50;
            this.trackBar1.Location = new System.Drawing.Point(0, 0);
            this.trackBar1.Maximum = 1000;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.trackBar1.Size = new System.Drawing.Size(1044, 45);
            this.trackBar1.TabIndex = 1;
            this.trackBar1.TickStyle = System.Windows.Forms.TickStyle.None;
            this.trackBar1.Value = 1;
            this.trackBar1.Scroll += new System.EventHandler(this.trackBar1_Scroll);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.colorLegend1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel1.Location = new System.Drawing.Point(963, 25);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(81, 182);
            this.panel1.TabIndex = 8;
            // 
            // colorLegend1
            // 
            this.colorLegend1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.colorLegend1.Location = new System.Drawing.Point(0, 0);
            this.colorLegend1.Name = "colorLegend1";
            this.colorLegend1.PaletteId = -1;
            this.colorLegend1.Size = new System.Drawing.Size(81, 182);
            this.colorLegend1.TabIndex = 0;
            this.colorLegend1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.colorLegend1_MouseClick);
            // 
            // cmsLegend
            // 
            this.cmsLegend.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiLegendRange});
            this.cmsLegend.Name = "cmsLegend";
            this.cmsLegend.ShowImageMargin = false;
            this.cmsLegend.Size = new System.Drawing.Size(140, 26);
            // 
            // tsmiLegendRange
            // 
            this.tsmiLegendRange.Name = "tsmiLegendRange";
            this.tsmiLegendRange.Size = new System.Drawing.Size(139, 22);
            this.tsmiLegendRange.Text = "Задать диапазон";
            this.tsmiLegendRange.Click += new System.EventHandler(this.tsmiLegendRange_Click);
            // 
            // bottomViewPanel
            // 
            this.bottomViewPanel.BackColor = System.Drawing.Color.White;
            this.bottomViewPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomViewPanel.Location = new System.Drawing.Point(0, 239);
            this.bottomViewPanel.Name = "bottomViewPanel";
            this.bottomViewPanel.Size = new System.Drawing.Size(1044, 200);
            this.bottomViewPanel.TabIndex = 9;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 229);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(1044, 10);
            this.splitter1.TabIndex = 0;
            this.splitter1.TabStop = false;
            // 
            // cmsBottomView
            // 
            this.cmsBottomView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiOption1Bottom,
            this.tsmiOption2Bottom,
            this.toolStripSeparator3,
            this.tsmiSaveIntegratedQuantity,
            this.tsmiCloseBottomView});
            this.cmsBottomView.Name = "cmsBottomView";
            this.cmsBottomView.Size = new System.Drawing.Size(229, 98);
            // 
            // tsmiOption1Bottom
            // 
            this.tsmiOption1Bottom.Name = "tsmiOption1Bottom";
            this.tsmiOption1Bottom.Size = new System.Drawing.Size(228, 22);
            this.tsmiOption1Bottom.Text = "Scale-average Wavelet Power";
            // 
            // tsmiOption2Bottom
            // 
            this.tsmiOption2Bottom.Name = "tsmiOption2Bottom";
            this.tsmiOption2Bottom.Size = new System.Drawing.Size(228, 22);
            this.tsmiOption2Bottom.Text = "Фильтрация";
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(225, 6);
            // 
            // tsmiSaveIntegratedQuantity
            // 
            this.tsmiSaveIntegratedQuantity.Name = "tsmiSaveIntegratedQuantity";
            this.tsmiSaveIntegratedQuantity.Size = new System.Drawing.Size(228, 22);
            this.tsmiSaveIntegratedQuantity.Text = "Сохранить";
            this.tsmiSaveIntegratedQuantity.Visible = false;
            // 
            // tsmiCloseBottomView
            // 
            this.tsmiCloseBottomView.Name = "tsmiCloseBottomView";
            this.tsmiCloseBottomView.Size = new System.Drawing.Size(228, 22);
            this.tsmiCloseBottomView.Text = "Закрыть";
            // 
            // panelPlot
            // 
            this.panelPlot.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelPlot.Location = new System.Drawing.Point(0, 25);
            this.panelPlot.Name = "panelPlot";
            this.panelPlot.Size = new System.Drawing.Size(963, 182);
            this.panelPlot.TabIndex = 10;
            this.panelPlot.Paint += new System.Windows.Forms.PaintEventHandler(this.panelPlot_Paint);
            this.panelPlot.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panelPlot_MouseDown);
            this.panelPlot.MouseLeave += new System.EventHandler(this.panelPlot_MouseLeave);
            this.panelPlot.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panelPlot_MouseMove);
            this.panelPlot.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panelPlot_MouseUp);
            // 
            // BaseCPView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(1044, 453);
            this.Controls.Add(this.panelPlot);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelTools);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.bottomViewPanel);
            this.Controls.Add(this.hScrollBar1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(300, 209);
            this.Name = "BaseCPView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Вейвлетограмма";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BaseCPView_FormClosing);
            this.Load += new System.EventHandler(this.BaseCPView_Load);
            this.Resize += new System.EventHandler(this.BaseCPView_Resize);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.panelTools.ResumeLayout(false);
            this.panelTools.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBar1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.cmsLegend.ResumeLayout(false);
            this.cmsBottomView.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected System.Windows.Forms.HScrollBar hScrollBar1;
        protected System.Windows.Forms.ToolStrip toolStrip1;
        protected System.Windows.Forms.ToolStripButton tsbAutoscale;
        protected System.Windows.Forms.ToolStripButton tsbRealModulus;
        protected System.Windows.Forms.ToolStripButton tsbParameters;
        protected System.Windows.Forms.ToolStripButton toolStripButton4;
        protected System.Windows.Forms.Panel panelTools;
        protected System.Windows.Forms.TrackBar trackBar1;
        protected System.Windows.Forms.Panel panel1;
        protected ColorLegend colorLegend1;
        protected System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        protected System.Windows.Forms.ToolStripButton tsbLog;
        protected System.Windows.Forms.ToolStripButton tsbUnselect;
        private System.Windows.Forms.ContextMenuStrip cmsLegend;
        private System.Windows.Forms.ToolStripMenuItem tsmiLegendRange;
        private System.Windows.Forms.Panel bottomViewPanel;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        protected System.Windows.Forms.ToolStripDropDownButton tsbBottomView;
        protected System.Windows.Forms.ToolStripMenuItem tsmiOption1;
        protected System.Windows.Forms.ToolStripMenuItem tsmiOption2;
        protected System.Windows.Forms.ToolStripMenuItem tsmiNoBottomView;
        protected System.Windows.Forms.ContextMenuStrip cmsBottomView;
        protected System.Windows.Forms.ToolStripMenuItem tsmiOption1Bottom;
        protected System.Windows.Forms.ToolStripMenuItem tsmiOption2Bottom;
        protected System.Windows.Forms.ToolStripMenuItem tsmiCloseBottomView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        protected System.Windows.Forms.ToolStripMenuItem tsmiSaveIntegratedQuantity;
        protected System.Windows.Forms.Panel panelPlot;
    }
}
