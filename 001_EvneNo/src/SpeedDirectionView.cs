/*
 * Draws a wind-style vector plot. Each sampled point becomes a line segment from a zero baseline,
 * its length the speed and its angle from the direction. Two single-value buffers, one for speed
 * and one for direction, are filled together by one DataFile call over the current channel range.
 * The y scale is symmetric about zero at ±max speed, so segments pointing down fit. The buffer
 * list from the base class is cleared and UpdateChannelView does nothing, so this class fills and
 * draws its own buffers.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvneNo
{
    class SpeedDirectionView : DoubleChannelView
    {
        /// <summary>
        /// Sets point density: InitDataBuffers divides the plot width by 2*spacing-1.
        /// </summary>
        const int spacing = 2;

        ChannelBuffer m_speedView;
        ChannelBuffer m_directionView;
        SpeedDirectionSettings m_settings;

        public SpeedDirectionView(Channel speedChannel, Channel directionChannel, SpeedDirectionSettings settings)
            : base(speedChannel, directionChannel, settings, ContentType.SpeedDirection)
        {
            // A shallow copy, so later changes to the caller's settings object do not reach this
            // view.
            m_settings = (SpeedDirectionSettings)settings.Clone();
            // Removes the buffers DoubleChannelView added; the speed and direction buffers below
            // are not in the list.
            m_viewList.Clear();
            // One value per arrow: UpdateBuffers reads m_v, which two-array buffers leave null.
            m_speedView = new ChannelBuffer(SpeedChannel, OneDBuffer.Types.Main) { m_bufferUse = OneDBuffer.BufferUse.AlwaysOne };
            m_directionView = new ChannelBuffer(DirectionChannel, OneDBuffer.Types.Main) { m_bufferUse = OneDBuffer.BufferUse.AlwaysOne };
            m_initialized = true;
        }

        public override bool AllowDrop
        {
            get { return false; }
            set { }
        }

        public Channel SpeedChannel
        {
            get { return m_channel1; }
        }

        public Channel DirectionChannel
        {
            get { return m_channel2; }
        }

        public override string OXText
        {
            get { return "";  }
        }

        public override string OYText
        {
            get { return SpeedChannel.Name; }
        }

        public override NeatScale OXScale
        {
            get
            {
                NeatScale scale = MainSettings.Current.GetArgumentScale();
                double sampleFreq = ChannelList.m_header.freq;
                scale.Create(ChannelLeft / sampleFreq, ChannelRight / sampleFreq, false);
                return scale;
            }
        }

        public override NeatScale OYScale
        {
            get
            {
                NeatScale scale = new NeatScale();
                // Symmetric about zero, so the baseline sits at mid-height.
                scale.Create(-m_max, m_max, true);
                return scale;
            }
        }

        public override float FragmentSignalMax
        {
            get { return m_speedView.Max; }
        }

        public override float FragmentSignalMin
        {
            // The minimum mirrors the maximum speed.
            get { return -m_speedView.Max; }
        }

        public override NeatScale RightOYScale
        {
            get { return null; }
        }

        public override int FragmentLeft
        {
            get { return ChannelLeft; }
            set { }
        }

        public override int FragmentRight
        {
            get { return ChannelRight; }
            set { }
        }

        public override int DataLength
        {
            get { return ChannelList.m_header.npoints; }
        }

        public override bool NoInterpolation
        {
            get { return true; }
            set { }
        }

        /// <summary>
        /// Limits come from the whole speed channel, not the fragment, and the minimum is the
        /// negated maximum.
        /// </summary>
        protected override void GetChannelScale()
        {
            float max = float.MinValue;
            float min = float.MaxValue;
            int maskedCount = 0;
            DataFile.GetLimits(ChannelList.m_dataFile, SpeedChannel.id, false, false, ref max, ref min, ref maskedCount);
            m_channelMax = max;
            m_channelMin = -max;
        }

        protected override void OnSelection(int newLeft, int newRight)
        {
            ChannelList.Current.ChangeRange(newLeft, newRight);
        }

        public override void SetFragmentRange(int left, int right)
        { }

        protected override void InitDataBuffers()
        {
            // The buffers are created in the constructor body, so a call made before m_initialized
            // is set returns early.
            if (!m_initialized)
                return;
            int npoints = FragmentLength;
            // Plot width 600 with spacing 2 gives 600/3+1 = 201 points, capped at the fragment's
            // sample count.
            int width = PlotRectangle.Width / (2 * spacing-1)+1;
            if (width > npoints)
                width = npoints;

            m_speedView.Init(width, npoints);
            m_directionView.Init(width, npoints);
        }

        protected override void UpdateChannelView(ChannelBuffer view)
        { }


        protected override void Recalculate()
        {
            // Buffers first, then the scale.
            UpdateBuffers();
            GetChannelScale();
        }

        protected override void UpdateBuffers()
        {
            if (!m_initialized)
                return;

            int left = ChannelList.Current.Left;
            int right = ChannelList.Current.Right;
            // The speed channel's missing-data mask is used if it has one, otherwise the direction
            // channel's; -1 is passed when neither has a mask.
            int dataFilterChannelID = -1;
            if (SpeedChannel.missingDataMaskChannel != null)
                dataFilterChannelID = SpeedChannel.missingDataMaskChannel.id;
            else if (DirectionChannel.missingDataMaskChannel != null)
                dataFilterChannelID = DirectionChannel.missingDataMaskChannel.id;
            // Both buffers are initialized to the same width, so the direction buffer's length
            // sets the count for both.
            int npoints = m_directionView.m_v.Length;
            DataFile.GetSpeedDirectionPoints(ChannelList.m_dataFile, SpeedChannel.id, DirectionChannel.id, left, right, npoints,
                m_speedView.m_v, m_directionView.m_v,
                true,
                m_settings.dirUnits == DirectionUnits.Degrees,
                dataFilterChannelID);


            // The y range follows the fragment's largest speed and is mirrored below zero.
            m_max = m_speedView.Max;
            m_min = -m_max;
        }


        /// <summary>
        /// Turns a compass direction into a math angle measured counterclockwise from +x. Without
        /// Wind, north is 0: 90° (east) gives (90-0)°-90° = 0, pointing right. With Wind, north is
        /// 180: 180° gives -90°-180° = -270°, pointing up.
        /// </summary>
        private double GetMathRadian(float dir)
        {
            double angle = m_settings.dirUnits == DirectionUnits.Radians ? dir : dir * Math.PI / 180;
            return (90 - m_settings.interpretation.DueNorth()) * Math.PI / 180 - angle;
        }


        protected override string GetToolTipInfo(int x)
        {
            int npoints = m_speedView.Length;

            Rectangle rect = PlotRectangle;
            double pointSpacing = (double)rect.Width / (double)npoints;
            // The nearest point is found by dividing the pixel offset by the point spacing: with
            // 201 points across 600 pixels, an offset of 30 gives 10.05, so point 10.
            int i = (int)Math.Round((x - rect.Left) / pointSpacing);
            if (i < 0 || i >= npoints)
                return "";
            double time = XIndex(x - rect.Left) / ChannelList.m_header.freq;

            float direction = m_directionView.m_v[i];
            // Radians are converted to degrees, and negative values are shifted once by 360 into
            // 0..360.
            double dirDegree = m_settings.dirUnits == DirectionUnits.Radians ? direction / Math.PI * 180 : direction;
            if (dirDegree < 0)
                dirDegree += 360;
            return "X = " + MainSettings.Current.FormatArgument(NeatValue.Round(time, 2)) +  "\n" +
                "D = " + NeatValue.Round(dirDegree, 2).ToString() + "°\n" +
                "S = " + NeatValue.Round(m_speedView.m_v[i], 2).ToString();
        }


        protected override void DrawHighlightInLocation(Graphics g, Pen p, int x, Rectangle plotRect)
        {
            int npoints = m_speedView.Length;
            NeatScale yScale = OYScale;
            double yMin = yScale.Min;
            double yMax = yScale.Max;
            double pointSpacing = (double)plotRect.Width / (double)npoints;
            // Pixels per speed unit, used for both x and y so a segment keeps its angle on screen.
            // Height 200 over -10..10 gives 10, putting the baseline y0 100 pixels below the top.
            double mul = (double)plotRect.Height / (yMax - yMin);
            double y0 = plotRect.Top + mul * -yMin;

            int i = (int)Math.Round((x - plotRect.Left) / pointSpacing);
            // Away from every point only the cursor line is drawn.
            if (i < 0 || i >= npoints)
            {
                g.DrawLine(p, x, plotRect.Top, x, plotRect.Bottom);
                return;
            }
            double magnitude = m_speedView.m_v[i];
            float direction = m_directionView.m_v[i];
            double angle = GetMathRadian(direction);
            double x1 = plotRect.Left + i * pointSpacing;
            double x2 = x1 + mul * magnitude * Math.Cos(angle);
            double y2 = y0 - mul * magnitude * Math.Sin(angle);
            // The red pen is created and disposed here; the caller's pen p is not disposed.
            using (Pen p2 = new Pen(Color.Red, 2))
            {
                g.DrawLine(p2, (int)x1, (int)y0, (int)x2, (int)y2);
            }
            g.DrawLine(p, x, plotRect.Top, x, plotRect.Bottom);
        }


        protected override void DrawAnything()
        {
            Rectangle plotRect = PlotRectangle;
            int npoints = m_speedView.Length;
            NeatScale yScale = OYScale;
            double yMin = yScale.Min;
            double yMax = yScale.Max;
            double pointSpacing = (double)plotRect.Width / (double)npoints;
            double mul = (double)plotRect.Height / (yMax - yMin);
            double y0 = plotRect.Top + mul * -yMin;

            // Every segment starts on the baseline at its point's x, then the baseline itself is
            // drawn across the plot.
            Pen p = MainSettings.Current.GetGraph(0);
            for (int i = 0; i < npoints; i++)
            {
                double x1 = plotRect.Left + i * pointSpacing;
                double magnitude = m_speedView.m_v[i];
                float direction = m_directionView.m_v[i];
                double angle = GetMathRadian(direction);
                double x2 = x1 + mul * magnitude * Math.Cos(angle);
                double y2 = y0 - mul * magnitude * Math.Sin(angle);
                m_memoryGraphics.DrawLine(p, (int)x1, (int)y0, (int)x2, (int)y2);
            }

            m_memoryGraphics.DrawLine(p, plotRect.Left, (int)y0, plotRect.Right, (int)y0);
        }

    }
}
