/*
 * Form for spectrum display options, built on the shared frequency-domain options form: the
 * constructor loads the settings object into the controls, and Accept copies the controls back
 * into that same object, which Parameters then returns.
 */
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Spectrum parameters. The caller passes a copy and reads it back through Parameters after
    /// OK; nothing is written before OK.
    /// </summary>
    public class SpectrumViewOptions : FrequencyDomainViewOptions
    {
        SpectrumViewSettings m_param;

        private CheckBox cbDB;
        private Label label2;
        private EvneNo.Controls.FlatComboBox cmbZero;

        public SpectrumViewOptions(SpectrumViewSettings param)
        {
            InitializeComponent();
            m_param = param;
            cbDB.Checked = param.displayParam.dB;
            // The list index is taken as the ZeroFrequencyOption value, so the three items must
            // stay in the order of that enum's values 0, 1 and 2.
            cmbZero.SelectedIndex = (int)param.periodogramParam.zeroOption;
            SetEstimate(param.useWelch, param.welchParam, param.periodogramParam, param.displayParam.xlog,
                param.showConfidenceInterval, param.confidenceLevel);
        }

        public SpectrumViewSettings Parameters
        {
            get { return m_param; }
        }

        protected override bool Accept()
        {
            m_param.useWelch = rbWelch.Checked;
            StoreEstimate(m_param.welchParam, ref m_param.periodogramParam);
            // This runs after StoreEstimate, so the combo box's choice overrides any zeroOption
            // that StoreEstimate wrote into periodogramParam.
            m_param.periodogramParam.zeroOption = (PeriodogramParam.ZeroFrequencyOption)cmbZero.SelectedIndex;
            m_param.displayParam.dB = cbDB.Checked;
            m_param.displayParam.xlog = cbXLog.Checked;
            m_param.showConfidenceInterval = cbLevel.Checked;
            m_param.confidenceLevel = m_level;
            return true;
        }

        private void InitializeComponent()
        {
            this.cbDB = new CheckBox();
            this.label2 = new Label();
            this.cmbZero = new EvneNo.Controls.FlatComboBox();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // cbLevel
            // 
            this.cbLevel.Text = "Доверительный интервал";
            // 
            // cbDB
            // 
            this.cbDB.AutoSize = true;
            this.cbDB.FlatStyle = FlatStyle.Flat;
            this.cbDB.Location = new Point(10, 71);
            this.cbDB.Name = "cbDB";
            this.cbDB.TabIndex = 3;
            this.cbDB.Text = "Логарифмическая шкала (дБ)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(7, 100);
            this.label2.Name = "label2";
            this.label2.Text = "Нулевая частота";
            // 
            // cmbZero
            // 
            this.cmbZero.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbZero.Items.AddRange(new object[] { "Оставить", "Обнулить", "Экстраполировать" });
            this.cmbZero.Location = new Point(150, 97);
            this.cmbZero.Name = "cmbZero";
            this.cmbZero.Size = new Size(125, 21);
            this.cmbZero.TabIndex = 4;
            // 
            // SpectrumViewOptions
            // 
            this.groupBox2.Controls.Add(this.cbDB);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.cmbZero);
            this.Name = "SpectrumViewOptions";
            this.Text = "Параметры (Спектр Фурье)";
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
