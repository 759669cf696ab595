namespace EvneNo
{
  partial class ChannelStatisticsForm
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
      this.panel2 = new System.Windows.Forms.Panel();
      this.panel4 = new System.Windows.Forms.Panel();
      this.tbKStats = new System.Windows.Forms.TextBox();
      this.panel3 = new System.Windows.Forms.Panel();
      this.tbStats = new System.Windows.Forms.TextBox();
      this.panelTop = new System.Windows.Forms.Panel();
      this.cbSelectedInterval = new System.Windows.Forms.CheckBox();
      this.panelHist = new System.Windows.Forms.Panel();
      this.panel2.SuspendLayout();
      this.panel4.SuspendLayout();
      this.panel3.SuspendLayout();
      panelTop.SuspendLayout();
      this.SuspendLayout();
      // 
      // panel2
      // 
      this.panel2.Controls.Add(this.panel4);
      this.panel2.Controls.Add(this.panel3);
      this.panel2.Controls.Add(panelTop);
      this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
      this.panel2.Location = new System.Drawing.Point(0, 0);
      this.panel2.Name = "panel2";
      this.panel2.Size = new System.Drawing.Size(601, 135);
      this.panel2.TabIndex = 3;
      // 
      // panel4
      // 
      this.panel4.Controls.Add(this.tbKStats);
      this.panel4.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panel4.Location = new System.Drawing.Point(280, 29);
      this.panel4.Name = "panel4";
      this.panel4.Size = new System.Drawing.Size(321, 106);
      this.panel4.TabIndex = 1;
      // 
      // tbKStats
      // 
      this.tbKStats.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tbKStats.Location = new System.Drawing.Point(0, 0);
      this.tbKStats.Multiline = true;
      this.tbKStats.Name = "tbKStats";
      this.tbKStats.ReadOnly = true;
      this.tbKStats.Size = new System.Drawing.Size(321, 106);
      this.tbKStats.TabIndex = 1;
      // 
      // panel3
      // 
      this.panel3.Controls.Add(this.tbStats);
      this.panel3.Dock = System.Windows.Forms.DockStyle.Left;
      this.panel3.Location = new System.Drawing.Point(0, 29);
      this.panel3.Name = "panel3";
      this.panel3.Size = new System.Drawing.Size(280, 106);
      this.panel3.TabIndex = 0;
      // 
      // tbStats
      // 
      this.tbStats.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tbStats.Location = new System.Drawing.Point(0, 0);
      this.tbStats.Multiline = true;
      this.tbStats.Name = "tbStats";
      this.tbStats.ReadOnly = true;
      this.tbStats.Size = new System.Drawing.Size(280, 106);
      this.tbStats.TabIndex = 0;
      // 
      // panelTop
      // 
      panelTop.Controls.Add(this.cbSelectedInterval);
      panelTop.Dock = System.Windows.Forms.DockStyle.Top;
      panelTop.Location = new System.Drawing.Point(0, 0);
      panelTop.Name = "panelTop";
      panelTop.Size = new System.Drawing.Size(601, 29);
      panelTop.TabIndex = 5;
      // 
      // cbSelectedInterval
      // 
      this.cbSelectedInterval.AutoSize = true;
      this.cbSelectedInterval.Checked = global::EvneNo.Properties.Settings.Default.chanStatSelectedInterval;
      this.cbSelectedInterval.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::EvneNo.Properties.Settings.Default, "chanStatSelectedInterval", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
      this.cbSelectedInterval.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
      this.cbSelectedInterval.Location = new System.Drawing.Point(12, 5);
      this.cbSelectedInterval.Name = "cbSelectedInterval";
      this.cbSelectedInterval.Size = new System.Drawing.Size(293, 17);
      this.cbSelectedInterval.TabIndex = 0;
      this.cbSelectedInterval.Text = "Расчитывать параметры для выбранного фрагмента";
      this.cbSelectedInterval.UseVisualStyleBackColor = true;
      this.cbSelectedInterval.CheckedChanged += new System.EventHandler(this.cbSelectedInterval_CheckedChanged);
      // 
      // panelHist
      // 
      this.panelHist.BackColor = System.Drawing.Color.White;
      this.panelHist.Dock = System.Windows.Forms.DockStyle.Fill;
      this.panelHist.Location = new System.Drawing.Point(0, 135);
      this.panelHist.Name = "panelHist";
      this.panelHist.Size = new System.Drawing.Size(601, 286);
      this.panelHist.TabIndex = 4;
      this.panelHist.Paint += new System.Windows.Forms.PaintEventHandler(this.panelHist_Paint);
      // 
      // ChannelStatisticsForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(601, 421);
      this.Controls.Add(this.panelHist);
      this.Controls.Add(this.panel2);
      this.Name = "ChannelStatisticsForm";
      this.Text = "Статистики 1-го порядка";
      this.Load += new System.EventHandler(this.ChannelStatisticsForm_Load);
      this.Resize += new System.EventHandler(this.ChannelStatisticsForm_Resize);
      this.panel2.ResumeLayout(false);
      this.panel4.ResumeLayout(false);
      this.panel4.PerformLayout();
      this.panel3.ResumeLayout(false);
      this.panel3.PerformLayout();
      panelTop.ResumeLayout(false);
      panelTop.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.Panel panel4;
    private System.Windows.Forms.Panel panel3;
    private System.Windows.Forms.TextBox tbStats;
    private System.Windows.Forms.TextBox tbKStats;
    private System.Windows.Forms.Panel panelHist;
    private System.Windows.Forms.Panel panelTop;
    private System.Windows.Forms.CheckBox cbSelectedInterval;
  }
}
