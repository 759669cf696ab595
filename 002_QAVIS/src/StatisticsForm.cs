/*
 * Shows seven statistics as text in the upper panel of a split container and an optional histogram
 * in the lower panel. SetStatistics formats the values, UpdateText lays them out in columns and
 * DrawText renders them into an off-screen bitmap. UpdateHistogram then merges the source bins
 * into at most 256 bars, and DrawHistogram renders those bars into a second bitmap. InitBuffer
 * owns both bitmaps and their Graphics objects, and painting only copies the bitmaps onto the
 * panels. Resizing and splitter moves rebuild the layout and buffers, and the toolbar button hides
 * or shows the histogram and raises HistogramEnabled or HistogramDisabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace QAVIS
{
    public class StatisticsForm : Form
    {
        private string[] m_stats;  // The statistics about the spectrum
        private string[] m_lines;  // The formatted text of the statistics

        private Bitmap m_bitmap1;      // Buffer for the text
        private Bitmap m_bitmap2;      // Buffer for the histogram
        private Graphics m_graphics1;  // The Graphics object for the text buffer
        private Graphics m_graphics2;  // The Graphics object for the histogram buffer
        private string m_text;         // The formated text
        private float[] m_tabStops;    // The tab positions
        private float[] m_maxLength;   // Max length of a cell in each column

        private int[] m_hist;         // the calculated histogram of the spectrum
        private int[] m_final;        // The histogram used for output

        private ToolTip tt;

        /// <summary>
        /// SetStatistics reads this many values and m_stats has seven labels, so the value must not
        /// go above seven.
        /// </summary>
        public static int StatisticsCount = 7;
        /// <summary>
        /// Pixel margin around the histogram; HistogramLength also subtracts it twice when counting
        /// bars.
        /// </summary>
        private const int margin = 10;


        private int HistogramLength
        {
            get
            {
                // Allows about four pixels per bar, capped at 256 bars; for example, a client
                // width of 252 gives (252 - 20) / 4 = 58 bars.
                return Math.Min(256, (this.ClientRectangle.Width - 2 * margin) / 4);
            }
        }

        public StatisticsForm()
        {
            m_lines = new string[StatisticsCount];
            m_stats = new string[] { "Среднее = ", "Дисперсия = ", "Ср.кв.откл = ", "Ассиметрия = ",
                "Эксцесс = ", "Максимум = ", "Минимум = " };
            tt = new ToolTip();
            // Sized from the client width at this point; StatisticsForm_Resize replaces the array
            // whenever the width changes.
            m_final = new int[HistogramLength];

            // Find the maximum row length
            m_maxLength = new float[StatisticsCount];
            Graphics gx = this.CreateGraphics();
            float fCharWidth = gx.MeasureString("9", this.Font).Width;
            float fCommaWidth = gx.MeasureString(",", this.Font).Width;
            for (int i = 0; i < StatisticsCount; i++)
            {
                // Each statistic reserves room for its label, a comma and five digits; the
                // variance, index 1, gets one digit more below.
                m_maxLength[i] = gx.MeasureString(m_stats[i], this.Font).Width + fCommaWidth +
                    5 * fCharWidth;
            }
            m_maxLength[1] += fCharWidth;

            // InitializeComponent creates splitContainer1, so it must run before InitBuffer, which
            // sizes the bitmaps from its panels.
            InitializeComponent();
            InitBuffer();
            // The lower panel starts expanded, so the button starts checked to match it.
            toolStripButton1.Checked = true;
        }

        private void InitBuffer()
        {
            // Construct the two internal bitmaps
            if (m_bitmap1 != null)
                m_bitmap1.Dispose();
            if (m_bitmap2 != null)
                m_bitmap2.Dispose();
            if (m_graphics1 != null)
                m_graphics1.Dispose();
            if (m_graphics2 != null)
                m_graphics2.Dispose();

            // Size, not Width and Height: under Mono those read 0 until the form is shown.
            m_bitmap1 = new Bitmap(splitContainer1.Panel1.Size.Width, splitContainer1.Panel1.Size.Height);
            m_graphics1 = Graphics.FromImage(m_bitmap1);
            if (!splitContainer1.Panel2Collapsed)
            {
                m_bitmap2 = new Bitmap(splitContainer1.Panel2.Size.Width, splitContainer1.Panel2.Size.Height);
                m_graphics2 = Graphics.FromImage(m_bitmap2);
            }
        }

        private void UpdateText()
        {
            // First, calculate the maximum height
            Graphics gx = this.CreateGraphics();

            // The GDI+ function doesn't support fractional line heights, so
            // we go through some contortions here to determine the exact number
            // of lines per column
            float fLineHeight = gx.MeasureString(" \r\n ", this.Font).Height -
                gx.MeasureString(" ", this.Font).Height;
            gx.Dispose();
            // Rows that fit in the upper panel after 12 pixels of padding; Convert.ToInt32 rounds
            // to the nearest integer rather than truncating.
            int nLines = System.Convert.ToInt32((splitContainer1.Panel1.Size.Height - 12) / fLineHeight);

            // Next, divide the statistics into columns and calculate the column widths
            int nCols = (int)Math.Ceiling(((double)StatisticsCount / (double)nLines));
            string szText = "";
            float[] fColWidths = new float[nCols];
            for (int i = 0; i < nLines; i++)
            {
                string line = "";
                for (int j = 0; j < nCols; j++)
                {
                    int k = i + (j * nLines);
                    if (k < StatisticsCount)
                    {
                        line += m_lines[k] + "\t";
                        if (m_maxLength[k] > fColWidths[j])
                            fColWidths[j] = m_maxLength[k];
                    }
                }
                // Stops at the first row that holds no statistic.
                if (line == "")
                    break;
                // Drops the tab after the last cell and ends the row with CRLF; m_text later drops
                // the final CRLF.
                szText += line.Substring(0, line.Length - 1) + "\r\n";
            }


            if (szText == "")
                return;
            m_text = szText.Substring(0, szText.Length - 2);

            // Tab stops are computed only when null; the resize and splitter handlers clear them,
            // and SetStatistics keeps the old ones. SetTabStops treats each offset as relative to
            // the previous stop, so plain column widths work here.
            if (m_tabStops == null)
            {
                m_tabStops = new float[nCols];
                for (int j = 0; j < nCols; j++)
                {
                    m_tabStops[j] = fColWidths[j];
                }
            }
        }

        /// <summary>
        /// stats must hold at least StatisticsCount values; a NaN shows the label alone, and the
        /// numbers use the current culture. hist may be null, which leaves the histogram blank.
        /// </summary>
        public void SetStatistics(float[] stats, int[] hist)
        {
            // First, set the new statistics  
            for (int i = 0; i < StatisticsCount; i++)
            {
                if (float.IsNaN(stats[i]))
                    m_lines[i] = m_stats[i];
                else
                    m_lines[i] = m_stats[i] + Math.Round(stats[i], 2).ToString();
            }

            UpdateText();
            DrawText();

            m_hist = hist;
            if (!splitContainer1.Panel2Collapsed)
            {
                UpdateHistogram();
                DrawHistogram();
            }
        }

        private void DrawText()
        {
            StringFormat sf = new StringFormat();
            // Text is drawn into m_bitmap1 first and then copied onto the panel, so
            // StatisticsForm_Paint can redraw it later without formatting it again.
            Graphics g = splitContainer1.Panel1.CreateGraphics();
            g.PageUnit = GraphicsUnit.Pixel;

            // Setup to draw the text
            sf.SetTabStops(0, m_tabStops);
            RectangleF rc = new RectangleF();
            rc.X = rc.Y = 5;
            rc.Width = 1000;
            rc.Height = 1000;

            // Clears a fixed 1000 by 1000 area starting at (5, 5) before drawing, so text from the
            // previous call does not show through.
            m_graphics1.FillRectangle(Brushes.White, rc);
            if (m_text != null)
                m_graphics1.DrawString(m_text, Font, Brushes.Black, rc, sf);
            g.DrawImageUnscaled(m_bitmap1, new Point(0, 0));
            g.Dispose();
            sf.Dispose();
        }

        private void UpdateHistogram()
        {
            if (m_hist == null)
                return;

            // ratio is the number of source bins per bar, and bin i adds to bar floor(i / ratio).
            // For example, with 256 bins and 58 bars the ratio is about 4.41, so bin 4 goes to bar
            // 0 and bin 5 goes to bar 1. The index always stays below m_final.Length because i is
            // less than m_hist.Length.
            double ratio = (double)m_hist.Length / (double)m_final.Length;
            for (int i = 0; i < m_final.Length; i++)
                m_final[i] = 0;
            for (int i = 0; i < m_hist.Length; i++)
            {
                int index = (int)((double)i / ratio);
                m_final[index] += m_hist[i];
            }
        }

        private void DrawHistogram()
        {
            int nWidth = splitContainer1.Panel2.Width;
            int nHeight = splitContainer1.Panel2.Height;

            // m_graphics2 exists only while the lower panel is shown, so every caller checks
            // Panel2Collapsed before calling this method.
            m_graphics2.FillRectangle(Brushes.White, 0, 0, nWidth, nHeight);

            // Start the paint
            Graphics g = splitContainer1.Panel2.CreateGraphics();
            if (m_hist == null)
            {
                g.DrawImageUnscaled(m_bitmap2, new Point(0, 0));
                g.Dispose();
                return;
            }

            // First, find the maximum value in the histogram
            int nMax = 0;
            for (int i = 0; i < m_final.Length; i++)
            {
                if (m_final[i] > nMax)
                    nMax = m_final[i];
            }
            // An all-zero histogram shows the blank buffer, which also avoids dividing by zero in
            // fYRatio below.
            if (nMax == 0)
            {
                g.DrawImageUnscaled(m_bitmap2, new Point(0, 0));
                g.Dispose();
                return;
            }

            // Calculate the ratios. We leave a margin of
            // 10 pixels in width and 10 in height
            float fXRatio = (float)(nWidth - 2 * margin) / (float)m_final.Length;
            float fYRatio = (float)(nHeight - 2 * margin) / (float)nMax;

            // Loop through the points of the histogram
            bool bFoundBar = false;
            for (int i = 0; i < m_final.Length; i++)
            {
                RectangleF rc = new RectangleF();
                rc.X = margin + (i * fXRatio);
                rc.Width = fXRatio;
                // The tallest bar reaches the top margin, and the extra pixel turns empty bars
                // into a one-pixel line; rc.Y puts every bar's base on the bottom margin.
                rc.Height = m_final[i] * fYRatio + 1;
                rc.Y = nHeight - margin - rc.Height;

                // Color and draw the bar
                m_graphics2.FillRectangle(Brushes.LightGray, rc);
                m_graphics2.DrawRectangle(Pens.DarkGray, rc.X, rc.Y, rc.Width, rc.Height);

                // Set the tooltip
                if (!bFoundBar)
                {
                    // Converts the cursor to lower-panel coordinates. The tooltip changes only
                    // when bars are redrawn, not when the mouse moves, and the first bar under the
                    // cursor wins.
                    Point pt = splitContainer1.PointToClient(Cursor.Position);
                    pt.X -= splitContainer1.Panel2.Left;
                    pt.Y -= splitContainer1.Panel2.Top;
                    if (pt.X > rc.X && pt.X <= rc.Right &&
                        pt.Y > rc.Y && pt.Y <= rc.Bottom)
                    {
                        tt.SetToolTip(splitContainer1.Panel2, ToolTipText(i));
                        bFoundBar = true;
                    }
                }
            }
            if (!bFoundBar)
                tt.RemoveAll();

            g.DrawImageUnscaled(m_bitmap2, new Point(0, 0));
            g.Dispose();
        }

        private string ToolTipText(int index)
        {
            // Find the range of this histogram
            int low = (int)Math.Ceiling((double)index * (double)m_hist.Length / m_final.Length);
            // This is the range of source bins UpdateHistogram merges into the bar. For example,
            // 256 bins in 58 bars gives bar 0 = "0-4".
            int high = (int)Math.Ceiling((double)(index + 1) * (double)m_hist.Length / m_final.Length) - 1;
            if (low == high)
                return low.ToString();
            else
                return low.ToString() + "-" + high.ToString();
        }

        private void StatisticsForm_Resize(object sender, EventArgs e)
        {
            // Clearing the tab stops makes UpdateText recompute the columns for the new panel
            // size; the buffers are rebuilt before DrawText uses them.
            m_tabStops = null;

            UpdateText();
            InitBuffer();
            DrawText();

            if (!splitContainer1.Panel2Collapsed)
            {
                // The bar count depends on the form width, so the array is resized here; the
                // splitter handler keeps it because the horizontal splitter changes only panel
                // heights.
                m_final = new int[HistogramLength];

                UpdateHistogram();
                DrawHistogram();
            }
        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            m_tabStops = null;

            UpdateText();
            InitBuffer();
            DrawText();

            if (!splitContainer1.Panel2Collapsed)
            {
                DrawHistogram();
            }
        }

        private void StatisticsForm_Paint(object sender, PaintEventArgs e)
        {
            // One handler serves the form and both panels, and it copies both buffers each time
            // through new Graphics objects rather than e.Graphics.
            using (Graphics g = splitContainer1.Panel1.CreateGraphics())
                g.DrawImageUnscaled(m_bitmap1, new Point(0, 0));
            if (!splitContainer1.Panel2Collapsed)
                using (Graphics g = splitContainer1.Panel2.CreateGraphics())
                    g.DrawImageUnscaled(m_bitmap2, new Point(0, 0));
        }

        private void splitContainer1_Panel2_MouseHover(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Raised from toolStripButton1_Click when the histogram panel is shown or hidden.
        /// </summary>
        public event EventHandler HistogramEnabled;
        public event EventHandler HistogramDisabled;

        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // The button's checked state is toggled here by hand, and the lower panel is collapsed
            // whenever the button is unchecked.
            toolStripButton1.Checked = !toolStripButton1.Checked;
            splitContainer1.Panel2Collapsed = !toolStripButton1.Checked;

            // Rebuilds the buffers for the new layout; m_bitmap2 is created only if the lower
            // panel is now visible.
            InitBuffer();

            if (!splitContainer1.Panel2Collapsed)
            {
                if (this.HistogramEnabled != null)
                {
                    // Raised before the bars are merged again from the current m_hist and redrawn.
                    HistogramEnabled(this, new EventArgs());
                }
                UpdateHistogram();
                DrawHistogram();
            }
            else
            {
                if (this.HistogramDisabled != null)
                {
                    HistogramDisabled(this, new System.EventArgs());
                }
            }
        }

        /**
         * The Windows Form Designer code is below this comment
         */
        #region Windows Form Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.toolStrip1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(252, 25);
            this.toolStrip1.TabIndex = 1;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton1.Image = Resource1.Image27;
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton1.Text = "Гистограмма";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 25);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.MouseHover += new System.EventHandler(this.splitContainer1_Panel2_MouseHover);
            // The panels paint over the form: they draw the buffers again themselves.
            this.splitContainer1.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.StatisticsForm_Paint);
            this.splitContainer1.Panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.StatisticsForm_Paint);
            this.splitContainer1.Size = new System.Drawing.Size(252, 194);
            this.splitContainer1.SplitterDistance = 90;
            this.splitContainer1.TabIndex = 2;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // StatisticsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(252, 219);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.toolStrip1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StatisticsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "StatisticsForm";
            this.TopMost = true;
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.StatisticsForm_Paint);
            this.Resize += new System.EventHandler(this.StatisticsForm_Resize);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private ToolStrip toolStrip1;
        private ToolStripButton toolStripButton1;
        private SplitContainer splitContainer1;
    }
}
