/*
 * Edits a WaveletParam and a ReconstructionParam in a dialog. The constructor copies their values
 * into the controls, and the OK handler validates the text fields and writes the controls back
 * into the same two objects, which the properties then return. Nothing is written on Cancel or on
 * invalid input, because every check runs before the first assignment. Whether the parameter is an
 * XwtParam decides both which controls are enabled and which branch the OK handler takes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Scalogram parameters. The caller passes copies and reads them back after OK. For a
    /// cross-wavelet view (an XwtParam) the scale range is fixed and there is no reconstruction;
    /// the phase arrows are set instead.
    /// </summary>
    public class WaveletViewOptions : Form
    {
        WaveletParam m_param;
        /// <summary>
        /// Holds m_param seen as an XwtParam, or null for a plain wavelet view.
        /// </summary>
        XwtParam m_xwt;
        ReconstructionParam m_rec;

        private GroupBox groupBox1;
        private Label label1;
        private EvneNo.Controls.FlatComboBox cmbWavelet;
        private Label label2;
        private EvneNo.Controls.FlatComboBox cmbExtMethod;
        private CheckBox cbAllScales;
        private TextBox tbScale1;
        private TextBox tbScale2;
        private CheckBox cbLogScale;
        private CheckBox cbCOI;
        private CheckBox cbSignificance;
        private GroupBox groupBox2;
        private Label label3;
        private EvneNo.Controls.FlatComboBox cmbPalette;
        private CheckBox cbLegend;
        private CheckBox cbLogPalette;
        private CheckBox cbDerivative;
        private GroupBox groupBox3;
        private CheckBox cbReconstruction;
        private TextBox tbS1;
        private TextBox tbS2;
        private CheckBox cbShowArg;
        private TextBox tbArgStep;
        private Button button1;
        private Button button2;

        public WaveletViewOptions(WaveletParam p, ReconstructionParam rp)
        {
            InitializeComponent();
            m_param = p;
            m_xwt = p as XwtParam;
            m_rec = rp;
            cmbWavelet.Items.AddRange(WaveletParam.WaveletFunctions);
            // Indices map straight onto enum values, so the list order must match
            // WaveletParam.Wavelets, and the three fixed entries of cmbExtMethod must match
            // ExtentionMethod.
            cmbWavelet.SelectedIndex = (int)p.Wavelet;
            cmbExtMethod.SelectedIndex = (int)p.ExtMethod;
            cbAllScales.Checked = p.UseAllScales;
            tbScale1.Text = p.Scale1.ToString(MainSettings.m_nfi);
            tbScale2.Text = p.Scale2.ToString(MainSettings.m_nfi);
            cbLogScale.Checked = p.LogarithmicScale;
            cbCOI.Checked = p.ShowCOI;
            cbSignificance.Checked = p.ShowSignificance;
            cmbPalette.Items.AddRange(p.Palettes);
            cmbPalette.SelectedIndex = p.Palette;
            cbLegend.Checked = p.ShowLegend;
            cbLogPalette.Checked = p.LogPalette;
            cbDerivative.Checked = p.EnableDerivativeView;
            cbReconstruction.Checked = rp.ReconstructionEnabled;
            tbS1.Text = rp.S1.ToString(MainSettings.m_nfi);
            tbS2.Text = rp.S2.ToString(MainSettings.m_nfi);
            // For a cross-wavelet view the scale-range and reconstruction controls are disabled
            // and only the arrow controls stay active; for a plain view it is the other way round.
            cbAllScales.Enabled = tbScale1.Enabled = tbScale2.Enabled = cbReconstruction.Enabled = tbS1.Enabled = tbS2.Enabled = m_xwt == null;
            cbShowArg.Enabled = tbArgStep.Enabled = m_xwt != null;
            if (m_xwt != null)
            {
                cbShowArg.Checked = m_xwt.ShowArg;
                tbArgStep.Text = m_xwt.ArgStep.ToString();
            }
        }

        public WaveletParam WaveletParameters
        {
            get { return m_param; }
        }

        public ReconstructionParam ReconstructionParameters
        {
            get { return m_rec; }
        }

        private static bool ReadRange(TextBox tb1, TextBox tb2, out float s1, out float s2)
        {
            // s2 must be assigned here because the && chain may return before the second TryParse
            // runs. The range is accepted only if both values parse, s1 > 0 and s1 < s2: 2 and 64
            // pass, while 64 and 2 or 0 and 5 fail.
            s2 = 0;
            return float.TryParse(tb1.Text, NumberStyles.Float, MainSettings.m_nfi, out s1) &&
                float.TryParse(tb2.Text, NumberStyles.Float, MainSettings.m_nfi, out s2) && s1 > 0 && s1 < s2;
        }

        private void DecimalTextBox_TextChanged(object sender, EventArgs e)
        {
            TextBoxProcessor.ProcessDecimal((TextBox)sender, false);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Each scale range must be positive and increasing, and the arrow step positive;
            // otherwise the dialog stays open.
            float scale1 = 0, scale2 = 0, s1 = 0, s2 = 0;
            int argStep = 0;
            // The conditional operator binds loosest, so for an XwtParam only the arrow step is
            // checked. Otherwise && before || makes the check fail when scales are limited and
            // their range is bad, or when reconstruction is on and its range is bad. An unchecked
            // box skips its range entirely.
            if (m_xwt != null ? !int.TryParse(tbArgStep.Text, out argStep) || argStep <= 0 :
                !cbAllScales.Checked && !ReadRange(tbScale1, tbScale2, out scale1, out scale2) ||
                cbReconstruction.Checked && !ReadRange(tbS1, tbS2, out s1, out s2))
            {
                DialogResult = DialogResult.None;
                return;
            }
            m_param.Wavelet = (WaveletParam.Wavelets)cmbWavelet.SelectedIndex;
            m_param.ExtMethod = (WaveletParam.ExtentionMethod)cmbExtMethod.SelectedIndex;
            m_param.LogarithmicScale = cbLogScale.Checked;
            m_param.ShowCOI = cbCOI.Checked;
            m_param.ShowSignificance = cbSignificance.Checked;
            m_param.Palette = cmbPalette.SelectedIndex;
            m_param.ShowLegend = cbLegend.Checked;
            m_param.LogPalette = cbLogPalette.Checked;
            // A logarithmic palette shows the modulus, as in LoadSettings.
            if (m_param.LogPalette)
                m_param.Modulus = true;
            m_param.EnableDerivativeView = cbDerivative.Checked;
            if (m_xwt != null)
            {
                m_xwt.ShowArg = cbShowArg.Checked;
                m_xwt.ArgStep = argStep;
                // The cross-wavelet branch ends here, leaving UseAllScales, the scale range and
                // the reconstruction parameters as they were.
                return;
            }
            m_param.UseAllScales = cbAllScales.Checked;
            // With all scales checked, Scale1 and Scale2 keep their previous values; likewise S1
            // and S2 below are kept when reconstruction is off.
            if (!cbAllScales.Checked)
            {
                m_param.Scale1 = scale1;
                m_param.Scale2 = scale2;
            }
            m_rec.ReconstructionEnabled = cbReconstruction.Checked;
            if (cbReconstruction.Checked)
            {
                m_rec.S1 = s1;
                m_rec.S2 = s2;
            }
        }

        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.cmbWavelet = new EvneNo.Controls.FlatComboBox();
            this.label2 = new Label();
            this.cmbExtMethod = new EvneNo.Controls.FlatComboBox();
            this.cbAllScales = new CheckBox();
            this.tbScale1 = new TextBox();
            this.tbScale2 = new TextBox();
            this.cbLogScale = new CheckBox();
            this.cbCOI = new CheckBox();
            this.cbSignificance = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.label3 = new Label();
            this.cmbPalette = new EvneNo.Controls.FlatComboBox();
            this.cbLegend = new CheckBox();
            this.cbLogPalette = new CheckBox();
            this.cbDerivative = new CheckBox();
            this.groupBox3 = new GroupBox();
            this.cbReconstruction = new CheckBox();
            this.tbS1 = new TextBox();
            this.tbS2 = new TextBox();
            this.cbShowArg = new CheckBox();
            this.tbArgStep = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.cmbWavelet);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cmbExtMethod);
            this.groupBox1.Controls.Add(this.cbAllScales);
            this.groupBox1.Controls.Add(this.tbScale1);
            this.groupBox1.Controls.Add(this.tbScale2);
            this.groupBox1.Controls.Add(this.cbLogScale);
            this.groupBox1.Controls.Add(this.cbCOI);
            this.groupBox1.Controls.Add(this.cbSignificance);
            this.groupBox1.Location = new Point(4, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(292, 180);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Вейвлет";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(7, 22);
            this.label1.Name = "label1";
            this.label1.Text = "Функция";
            // 
            // cmbWavelet
            // 
            this.cmbWavelet.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbWavelet.Location = new Point(130, 19);
            this.cmbWavelet.Name = "cmbWavelet";
            this.cmbWavelet.Size = new Size(145, 21);
            this.cmbWavelet.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(7, 49);
            this.label2.Name = "label2";
            this.label2.Text = "Продолжение";
            // 
            // cmbExtMethod
            // 
            this.cmbExtMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbExtMethod.Items.AddRange(new object[] { "Зеркально", "Данными канала", "Нет" });
            this.cmbExtMethod.Location = new Point(130, 46);
            this.cmbExtMethod.Name = "cmbExtMethod";
            this.cmbExtMethod.Size = new Size(145, 21);
            this.cmbExtMethod.TabIndex = 1;
            // 
            // cbAllScales
            // 
            this.cbAllScales.AutoSize = true;
            this.cbAllScales.FlatStyle = FlatStyle.Flat;
            this.cbAllScales.Location = new Point(10, 76);
            this.cbAllScales.Name = "cbAllScales";
            this.cbAllScales.TabIndex = 2;
            this.cbAllScales.Text = "Все масштабы, иначе от";
            // 
            // tbScale1
            // 
            this.tbScale1.BorderStyle = BorderStyle.FixedSingle;
            this.tbScale1.Location = new Point(180, 74);
            this.tbScale1.Name = "tbScale1";
            this.tbScale1.Size = new Size(45, 20);
            this.tbScale1.TabIndex = 3;
            this.tbScale1.TextAlign = HorizontalAlignment.Right;
            this.tbScale1.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // tbScale2
            // 
            this.tbScale2.BorderStyle = BorderStyle.FixedSingle;
            this.tbScale2.Location = new Point(230, 74);
            this.tbScale2.Name = "tbScale2";
            this.tbScale2.Size = new Size(45, 20);
            this.tbScale2.TabIndex = 4;
            this.tbScale2.TextAlign = HorizontalAlignment.Right;
            this.tbScale2.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // cbLogScale
            // 
            this.cbLogScale.AutoSize = true;
            this.cbLogScale.FlatStyle = FlatStyle.Flat;
            this.cbLogScale.Location = new Point(10, 102);
            this.cbLogScale.Name = "cbLogScale";
            this.cbLogScale.TabIndex = 5;
            this.cbLogScale.Text = "Логарифмическая шкала масштабов";
            // 
            // cbCOI
            // 
            this.cbCOI.AutoSize = true;
            this.cbCOI.FlatStyle = FlatStyle.Flat;
            this.cbCOI.Location = new Point(10, 127);
            this.cbCOI.Name = "cbCOI";
            this.cbCOI.TabIndex = 6;
            this.cbCOI.Text = "Конус влияния";
            // 
            // cbSignificance
            // 
            this.cbSignificance.AutoSize = true;
            this.cbSignificance.FlatStyle = FlatStyle.Flat;
            this.cbSignificance.Location = new Point(10, 152);
            this.cbSignificance.Name = "cbSignificance";
            this.cbSignificance.TabIndex = 7;
            this.cbSignificance.Text = "Уровень значимости";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.cmbPalette);
            this.groupBox2.Controls.Add(this.cbLegend);
            this.groupBox2.Controls.Add(this.cbLogPalette);
            this.groupBox2.Controls.Add(this.cbDerivative);
            this.groupBox2.Location = new Point(4, 194);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(292, 125);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Изображение";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(7, 22);
            this.label3.Name = "label3";
            this.label3.Text = "Палитра";
            // 
            // cmbPalette
            // 
            this.cmbPalette.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPalette.Location = new Point(130, 19);
            this.cmbPalette.Name = "cmbPalette";
            this.cmbPalette.Size = new Size(145, 21);
            this.cmbPalette.TabIndex = 0;
            // 
            // cbLegend
            // 
            this.cbLegend.AutoSize = true;
            this.cbLegend.FlatStyle = FlatStyle.Flat;
            this.cbLegend.Location = new Point(10, 47);
            this.cbLegend.Name = "cbLegend";
            this.cbLegend.TabIndex = 1;
            this.cbLegend.Text = "Показывать легенду";
            // 
            // cbLogPalette
            // 
            this.cbLogPalette.AutoSize = true;
            this.cbLogPalette.FlatStyle = FlatStyle.Flat;
            this.cbLogPalette.Location = new Point(10, 72);
            this.cbLogPalette.Name = "cbLogPalette";
            this.cbLogPalette.TabIndex = 2;
            this.cbLogPalette.Text = "Логарифмическая палитра (модуль)";
            // 
            // cbDerivative
            // 
            this.cbDerivative.AutoSize = true;
            this.cbDerivative.FlatStyle = FlatStyle.Flat;
            this.cbDerivative.Location = new Point(10, 97);
            this.cbDerivative.Name = "cbDerivative";
            this.cbDerivative.TabIndex = 3;
            this.cbDerivative.Text = "Нижний график";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.cbReconstruction);
            this.groupBox3.Controls.Add(this.tbS1);
            this.groupBox3.Controls.Add(this.tbS2);
            this.groupBox3.Controls.Add(this.cbShowArg);
            this.groupBox3.Controls.Add(this.tbArgStep);
            this.groupBox3.Location = new Point(4, 325);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(292, 75);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Восстановление и фаза";
            // 
            // cbReconstruction
            // 
            this.cbReconstruction.AutoSize = true;
            this.cbReconstruction.FlatStyle = FlatStyle.Flat;
            this.cbReconstruction.Location = new Point(10, 21);
            this.cbReconstruction.Name = "cbReconstruction";
            this.cbReconstruction.TabIndex = 0;
            this.cbReconstruction.Text = "Восстановить в масштабах";
            // 
            // tbS1
            // 
            this.tbS1.BorderStyle = BorderStyle.FixedSingle;
            this.tbS1.Location = new Point(180, 19);
            this.tbS1.Name = "tbS1";
            this.tbS1.Size = new Size(45, 20);
            this.tbS1.TabIndex = 1;
            this.tbS1.TextAlign = HorizontalAlignment.Right;
            this.tbS1.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // tbS2
            // 
            this.tbS2.BorderStyle = BorderStyle.FixedSingle;
            this.tbS2.Location = new Point(230, 19);
            this.tbS2.Name = "tbS2";
            this.tbS2.Size = new Size(45, 20);
            this.tbS2.TabIndex = 2;
            this.tbS2.TextAlign = HorizontalAlignment.Right;
            this.tbS2.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // cbShowArg
            // 
            this.cbShowArg.AutoSize = true;
            this.cbShowArg.FlatStyle = FlatStyle.Flat;
            this.cbShowArg.Location = new Point(10, 47);
            this.cbShowArg.Name = "cbShowArg";
            this.cbShowArg.TabIndex = 3;
            this.cbShowArg.Text = "Показывать фазу, шаг стрелок";
            // 
            // tbArgStep
            // 
            this.tbArgStep.BorderStyle = BorderStyle.FixedSingle;
            this.tbArgStep.Location = new Point(225, 45);
            this.tbArgStep.Name = "tbArgStep";
            this.tbArgStep.Size = new Size(50, 20);
            this.tbArgStep.TabIndex = 4;
            this.tbArgStep.TextAlign = HorizontalAlignment.Right;
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Popup;
            this.button1.Location = new Point(146, 408);
            this.button1.Name = "button1";
            this.button1.Size = new Size(72, 23);
            this.button1.TabIndex = 3;
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.FlatStyle = FlatStyle.Popup;
            this.button2.Location = new Point(224, 408);
            this.button2.Name = "button2";
            this.button2.Size = new Size(72, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "Отмена";
            // 
            // WaveletViewOptions
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(300, 442);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaveletViewOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Параметры (Вейвлетограмма)";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
