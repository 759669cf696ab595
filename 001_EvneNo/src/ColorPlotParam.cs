/*
 * Holds the settings for a colour plot: image size, legend visibility, autoscaling, a palette
 * index with a log-palette flag, and the list of palette names.
 */
using System.Xml.Serialization;

namespace EvneNo
{
    public class ColorPlotParam
    {
        virtual public int ImageHeight { get; set; }
        virtual public int ImageWidth { get; set; }
        public bool ShowLegend;

        public bool Autoscale;
        public int Palette;
        public bool LogPalette;

        public const int P_JET = 0;
        public const int P_GREY = 1;
        public const int P_HOT = 2;
        public const int P_COPPER = 3;
        public const int P_COOL = 4;

        /// <summary>
        /// Each call builds a new array whose positions match the P_ constants, so Palettes[P_HOT]
        /// is "HOT".
        /// </summary>
        public string[] Palettes
        {
            get
            {
                return new string[] { "JET", "GREY", "HOT", "COPPER", "COOL" };
            }
        }
    }
}
