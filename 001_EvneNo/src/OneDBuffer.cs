/*
 * Holds the per-column values a line plot is drawn from. There is either one array with one value
 * per column or, when each column summarizes several samples, a pair of max and min arrays. Init
 * picks the layout from BufferUse and the ratio of plot width to source width, then nulls the
 * unused arrays; Length, Max, Min and Average tell the layout apart by which array is non-null. An
 * optional mask buffer of the same width marks missing columns with nonzero values, and the
 * statistics skip those columns. Subclasses tie a buffer to one or two channels and can add
 * per-column averages.
 */
using System;
using System.Drawing;

namespace EvneNo
{
    public class OneDBuffer : IDisposable
    {
        public enum AxisGroup
        {
            Left = 0, Right = 1
        }

        public enum Types
        {
            Main = 0,
            WaveletReconstruction = 1,
            Other = 2
        }

        /// <summary>
        /// способ использования буфера глубоко в недрах draw
        /// </summary>
        public enum BufferUse
        {
            AlwaysOne,  // всегда используем v
            AlwaysTwo,  // всегда используем два массива (реальные максимум/минимум или с запасом)
            OneOrTwo,   // смотрим по ситуации
        }

        /// <summary>
        /// тип данных
        /// </summary>
        public Types m_type;

        /// <summary>
        /// к какой группе осей линейного графика пренадлежит
        /// </summary>
        public AxisGroup m_axisGroup;

        /// <summary>
        /// данные для рисования линейного графика
        /// </summary>
        public float[] m_v;

        /// <summary>
        /// "данные" для рисования столбчатой диаграммы - максимум и минимум
        /// </summary>
        public float[] m_vmax;
        public float[] m_vmin;

        /// <summary>
        /// как/чем рисовать
        /// </summary>
        public Pen pen;

        public BufferUse m_bufferUse;
        /// <summary>
        /// Буфер, в котором на месте пропущенных значений стоят единицы (максимум 1, минимум 0)
        /// </summary>
        public OneDBuffer m_maskView;

        public OneDBuffer()
        {
            pen = new Pen(Color.Black);
            m_type = Types.Other;
            m_axisGroup = AxisGroup.Left;
            m_bufferUse = BufferUse.OneOrTwo;
        }
        /// <summary>
        /// Leaves pen null, unlike the parameterless constructor.
        /// </summary>
        public OneDBuffer(Types type)
        {
            m_type = type;
            m_axisGroup = AxisGroup.Left;
            m_bufferUse = BufferUse.OneOrTwo;
        }
        /// <summary>
        /// The mask is sized from m_v, or from m_vmax when m_v is null, so one of them must already
        /// exist. A single zeroed array serves as the mask's v, vmax and vmin. Every column
        /// therefore starts as not missing, and the statistics see the same flags whichever field
        /// they read.
        /// </summary>
        public void AddMaskView()
        {
            m_maskView = new OneDBuffer(Types.Other);
            int maxWidth = m_v != null ? m_v.Length : m_vmax.Length;
            m_maskView.m_v = new float[maxWidth];
            m_maskView.m_vmax = m_maskView.m_vmin = m_maskView.m_v;
        }



        /// <summary>
        /// подготовить массивы для рисования
        /// </summary>
        /// <param name="plotWidth">размер холста для draw</param>
        /// <param name="sourceWidth">размер отображаемых данных</param>
        public virtual void Init(int plotWidth, int sourceWidth)
        {
            // With OneOrTwo, two arrays are used only when there are more source samples than
            // columns. 10000 samples on 800 columns give max/min pairs, while 500 samples on 800
            // columns give one value per column.
            int nArrays;
            if (m_bufferUse == BufferUse.AlwaysTwo)
                nArrays = 2;
            else if (m_bufferUse == BufferUse.AlwaysOne)
                nArrays = 1;
            else if (plotWidth < sourceWidth)
                nArrays = 2;
            else
                nArrays = 1;

            if (nArrays == 2)
            {
                // Arrays that are already plotWidth long are kept with their old contents; only a
                // change of width allocates new ones.
                if (m_vmax == null || m_vmax.Length != plotWidth)
                {
                    m_vmax = new float[plotWidth];
                    m_vmin = new float[plotWidth];
                }
                // The unused layout is nulled because Length, Max, Min and Average choose the
                // layout by which array is non-null.
                m_v = null;
            }
            else
            {
                if (m_v == null || m_v.Length != plotWidth)
                {
                    m_v = new float[plotWidth];
                }
                m_vmax = null;
                m_vmin = null;
            }

            // A resized mask gets one new zeroed array, again shared by all three fields, so a
            // change of width clears the missing-data flags.
            if (m_maskView != null && m_maskView.m_v.Length != plotWidth)
                m_maskView.m_v = m_maskView.m_vmax = m_maskView.m_vmin = new float[plotWidth];
        }

        /// <summary>
        /// Количество элементов в m_v или m_vmax
        /// </summary>
        public int Length
        {
            get
            {
                // m_v takes precedence when both are set, and Init keeps only one layout at a
                // time.
                if (m_v != null)
                    return m_v.Length;
                else if (m_vmax != null)
                    return m_vmax.Length;
                else
                    return 0;
            }
        }

        public float Max
        {
            get
            {
                if (m_v != null)
                {
                    if (m_maskView == null)
                    {
                        // Without a mask this indexes [0], so an empty array throws. A leading gap
                        // (NaN) gives way to the first value after it.
                        float max = m_v[0];
                        for (int i = 1; i < m_v.Length; i++)
                            if (m_v[i] > max || float.IsNaN(max))
                                max = m_v[i];
                        return max;
                    }
                    else
                    {
                        // Starts at float.MinValue and takes only unmasked columns, so a fully
                        // masked buffer returns float.MinValue. NaN columns fail the comparison
                        // and are skipped as well.
                        float max = float.MinValue;
                        for (int i = 0; i < m_v.Length; i++)
                            if (m_v[i] > max && m_maskView.m_v[i] == 0)
                                max = m_v[i];
                        return max;
                    }
                }
                else if (m_vmax != null)
                {
                    if (m_maskView == null)
                    {
                        // In the two-array layout the maximum comes from the upper envelope m_vmax
                        // only.
                        float max = m_vmax[0];
                        for (int i = 1; i < m_vmax.Length; i++)
                            if (m_vmax[i] > max || float.IsNaN(max))
                                max = m_vmax[i];
                        return max;
                    }
                    else
                    {
                        float max = float.MinValue;
                        for (int i = 0; i < m_vmax.Length; i++)
                            if (m_vmax[i] > max && m_maskView.m_vmin[i] == 0)
                                max = m_vmax[i];
                        return max;
                    }
                }
                else
                    return 0;
            }
        }
        public float Min
        {
            get
            {
                if (m_v != null)
                {
                    if (m_maskView == null)
                    {
                        float min = m_v[0];
                        for (int i = 1; i < m_v.Length; i++)
                            if (m_v[i] < min || float.IsNaN(min))
                                min = m_v[i];
                        return min;
                    }
                    else
                    {
                        // Mirrors the masked maximum: a fully masked buffer returns
                        // float.MaxValue.
                        float min = float.MaxValue;
                        for (int i = 0; i < m_v.Length; i++)
                            if (m_v[i] < min && m_maskView.m_v[i] == 0)
                                min = m_v[i];
                        return min;
                    }
                }
                else if (m_vmax != null)
                {
                    if (m_maskView == null)
                    {
                        // The minimum comes from the lower envelope m_vmin, walked over
                        // m_vmax.Length, which Init makes equal to m_vmin.Length.
                        float min = m_vmin[0];
                        for (int i = 1; i < m_vmax.Length; i++)
                            if (m_vmin[i] < min || float.IsNaN(min))
                                min = m_vmin[i];
                        return min;
                    }
                    else
                    {
                        float min = float.MaxValue;
                        for (int i = 0; i < m_vmax.Length; i++)
                            if (m_vmin[i] < min && m_maskView.m_vmin[i] == 0)
                                min = m_vmin[i];
                        return min;
                    }
                }
                else
                    return 0;
            }
        }

        public float Average
        {
            get
            {
                float sum = 0;
                // Without a mask, one of m_v and m_vmax must be set, and an empty array divides 0
                // by 0, which gives NaN.
                if (m_maskView == null)
                {
                    if (m_v != null)
                    {
                        int length = m_v.Length;
                        for (int i = 0; i < length; i++)
                            sum += m_v[i];
                        return sum / length;
                    }
                    else
                    {
                        int length = m_vmax.Length;
                        for (int i = 0; i < length; i++)
                            sum += m_vmax[i] + m_vmin[i];
                        // Averages the column midpoints: vmax {4,6} and vmin {0,2} sum to 12,
                        // halving gives 6, and dividing by 2 columns gives 3.
                        return sum / 2 / length;
                    }
                }
                else
                {
                    if (m_v != null)
                    {
                        int count = 0;
                        for (int i = 0; i < m_v.Length; i++)
                            if (m_maskView.m_v[i] == 0)
                            {
                                sum += m_v[i];
                                count++;
                            }
                        // When every column is masked this returns 0 instead of dividing by zero.
                        if (count > 0)
                            return sum / count;
                        else
                            return 0;
                    }
                    else
                    {
                        int count = 0;
                        for (int i = 0; i < m_vmax.Length; i++)
                            if (m_maskView.m_v[i] == 0)
                            {
                                sum += m_vmax[i] + m_vmin[i];
                                count++;
                            }
                        if (count > 0)
                            return sum / 2 / count;
                        else
                            return 0;
                    }
                }
            }
        }


        public virtual void Dispose()
        {
            // Only drops references; a later Init reallocates the nulled arrays, so the buffer can
            // be filled again.
            m_v = null;
            m_vmax = null;
            m_vmin = null;
            pen = null;
        }
    }

    public class ChannelBuffer : OneDBuffer
    {
        public Channel m_channel;

        public ChannelBuffer(Channel c, Types t) : base(t)
        {
            m_channel = c;
        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Id of the channel's missing-data mask channel, or -1 when it has none.
        /// </summary>
        public int MaskID
        {
            get
            {
                if (m_channel.missingDataMaskChannel != null)
                    return m_channel.missingDataMaskChannel.id;
                else return -1;
            }
        }
    }


    public class TwoChannelBuffer : ChannelBuffer
    {
        /// <summary>
        /// The first channel stays in the inherited m_channel.
        /// </summary>
        public Channel m_secondChannel;
        public TwoChannelBuffer(Channel c1, Channel c2, Types t) : base(c1, t)
        {
            m_secondChannel = c2;
        }
    }

    public class ChannelBufferWithAverages : ChannelBuffer
    {
        /// <summary>
        /// Средние, которыми можно заменить данные в диапазонах пропущенных значений
        /// </summary>
        public float[] m_averages;

        public ChannelBufferWithAverages(Channel c, Types t) : base(c, t)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            m_averages = null;
        }

        /// <summary>
        /// In the two-array layout, m_averages is reallocated at every Init with one entry per
        /// column. In the one-array layout it keeps whatever array it held before.
        /// </summary>
        public override void Init(int plotWidth, int sourceWidth)
        {
            base.Init(plotWidth, sourceWidth);
            if (m_vmax != null)
                m_averages = new float[m_vmax.Length];
        }

    }
}
