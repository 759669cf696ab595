/*
 * Builds the form, then fills the prompt and the default mask name from the channel and lists the
 * other binary channels that can take the mask. After the dialog closes with OK, the caller reads
 * SaveOption, NewChannelName and ExistingChannel, which read the control states directly. The OK
 * button's DialogResult closes the form unless its click handler first resets it to None.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Confirms the deletion of a fragment and asks where its missing-data mask goes: into a new
    /// channel, into an existing binary channel, or nowhere.
    /// </summary>
    public class DeleteRangeForm : Form
    {
        public enum SaveOptions { NewChannel, ExistingChannel, NoMask }

        private RadioButton rbNewChannel;
        private TextBox tbName;
        private RadioButton rbExistingChannel;
        private EvneNo.Controls.FlatComboBox cmbChannels;
        private RadioButton rbNoMask;
        private Label label1;
        private Button button1;
        private Button button2;

        public DeleteRangeForm(Channel channel, int left, int right)
        {
            InitializeComponent();
            label1.Text = "Удалить отсчеты " + left + " - " + right + " канала " + channel.Name;
            tbName.Text = "Маска " + channel.Name;
            // Binary channels other than the cut one can take the mask.
            float value1, value2;
            // IsBinaryChannel is called only as a test; the two values it returns are not used.
            foreach (Channel c in channel.List)
            {
                if (c != channel && c.IsBinaryChannel(out value1, out value2))
                    cmbChannels.Items.Add(c);
            }
            // With no candidate channel the option stays disabled. Otherwise the first candidate
            // is preselected, so ExistingChannel is never null while that option can be chosen.
            rbExistingChannel.Enabled = cmbChannels.Items.Count > 0;
            if (rbExistingChannel.Enabled)
                cmbChannels.SelectedIndex = 0;
        }

        public SaveOptions SaveOption
        {
            get
            {
                // InitializeComponent checks rbNewChannel, so NewChannel is the default answer.
                if (rbNewChannel.Checked)
                    return SaveOptions.NewChannel;
                return rbExistingChannel.Checked ? SaveOptions.ExistingChannel : SaveOptions.NoMask;
            }
        }

        public string NewChannelName
        {
            // The name is trimmed, so a name of only spaces counts as empty in button1_Click and
            // keeps the dialog open.
            get { return tbName.Text.Trim(); }
        }

        public Channel ExistingChannel
        {
            get { return (Channel)cmbChannels.SelectedItem; }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // A new mask channel needs a name.
            if (SaveOption == SaveOptions.NewChannel && NewChannelName == "")
                DialogResult = DialogResult.None;
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.rbNewChannel = new RadioButton();
            this.tbName = new TextBox();
            this.rbExistingChannel = new RadioButton();
            this.cmbChannels = new EvneNo.Controls.FlatComboBox();
            this.rbNoMask = new RadioButton();
            this.button1 = new Button();
            this.button2 = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(9, 9);
            this.label1.Name = "label1";
            // 
            // rbNewChannel
            // 
            this.rbNewChannel.AutoSize = true;
            this.rbNewChannel.Checked = true;
            this.rbNewChannel.FlatStyle = FlatStyle.Flat;
            this.rbNewChannel.Location = new Point(12, 34);
            this.rbNewChannel.Name = "rbNewChannel";
            this.rbNewChannel.TabIndex = 0;
            this.rbNewChannel.Text = "Маска в новый канал";
            // 
            // tbName
            // 
            this.tbName.BorderStyle = BorderStyle.FixedSingle;
            this.tbName.Location = new Point(180, 33);
            this.tbName.Name = "tbName";
            this.tbName.Size = new Size(140, 20);
            this.tbName.TabIndex = 1;
            // 
            // rbExistingChannel
            // 
            this.rbExistingChannel.AutoSize = true;
            this.rbExistingChannel.FlatStyle = FlatStyle.Flat;
            this.rbExistingChannel.Location = new Point(12, 60);
            this.rbExistingChannel.Name = "rbExistingChannel";
            this.rbExistingChannel.TabIndex = 2;
            this.rbExistingChannel.Text = "Маска в канал";
            // 
            // cmbChannels
            // 
            this.cmbChannels.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbChannels.Location = new Point(180, 59);
            this.cmbChannels.Name = "cmbChannels";
            this.cmbChannels.Size = new Size(140, 21);
            this.cmbChannels.TabIndex = 3;
            // 
            // rbNoMask
            // 
            this.rbNoMask.AutoSize = true;
            this.rbNoMask.FlatStyle = FlatStyle.Flat;
            this.rbNoMask.Location = new Point(12, 86);
            this.rbNoMask.Name = "rbNoMask";
            this.rbNoMask.TabIndex = 4;
            this.rbNoMask.Text = "Без маски";
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Popup;
            this.button1.Location = new Point(170, 116);
            this.button1.Name = "button1";
            this.button1.Size = new Size(72, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.FlatStyle = FlatStyle.Popup;
            this.button2.Location = new Point(248, 116);
            this.button2.Name = "button2";
            this.button2.Size = new Size(72, 23);
            this.button2.TabIndex = 6;
            this.button2.Text = "Отмена";
            // 
            // DeleteRangeForm
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(332, 151);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.rbNewChannel);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.rbExistingChannel);
            this.Controls.Add(this.cmbChannels);
            this.Controls.Add(this.rbNoMask);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteRangeForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Удалить фрагмент";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
