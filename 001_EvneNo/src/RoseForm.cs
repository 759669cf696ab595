/*
 * Shows a rose chart of a direction channel against a speed channel. A Rose object computes each
 * direction sector's portion and how that portion splits over speed bins. The form paints these as
 * stacked pie sectors into an off-screen bitmap and a colour legend into a second bitmap, then
 * copies both onto their panels. Bin counts, speed boundaries, brushes and the palette are fields
 * shared by every drawing method and must stay sized to the same speedBinsCount. Setting control
 * values in the constructor fires their handlers, so calculation and drawing stay off until
 * initialized is set; the first run happens in Load, once the buffers exist.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EvneNo
{
    public partial class RoseForm : Form
    {
        /// <summary>
        /// Smallest height the plot panel may shrink to, enforced through the form's MinimumSize.
        /// </summary>
        const int minPlotDiameter = 100;

        /// <summary>
        /// Off-screen buffers sized to the plot and legend panels; InitBuffer replaces all four
        /// together, and the Paint handlers only copy the bitmaps.
        /// </summary>
        Graphics roseGraphics;
        Graphics legendGraphics;

        Bitmap roseBitmap;
        Bitmap legendBitmap;

        Channel dirChannel = null;
        Channel speedChannel = null;
        Rose rose;
        SpeedDirectionSettings settings;

        /// <summary>
        /// Upper boundaries of every speed bin except the last, so it holds speedBinsCount - 1
        /// values and the last bin is open-ended.
        /// </summary>
        float[] speedBins;
        int speedBinsCount;
        int dirBinsCount;
        Palettes palette;

        /// <summary>
        /// One brush per speed bin, indexed like the bins; CreatePalette rebuilds it.
        /// </summary>
        SolidBrush[] colors;
        /// <summary>
        /// Top of the speed scale: first the 0.9 quantile of the speed channel, then replaced by
        /// the NeatScale maximum in DefaultSpeedBins.
        /// </summary>
        float maxSpeed;

        /// <summary>
        /// Stays false until the constructor ends, so handlers fired while the controls are filled
        /// neither calculate nor draw before the buffers and bins exist.
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// Native function, called here with level 0.9 to get the starting top of the speed scale.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern float GetQuantile(IntPtr dataFile, int chan, float level);

        public RoseForm(Channel dirChannel, Channel speedChannel, SpeedDirectionSettings settings)
        {
            InitializeComponent();
            this.dirChannel = dirChannel;
            this.speedChannel = speedChannel;
            this.settings = settings;

            // Keeps the current width as the minimum, and lets the plot panel shrink in height to
            // minPlotDiameter but no further.
            int minWidth = this.Width;
            int minHeight = this.Height - plotPanel.Height + minPlotDiameter;
            this.MinimumSize = new Size(minWidth, minHeight);

            if (settings.interpretation == DirectionInterpretation.Current)
                this.Text = "Роза течений";
            else
                this.Text = "Роза ветров";

            rose = new Rose(speedChannel, dirChannel, settings);

            // Must run before the controls are filled, since the next lines display the loaded
            // counts and palette.
            LoadSettings();

            tbSpeedBins.Text = speedBinsCount.ToString();
            // Only 8 and 16 are offered, so any other stored count selects 16.
            cmbDirBins.SelectedIndex = (dirBinsCount == 8) ? 0 : 1;
            cmbPalette.Items.AddRange(new string[] { "Радуга 1", "Радуга 2", "Синяя", "Зеленая" });
            // This assignment fires cmbPalette_SelectedIndexChanged, which builds the brushes;
            // that handler's drawing is still skipped because initialized is false.
            cmbPalette.SelectedIndex = (int)palette;
            
            // The bin widths come from the 0.9 quantile rather than from the largest speed.
            maxSpeed = GetQuantile(ChannelList.m_dataFile, speedChannel.id, 0.9f);
            DefaultSpeedBins();

            initialized = true;
        }

        public Channel SpeedChannel
        {
            get { return speedChannel; }
        }

        public Channel DirectionChannel
        {
            get { return dirChannel; }
        }

        private void LoadSettings()
        {
            Properties.Settings std = Properties.Settings.Default;
            palette = (Palettes)std.RosePalette;
            speedBinsCount = std.RoseSpeedBins;
            dirBinsCount = std.RoseDirBins;
        }

        /// <summary>
        /// Copies the current choices into the in-memory application settings; this method does not
        /// call Save.
        /// </summary>
        private void SaveSettings()
        {
            Properties.Settings std = Properties.Settings.Default;

            std.RoseDirBins = dirBinsCount;
            std.RoseSpeedBins = speedBinsCount;
            std.RosePalette = (int)palette;
        }

        /// <summary>
        /// Splits 0..maxSpeed into speedBinsCount equal bins and keeps the inner boundaries. For a
        /// scale maximum of 10 and 4 bins, binWidth is 2.5 and speedBins becomes {2.5, 5, 7.5}; a
        /// single bin gives an empty array.
        /// </summary>
        void DefaultSpeedBins()
        {
            NeatScale neatScale = new NeatScale();
            neatScale.Create(0, maxSpeed, true);

            maxSpeed = (float)neatScale.Max;
            float binWidth = maxSpeed / speedBinsCount;
            
            speedBins = new float[speedBinsCount - 1];
            for (int i = 0; i < speedBinsCount - 1; i++)
                speedBins[i] = (i + 1) * binWidth;
        }

        /// <summary>
        /// Part of the HSL-to-RGB conversion. It wraps vH into 0..1, rises from v1 to v2 over the
        /// first sixth, holds v2 up to one half, falls back to v1 by two thirds, and holds v1 after
        /// that.
        /// </summary>
        float HueToRGB(float v1, float v2, float vH)
        {
            if (vH < 0)
                vH += 1;
            if (vH > 1)
                vH -= 1;
            if ((6 * vH) < 1)
                return v1 + (v2 - v1) * 6 * vH;
            if ((2 * vH) < 1)
                return v2;
            if ((3 * vH) < 2)
                return v1 + (v2 - v1) * ((2.0f / 3) - vH) * 6;
            return v1;
        }

        /// <summary>
        /// Преобразование цветового пространства HSL в RGB
        /// </summary>
        /// <param name="H">Hue 0..360</param>
        /// <param name="S">Saturation 0..1</param>
        /// <param name="L">Light 0..1</param>
        /// <returns></returns>
        private Color HSL(int H, float S, float L)
        {
            byte R, G, B;

            // Zero saturation gives a grey of lightness L.
            if (S == 0)
            {
                R = G = B = (byte)(L * 255);
            }
            else
            {
                float v1, v2;
                float hue = (float)H / 360;

                // v2 and v1 are the upper and lower channel levels; the three channels sample the
                // same curve with the hue shifted by a third. For H = 0, S = 1, L = 0.5, v2 = 1
                // and v1 = 0, which gives red (255, 0, 0).
                v2 = (L < 0.5) ? (L * (1 + S)) : ((L + S) - (L * S));
                v1 = 2 * L - v2;

                R = (byte)(255 * HueToRGB(v1, v2, hue + (1.0f / 3)));
                G = (byte)(255 * HueToRGB(v1, v2, hue));
                B = (byte)(255 * HueToRGB(v1, v2, hue - (1.0f / 3)));
            }

            return Color.FromArgb(R, G, B);
        }

        /// <summary>
        /// Builds one brush per speed bin after disposing the previous set. Hue moves linearly from
        /// start across the bins while lightness falls from 0.7 to 0.2, so faster bins are darker.
        /// For Rainbow with 5 bins, step is 65 and lightStep is -0.125, giving hues 0, 65, 130,
        /// 195, 260 at lightness 0.7, 0.575, 0.45, 0.325, 0.2.
        /// </summary>
        private void CreatePalette()
        {
            if (colors != null)
                for (int i = 0; i < colors.Length; i++)
                    colors[i].Dispose();
            
            colors = new SolidBrush[speedBinsCount];
            int start = 0;
            float step = 0;
            float light = 0.7f;
            float lightStep = -(light - 0.2f) / (speedBinsCount - 1);

            // Hue ranges in degrees: Blue runs from 180 to 230, Rainbow from 0 to 260,
            // ReverseRainbow from 260 to 0, Green from 180 to 100.
            switch (palette)
            {
                case Palettes.Blue:
                    start = 180;
                    step = (230 - start) / (speedBinsCount - 1f);
                    break;

                case Palettes.Rainbow:
                    start = 0;
                    step = 260 / (speedBinsCount - 1f);
                    break;

                case Palettes.ReverseRainbow:
                    start = 260;
                    step = -260 / (speedBinsCount - 1f);
                    break;

                case Palettes.Green:
                    start = 180;
                    step = (100 - start) / (speedBinsCount - 1f);
                    break;
            }

            for (int i = 0; i < speedBinsCount; i++)
            {
                float currLight = light + i * lightStep;
                int hue = (int)(start + step * i);
                colors[i] = new SolidBrush(HSL(hue, 1, currLight));
            }
        }

        /// <summary>
        /// Subscribes to range changes only while the selected-interval option is on, then
        /// recalculates. Removing a new delegate instance works because delegates compare equal by
        /// target and method.
        /// </summary>
        private void ToggleSelectedInterval()
        {
            if (cbSelectedInterval.Checked)
                ChannelList.Current.RangeChanged += new ChannelList.RangeChangedEventHandler(RangeChanged);
            else
                ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(RangeChanged);

            UpdateData();
        }

        /// <summary>
        /// The buffers must exist before ToggleSelectedInterval, whose UpdateData draws into them.
        /// This is also where the first subscription happens if the option was saved as checked.
        /// </summary>
        private void RoseForm_Load(object sender, EventArgs e)
        {
            InitBuffer();
            ToggleSelectedInterval();
        }

        /// <summary>
        /// The positions are ignored; any range change triggers a full recalculation.
        /// </summary>
        void RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
        {
            UpdateData();
        }

        /// <summary>
        /// Paints only from the cached bitmap, so a repaint never recalculates or redraws the rose.
        /// </summary>
        private void plotPanel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawImageUnscaled(roseBitmap, new Point(0, 0));
        }

        private void RoseForm_Resize(object sender, EventArgs e)
        {
            // A minimized form leaves the panels no area, and a bitmap cannot have one; the old
            // buffers are kept until the form is restored.
            if (plotPanel.Width == 0 || plotPanel.Height == 0 || legendPanel.Width == 0 || legendPanel.Height == 0)
                return;
            InitBuffer();
            DrawRose();
            DrawLegend();
        }

        /// <summary>
        /// Recreates both bitmaps at the panels' current sizes and disposes the old ones. The Paint
        /// handlers draw them unscaled at the origin, so each bitmap must match its panel.
        /// </summary>
        private void InitBuffer()
        {
            if (roseBitmap != null)
                roseBitmap.Dispose();
            if (roseGraphics != null)
                roseGraphics.Dispose();

            roseBitmap = new Bitmap(plotPanel.Width, plotPanel.Height);
            roseGraphics = Graphics.FromImage(roseBitmap);

            if (legendBitmap != null)
                legendBitmap.Dispose();
            if (legendGraphics != null)
                legendGraphics.Dispose();

            legendBitmap = new Bitmap(legendPanel.Width, legendPanel.Height);
            legendGraphics = Graphics.FromImage(legendBitmap);
        }

        private void RoseForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            SaveSettings();

            // Removes the handler added in ToggleSelectedInterval, so the channel list stops
            // calling into the closed form.
            if (cbSelectedInterval.Checked)
                ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(RangeChanged);
        }

        private void cbSelectedInterval_CheckedChanged(object sender, EventArgs e)
        {
            ToggleSelectedInterval();
        }

        private void tbSpeedBins_TextChanged(object sender, EventArgs e)
        {
            TextBoxProcessor.ProcessInteger(sender as TextBox);
        }

        private void tbSpeedBins_Validated(object sender, EventArgs e)
        {
            // Empty or zero input falls back to 8 bins. Boundaries, then brushes, then data are
            // rebuilt in that order, since drawing indexes both speedBins and colors by
            // speedBinsCount.
            if (tbSpeedBins.Text == "" || tbSpeedBins.Text == "0")
                tbSpeedBins.Text = "8";

            speedBinsCount = Convert.ToInt32(tbSpeedBins.Text);
            DefaultSpeedBins();
            CreatePalette();
            UpdateData();
        }

        private void cmbDirBins_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 is the item 8, and index 1 is the item 16.
            dirBinsCount = (cmbDirBins.SelectedIndex == 0) ? 8 : 16;
            UpdateData();
        }

        /// <summary>
        /// Only the colours change, so the rose is redrawn from the existing results without
        /// recalculating.
        /// </summary>
        private void cmbPalette_SelectedIndexChanged(object sender, EventArgs e)
        {
            palette = (Palettes)cmbPalette.SelectedIndex;
            SaveSettings();
            CreatePalette();
            DrawRose();
            DrawLegend();
        }

        private void UpdateData()
        {
            if (!initialized)
                return;

            SaveSettings();
            // Recalculates for the current direction bins, speed boundaries and selected-interval
            // option.
            rose.CalculateRose(dirBinsCount, speedBins, cbSelectedInterval.Checked);
            DrawRose();
            DrawLegend();
        }

        private void cbShowGrid_CheckedChanged(object sender, EventArgs e)
        {
            DrawRose();
        }

        private void legendPanel_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawImageUnscaled(legendBitmap, new Point(0, 0));
        }

        /// <summary>
        /// Draws one sector per direction, its length proportional to the direction's portion
        /// relative to the largest, and split into coloured speed bands. Axes, compass letters and
        /// optional percentage rings follow.
        /// </summary>
        private void DrawRose()
        {
            if (!initialized)
                return;

            int width = plotPanel.Width;
            int height = plotPanel.Height;
            int centerX = width / 2;
            int centerY = height / 2;
            
            // The longest sector reaches 40% of the smaller panel side; the axis circle at 43%
            // stays just outside it.
            int radius = (int)(Math.Min(width, height) * 0.4);
            float dirPortion = 360f / dirBinsCount;
            float arcPortion = dirPortion * 0.9f;
            // GDI+ angles run clockwise from the positive x axis, so 270 points up: sector 0 is
            // centred on north and later sectors follow clockwise. With 8 bins, dirPortion is 45,
            // arcPortion is 40.5, and sector 0 spans 249.75 to 290.25 degrees; the 10% cut leaves
            // a gap between neighbours.
            float startAngle = 270 - arcPortion / 2;

            // Largest direction portion; every sector is scaled so that this one gets the full
            // radius.
            float maxDirPortion = 0;

            for (int i = 0; i < dirBinsCount; i++)
            {
                float currDirPortion = rose.DirectionPortion(i);
                if (currDirPortion > maxDirPortion)
                    maxDirPortion = currDirPortion;
            }

            roseGraphics.FillRectangle(Brushes.White, 0, 0, width, height);

            for (int i = 0; i < dirBinsCount; i++)
            {
                float maxCurrRadius = rose.DirectionPortion(i) / maxDirPortion * radius;
                float[] speedPortions = rose.SpeedPortions(i);

                // Turns the speed portions into running sums in place, so element j sets the outer
                // radius of band j.
                for (int j = 1; j < speedBinsCount; j++)
                    speedPortions[j] += speedPortions[j - 1];

                // Pies are drawn from the outermost band inward, each smaller pie painting over
                // the centre of the larger one and leaving rings. For running sums {0.2, 0.5, 1.0}
                // and a sector length of 100, pies of radius 100, 50 and 20 leave the bands
                // 50-100, 20-50 and 0-20.
                for (int j = speedBinsCount - 1; j >= 0; j--)
                {
                    // A band with no portion of its own has the same radius as the next inner pie,
                    // which would cover it, so it is skipped. The test j <= 0 comes first so that
                    // index j - 1 is never -1.
                    if (j <= 0 || speedPortions[j] - speedPortions[j - 1] != 0)
                    {
                        float currRadius = maxCurrRadius * speedPortions[j];

                        if (currRadius > 0)
                            roseGraphics.FillPie(colors[j], centerX - currRadius, centerY - currRadius, currRadius * 2, currRadius * 2, 
                                startAngle, arcPortion);
                    }
                }

                startAngle += dirPortion;
            }

            MainSettings ms = MainSettings.Current;

            int axisRadius = (int)(Math.Min(width, height) * 0.43);

            roseGraphics.DrawLine(ms.Aux1, centerX - axisRadius, centerY, centerX + axisRadius, centerY);
            roseGraphics.DrawLine(ms.Aux1, centerX, centerY - axisRadius, centerX, centerY + axisRadius);
            roseGraphics.DrawEllipse(ms.Aux1, centerX - axisRadius, centerY - axisRadius, axisRadius * 2, axisRadius * 2);

            SolidBrush textBrush = new SolidBrush(ms.AxisColor);
            Font directionFont = new Font(this.Font.FontFamily, this.Font.Size + 2);
            // Each compass letter sits 2 pixels outside the axis circle and is centred on its
            // axis.
            SizeF textSize = roseGraphics.MeasureString("N", directionFont);
            roseGraphics.DrawString("N", directionFont, textBrush, centerX - textSize.Width / 2, centerY - axisRadius - 2 - textSize.Height);
            textSize = roseGraphics.MeasureString("E", directionFont);
            roseGraphics.DrawString("E", directionFont, textBrush, centerX + axisRadius + 2, centerY - textSize.Height / 2);
            textSize = roseGraphics.MeasureString("S", directionFont);
            roseGraphics.DrawString("S", directionFont, textBrush, centerX - textSize.Width / 2, centerY + axisRadius + 2);
            textSize = roseGraphics.MeasureString("W", directionFont);
            roseGraphics.DrawString("W", directionFont, textBrush, centerX - axisRadius - 2 - textSize.Width, centerY - textSize.Height / 2);
            directionFont.Dispose();

            if (cbShowGrid.Checked)
            {
                NeatScale labelScale = new NeatScale();
                labelScale.Create(0, maxDirPortion, false);
                // Labels are placed along the direction with the smallest portion, so they cross
                // the shortest sector. Index 0 and the indices on the E, S and W axes are skipped
                // to keep labels off the axis lines.
                float minDirPortion = Single.MaxValue;
                int minDirPortionIndex = 1;

                for (int i = 1; i < dirBinsCount; i++)
                {
                    float currDirPortion = rose.DirectionPortion(i);

                    if (dirBinsCount == 8 && (i == 2 || i == 4 || i == 6)) continue;
                    if (dirBinsCount == 16 && (i == 4 || i == 8 || i == 12)) continue;

                    if (minDirPortion > currDirPortion)
                    {
                        minDirPortion = currDirPortion;
                        minDirPortionIndex = i;
                    }
                }

                // Converts that sector index to a mathematical angle, counterclockwise from east;
                // y is subtracted below because screen y grows downward. With 8 bins and index 1,
                // the angle is 45 degrees, toward north-east.
                double labelAngle = (90 - minDirPortionIndex * dirPortion) / 180.0 * Math.PI;

                for (int i = 1; i < labelScale.labels.Count; i++)
                {
                    // Rings use the same scale as the sectors, so a ring meets a sector whose
                    // portion equals the ring's label.
                    int circleRadius = (int)(radius * labelScale.labels[i] / maxDirPortion);
                    roseGraphics.DrawEllipse(ms.Aux1, centerX - circleRadius, centerY - circleRadius, circleRadius * 2, circleRadius * 2);

                    // Portions are fractions and are shown as percentages.
                    string label = (labelScale.labels[i] * 100).ToString() + "%";
                    textSize = roseGraphics.MeasureString(label, this.Font);
                    int labelX = centerX + (int)(circleRadius * Math.Cos(labelAngle));
                    int labelY = centerY - (int)(circleRadius * Math.Sin(labelAngle));
                    roseGraphics.DrawString(label, this.Font, textBrush, labelX - textSize.Width / 2, labelY - textSize.Height / 2);
                }
            }

            textBrush.Dispose();

            // Also draws straight onto the panel, so the change shows without waiting for a Paint
            // event.
            using (Graphics g = plotPanel.CreateGraphics())
            {
                g.DrawImageUnscaled(roseBitmap, new Point(0, 0));
            }
        }

        /// <summary>
        /// Lists one swatch per speed bin, 19 pixels apart, with the text centred on the 16-pixel
        /// swatch. With boundaries {2.5, 5, 7.5}, the lines read 0 - 2.5, 2.5 - 5, 5 - 7.5 and &gt;
        /// 7.5.
        /// </summary>
        private void DrawLegend()
        {
            if (!initialized)
                return;

            int width = legendPanel.Width;
            int height = legendPanel.Height;
            
            legendGraphics.FillRectangle(Brushes.White, 0, 0, width, height);

            int y = 10;
            float last = 0;
            float textLeft = 28;

            for (int i = 0; i < speedBinsCount; i++)
            {
                legendGraphics.FillRectangle(colors[i], 5, y, 20, 16);

                string text;

                if (i < speedBinsCount - 1)
                {
                    text = last.ToString() + " - " + speedBins[i].ToString();
                    last = speedBins[i];
                }
                else
                    text = "> " + last.ToString();

                SizeF textSize = legendGraphics.MeasureString(text, this.Font);
                legendGraphics.DrawString(text, this.Font, Brushes.Black, textLeft, y + 8 - textSize.Height / 2);

                y += 19;
            }

            using (Graphics g = legendPanel.CreateGraphics())
            {
                g.DrawImageUnscaled(legendBitmap, new Point(0, 0));
            }
        }

        /// <summary>
        /// The values match the order of the items added to cmbPalette and are stored as integers
        /// in RosePalette.
        /// </summary>
        enum Palettes
        {
            Rainbow = 0,
            ReverseRainbow = 1,
            Blue = 2,
            Green = 3
        }
    }
}
