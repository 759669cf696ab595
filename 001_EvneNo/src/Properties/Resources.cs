/*
 * Supplies the toolbar images as properties, and every getter builds a new bitmap on each read, so
 * two reads never share an instance and each caller holds the bitmap it receives.
 */
using System.Drawing;

namespace EvneNo.Properties
{
    /// <summary>
    /// The toolbar images. Each is a blank 16x16 bitmap.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Nothing caches the result, so reading a property inside a paint or layout loop allocates
        /// a fresh GDI+ bitmap every time.
        /// </summary>
        private static Bitmap Blank()
        {
            return new Bitmap(16, 16);
        }

        internal static Bitmap Image4 { get { return Blank(); } }
        internal static Bitmap image14 { get { return Blank(); } }
        internal static Bitmap Image32 { get { return Blank(); } }
        internal static Bitmap samples { get { return Blank(); } }
        internal static Bitmap spline { get { return Blank(); } }
        internal static Bitmap Image30 { get { return Blank(); } }
        internal static Bitmap Image31 { get { return Blank(); } }
        internal static Bitmap range { get { return Blank(); } }
        internal static Bitmap Image18 { get { return Blank(); } }
        internal static Bitmap filter { get { return Blank(); } }
        internal static Bitmap Image15 { get { return Blank(); } }
        internal static Bitmap Image11 { get { return Blank(); } }
        internal static Bitmap Ellipse { get { return Blank(); } }
    }
}
