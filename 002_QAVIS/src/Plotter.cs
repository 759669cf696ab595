using System.Drawing;
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Класс реализует основные рисовательские
	/// операции используемые в окнах для отображения данных.
	/// </summary>
	static class Plotter
	{
		/// <summary>
		/// Vertical padding in pixels that DrawPolyline leaves above and below the curve.
		/// </summary>
		public const int margin = 7;
		/// <summary>
		/// Метод рисует оси.
		/// </summary>
		/// <param name="g">Графический контекст.</param>
		/// <param name="rect">Область графика.</param>
		/// <param name="oy">Позиция оси OY.</param>
		/// <param name="ox">Позиция оси OX.</param>
		public static void DrawAxis( Graphics g, Rectangle rect, int oy, int ox )
		{
			Pen pen = Pens.DarkGray;
			//рисуем ось OX, если она попадает в пределы графика
			if( ox > rect.Top && ox < rect.Bottom )
			{
				// The OX axis always starts at x = 1 and ignores rect.Left, so it assumes the plot
				// area begins at the control's left edge.
				g.DrawLine( pen, 1, ox, rect.Right - 1, ox );
				// Arrowhead: two 6-pixel strokes back from the right end, spreading 3 pixels above
				// and below the axis.
				g.DrawLine( pen, rect.Right - 1, ox, rect.Right - 1 - 6, ox + 3 );
				g.DrawLine( pen, rect.Right - 1, ox, rect.Right - 1 - 6, ox - 3 );
			}
			//рисуем ось OY, если она попадает в пределы графика
			if( oy > rect.Left && oy < rect.Right )
			{
				// OY runs from bottom to top, and its arrowhead sits at the top because screen Y
				// grows downward.
				g.DrawLine( pen, oy, rect.Bottom - 1, oy, rect.Top + 1 );
				g.DrawLine( pen, oy, rect.Top + 1, oy - 3, rect.Top + 1 + 6 );
				g.DrawLine( pen, oy, rect.Top + 1, oy + 3, rect.Top + 1 + 6 );
			}
		}
		/// <summary>
		/// Метод отображает массив данных в виде ломающейся линии.
		/// </summary>
		/// <param name="g">Графический контекст.</param>
		/// <param name="rect">Область графика.</param>
		/// <param name="data">Массив данных.</param>
		/// <param name="maxValue">Максимальное отображаемое значение.</param>
		/// <param name="minValue">Минимальное отображаемое значение.</param>
		/// <param name="oyPosition">Позиция оси OY.</param>
		/// <param name="mainPen">Перо.</param>
		public static void DrawPolyline( Graphics g, Rectangle rect, float[] data, 
			float maxValue, float minValue, int oyPosition, Pen mainPen )
		{
			// The drawable height leaves 7 pixels top and bottom; for rect.Height = 200 the curve
			// spans 186 pixels.
			int height = rect.Height - margin * 2;
			// If maxValue equals minValue the divisor is zero, and float division gives Infinity
			// or NaN instead of throwing; that case is caught below.
			float coeff = height / ( maxValue - minValue );
			int top = rect.Bottom - margin;
			// One pixel per sample, with the curve centred horizontally; a 100-sample array in a
			// 300-pixel rect starts at x = 100.
			int left = ( rect.Width - data.Length ) / 2;
			// The screen Y of value zero, used as the OX position; for min = -10, max = 10 and
			// height 186 it lands 93 pixels above the bottom margin.
			int zeroPosition = top - (int) ( -minValue * coeff );
			// Degenerate range: draw a flat line at the bottom margin instead of scaling by a
			// non-finite coefficient.
			if( float.IsInfinity( coeff ) || float.IsNaN( coeff ) )
			{
				DrawAxis( g, rect, left + oyPosition, top );
				g.DrawLine( mainPen, left, top, left + data.Length, top );
				return;
			}
			DrawAxis( g, rect, left + oyPosition, zeroPosition );
			int previous = left;
			int start;
			// Out-of-range values are clamped to the plot edges so the line never leaves the
			// margins. data[0] is read without a length check, so the array must not be empty.
			if( data[0] > maxValue )
				start = top - height; //превысило максимум
			else if( data[0] < minValue )
				start = top; //меньше минимума
			else //нормально
				start = top - (int) ( (data[0] - minValue) * coeff ); 
			for( int i = 1; i < data.Length; i++ )
			{
				// A NaN ends the curve, so trailing NaN samples act as a terminator for partly
				// filled buffers.
				if( float.IsNaN( data[i] ) )
					break;
				int end;
				// Unlike the first point, end holds an offset from the bottom and is turned into a
				// screen Y below.
				if( data[i] > maxValue )
					end = height; //превысило максимум
				else if( data[i] < minValue )
					end = 0; //меньше минимума
				else //нормально
					end = (int) ( ( data[i] - minValue) * coeff );
				int tempNext = left + i;
				int tempEnd = top - end;

				g.DrawLine( mainPen, previous, start, tempNext, tempEnd );
				previous = tempNext;
				start = tempEnd;
			}
		}
	}
}
