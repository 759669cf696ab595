/*
 * Dialog that lets the user pick a speed channel and a direction channel from the list's visible
 * channels; Speed and Direction read the current selections.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Выбор каналов скорости и направления
    /// </summary>
    public class SpeedDirectionForm : Form
    {
        private Label label1;
        private ComboBox cbSpeed;
        private Label label2;
        private ComboBox cbDirection;
        private Button button1;
        private Button button2;

        public SpeedDirectionForm(ChannelList list)
        {
            InitializeComponent();
            foreach (Channel c in list)
            {
                if (c.Hidden)
                    continue;
                cbSpeed.Items.Add(c);
                cbDirection.Items.Add(c);
            }
            // Needs at least one visible channel, since setting index 0 on an empty list throws.
            cbSpeed.SelectedIndex = 0;
            // With one visible channel this gives Math.Min(1, 0) = 0, so both boxes pick it; with
            // two or more, direction starts on the second.
            cbDirection.SelectedIndex = Math.Min(1, cbDirection.Items.Count - 1);
        }

        public Channel Speed
        {
            get { return (Channel)cbSpeed.SelectedItem; }
        }

        public Channel Direction
        {
            get { return (Channel)cbDirection.SelectedItem; }
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.cbSpeed = new ComboBox();
            this.label2 = new Label();
            this.cbDirection = new ComboBox();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Скорость";
            // 
            // cbSpeed
            // 
            this.cbSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSpeed.Location = new Point(100, 12);
            this.cbSpeed.Name = "cbSpeed";
            this.cbSpeed.Size = new Size(150, 21);
            this.cbSpeed.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 42);
            this.label2.Name = "label2";
            this.label2.Text = "Направление";
            // 
            // cbDirection
            // 
            this.cbDirection.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbDirection.Location = new Point(100, 39);
            this.cbDirection.Name = "cbDirection";
            this.cbDirection.Size = new Size(150, 21);
            this.cbDirection.TabIndex = 1;
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Popup;
            this.button1.Location = new Point(100, 72);
            this.button1.Name = "button1";
            this.button1.Size = new Size(72, 23);
            this.button1.TabIndex = 2;
            this.button1.Text = "OK";
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.FlatStyle = FlatStyle.Popup;
            this.button2.Location = new Point(178, 72);
            this.button2.Name = "button2";
            this.button2.Size = new Size(72, 23);
            this.button2.TabIndex = 3;
            this.button2.Text = "Отмена";
            // 
            // SpeedDirectionForm
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(262, 107);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbSpeed);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbDirection);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpeedDirectionForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Скорость и направление";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
