/*
 * Draws an integer histogram as gray bars in a plot rectangle. The X axis comes from the given
 * NeatScale, and the Y axis from an IntegerScale spanning 0 to the largest count. It also gives
 * the minimum sizes such a plot needs.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    class PlotGraph
    {
        const int margin = 10;
        const int leftAxis = 40;
        const int bottomAxis = 20;
        const int minHistHeight = 40;

        public static void DrawHistogram(int[] histogram,Graphics histGraphics,
            Rectangle plotRect, NeatScale oxScale, Font font)
        {
            histGraphics.FillRectangle(System.Drawing.Brushes.White, plotRect);

            int binCount = histogram.Length;
            if (binCount == 0)
            {
                return;
            }

            // Starts at 1, so bins that are all empty keep a finite scale and are drawn as
            // one-pixel bars on a 0..1 axis.
            int maxHeight = 1;
            for (int i = 0; i < binCount; ++i)
            {
                if (histogram[i] > maxHeight)
                {
                    maxHeight = histogram[i];
                }
            }

            // The drawing area is inset 50 pixels from the left for the Y labels and 10 from the
            // top; its width shrinks by 60 and its height by 40. Example: a 300×200 rectangle
            // gives 240×160.
            Rectangle rcDraw = new Rectangle();
            rcDraw.X = 50 + plotRect.Left;
            rcDraw.Y = margin + plotRect.Top;
            rcDraw.Width = plotRect.Width - bottomAxis - leftAxis;
            rcDraw.Height = plotRect.Height - bottomAxis - bottomAxis;

            // Bar width is rounded, so the bars may not fill the area exactly: 240 / 7 ≈ 34.3
            // gives 34-pixel bars, 238 pixels in all.
            int barWidth = Convert.ToInt32((float)rcDraw.Width / (float)binCount);
            float yCoeff = (float)rcDraw.Height / (float)maxHeight;

            for (int i = 0; i < binCount; ++i)
            {
                Rectangle rc = new Rectangle();
                rc.X = rcDraw.Left + i * barWidth;
                rc.Width = barWidth;
                // Heights scale to the largest count, plus one pixel so empty bins stay visible.
                // With a maximum of 8 and a height of 160, a count of 3 is 61 pixels tall.
                rc.Height = (int)(histogram[i] * yCoeff) + 1;
                rc.Y = rcDraw.Bottom - rc.Height;
                histGraphics.FillRectangle(Brushes.LightGray, rc);
                histGraphics.DrawRectangle(Pens.DarkGray, rc.X, rc.Y, rc.Width, rc.Height);
            }

            IntegerScale yScale = new IntegerScale();

            yScale.Create(0, maxHeight);

            // A positive stroke places the X axis on the bottom edge with ticks and labels below.
            // The caption is empty, so the bottom argument is not used.
            Axis.DrawOX(oxScale, "", histGraphics, rcDraw.Left, rcDraw.Right,
                rcDraw.Bottom, rcDraw.Height - margin, 3, font, Color.Black);

            Axis.DrawOY(histGraphics, rcDraw.Top, rcDraw.Bottom,
                rcDraw.Left, yScale, 3, font, Color.Black, "");

        }

        /// <summary>
        /// Allows five pixels per bin plus the axis allowances, 60 pixels in all.
        /// </summary>
        public static int MinHistogramWidth(int length)
        {
            return length * 5 + bottomAxis + leftAxis;
        }

        public static int MinHistogramHeight()
        {
            return minHistHeight + bottomAxis;
        }
    }
}
