/*
 * Draws chart axes, tick labels and grid lines with GDI+ from NeatScale objects. Each value maps
 * to a pixel offset as (LinearValue(v) − LinearMin) × pixels per unit, where pixels per unit is
 * the pixel span divided by LinearRange. DrawOX and DrawOY sort the scale's labels, may call
 * CreateGraticules from the spacing of the first two labels, and then draw ticks, labels and minor
 * ticks, so they leave the scale updated. DrawGrid reads whatever graticules the scale holds at
 * the time it runs. Y positions count up from the bottom edge unless the scale's IsReverse is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

namespace EvneNo
{
    class Axis
    {
        /// <summary>
        /// Draws full-height vertical lines at X ticks and full-width horizontal lines at Y ticks
        /// inside rect. The line at value 0 uses aux1 and every other line uses aux2, so the zero
        /// line can stand out. Graticule values are added only when drawGraticuleLines is set.
        /// </summary>
        public static void DrawGrid(System.Drawing.Graphics g, System.Drawing.Rectangle rect, NeatScale oxScale, NeatScale oyScale, Pen aux1, Pen aux2, bool drawGraticuleLines = false)
        {
            // Pixels per linear unit. Example: a 400-pixel width over a LinearRange of 10 gives kx
            // = 40, so a value whose LinearValue is 2.5 above LinearMin lands at t = 100, x =
            // rect.Left + 100.
            double kx = rect.Width / oxScale.LinearRange;
            double ky = rect.Height / oyScale.LinearRange;
            List<double> ticks = new List<double>();
            ticks.AddRange(oxScale.labels);
            if (drawGraticuleLines)
            {
                ticks.AddRange(oxScale.graticules);
            }
            double zero = oxScale.LinearMin;
            foreach (double d in ticks)
            {
                int t = (int)Math.Round((oxScale.LinearValue(d) - zero) * kx);
                // Ticks outside the rectangle are skipped, and t equal to Width, the right edge
                // itself, is excluded.
                if (t >= 0 && t < rect.Width)
                {
                    int x = t + rect.Left;
                    if (d == 0)
                    {
                        g.DrawLine(aux1, x, rect.Top, x, rect.Bottom);
                    }
                    else
                    {
                        g.DrawLine(aux2, x, rect.Top, x, rect.Bottom);
                    }
                }
            }
            // The same list is reused for Y. On this axis graticules go in first, so the label
            // lines are drawn after them and lie on top.
            ticks.Clear();
            if (drawGraticuleLines)
            {
                ticks.AddRange(oyScale.graticules);
            }
            ticks.AddRange(oyScale.labels);
            zero = oyScale.LinearMin;
            foreach (double d in ticks)
            {
                int t = (int)Math.Round((oyScale.LinearValue(d) - zero) * ky);
                if (t >= 0 && t < rect.Height)
                {
                    // Screen Y grows downward, so values count up from the bottom edge; a reversed
                    // scale counts down from the top instead.
                    int y = rect.Bottom - t;
                    if (oyScale.IsReverse)
                    {
                        y = rect.Top + t;
                    }
                    if (d == 0)
                    {
                        g.DrawLine(aux1, rect.Left, y, rect.Right, y);
                    }
                    else
                    {
                        g.DrawLine(aux2, rect.Left, y, rect.Right, y);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a horizontal axis line between left and right with ticks, value labels, minor
        /// ticks and an optional centered caption. A positive stroke puts the line at top, with
        /// ticks and labels below it. A zero or negative stroke puts it at bottom, with ticks
        /// pointing up and labels above.
        /// </summary>
        public static void DrawOX(NeatScale oxScale, string caption, System.Drawing.Graphics g, int left, int right, int top, int bottom, int stroke, Font font, Color c)
        {
            // A missing formatter is replaced on the scale itself with Convert.ToString, so later
            // calls with this scale see it too.
            if (oxScale.format == null)
            {
                oxScale.format = new NeatScale.FormatArgument(Convert.ToString);
            }
            Brush b = new SolidBrush(c);
            Pen p = new Pen(c);
            int y = stroke > 0 ? top : bottom;
            int width = right - left;
            g.DrawLine(p, left, y, right, y);
            double k = width / oxScale.LinearRange;
            // Sorting makes labels[0] and labels[1] the two lowest values, used for the spacing
            // below, and lets lastMark move from left to right.
            oxScale.labels.Sort();
            // This is the pixel distance between the first two labels; with fewer than two labels,
            // half the axis width is used instead. Example: labels 0 and 1 with k = 60 give 60
            // pixels.
            double interval = oxScale.labels.Count > 1 ? (oxScale.labels[1] - oxScale.labels[0]) * k : (right - left) / 2;
            // The spacing picks the argument to CreateGraticules: 1 for 10–25 pixels, 4 for 25–50,
            // and 9 from 50 up, so 60 pixels passes 9. Below 10 pixels no call is made, and the
            // scale keeps its previous graticules.
            if (interval >= 10 && interval < 25)
                oxScale.CreateGraticules(1);
            else if (interval >= 25 && interval < 50)
                oxScale.CreateGraticules(4);
            else if (interval >= 50)
                oxScale.CreateGraticules(9);
            // Holds the right edge of the last drawn label. A label whose left edge falls before
            // it is skipped, though its tick is still drawn.
            float lastMark = float.MinValue;
            foreach (double v in oxScale.labels)
            {
                int t = (int)Math.Round((oxScale.LinearValue(v) - oxScale.LinearMin) * k);
                // Unlike DrawGrid, t equal to width is accepted, so a label exactly at the right
                // end still gets a tick.
                if (t >= 0 && t < width + 1)
                {
                    int x = t + left;
                    g.DrawLine(p, x, y, x, y + stroke);
                    string str = oxScale.format(v);
                    SizeF size = g.MeasureString(str, font);
                    if (x - size.Width / 2 >= lastMark)
                    {
                        if (stroke < 0)
                        {
                            g.DrawString(str, font, b, x - size.Width / 2, y + stroke - 1 - size.Height);
                        }
                        else
                        {
                            g.DrawString(str, font, b, x - size.Width / 2, y + stroke + 1);
                        }
                        lastMark = x + size.Width / 2;
                    }
                }
            }
            // Minor ticks are one pixel shorter than label ticks and get no text.
            foreach(double v in oxScale.graticules)
            {
                int t = (int)Math.Round((oxScale.LinearValue(v) - oxScale.LinearMin) * k);
                if (t >= 0 && t < right - left + 1)
                {
                    int x = left + t;
                    if (stroke > 0)
                        g.DrawLine(p, x, y + stroke - 1, x, y);
                    else
                        g.DrawLine(p, x, y + stroke + 1, x, y);
                }
            }


            // The caption is centered horizontally. It sits flush with bottom when the labels hang
            // below the line, and with top otherwise.
            if (caption != "")
            {
                SizeF size = g.MeasureString(caption, font);
                float y1 = stroke > 0 ? bottom - size.Height : top;
                float x = left + width / 2 - size.Width / 2;
                g.DrawString(caption, font, b, new PointF(x, y1));
            }
            b.Dispose();
            p.Dispose();
        }

        /// <summary>
        /// Centers each line of a multi-line caption by padding shorter lines with spaces, measured
        /// in the given font. Empty lines are dropped by the split, and a string without a newline
        /// is returned unchanged.
        /// </summary>
        public static string AlignToCenter(string str, System.Drawing.Graphics g, Font font)
        {
            if (!str.Contains("\n"))
            {
                return str;
            }
            string[] parts = str.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            float[] widths = new float[parts.Length];
            float maxWidth = 0;
            for (int i = 0; i < parts.Length; ++i)
            {
                System.Drawing.SizeF size = g.MeasureString(parts[i], font);
                widths[i] = size.Width;
                if (widths[i] > maxWidth)
                {
                    maxWidth = widths[i];
                }
            }
            System.Drawing.SizeF sp = g.MeasureString(" ", font);
            string caption = "";
            for (int i = 0; i < parts.Length; ++i)
            {
                if (widths[i] < maxWidth)
                {
                    int k = (int)((maxWidth - widths[i]) / sp.Width);
                    parts[i] = parts[i].PadLeft(k / 2 + parts[i].Length);
                    parts[i] = parts[i].PadRight(k - k / 2 + parts[i].Length);
                }
                caption += parts[i] + "\n";
            }
            // Removes the newline appended after the last line.
            caption = caption.Remove(caption.Length - 1);
            return caption;
        }

        /// <summary>
        /// Draws a vertical axis at x = oy from y1 to y2, with ticks, labels, minor ticks and, for
        /// a positive stroke only, a rotated caption. A positive stroke points the ticks left with
        /// labels to their left; otherwise both go to the right. oyScale.format is used as it
        /// stands, without the default that DrawOX supplies.
        /// </summary>
        public static void DrawOY(System.Drawing.Graphics g, int y1, int y2, int oy, NeatScale oyScale, int stroke, Font font, Color c, string caption)
        {
            Brush b = new SolidBrush(c);
            Pen p = new Pen(c);
            if (caption != "" && stroke > 0)
            {
                // After the lines are centered, the text is turned 270 degrees to read bottom to
                // top, 3 pixels from the left edge and centered on y1..y2. Translating by the text
                // width before rotating puts the start of the text at the lower end, and
                // ResetTransform undoes both steps.
                caption = Axis.AlignToCenter(caption, g, font);
                SizeF size = g.MeasureString(caption, font);
                float yOff = 3;
                float xOff = y1 + (y2 - y1) / 2 - size.Width / 2;
                g.TranslateTransform(yOff, xOff + size.Width);
                g.RotateTransform(270);
                g.DrawString(caption, font, b, 0, 0);
                g.ResetTransform();
            }
            g.DrawLine(p, oy, y1, oy, y2);
            double ky = (y2 - y1) / oyScale.LinearRange;
            oyScale.labels.Sort();
            // Uses the same label-spacing rule as DrawOX, measured in vertical pixels.
            double interval = oyScale.labels.Count > 1 ? (oyScale.labels[1] - oyScale.labels[0]) * ky : (y2 - y1) / 2;
            if (interval >= 10 && interval < 25)
                oyScale.CreateGraticules(1);
            else if (interval >= 25 && interval < 50)
                oyScale.CreateGraticules(4);
            else if (interval >= 50)
                oyScale.CreateGraticules(9);
            // An empty rectangle means no label has been drawn yet. Later labels that overlap the
            // last drawn one are skipped, while their ticks remain.
            RectangleF lastLabel = new RectangleF();
            foreach (double v in oyScale.labels)
            {
                double t = ((oyScale.LinearValue(v) - oyScale.LinearMin) * ky);
                if (t >= 0 && t < y2 - y1 + 1)
                {
                    int y = (int)Math.Round(y2 - t);
                    if (oyScale.IsReverse)
                    {
                        y = (int)(y1 + t);
                    }
                    string str = oyScale.format(v);
                    g.DrawLine(p, oy - stroke, y, oy, y);
                    SizeF size = g.MeasureString(str, font);
                    float x;
                    if (stroke > 0)
                    {
                        x = oy - stroke - 1 - size.Width;
                    }
                    else
                    {
                        x = oy - stroke + 1;
                    }
                    RectangleF currentLabel = new RectangleF(x, y - size.Height/2, size.Width, size.Height);
                    if (lastLabel.Height <= 0 || !lastLabel.IntersectsWith(currentLabel))
                    {
                        lastLabel = currentLabel;
                        g.DrawString(str, font, b, x, y - size.Height / 2);
                    }
                }
            }
            foreach (double v in oyScale.graticules)
            {
                int t = (int)Math.Round((oyScale.LinearValue(v) - oyScale.LinearMin) * ky);
                if (t >= 0 && t < y2 - y1 + 1)
                {
                    int y = y2 - t;
                    if (oyScale.IsReverse)
                    {
                        y = (y1 + t);
                    }
                    if (stroke > 0)
                    {
                        g.DrawLine(p, oy - stroke + 1, y, oy, y);
                    }
                    else
                    {
                        g.DrawLine(p, oy - stroke - 1, y, oy, y);
                    }
                }
            }
            b.Dispose();
            p.Dispose();
        }

        /// <summary>
        /// Estimates the width DrawOY needs for its labels and ticks. This is the widest label,
        /// rounded to 3 decimals and printed with a default NumberFormatInfo ('.' as decimal
        /// separator), plus stroke plus 1, which matches the label offset oy − stroke − 1 − width
        /// in DrawOY. It uses this formatting, not the scale's format delegate.
        /// </summary>
        public static float EstimateOYWidth(System.Drawing.Graphics g, NeatScale oyScale, int stroke, Font font)
        {
            System.Globalization.NumberFormatInfo f = new System.Globalization.NumberFormatInfo();
            float width = 0;
            foreach (double dval in oyScale.labels)
            {
                width = Math.Max(width, g.MeasureString(Math.Round(dval, 3).ToString(f), font).Width);
            }
            return width + stroke + 1;
        }
    }
}
