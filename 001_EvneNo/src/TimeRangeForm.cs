/*
 * Converts a fragment given as sample indices into seconds or hertz for editing, and converts the
 * typed bounds back into indices on OK. Type must be set before the form loads, because Load fills
 * the boxes through IndexPerUnit and the OK handler converts back with the same factor. If Type is
 * never set, the form stays in Time mode. Invalid input keeps the dialog open and leaves
 * SelectedLeft and SelectedRight unchanged.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Asks for the bounds of a fragment in seconds or in hertz. SelectedLeft and SelectedRight
    /// are sample indices, 0 to SelectableMax. A time index i is at i / freq seconds; a frequency
    /// index i of SelectableMax + 1 bins is at i times the Nyquist frequency over the bin count.
    /// </summary>
    public class TimeRangeForm : Form
    {
        public enum Types { Time, Frequency }

        private Types m_type;
        private Label label1;
        private TextBox tbBegin;
        private Label label2;
        private TextBox tbEnd;
        private Label lblUnits;
        private Button button1;
        private Button button2;

        public TimeRangeForm()
        {
            InitializeComponent();
        }

        public Types Type
        {
            set { m_type = value; }
        }

        public double SelectedLeft { get; set; }

        public double SelectedRight { get; set; }

        public double SelectableMax { get; set; }

        /// <summary>
        /// Indices per second or per hertz.
        /// </summary>
        private double IndexPerUnit
        {
            get
            {
                // For example, SelectableMax 511 gives 512 bins, and with a Nyquist frequency of
                // 50 Hz that is 10.24 indices per hertz.
                if (m_type == Types.Frequency)
                    return (SelectableMax + 1) / ChannelList.NyquistFrequency;
                // In time mode the sampling rate is the factor, so at 100 Hz index 150 shows as
                // 1.5 s.
                return ChannelList.m_header.freq;
            }
        }

        private void TimeRangeForm_Load(object sender, EventArgs e)
        {
            lblUnits.Text = m_type == Types.Frequency ? MainSettings.Current.FrequencyString : MainSettings.Current.ArgumentString;
            tbBegin.Text = (SelectedLeft / IndexPerUnit).ToString(MainSettings.m_nfi);
            tbEnd.Text = (SelectedRight / IndexPerUnit).ToString(MainSettings.m_nfi);
        }

        private void DecimalTextBox_TextChanged(object sender, EventArgs e)
        {
            TextBoxProcessor.ProcessDecimal((TextBox)sender, false);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            double begin, end;
            // Bounds that do not parse, are inverted or lie outside the data keep the dialog open.
            if (!double.TryParse(tbBegin.Text, NumberStyles.Float, MainSettings.m_nfi, out begin) ||
                !double.TryParse(tbEnd.Text, NumberStyles.Float, MainSettings.m_nfi, out end))
            {
                // Setting None here overrides the OK result the button would otherwise give, so
                // the form stays open.
                DialogResult = DialogResult.None;
                return;
            }
            // Math.Round sends exact halves to the even neighbour: 10 Hz at 10.24 per hertz
            // becomes index 102, and 2.5 becomes 2.
            double left = Math.Round(begin * IndexPerUnit);
            double right = Math.Round(end * IndexPerUnit);
            // The right bound may equal SelectableMax, the last index. Equal bounds are refused,
            // so an accepted fragment spans at least two indices.
            if (left < 0 || right > SelectableMax || left >= right)
            {
                DialogResult = DialogResult.None;
                return;
            }
            SelectedLeft = left;
            SelectedRight = right;
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.tbBegin = new TextBox();
            this.label2 = new Label();
            this.tbEnd = new TextBox();
            this.lblUnits = new Label();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(9, 15);
            this.label1.Name = "label1";
            this.label1.Text = "от";
            // 
            // tbBegin
            // 
            this.tbBegin.BorderStyle = BorderStyle.FixedSingle;
            this.tbBegin.Location = new Point(34, 12);
            this.tbBegin.Name = "tbBegin";
            this.tbBegin.Size = new Size(80, 20);
            this.tbBegin.TabIndex = 0;
            this.tbBegin.TextAlign = HorizontalAlignment.Right;
            this.tbBegin.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(120, 15);
            this.label2.Name = "label2";
            this.label2.Text = "до";
            // 
            // tbEnd
            // 
            this.tbEnd.BorderStyle = BorderStyle.FixedSingle;
            this.tbEnd.Location = new Point(145, 12);
            this.tbEnd.Name = "tbEnd";
            this.tbEnd.Size = new Size(80, 20);
            this.tbEnd.TabIndex = 1;
            this.tbEnd.TextAlign = HorizontalAlignment.Right;
            this.tbEnd.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // lblUnits
            // 
            this.lblUnits.AutoSize = true;
            this.lblUnits.Location = new Point(231, 15);
            this.lblUnits.Name = "lblUnits";
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Popup;
            this.button1.Location = new Point(75, 46);
            this.button1.Name = "button1";
            this.button1.Size = new Size(72, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.FlatStyle = FlatStyle.Popup;
            this.button2.Location = new Point(153, 46);
            this.button2.Name = "button2";
            this.button2.Size = new Size(72, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Отмена";
            // 
            // TimeRangeForm
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(290, 81);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbBegin);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbEnd);
            this.Controls.Add(this.lblUnits);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimeRangeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Диапазон";
            this.Load += new EventHandler(this.TimeRangeForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
