/*
 * Represents one channel of the open data file, known by its id and tied to a ChannelList whose
 * Left and Right range it reports as its own. Events tell subscribers about renames, hiding,
 * reconstruction changes and recalculation. The view counter raises an event when the channel
 * gains its first viewer and another when it loses its last one. A cached three-state flag records
 * whether the samples take at most two distinct values, and recalculation clears that cache.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvneNo
{
    public class Channel
    {
        string name;
        public int id;

        public ReconstructionParam rec;
		
		// для производного канала здесь будет исходный
        public Channel sourceChannel;
        /// <summary>
        /// Read through ChannelBuffer.MaskID, which reports this channel's id, or -1 when it is
        /// null.
        /// </summary>
        public Channel missingDataMaskChannel;
        protected int viewCount;
        protected bool hidden;
        public string logFileName; //if there is log file for this channel
        /// <summary>
        /// Cache for IsBinaryChannel: 2 means unknown and forces a read of the data, 1 means at
        /// most two distinct values held in binaryVal1 and binaryVal2, and 0 means more than two.
        /// </summary>
        private int isBinaryChannel;
        private float binaryVal1;
        private float binaryVal2;
        private ChannelList m_list;

        public int Left { get { return m_list.Left; } }
        public int Right { get { return m_list.Right; } }
        public int RangeLength { get { return (Right - Left + 1); } }
        public ChannelList List { get { return m_list; } }

        public override string ToString()
        {
            return name;
        }

        public Channel(string name, int id, ChannelList list, Channel source = null, bool IsZero = false)
        {
            this.name = name;
            this.id = id;
            this.m_list = list;
            if (source == null)
                this.sourceChannel = this;
            else
                this.sourceChannel = source;
            // IsZero presets the cache as a binary channel with values 0 and 1, so no data is read
            // until InvokeRecalculated marks the cache unknown again.
            if (IsZero)
            {
                this.isBinaryChannel = 1;
                this.binaryVal1 = 0f;
                this.binaryVal2 = 1f;
            }
            else
            {
                this.isBinaryChannel = 2;
            }
        }

        public delegate void ChannelEventHandler(Channel sender);

        public event ChannelEventHandler ZeroViews;
        public event ChannelEventHandler OneView;
        public void IncViewCount()
        {
            viewCount++;
            // Fires only on the step from 0 to 1 viewer; ZeroViews is its counterpart on the step
            // back to 0.
            if (viewCount == 1 && OneView != null)
                OneView(this);
        }
        public void DecViewCount()
        {
            // Decrements at zero are ignored, so the count never goes negative and ZeroViews fires
            // once for each drop to zero.
            if (viewCount == 0)
                return;
            viewCount--;
            if (viewCount == 0 && ZeroViews != null)
                ZeroViews(this);
        }


        public event ChannelEventHandler NameChanged;
        public string Name
        {
            get { return name; }
            set
            {
                if (value == name)
                    return;
                name = value;
                NameChanged?.Invoke(this);
            }
        }
        public event ChannelEventHandler ReconstructionChanged;
        public void InvokeReconstructionChanged()
        {
            ReconstructionChanged?.Invoke(this);
        }
        public event ChannelEventHandler Recalculated;
        public void InvokeRecalculated()
        {
            isBinaryChannel = 2;
            Recalculated?.Invoke(this);
        }
        public event ChannelEventHandler HiddenChanged;
        public bool Hidden
        {
            get { return hidden; }
            set
            {
                if (value == hidden)
                    return;
                hidden = value;
                HiddenChanged?.Invoke(this);
            }
        }
        public bool IsBinaryChannel(out float val1, out float val2)
        {
            if (isBinaryChannel == 2)
            {
                // X[0] is read below, so the header must report at least one point.
                int n = ChannelList.m_header.npoints;
                float[] X = new float[n];
            
                DataFile.GetPoints(id, 0, n - 1, n, X, null, -1);

                // Keeps the first value and the first different one, and a third value ends the
                // scan: {3,3,5,3,5} gives true with 3 and 5, {3,5,7} stops at 7 with false, and a
                // constant channel gives true with both values equal.
                val1 = val2 = X[0];
                for (int i = 1; i < n; i++)
                {
                    if (X[i] == val1)
                        continue;
                    if (val2 == val1)
                        val2 = X[i];
                    if (X[i] == val2)
                        continue;
                    isBinaryChannel = 0;
                    return false;
                }
                isBinaryChannel = 1;
                binaryVal1 = val1;
                binaryVal2 = val2;
                return true;
            }
            else
            {
                val1 = binaryVal1;
                val2 = binaryVal2;
                return isBinaryChannel == 1;
            }
        }
    }
}
