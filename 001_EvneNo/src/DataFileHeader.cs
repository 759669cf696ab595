/*
 * Holds a fixed-layout header for sampled channel data: channel count, points per channel,
 * sampling frequency, start time, and semicolon-separated channel names and units in fixed-size
 * text fields. Names and units are split into per-channel arrays. The start time becomes begin and
 * end times through the current settings' time zone.
 */
namespace EvneNo {
    using System;
    using System.Runtime.InteropServices;

    public struct DataFileHeader {
        public int nchan;
        public int npoints;
        public double freq;
        public long start;
        public int milliseconds;
        /// <summary>
        /// The MarshalAs sizes make these strings inline character buffers, so the struct keeps a
        /// fixed size when marshalled.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x400)]
        public string chanNames;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst=0x80)]
        public string units;
        public int framesPerSec;
        /// <summary>
        /// Splits on ';', trims each item and fits the array to nchan. For example, "A; B" with
        /// nchan 3 gives ["A", "B", null], and items beyond nchan are dropped.
        /// </summary>
        private string[] GetNameList(string str) {
            string[] items = str.Split(new char[] { ';' });
            for (int i = 0; i < items.Length; i++) {
                items[i] = items[i].Trim();
            }
            if (items.Length < this.nchan) {
                string[] padded = new string[this.nchan];
                for (int i = 0; i < items.Length; i++) {
                    padded[i] = items[i];
                }
                items = padded;
            } else if (items.Length > this.nchan) {
                string[] truncated = new string[this.nchan];
                for (int i = 0; i < this.nchan; i++) {
                    truncated[i] = items[i];
                }
                items = truncated;
            }
            return items;
        }

        public bool IsDateSet {
            get {
                return true;
            }
        }

        public string[] GetChannelNames() {
            return this.GetNameList(this.chanNames);
        }

        public string[] GetUnits() {
            return this.GetNameList(this.units);
        }

        public DateTime Beginning(string fileName) {
            return MainSettings.Current.ApplyTimeZone(this.start, fileName);
        }

        public DateTime End(string fileName) {
            // The duration is npoints / freq seconds, so 1000 points at 250 Hz end 4 s after
            // Beginning.
            return this.Beginning(fileName).AddSeconds(this.npoints / this.freq);
        }
    }
}
