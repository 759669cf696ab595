namespace EvneNo.Filtration {
    partial class FiltrationWavelet {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.tbUpper = new System.Windows.Forms.TextBox();
            this.tbLower = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.tbResolution = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.cmbWavelets = new EvneNo.Controls.FlatComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.rbConstant = new System.Windows.Forms.RadioButton();
            this.rbMirror = new System.Windows.Forms.RadioButton();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.label6);
            this.groupBox3.Controls.Add(this.tbUpper);
            this.groupBox3.Controls.Add(this.tbLower);
            this.groupBox3.Location = new System.Drawing.Point(3, 39);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(336, 76);
            this.groupBox3.TabIndex = 1;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Масштабы";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(11, 52);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(49, 13);
            this.label5.TabIndex = 30;
            this.label5.Text = "Верхний";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(11, 26);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(47, 13);
            this.label6.TabIndex = 29;
            this.label6.Text = "Нижний";
            // 
            // tbUpper
            // 
            this.tbUpper.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbUpper.Location = new System.Drawing.Point(119, 50);
            this.tbUpper.Name = "tbUpper";
            this.tbUpper.Size = new System.Drawing.Size(82, 20);
            this.tbUpper.TabIndex = 28;
            this.tbUpper.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbUpper.TextChanged += new System.EventHandler(this.tbUpper_TextChanged);
            this.tbUpper.Validating += new System.ComponentModel.CancelEventHandler(this.tbUpper_Validating);
            this.tbUpper.Validated += new System.EventHandler(this.tbUpper_Validated);
            // 
            // tbLower
            // 
            this.tbLower.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbLower.Location = new System.Drawing.Point(119, 24);
            this.tbLower.Name = "tbLower";
            this.tbLower.Size = new System.Drawing.Size(82, 20);
            this.tbLower.TabIndex = 27;
            this.tbLower.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbLower.TextChanged += new System.EventHandler(this.tbLower_TextChanged);
            this.tbLower.Validating += new System.ComponentModel.CancelEventHandler(this.tbLower_Validating);
            this.tbLower.Validated += new System.EventHandler(this.tbLower_Validated);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 123);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(70, 13);
            this.label1.TabIndex = 31;
            this.label1.Text = "Разрешение";
            // 
            // tbResolution
            // 
            this.tbResolution.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbResolution.Location = new System.Drawing.Point(122, 121);
            this.tbResolution.Name = "tbResolution";
            this.tbResolution.Size = new System.Drawing.Size(82, 20);
            this.tbResolution.TabIndex = 30;
            this.tbResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbResolution.TextChanged += new System.EventHandler(this.tbResolution_TextChanged);
            this.tbResolution.Validating += new System.ComponentModel.CancelEventHandler(this.tbResolution_Validating);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(14, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(102, 13);
            this.label2.TabIndex = 32;
            this.label2.Text = "Базисный вейвлет";
            // 
            // cmbWavelets
            // 
            this.cmbWavelets.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.cmbWavelets.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.cmbWavelets.FormattingEnabled = true;
            this.cmbWavelets.Location = new System.Drawing.Point(122, 6);
            this.cmbWavelets.Name = "cmbWavelets";
            this.cmbWavelets.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.cmbWavelets.Size = new System.Drawing.Size(117, 21);
            this.cmbWavelets.TabIndex = 33;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(14, 148);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(63, 13);
            this.label3.TabIndex = 34;
            this.label3.Text = "Дополнять";
            // 
            // rbConstant
            // 
            this.rbConstant.AutoSize = true;
            this.rbConstant.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rbConstant.Location = new System.Drawing.Point(122, 146);
            this.rbConstant.Name = "rbConstant";
            this.rbConstant.Size = new System.Drawing.Size(140, 17);
            this.rbConstant.TabIndex = 35;
            this.rbConstant.TabStop = true;
            this.rbConstant.Text = "краевыми значениями";
            this.rbConstant.UseVisualStyleBackColor = true;
            // 
            // rbMirror
            // 
            this.rbMirror.AutoSize = true;
            this.rbMirror.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.rbMirror.Location = new System.Drawing.Point(261, 146);
            this.rbMirror.Name = "rbMirror";
            this.rbMirror.Size = new System.Drawing.Size(78, 17);
            this.rbMirror.TabIndex = 36;
            this.rbMirror.TabStop = true;
            this.rbMirror.Text = "зеркально";
            this.rbMirror.UseVisualStyleBackColor = true;
            // 
            // FiltrationWavelet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.rbMirror);
            this.Controls.Add(this.rbConstant);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cmbWavelets);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbResolution);
            this.Controls.Add(this.groupBox3);
            this.Name = "FiltrationWavelet";
            this.Size = new System.Drawing.Size(342, 171);
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox tbUpper;
        private System.Windows.Forms.TextBox tbLower;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbResolution;
        private System.Windows.Forms.Label label2;
        private Controls.FlatComboBox cmbWavelets;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.RadioButton rbConstant;
        private System.Windows.Forms.RadioButton rbMirror;
    }
}
