/*
 * Converts between Rectangle and a struct of left, top, right and bottom edges, taking width and
 * height as edge differences.
 */
using System.Drawing;

namespace QAVIS
{
	internal struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;
		public RECT(Rectangle rect)
		{
			this.left = rect.Left;
			this.top = rect.Top;
			this.right = rect.Right;
			this.bottom = rect.Bottom;
		}
		public Rectangle ToRectangle()
		{
			return new Rectangle(left,top,right-left,bottom-top);
		}
	}
}
