/*
 * Modal dialog that edits a SpectrogramParam in place. The constructor copies the parameter into
 * the controls. The legend box writes through immediately, while range, orientation, window,
 * polynomial degree, slider and palette are written only by the OK handler. That handler validates
 * first and sets DialogResult to None to keep the dialog open on bad input. The slider and the
 * three radio buttons drive each other: 0 means maximum frequency resolution, 100 maximum time
 * resolution, and anything between means the compromise choice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EvneNo.Properties;

namespace EvneNo
{
    public class SpectrogramViewOptions : Form
    {
        /// <summary>
        /// The caller's own object, not a copy, so the legend change and the clamp of f1 stay in it
        /// even if the dialog is cancelled.
        /// </summary>
        SpectrogramParam m_param;

        private IContainer components;
        private Button button2;
        private Button button1;
        private GroupBox groupBox2;
        private GroupBox groupBox5;
        private CheckBox cbLegend;
        private Label label7;
        private Button button3;
        private TextBox tbEnd;
        private Label label2;
        private TextBox tbBegin;
        private Label label1;
        private CheckBox cbReverseOYScale;
        private WindowingControl windowingControl1;
        private ToolTip toolTip1;
        private EvneNo.Controls.FlatComboBox cmbPalette;
        private GroupBox groupBox1;
        private RadioButton rbCompromize;
        private RadioButton rbMaxTimeResolution;
        private RadioButton rbMaxFreqResolution;
        protected TrackBar trackBar1;

        public SpectrogramViewOptions(SpectrogramParam param)
        {
            InitializeComponent();

            m_param = param;

            tbBegin.Text = param.f0.ToString(MainSettings.m_nfi);
            // Clamps the caller's f1 to the Nyquist frequency before it is shown.
            param.f1 = Math.Min(param.f1, ChannelList.NyquistFrequency);
            tbEnd.Text = param.f1.ToString(MainSettings.m_nfi);
            cbReverseOYScale.Checked = param.reverseOYScale;

            string[] palettes = param.Palettes;
            this.cmbPalette.Items.AddRange(palettes);
            this.cmbPalette.SelectedIndex = param.Palette;
            cbLegend.Checked = m_param.ShowLegend;
            this.windowingControl1.WindowingParam = param.winParam;
            this.windowingControl1.PolyfitDegree = param.polyfitDegree;
            // Maps 0..1 onto the 0..100 slider, rounding (0.257 gives 26, and 0.29, whose product
            // lies just below 29, gives 29). Setting Value raises ValueChanged, which checks the
            // matching radio button. A result outside 0..100 throws.
            this.trackBar1.Value = (int)Math.Round(param.compromizeValue * 100);
        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Only the text boxes change; the range reaches the parameter when OK is pressed.
            tbBegin.Text = "0";
            tbEnd.Text = ChannelList.NyquistFrequency.ToString(MainSettings.m_nfi);
        }

        private void cmbPalette_SelectedIndexChanged(object sender, EventArgs e)
        {
            m_param.Palette = cmbPalette.SelectedIndex;
        }

        private void cbLegend_CheckedChanged(object sender, EventArgs e)
        {
            m_param.ShowLegend = cbLegend.Checked;
        }

        private void DecimalTextBox_TextChanged(object sender, EventArgs e)
        {
            TextBoxProcessor.ProcessDecimal((TextBox)sender, true);
        }

        public SpectrogramParam Parameters
        {
            get { return m_param; }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string error;
            if (!windowingControl1.WindowingParam.ValidateParameter(out error))
            {
                MessageBox.Show(error);
                // button1 carries DialogResult.OK, which would close the form after this handler;
                // None keeps it open.
                DialogResult = DialogResult.None;
                return;
            }
            
            double f0 = tbBegin.Text == "" ? 0 : Convert.ToDouble(tbBegin.Text, MainSettings.m_nfi);
            double f1 = tbEnd.Text == "" ? 0 : Convert.ToDouble(tbEnd.Text, MainSettings.m_nfi);

            // Negative starts become 0 and ends above Nyquist are cut to it: with Nyquist 50,
            // -5..80 becomes 0..50. An empty or reversed range, such as 60..80 becoming 60..50, is
            // refused without a message.
            f0 = Math.Max(0, f0);
            f1 = Math.Min(f1, ChannelList.NyquistFrequency);

            if (f0 >= f1)
            {
                DialogResult = DialogResult.None;
                return;
            }

            m_param.f0 = f0;
            m_param.f1 = f1;
            m_param.reverseOYScale = cbReverseOYScale.Checked;

            m_param.winParam = windowingControl1.WindowingParam;
            // The slider's 0..100 goes back to 0..1, so 37 is stored as 0.37.
            m_param.compromizeValue = trackBar1.Value / 100.0;
            m_param.polyfitDegree = windowingControl1.PolyfitDegree;
            m_param.Palette = cmbPalette.SelectedIndex;
        }

        private void tbDFTWidth_TextChanged(object sender, EventArgs e)
        {

        }

        private void tbNSegments_TextChanged(object sender, EventArgs e)
        {
        }

        private void tbOverlap_TextChanged(object sender, EventArgs e)
        {
        }

        private void tbOverlap_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void trackBar1_Scroll(object sender, EventArgs e)
        {
        }

        private void trackBar1_ValueChanged(object sender, EventArgs e)
        {
            // Checking a radio button raises its CheckedChanged; for 0 or 100 that handler sets
            // the slider to the value it already has.
            if (trackBar1.Value == 0)
            {
                rbMaxFreqResolution.Checked = true;
                return;
            }
            if (trackBar1.Value == 100)
            {
                rbMaxTimeResolution.Checked = true;
                return;
            }
            rbCompromize.Checked = true;
        }

        private void rbMaxFreqResolution_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMaxFreqResolution.Checked)
            {
                trackBar1.Value = 0;
            }
        }

        private void rbMaxTimeResolution_CheckedChanged(object sender, EventArgs e)
        {
            if (rbMaxTimeResolution.Checked)
            {
                trackBar1.Value = 100;
            }
        }

        private void rbCompromize_CheckedChanged(object sender, EventArgs e)
        {
            if (rbCompromize.Checked)
            {
                // Choosing compromise from either end moves the slider to 50; an intermediate
                // value is kept.
                if (trackBar1.Value == 0 || trackBar1.Value == 100)
                {
                    trackBar1.Value = 50;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The slider runs 0..100, and Value 1 is assigned before ValueChanged is
        /// attached, so that assignment runs no handler. The OK button carries both DialogResult.OK
        /// and button1_Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.button2 = new Button();
            this.button1 = new Button();
            this.groupBox2 = new GroupBox();
            this.cbReverseOYScale = new CheckBox();
            this.button3 = new Button();
            this.tbEnd = new TextBox();
            this.label2 = new Label();
            this.tbBegin = new TextBox();
            this.label1 = new Label();
            this.groupBox5 = new GroupBox();
            this.cmbPalette = new EvneNo.Controls.FlatComboBox();
            this.cbLegend = new CheckBox();
            this.label7 = new Label();
            this.windowingControl1 = new WindowingControl();
            this.toolTip1 = new ToolTip(this.components);
            this.groupBox1 = new GroupBox();
            this.rbCompromize = new RadioButton();
            this.rbMaxTimeResolution = new RadioButton();
            this.rbMaxFreqResolution = new RadioButton();
            this.trackBar1 = new TrackBar();
            this.groupBox2.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.trackBar1)).BeginInit();
            this.SuspendLayout();
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.FlatStyle = FlatStyle.Popup;
            this.button2.Location = new Point(135, 488);
            this.button2.Name = "button2";
            this.button2.Size = new Size(72, 23);
            this.button2.TabIndex = 25;
            this.button2.Text = "Отмена";
            this.button2.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Popup;
            this.button1.Location = new Point(57, 488);
            this.button1.Name = "button1";
            this.button1.Size = new Size(72, 23);
            this.button1.TabIndex = 24;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbReverseOYScale);
            this.groupBox2.Controls.Add(this.button3);
            this.groupBox2.Controls.Add(this.tbEnd);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.tbBegin);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Location = new Point(4, 11);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(279, 86);
            this.groupBox2.TabIndex = 26;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Частоты";
            // 
            // cbReverseOYScale
            // 
            this.cbReverseOYScale.AutoSize = true;
            this.cbReverseOYScale.FlatStyle = FlatStyle.Flat;
            this.cbReverseOYScale.Location = new Point(8, 50);
            this.cbReverseOYScale.Name = "cbReverseOYScale";
            this.cbReverseOYScale.Size = new Size(142, 17);
            this.cbReverseOYScale.TabIndex = 34;
            this.cbReverseOYScale.Text = "Низкие частоты сверху";
            this.cbReverseOYScale.UseVisualStyleBackColor = true;
            // 
            // button3
            // 
            this.button3.FlatStyle = FlatStyle.Popup;
            this.button3.Location = new Point(220, 22);
            this.button3.Name = "button3";
            this.button3.Size = new Size(41, 24);
            this.button3.TabIndex = 23;
            this.button3.Text = "Все";
            this.button3.UseVisualStyleBackColor = true;
            this.button3.Click += new EventHandler(this.button3_Click);
            // 
            // tbEnd
            // 
            this.tbEnd.BorderStyle = BorderStyle.FixedSingle;
            this.tbEnd.Location = new Point(143, 24);
            this.tbEnd.Name = "tbEnd";
            this.tbEnd.Size = new Size(65, 20);
            this.tbEnd.TabIndex = 22;
            this.tbEnd.TextAlign = HorizontalAlignment.Right;
            this.tbEnd.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(117, 26);
            this.label2.Name = "label2";
            this.label2.Size = new Size(19, 13);
            this.label2.TabIndex = 21;
            this.label2.Text = "до";
            // 
            // tbBegin
            // 
            this.tbBegin.BorderStyle = BorderStyle.FixedSingle;
            this.tbBegin.Location = new Point(34, 24);
            this.tbBegin.Name = "tbBegin";
            this.tbBegin.Size = new Size(65, 20);
            this.tbBegin.TabIndex = 20;
            this.tbBegin.TextAlign = HorizontalAlignment.Right;
            this.tbBegin.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(9, 26);
            this.label1.Name = "label1";
            this.label1.Size = new Size(18, 13);
            this.label1.TabIndex = 19;
            this.label1.Text = "от";
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.cmbPalette);
            this.groupBox5.Controls.Add(this.cbLegend);
            this.groupBox5.Controls.Add(this.label7);
            this.groupBox5.Location = new Point(4, 250);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new Size(279, 78);
            this.groupBox5.TabIndex = 35;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Изображение";
            // 
            // cmbPalette
            // 
            this.cmbPalette.FlatStyle = FlatStyle.Flat;
            this.cmbPalette.FormattingEnabled = true;
            this.cmbPalette.Location = new Point(115, 20);
            this.cmbPalette.Name = "cmbPalette";
            this.cmbPalette.Size = new Size(144, 21);
            this.cmbPalette.TabIndex = 56;
            // 
            // cbLegend
            // 
            this.cbLegend.AutoSize = true;
            this.cbLegend.FlatStyle = FlatStyle.Flat;
            this.cbLegend.Location = new Point(12, 43);
            this.cbLegend.Name = "cbLegend";
            this.cbLegend.Size = new Size(129, 17);
            this.cbLegend.TabIndex = 33;
            this.cbLegend.Text = "Показывать легенду";
            this.cbLegend.UseVisualStyleBackColor = true;
            this.cbLegend.CheckedChanged += new EventHandler(this.cbLegend_CheckedChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(9, 20);
            this.label7.Name = "label7";
            this.label7.Size = new Size(50, 13);
            this.label7.TabIndex = 32;
            this.label7.Text = "Палитра";
            // 
            // windowingControl1
            // 
            this.windowingControl1.Location = new Point(12, 100);
            this.windowingControl1.Name = "windowingControl1";
            this.windowingControl1.PolyfitDegree = -1;
            this.windowingControl1.ShowRemovePolynom = true;
            this.windowingControl1.Size = new Size(253, 144);
            this.windowingControl1.TabIndex = 41;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbCompromize);
            this.groupBox1.Controls.Add(this.rbMaxTimeResolution);
            this.groupBox1.Controls.Add(this.rbMaxFreqResolution);
            this.groupBox1.Controls.Add(this.trackBar1);
            this.groupBox1.Location = new Point(4, 340);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(279, 142);
            this.groupBox1.TabIndex = 42;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Для коротких интервалов";
            // 
            // rbCompromize
            // 
            this.rbCompromize.AutoSize = true;
            this.rbCompromize.FlatStyle = FlatStyle.Flat;
            this.rbCompromize.Location = new Point(12, 65);
            this.rbCompromize.Name = "rbCompromize";
            this.rbCompromize.Size = new Size(89, 17);
            this.rbCompromize.TabIndex = 2;
            this.rbCompromize.TabStop = true;
            this.rbCompromize.Text = "Компромисс";
            this.rbCompromize.UseVisualStyleBackColor = true;
            this.rbCompromize.CheckedChanged += new EventHandler(this.rbCompromize_CheckedChanged);
            // 
            // rbMaxTimeResolution
            // 
            this.rbMaxTimeResolution.AutoSize = true;
            this.rbMaxTimeResolution.FlatStyle = FlatStyle.Flat;
            this.rbMaxTimeResolution.Location = new Point(12, 42);
            this.rbMaxTimeResolution.Name = "rbMaxTimeResolution";
            this.rbMaxTimeResolution.Size = new Size(225, 17);
            this.rbMaxTimeResolution.TabIndex = 1;
            this.rbMaxTimeResolution.TabStop = true;
            this.rbMaxTimeResolution.Text = "Максимальное временное разрешение";
            this.rbMaxTimeResolution.UseVisualStyleBackColor = true;
            this.rbMaxTimeResolution.CheckedChanged += new EventHandler(this.rbMaxTimeResolution_CheckedChanged);
            // 
            // rbMaxFreqResolution
            // 
            this.rbMaxFreqResolution.AutoSize = true;
            this.rbMaxFreqResolution.FlatStyle = FlatStyle.Flat;
            this.rbMaxFreqResolution.Location = new Point(12, 19);
            this.rbMaxFreqResolution.Name = "rbMaxFreqResolution";
            this.rbMaxFreqResolution.Size = new Size(220, 17);
            this.rbMaxFreqResolution.TabIndex = 0;
            this.rbMaxFreqResolution.TabStop = true;
            this.rbMaxFreqResolution.Text = "Максимальное частотное разрешение";
            this.rbMaxFreqResolution.UseVisualStyleBackColor = true;
            this.rbMaxFreqResolution.CheckedChanged += new EventHandler(this.rbMaxFreqResolution_CheckedChanged);
            // 
            // trackBar1
            // 
            this.trackBar1.LargeChange = 50;
            this.trackBar1.Location = new Point(6, 94);
            this.trackBar1.Maximum = 100;
            this.trackBar1.Name = "trackBar1";
            this.trackBar1.RightToLeft = RightToLeft.No;
            this.trackBar1.Size = new Size(270, 45);
            this.trackBar1.TabIndex = 3;
            this.trackBar1.TickStyle = TickStyle.None;
            this.trackBar1.Value = 1;
            this.trackBar1.ValueChanged += new EventHandler(this.trackBar1_ValueChanged);
            // 
            // SpectrogramViewOptions
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(287, 524);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.windowingControl1);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpectrogramViewOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Параметры (Спектрограмма)";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.trackBar1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
