/*
 * Shows height and period statistics of one channel's waves as text plus two side-by-side
 * histograms, all read from a single WaveStatistics calculator. UpdateData recalculates, then
 * refreshes both text boxes and the histogram panel. It runs on load, whenever the
 * selected-fragment check box changes, and on every RangeChanged of the current channel list while
 * that box is checked. The subscription is removed again when the box is cleared and when the form
 * closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// The wave statistics of a channel (ContentType.WaveStatistics): heights and periods of the
    /// waves between down-crossings, and their histograms.
    /// </summary>
    public class WaveStatisticsForm : Form
    {
        /// <summary>
        /// Вычислитель статистик волн
        /// </summary>
        internal WaveStatistics waveStat;

        public WaveStatisticsForm(Channel channel)
        {
            // As in ChannelStatisticsForm, the calculator exists before the check box is bound.
            waveStat = new WaveStatistics(channel);
            InitializeComponent();
            // Two histograms share the panel, so the minimum panel width is twice one histogram's
            // minimum, while the rest of the form keeps its designed size.
            MinimumSize = new Size(Width - panelHist.Width + 2 * PlotGraph.MinHistogramWidth(WaveStatistics.MaxHistogramLength),
                Height - panelHist.Height + PlotGraph.MinHistogramHeight());
            Text = "Распределение волн " + channel.Name;
            ActiveControl = cbSelectedInterval;
        }

        private void WaveStatisticsForm_Load(object sender, EventArgs e)
        {
            ToggleSelectedInterval();
        }

        private void ToggleSelectedInterval()
        {
            // In selected-fragment mode the statistics follow the selection.
            if (cbSelectedInterval.Checked)
                ChannelList.Current.RangeChanged += new ChannelList.RangeChangedEventHandler(RangeChanged);
            else
                ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(RangeChanged);
            // Recalculation follows every toggle, so the shown figures match the new check-box
            // state at once.
            UpdateData();
        }

        private void RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
        {
            UpdateData();
        }

        private void cbSelectedInterval_CheckedChanged(object sender, EventArgs e)
        {
            ToggleSelectedInterval();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // This removal happens whether or not the box is checked and uses an equal delegate,
            // so the channel list no longer calls UpdateData for this closed form.
            ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(RangeChanged);
            base.OnFormClosed(e);
        }

        private static string[] Lines(string[] names, float[] values, string units)
        {
            // Builds one line per name, so values must hold at least as many entries as names.
            // Each value is passed through NeatValue.Round with 3 and followed by the units.
            string[] lines = new string[names.Length];
            for (int i = 0; i < lines.Length; i++)
                lines[i] = names[i] + " = " + NeatValue.Round(values[i], 3) + units;
            return lines;
        }

        private void UpdateData()
        {
            waveStat.Calculate(cbSelectedInterval.Checked);
            tbHeights.Lines = Lines(waveStat.heightStatNames, waveStat.heightStats, "");
            tbPeriods.Lines = Lines(waveStat.periodStatNames, waveStat.periodStats, " с");
            panelHist.Invalidate();
        }

        /// <summary>
        /// The height histogram on the left half, the period histogram on the right.
        /// </summary>
        private void panelHist_Paint(object sender, PaintEventArgs e)
        {
            // With an odd width the last pixel column stays blank: a width of 701 gives two
            // 350-pixel halves starting at 0 and 350.
            int w = panelHist.Width / 2, h = panelHist.Height;
            NeatScale scale = new NeatScale();
            scale.Create(waveStat.MinWave, waveStat.MaxWave, false);
            PlotGraph.DrawHistogram(waveStat.HeightHist, e.Graphics, new Rectangle(0, 0, w, h), scale, Font);
            scale = new NeatScale();
            scale.Create(waveStat.MinPeriod, waveStat.MaxPeriod, false);
            PlotGraph.DrawHistogram(waveStat.PeriodHist, e.Graphics, new Rectangle(w, 0, w, h), scale, Font);
        }

        private CheckBox cbSelectedInterval;
        private TextBox tbHeights, tbPeriods;
        private Panel panelHist;

        private void InitializeComponent()
        {
            this.cbSelectedInterval = new CheckBox();
            this.tbHeights = new TextBox();
            this.tbPeriods = new TextBox();
            this.panelHist = new Panel();
            Panel panelTop = new Panel(), panelText = new Panel();
            this.SuspendLayout();
            // 
            // cbSelectedInterval
            // 
            this.cbSelectedInterval.AutoSize = true;
            this.cbSelectedInterval.Checked = global::EvneNo.Properties.Settings.Default.waveStatSelectedInterval;
            this.cbSelectedInterval.DataBindings.Add(new System.Windows.Forms.Binding("Checked", global::EvneNo.Properties.Settings.Default, "waveStatSelectedInterval", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.cbSelectedInterval.FlatStyle = FlatStyle.Flat;
            this.cbSelectedInterval.Location = new Point(12, 5);
            this.cbSelectedInterval.Name = "cbSelectedInterval";
            this.cbSelectedInterval.Text = "Расчитывать параметры для выбранного фрагмента";
            this.cbSelectedInterval.CheckedChanged += new EventHandler(this.cbSelectedInterval_CheckedChanged);
            panelTop.Controls.Add(this.cbSelectedInterval);
            panelTop.Dock = DockStyle.Top;
            panelTop.Height = 29;
            // 
            // tbHeights, tbPeriods
            // 
            this.tbHeights.Dock = DockStyle.Left;
            this.tbHeights.Multiline = true;
            this.tbHeights.Name = "tbHeights";
            this.tbHeights.ReadOnly = true;
            this.tbHeights.Width = 330;
            this.tbPeriods.Dock = DockStyle.Fill;
            this.tbPeriods.Multiline = true;
            this.tbPeriods.Name = "tbPeriods";
            this.tbPeriods.ReadOnly = true;
            panelText.Controls.Add(this.tbPeriods);
            panelText.Controls.Add(this.tbHeights);
            panelText.Dock = DockStyle.Top;
            panelText.Height = 96;
            // 
            // panelHist
            // 
            this.panelHist.BackColor = Color.White;
            this.panelHist.Dock = DockStyle.Fill;
            this.panelHist.Name = "panelHist";
            this.panelHist.Paint += new PaintEventHandler(this.panelHist_Paint);
            this.panelHist.Resize += (s, e) => panelHist.Invalidate();
            // 
            // WaveStatisticsForm
            // 
            this.ClientSize = new Size(700, 400);
            this.Controls.Add(this.panelHist);
            this.Controls.Add(panelText);
            this.Controls.Add(panelTop);
            this.Name = "WaveStatisticsForm";
            this.Load += new EventHandler(this.WaveStatisticsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
