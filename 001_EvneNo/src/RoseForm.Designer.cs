namespace EvneNo
{
    partial class RoseForm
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
            this.panelTop = new System.Windows.Forms.Panel();
            this.cbShowGrid = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbPalette = new EvneNo.Controls.FlatComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btnCustomBins = new System.Windows.Forms.Button();
            this.tbSpeedBins = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbSelectedInterval = new System.Windows.Forms.CheckBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.plotPanel = new System.Windows.Forms.Panel();
            this.legendPanel = new System.Windows.Forms.Panel();
            this.cmbDirBins = new EvneNo.Controls.FlatComboBox();
            this.panelTop.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelTop
            // 
            this.panelTop.Controls.Add(this.cmbDirBins);
            this.panelTop.Controls.Add(this.cbShowGrid);
            this.panelTop.Controls.Add(this.label2);
            this.panelTop.Controls.Add(this.cmbPalette);
            this.panelTop.Controls.Add(this.label7);
            this.panelTop.Controls.Add(this.btnCustomBins);
            this.panelTop.Controls.Add(this.tbSpeedBins);
            this.panelTop.Controls.Add(this.label1);
            this.panelTop.Controls.Add(this.cbSelectedInterval);
            this.panelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelTop.Location = new System.Drawing.Point(0, 0);
            this.panelTop.Name = "panelTop";
            this.panelTop.Size = new System.Drawing.Size(441, 132);
            this.panelTop.TabIndex = 6;
            // 
            // cbShowGrid
            // 
            this.cbShowGrid.AutoSize = true;
            this.cbShowGrid.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbShowGrid.Location = new System.Drawing.Point(12, 108);
            this.cbShowGrid.Name = "cbShowGrid";
            this.cbShowGrid.Size = new System.Drawing.Size(116, 17);
            this.cbShowGrid.TabIndex = 37;
            this.cbShowGrid.Text = "Отображать сетку";
            this.cbShowGrid.UseVisualStyleBackColor = true;
            this.cbShowGrid.CheckedChanged += new System.EventHandler(this.cbShowGrid_CheckedChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 57);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(127, 13);
            this.label2.TabIndex = 36;
            this.label2.Text = "Сегменты направления";
            // 
            // cmbPalette
            // 
            this.cmbPalette.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbPalette.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmbPalette.FormattingEnabled = true;
            this.cmbPalette.Location = new System.Drawing.Point(143, 81);
            this.cmbPalette.Name = "cmbPalette";
            this.cmbPalette.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmbPalette.Size = new System.Drawing.Size(122, 21);
            this.cmbPalette.TabIndex = 33;
            this.cmbPalette.SelectedIndexChanged += new System.EventHandler(this.cmbPalette_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(12, 84);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(50, 13);
            this.label7.TabIndex = 34;
            this.label7.Text = "Палитра";
            // 
            // btnCustomBins
            // 
            this.btnCustomBins.Enabled = false;
            this.btnCustomBins.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.btnCustomBins.Location = new System.Drawing.Point(282, 26);
            this.btnCustomBins.Name = "btnCustomBins";
            this.btnCustomBins.Size = new System.Drawing.Size(83, 24);
            this.btnCustomBins.TabIndex = 26;
            this.btnCustomBins.Text = "Настроить";
            this.btnCustomBins.UseVisualStyleBackColor = true;
            // 
            // tbSpeedBins
            // 
            this.tbSpeedBins.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbSpeedBins.Location = new System.Drawing.Point(142, 28);
            this.tbSpeedBins.Name = "tbSpeedBins";
            this.tbSpeedBins.Size = new System.Drawing.Size(124, 20);
            this.tbSpeedBins.TabIndex = 25;
            this.tbSpeedBins.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbSpeedBins.TextChanged += new System.EventHandler(this.tbSpeedBins_TextChanged);
            this.tbSpeedBins.Validated += new System.EventHandler(this.tbSpeedBins_Validated);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(108, 13);
            this.label1.TabIndex = 24;
            this.label1.Text = "Сегменты скорости";
            // 
            // cbSelectedInterval
            // 
            this.cbSelectedInterval.AutoSize = true;
            this.cbSelectedInterval.Checked = global::EvneNo.Properties.Settings.Default.waveStatSelectedInterval;
            this.cbSelectedInterval.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::EvneNo.Properties.Settings.Default, "waveStatSelectedInterval", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.cbSelectedInterval.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cbSelectedInterval.Location = new System.Drawing.Point(12, 5);
            this.cbSelectedInterval.Name = "cbSelectedInterval";
            this.cbSelectedInterval.Size = new System.Drawing.Size(293, 17);
            this.cbSelectedInterval.TabIndex = 0;
            this.cbSelectedInterval.Text = "Расчитывать параметры для выбранного фрагмента";
            this.cbSelectedInterval.UseVisualStyleBackColor = true;
            this.cbSelectedInterval.CheckedChanged += new System.EventHandler(this.cbSelectedInterval_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.plotPanel);
            this.panel1.Controls.Add(this.legendPanel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 132);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(441, 261);
            this.panel1.TabIndex = 7;
            // 
            // plotPanel
            // 
            this.plotPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.plotPanel.Location = new System.Drawing.Point(0, 0);
            this.plotPanel.Name = "plotPanel";
            this.plotPanel.Size = new System.Drawing.Size(344, 261);
            this.plotPanel.TabIndex = 1;
            this.plotPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.plotPanel_Paint);
            // 
            // legendPanel
            // 
            this.legendPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.legendPanel.Location = new System.Drawing.Point(344, 0);
            this.legendPanel.Name = "legendPanel";
            this.legendPanel.Size = new System.Drawing.Size(97, 261);
            this.legendPanel.TabIndex = 0;
            this.legendPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.legendPanel_Paint);
            // 
            // cmbDirBins
            // 
            this.cmbDirBins.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbDirBins.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmbDirBins.FormattingEnabled = true;
            this.cmbDirBins.Items.AddRange(new object[] {
            "8",
            "16"});
            this.cmbDirBins.Location = new System.Drawing.Point(143, 53);
            this.cmbDirBins.Name = "cmbDirBins";
            this.cmbDirBins.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmbDirBins.Size = new System.Drawing.Size(122, 21);
            this.cmbDirBins.TabIndex = 38;
            this.cmbDirBins.SelectedIndexChanged += new System.EventHandler(this.cmbDirBins_SelectedIndexChanged);
            // 
            // RoseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(441, 393);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panelTop);
            this.Name = "RoseForm";
            this.Text = "RoseForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RoseForm_FormClosed);
            this.Load += new System.EventHandler(this.RoseForm_Load);
            this.Resize += new System.EventHandler(this.RoseForm_Resize);
            this.panelTop.ResumeLayout(false);
            this.panelTop.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelTop;
        private System.Windows.Forms.CheckBox cbSelectedInterval;
        private System.Windows.Forms.Button btnCustomBins;
        private System.Windows.Forms.TextBox tbSpeedBins;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private EvneNo.Controls.FlatComboBox cmbPalette;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel plotPanel;
        private System.Windows.Forms.Panel legendPanel;
        private System.Windows.Forms.CheckBox cbShowGrid;
        private EvneNo.Controls.FlatComboBox cmbDirBins;
    }
}
