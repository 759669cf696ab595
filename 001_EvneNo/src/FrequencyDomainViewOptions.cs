/*
 * A derived dialog calls SetEstimate from its constructor to fill the controls from its settings.
 * On OK, button1_Click validates the window and parses the boxes into the protected m_ fields
 * before calling Accept. Accept is overridden in the derived dialog, which calls StoreEstimate and
 * copies the m_ fields into its own settings object. StoreEstimate and the m_ fields are
 * meaningful only during or after that click.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// The part that the spectrum and cross-spectrum parameter dialogs share: the estimate
    /// (periodogram with smoothing, or Welch segments), the window, the frequency scale and a
    /// confidence or significance level. OK checks every box and then calls Accept, which writes
    /// the values; a box that does not parse keeps the dialog open.
    /// </summary>
    public class FrequencyDomainViewOptions : Form
    {
        protected GroupBox groupBox1;
        protected RadioButton rbPeriodogram;
        protected TextBox tbSmoothing;
        protected RadioButton rbWelch;
        protected TextBox tbSegments;
        private Label label1;
        protected TextBox tbOverlap;
        protected WindowingControl windowingControl1;
        protected GroupBox groupBox2;
        protected CheckBox cbXLog;
        protected CheckBox cbLevel;
        protected TextBox tbLevel;
        private Button button1;
        private Button button2;

        /// <summary>
        /// Filled by button1_Click just before Accept; until then they hold defaults.
        /// </summary>
        protected WindowingParam m_window;
        protected int m_smoothing;
        protected int m_segments;
        protected double m_overlap;
        protected double m_level;

        public FrequencyDomainViewOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The window shown is that of the estimate in use.
        /// </summary>
        protected void SetEstimate(bool useWelch, WelchParamExt welchParam, PeriodogramParam periodogramParam, bool xlog, bool showLevel, double level)
        {
            rbWelch.Checked = useWelch;
            rbPeriodogram.Checked = !useWelch;
            tbSmoothing.Text = periodogramParam.smoothingWindow.ToString();
            tbSegments.Text = welchParam.NumberOfSegments.ToString();
            // Overlap is stored as a fraction and shown in percent: 0.5 shows as 50.
            tbOverlap.Text = (welchParam.DOverlap * 100).ToString(MainSettings.m_nfi);
            // The window and polynomial degree come from the estimate in use, and StoreEstimate
            // later writes one window into both.
            windowingControl1.WindowingParam = useWelch ? welchParam.winParam : periodogramParam.winParam;
            windowingControl1.PolyfitDegree = useWelch ? welchParam.polyfitDegree : periodogramParam.polyfitDegree;
            cbXLog.Checked = xlog;
            cbLevel.Checked = showLevel;
            tbLevel.Text = level.ToString(MainSettings.m_nfi);
        }

        /// <summary>
        /// The window goes to both estimates; an even smoothing width is widened by one, so it
        /// stays centred on a bin.
        /// </summary>
        protected void StoreEstimate(WelchParamExt welchParam, ref PeriodogramParam periodogramParam)
        {
            periodogramParam.winParam = welchParam.winParam = m_window;
            periodogramParam.polyfitDegree = welchParam.polyfitDegree = windowingControl1.PolyfitDegree;
            // For example, a width of 4 becomes 5, while 5 stays 5.
            periodogramParam.smoothingWindow = m_smoothing % 2 == 0 ? m_smoothing + 1 : m_smoothing;
            // The percent goes back to a fraction here: 50 becomes 0.5.
            welchParam.SetRelativeFFTSize(m_segments, m_overlap / 100);
        }

        /// <summary>
        /// Writes the checked values; false keeps the dialog open.
        /// </summary>
        protected virtual bool Accept()
        {
            return true;
        }

        private void DecimalTextBox_TextChanged(object sender, EventArgs e)
        {
            // Shared by the overlap and level boxes only; the smoothing and segment boxes are not
            // hooked to it.
            TextBoxProcessor.ProcessDecimal((TextBox)sender, false);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            string error;
            // The window is checked first, and only its failure shows a message; a bad box just
            // leaves the dialog open.
            m_window = windowingControl1.WindowingParam;
            if (!m_window.ValidateParameter(out error))
            {
                MessageBox.Show(error);
                DialogResult = DialogResult.None;
                return;
            }
            // Accepted ranges are smoothing and segments of at least 1, overlap below 100, and
            // level strictly between 0 and 1 (0.95 passes, 1 is refused). Accept runs only after
            // every box has parsed.
            if (!int.TryParse(tbSmoothing.Text, out m_smoothing) || m_smoothing < 1 ||
                !int.TryParse(tbSegments.Text, out m_segments) || m_segments < 1 ||
                !double.TryParse(tbOverlap.Text, NumberStyles.Float, MainSettings.m_nfi, out m_overlap) || m_overlap >= 100 ||
                !double.TryParse(tbLevel.Text, NumberStyles.Float, MainSettings.m_nfi, out m_level) || m_level <= 0 || m_level >= 1 ||
                !Accept())
            {
                // button1's DialogResult is OK, so resetting it to None keeps the dialog open.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// cbLevel gets no caption here; the derived dialog sets it.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new GroupBox();
            this.rbPeriodogram = new RadioButton();
            this.tbSmoothing = new TextBox();
            this.rbWelch = new RadioButton();
            this.tbSegments = new TextBox();
            this.label1 = new Label();
            this.tbOverlap = new TextBox();
            this.windowingControl1 = new WindowingControl();
            this.groupBox2 = new GroupBox();
            this.cbXLog = new CheckBox();
            this.cbLevel = new CheckBox();
            this.tbLevel = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.rbPeriodogram);
            this.groupBox1.Controls.Add(this.tbSmoothing);
            this.groupBox1.Controls.Add(this.rbWelch);
            this.groupBox1.Controls.Add(this.tbSegments);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.tbOverlap);
            this.groupBox1.Location = new Point(4, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(292, 100);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Оценка";
            // 
            // rbPeriodogram
            // 
            this.rbPeriodogram.AutoSize = true;
            this.rbPeriodogram.FlatStyle = FlatStyle.Flat;
            this.rbPeriodogram.Location = new Point(10, 19);
            this.rbPeriodogram.Name = "rbPeriodogram";
            this.rbPeriodogram.TabIndex = 0;
            this.rbPeriodogram.Text = "Периодограмма, сглаживание";
            // 
            // tbSmoothing
            // 
            this.tbSmoothing.BorderStyle = BorderStyle.FixedSingle;
            this.tbSmoothing.Location = new Point(210, 17);
            this.tbSmoothing.Name = "tbSmoothing";
            this.tbSmoothing.Size = new Size(65, 20);
            this.tbSmoothing.TabIndex = 1;
            this.tbSmoothing.TextAlign = HorizontalAlignment.Right;
            // 
            // rbWelch
            // 
            this.rbWelch.AutoSize = true;
            this.rbWelch.FlatStyle = FlatStyle.Flat;
            this.rbWelch.Location = new Point(10, 45);
            this.rbWelch.Name = "rbWelch";
            this.rbWelch.TabIndex = 2;
            this.rbWelch.Text = "Метод Уэлча, сегментов";
            // 
            // tbSegments
            // 
            this.tbSegments.BorderStyle = BorderStyle.FixedSingle;
            this.tbSegments.Location = new Point(210, 43);
            this.tbSegments.Name = "tbSegments";
            this.tbSegments.Size = new Size(65, 20);
            this.tbSegments.TabIndex = 3;
            this.tbSegments.TextAlign = HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(26, 72);
            this.label1.Name = "label1";
            this.label1.Text = "Перекрытие сегментов, %";
            // 
            // tbOverlap
            // 
            this.tbOverlap.BorderStyle = BorderStyle.FixedSingle;
            this.tbOverlap.Location = new Point(210, 69);
            this.tbOverlap.Name = "tbOverlap";
            this.tbOverlap.Size = new Size(65, 20);
            this.tbOverlap.TabIndex = 4;
            this.tbOverlap.TextAlign = HorizontalAlignment.Right;
            this.tbOverlap.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // windowingControl1
            // 
            this.windowingControl1.Location = new Point(10, 114);
            this.windowingControl1.Name = "windowingControl1";
            this.windowingControl1.ShowRemovePolynom = true;
            this.windowingControl1.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cbXLog);
            this.groupBox2.Controls.Add(this.cbLevel);
            this.groupBox2.Controls.Add(this.tbLevel);
            this.groupBox2.Location = new Point(4, 208);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(292, 130);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Отображение";
            // 
            // cbXLog
            // 
            this.cbXLog.AutoSize = true;
            this.cbXLog.FlatStyle = FlatStyle.Flat;
            this.cbXLog.Location = new Point(10, 19);
            this.cbXLog.Name = "cbXLog";
            this.cbXLog.TabIndex = 0;
            this.cbXLog.Text = "Логарифмическая шкала частот";
            // 
            // cbLevel
            // 
            this.cbLevel.AutoSize = true;
            this.cbLevel.FlatStyle = FlatStyle.Flat;
            this.cbLevel.Location = new Point(10, 45);
            this.cbLevel.Name = "cbLevel";
            this.cbLevel.TabIndex = 1;
            // 
            // tbLevel
            // 
            this.tbLevel.BorderStyle = BorderStyle.FixedSingle;
            this.tbLevel.Location = new Point(210, 43);
            this.tbLevel.Name = "tbLevel";
            this.tbLevel.Size = new Size(65, 20);
            this.tbLevel.TabIndex = 2;
            this.tbLevel.TextAlign = HorizontalAlignment.Right;
            this.tbLevel.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Popup;
            this.button1.Location = new Point(146, 346);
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
            this.button2.Location = new Point(224, 346);
            this.button2.Name = "button2";
            this.button2.Size = new Size(72, 23);
            this.button2.TabIndex = 4;
            this.button2.Text = "Отмена";
            // 
            // FrequencyDomainViewOptions
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(300, 380);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.windowingControl1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrequencyDomainViewOptions";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
