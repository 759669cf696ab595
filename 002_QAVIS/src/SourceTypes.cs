/*
 * Channel constants 0 to 3, their display names in the same order, one-letter codes, and a fixed
 * list of palette names.
 */
using System;

namespace QAVIS
{
	public static class SourceTypes
	{
		public const int Intensity = 0, Red = 1, Green = 2, Blue = 3;

		public static string[] GetSourceTypes()
		{
			return new String[] {Strings.StrIntensity, Strings.StrRed, Strings.StrGreen, Strings.StrBlue};
		}

        public static string Letter(int i)
        {
            switch (i)
            {
                case Intensity: return "I";
                case Red: return "R";
                case Green: return "G";
                // Any value other than 0, 1 or 2 gives "B".
                default: return "B";
            }
        }

    }

    public static class Palettes
    {
        public static string[] GetPalettes()
        {
            return new String[] { "JET", "GREY", "HOT" };
        }
    }

}
