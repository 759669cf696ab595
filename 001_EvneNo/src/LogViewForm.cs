/*
 * Shows a channel's filtration log as read-only, unwrapped monospaced text read from the given
 * file in one go, and exposes that channel's id through ChannelId.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Shows the filtration log of a channel.
    /// </summary>
    public class LogViewForm : Form
    {
        private int m_channelId;
        private TextBox tbLog;

        public LogViewForm(string logFileName, Channel channel)
        {
            InitializeComponent();
            m_channelId = channel.id;
            Text = "Статистика фильтрации: " + channel.Name;
            // The file is read once, in the constructor, so later changes to it are not shown.
            tbLog.Text = File.ReadAllText(logFileName);
        }

        public int ChannelId
        {
            get { return m_channelId; }
        }

        private void InitializeComponent()
        {
            this.tbLog = new TextBox();
            this.SuspendLayout();
            // 
            // tbLog
            // 
            this.tbLog.Dock = DockStyle.Fill;
            this.tbLog.Font = new Font("Courier New", 9F);
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ReadOnly = true;
            this.tbLog.ScrollBars = ScrollBars.Both;
            this.tbLog.WordWrap = false;
            // 
            // LogViewForm
            // 
            this.ClientSize = new Size(500, 400);
            this.Controls.Add(this.tbLog);
            this.Name = "LogViewForm";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
