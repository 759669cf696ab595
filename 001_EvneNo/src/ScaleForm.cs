/*
 * Dialog that edits a range: the constructor shows the given maximum and minimum, and OK parses
 * both boxes with the same number format used to display them, copying the values into m_max and
 * m_min only when both parse and the maximum is the larger.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Asks for a value range. After OK, m_max and m_min hold it, with m_max above m_min.
    /// </summary>
    public class ScaleForm : Form
    {
        public float m_max;
        public float m_min;

        private Label label1;
        private TextBox tbMax;
        private Label label2;
        private TextBox tbMin;
        private Button button1;
        private Button button2;

        public ScaleForm(float max, float min, string caption)
        {
            InitializeComponent();
            if (caption != "")
                Text = caption;
            m_max = max;
            m_min = min;
            // Formatting with MainSettings.m_nfi, the format that button1_Click parses with, lets
            // an unedited value read back as the same float.
            tbMax.Text = max.ToString(MainSettings.m_nfi);
            tbMin.Text = min.ToString(MainSettings.m_nfi);
        }

        private void DecimalTextBox_TextChanged(object sender, EventArgs e)
        {
            TextBoxProcessor.ProcessDecimal((TextBox)sender, true);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            float max, min;
            // A box that does not parse, or a maximum not above the minimum, keeps the dialog open.
            if (!float.TryParse(tbMax.Text, NumberStyles.Float, MainSettings.m_nfi, out max) ||
                !float.TryParse(tbMin.Text, NumberStyles.Float, MainSettings.m_nfi, out min) || max <= min)
            {
                // Button1's DialogResult of OK would close the form after this handler; resetting
                // it to None cancels that, so max 5 with min 5 keeps the dialog open and leaves
                // m_max and m_min unchanged.
                DialogResult = DialogResult.None;
                return;
            }
            m_max = max;
            m_min = min;
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.tbMax = new TextBox();
            this.label2 = new Label();
            this.tbMin = new TextBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Максимум";
            // 
            // tbMax
            // 
            this.tbMax.BorderStyle = BorderStyle.FixedSingle;
            this.tbMax.Location = new Point(90, 12);
            this.tbMax.Name = "tbMax";
            this.tbMax.Size = new Size(100, 20);
            this.tbMax.TabIndex = 0;
            this.tbMax.TextAlign = HorizontalAlignment.Right;
            this.tbMax.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 41);
            this.label2.Name = "label2";
            this.label2.Text = "Минимум";
            // 
            // tbMin
            // 
            this.tbMin.BorderStyle = BorderStyle.FixedSingle;
            this.tbMin.Location = new Point(90, 38);
            this.tbMin.Name = "tbMin";
            this.tbMin.Size = new Size(100, 20);
            this.tbMin.TabIndex = 1;
            this.tbMin.TextAlign = HorizontalAlignment.Right;
            this.tbMin.TextChanged += new EventHandler(this.DecimalTextBox_TextChanged);
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Popup;
            this.button1.Location = new Point(40, 72);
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
            this.button2.Location = new Point(118, 72);
            this.button2.Name = "button2";
            this.button2.Size = new Size(72, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Отмена";
            // 
            // ScaleForm
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(204, 107);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbMax);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbMin);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScaleForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Масштаб";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
