/*
 * Writes numeric channel samples to a text file whose header is a series of lines starting with
 * '#', then fills in the sample count and sampling rate when the file is closed. The constructor
 * writes the header with two ten-space placeholder lines and records their byte offsets. NewRow
 * appends one space-separated line per call and keeps the first and latest time stamps. Close
 * shuts the writer, reopens the file and writes the two values over the placeholders, so it must
 * come after the last NewRow.
 */
namespace QAVIS
{
    using System;
    using System.IO;
    using System.Text;
    using System.Globalization;

    class PoiTextFile
    {
        private int numberOfChannels;
        private int rowCount;
        private StreamWriter writer;
        private string fileName;
        /// <summary>
        /// Byte offset of the blank sample-count line that Close overwrites; samplingFreqPosition
        /// does the same for the rate line.
        /// </summary>
        private long rowCountPosition;
        private long samplingFreqPosition;
        private bool closed;
        /// <summary>
        /// ticks1 is the systime of the first NewRow call and ticks2 that of the latest later call;
        /// Close derives the rate from them.
        /// </summary>
        private int ticks1, ticks2;
        /// <summary>
        /// Set once the property is assigned, so Close writes that value instead of estimating one
        /// from the time stamps.
        /// </summary>
        bool sfSet;
        double samplingFrequency;

        /// <summary>
        /// Forces '.' as the decimal separator whatever the current culture, so the file reads the
        /// same on any machine.
        /// </summary>
        NumberFormatInfo nfi;

        public double SamplingFrequency
        {
            get { return samplingFrequency; }
            set 
            {
                sfSet = true;
                samplingFrequency = value;
            }
        }


        public PoiTextFile(string folder, string namePrefix, string head, int numberOfChannels, string channels)
        {
            DateTime t = DateTime.Now; 
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // The name is the prefix plus the local start time to the second; a file opened with
            // the same prefix in the same second gets the same name and is truncated, since append
            // is false.
            fileName = folder + "\\" + namePrefix + t.ToString("yyyyMMdd-HHmmss") + ".txt";
            writer = new StreamWriter(fileName, false, System.Text.Encoding.Default);

            writer.WriteLine("# " + head);
            string str = "# channels number";
            writer.WriteLine(str);
            str = numberOfChannels.ToString();
            writer.WriteLine(str);

            str = "# samples number";
            writer.WriteLine(str);
            // The byte offsets of the placeholders are read from the stream, so they hold for any
            // encoding and line end.
            writer.Flush();
            rowCountPosition = writer.BaseStream.Position;
            // Ten spaces reserve room for the count; an int has at most ten digits, and shorter
            // counts leave trailing spaces on the line.
            writer.WriteLine("          ");
            
            str = "# sampling rate (Hz)";
            writer.WriteLine(str);
            writer.Flush();
            samplingFreqPosition = writer.BaseStream.Position;

            // Room for the rate; Close writes no more than ten bytes here, so the lines after it
            // stay intact.
            writer.WriteLine("          ");

            string date = t.ToString("dd-MM-yyyy");
            writer.WriteLine("# date of the first sample");
            writer.WriteLine(date);

            string time = t.ToString("HH:mm:ss");
            writer.WriteLine("# time of the first sample");
            writer.WriteLine(time);

            writer.WriteLine("# channels names");
            writer.WriteLine(channels);
            writer.WriteLine("# channels values");

            rowCount = 0;
            this.numberOfChannels = numberOfChannels;
            closed = false;

            nfi = new NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
        }

        public void NewRow(int systime, params float[] p)
        {
            // The counter and time stamps advance before the length check, so a row with the wrong
            // number of values still counts even though it is not written.
            rowCount++;
            if (rowCount == 1)
            {
                ticks1 = systime;
            }
            else
            {
                ticks2 = systime;
            }
            if (p.Length != numberOfChannels)
            {
                return;
            }
            string str = "";
            for (int i = 0; i < p.Length; i++)
            {
                // Each value is rounded to two decimals and followed by a space, so 3.14159
                // becomes "3.14 " and every line ends with a space.
                str += Math.Round(p[i],2).ToString(nfi) + " ";
            }
            writer.WriteLine(str);
        }

        public void NewRow(int systime, params double[] p)
        {
            rowCount++;
            if (rowCount == 1)
            {
                ticks1 = systime;
            }
            else
            {
                ticks2 = systime;
            }
            if (p.Length != numberOfChannels)
            {
                return;
            }
            string str = "";
            for (int i = 0; i < p.Length; i++)
            {
                str += Math.Round(p[i], 2).ToString(nfi) + " ";
            }
            writer.WriteLine(str);
        }

        private Byte[] StrToByte(string str)
        {
            return Encoding.Default.GetBytes(str);
        }

        public void Close()
        {
            // A second call returns at once, so Close may be called more than once.
            if (closed)
            {
                return;
            }
            closed = true;
            writer.Close();
            writer.Dispose();
            // The file is reopened only after the writer is closed, so it is never held by two
            // streams at once.
            FileStream fileWriter = new FileStream(
                fileName, 
                FileMode.Open, 
                FileAccess.ReadWrite);
            fileWriter.Seek(rowCountPosition, SeekOrigin.Begin);
            // Uses the same Encoding.Default as the writer, so the bytes match the offsets taken
            // from its stream.
            Byte[] b = StrToByte(rowCount.ToString());
            fileWriter.Write(b, 0, b.Length);
           
            if ((!sfSet) && (rowCount>1))
            {
                // Example: 11 rows with the first systime 0 and the last 2000 give 1000 / 2000 *
                // 10 = 5; with one row or none and no value set, the rate stays 0.
                samplingFrequency = (1000.0 / (ticks2 - ticks1)) * (rowCount - 1);
            }
            fileWriter.Seek(samplingFreqPosition, SeekOrigin.Begin);
            b = StrToByte(Math.Round(samplingFrequency,2).ToString(nfi));
            fileWriter.Write(b, 0, Math.Min(10, b.Length));
            fileWriter.Close();
            fileWriter.Dispose();
        }

        public int ChannelsNumber
        {
            get
            {
                return numberOfChannels;
            }
        }
    }
}
