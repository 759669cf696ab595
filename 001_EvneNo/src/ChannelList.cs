/*
 * Keeps the ordered channels of the open data file together with the sample range they share. It
 * raises events when a channel is added or is about to be removed, when the range moves and when
 * the scroll step changes. The data file handle, its header, its name and the frequency band live
 * in static fields, so the most recently constructed list sets them for every Channel and for
 * anything that reads ChannelList.m_header. Removal runs in a fixed order: hide, notify, drop from
 * the list, then delete the channel in the native library.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace EvneNo
{
    public class ChannelList : List<Channel>
    {
        public delegate void ChannelAddedEH(ChannelList list, Channel channel);
        public delegate void RangeChangedEventHandler(object sender, int left, int right, int prevLeft, int prevRight);
        public delegate void ChannelRemovingEventHandler(object sender, Channel c);


        public static IntPtr m_dataFile;
        public static DataFileHeader m_header;
        public static string m_fileName;

        private static double m_freqLow;
        private static double m_freqHigh;
        public static ChannelList Current;

        private int m_left;
        private int m_right;

        /// <summary>
        /// Частота Найквиста (половина частоты оцифровки)
        /// </summary>
        public static double NyquistFrequency { get { return m_header.freq / 2; } }
        /// <summary>
        /// Минимальная частота диапазона для мереномера
        /// </summary>
        public static double LowFrequency
        {
            // The getters return the smaller and the larger of the two stored bounds, so the band
            // stays ordered whichever setter runs first: setting Low to 30 and then High to 10
            // reads back as 10 to 30.
            get { return Math.Min(m_freqLow, m_freqHigh); }
            set
            {
                // Out-of-range values are dropped silently: with freq 100 the Nyquist limit is 50,
                // so setting 60 leaves the old bound in place.
                if (value < 0 || value > NyquistFrequency)
                    return;

                m_freqLow = value;
            }
        }
        /// <summary>
        /// Максимальная частота диапазона для мереномера
        /// </summary>
        public static double HighFrequency
        {
            get { return Math.Max(m_freqLow, m_freqHigh); }
            set
            {
                if (value < 0 || value > NyquistFrequency)
                    return;

                m_freqHigh = value;
            }
        }

        /// <summary>
        /// Получает дату и время начала записи
        /// </summary>
        public static DateTime Beginning
        {
            get { return m_header.Beginning(m_fileName); }
        }
        /// <summary>
        /// Получает дату и время окончания записи
        /// </summary>
        public static DateTime End
        {
            get { return m_header.End(m_fileName); }
        }

        public TimeZoneInfo FileTimeZone
        {
            get
            {
                return MainSettings.Current.GetTimeZoneF(m_fileName);
            }
        }

        public TimeZoneInfo ShowTimeZone
        {
            get
            {
                return MainSettings.Current.GetShowTimeZone(m_fileName);
            }
        }

        public int Left { get { return m_left; } }
        public int Right { get { return m_right; } }

        /// <summary>
        /// Длинна записи
        /// </summary>
        public int DataLength { get { return m_header.npoints; } }

        private int m_scrollStep = 1;


        public ChannelList(IntPtr dataFile, DataFileHeader header)
        {
            m_dataFile = dataFile;
            m_header = header;
        }


        /// <summary>
        /// Linear search that returns the first channel with that id, or null; GetNById gives that
        /// channel's index, or -1.
        /// </summary>
        public Channel GetById(int id)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].id == id)
                    return this[i];
            return null;
        }
        public int GetNById(int id)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].id == id)
                    return i;
            return -1;
        }

        public event ChannelAddedEH ChannelAdded;
        /// <summary>
        /// Hides List.Add rather than overriding it, so ChannelAdded fires only when the call is
        /// made through a ChannelList reference.
        /// </summary>
        public new void Add(Channel item)
        {
            base.Add(item);
            ChannelAdded?.Invoke(this, item);
        }

        public event RangeChangedEventHandler RangeChanged;
        public void ChangeRange(int left, int right)
        {
            // No event fires when the range is unchanged; otherwise handlers receive the new
            // bounds followed by the previous ones.
            if (m_left == left && m_right == right)
                return;
            int l = m_left, r = m_right;
            m_left = left;
            m_right = right;
            RangeChanged?.Invoke(this, left, right, l, r);
        }


        public event ChannelRemovingEventHandler ChannelRemoving;
        public new void Remove(Channel item)
        {
            // Handlers see the channel already hidden and still in the list when ChannelRemoving
            // fires. The native channel is deleted only after the channel has left the list.
            item.Hidden = true;
            ChannelRemoving?.Invoke(this, item);
            base.Remove(item);
            RemoveChannel(m_dataFile, item.id);
        }

        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool RemoveChannel(IntPtr ptr, int chan);

        public event EventHandler ScrollStepChanged;
        public int ScrollStep
        {
            get { return m_scrollStep; }
            set
            {
                // Clamped to at least 4, so assigning 2 stores 4. The initial 1 stays until the
                // first assignment, and the event fires only on a real change.
                value = Math.Max(value, 4);
                if (value == m_scrollStep)
                    return;
                m_scrollStep = value;
                ScrollStepChanged?.Invoke(this, new EventArgs());
            }
        }
    }
}
