using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace QAVIS
{
	/// <summary>
	/// Класс реализует выделение точки на изображении.
	/// </summary>
	public class PointSelector : Selector
	{
		/// <summary>
		/// Both regions are in client coordinates and are rebuilt by SetRegion whenever the radius
		/// or window bounds change.
		/// </summary>
		Region circle; //область перетаскивания круга
		Region triangle; //область перетаскивания треугольника
		const int TRIANGLE_SIDE = 20; //сторона стрелочки
		const int MAX_RADIUS = 300; //предельный радиус круга
		const int DIST = 5; //минимальное расстояние между треугольником и краем окна
		private Point center; //координаты центра
		public Point SelectedPoint
		{
			get
			{
				return center;
			}
		}
		int radius; //радиус круга
		int savedRadius; //сохраненный радиус для операций
		bool triangleActive = false; //флаг активного состояния треугольника

		GraphicsPath edge; //края деталей формы

		public DefaultsChangedEventHandler DiameterChanged;
		Point prevCursorPoint; //предыдущая позиция курсора для изменения размеров

		/// <summary>
		/// Минимальное смещение от края формы.
		/// Равно 1 + ширина_пера_для_рисования_рамки
		/// </summary>
		private int FrameMargin
		{
			get
			{
				// With desktop composition on, the outer frame line counts toward the margin.
				if ( IsCompositionEnabled() ) //Composition Desktop Window Manager (Aero Glass)
					return 1 + (int) AppSettings.FramePen.Width;
				else
					return 1;
			}
		}
		/// <summary>
		/// Вычисление ширины области для заданного радиуса.
		/// </summary>
		/// <param name="radius">Радиус круга.</param>
		private int Width( int radius )
		{
			// The square window holds the circle, the triangle, the frame margin and the gap on
			// each side; for radius 10 with margin 1 the side is (10+20+1+5)*2 = 72.
			return ( radius + TRIANGLE_SIDE + FrameMargin + DIST) * 2;
		}
		/// <summary>
		/// Свойство возвращает или устанавливает диаметр отклика.
		/// </summary>
		public int SelectedDiameter
		{
			set
			{
				// The diameter is not set from outside while the user is dragging the triangle, so
				// the two resizes do not fight.
				if( triangleActive )
					return; //идет изменение размера
				if( savedRadius != radius ) //идет изменение размера, но обработка SelectorChanged уже закончилась
					return;
				if ( value < 1 ) //защита от некорректных входных данных
					return;
				// The cap matches the largest diameter that OnReshape can reach, 2*300+1.
				if ( value > 2 * MAX_RADIUS + 1) //не слишком ли велик круг?
					return;
				// Odd diameters round down: 7 gives radius 3, which reports back as 7, while 8
				// gives radius 4, which reports as 9.
				radius = savedRadius = value / 2;
				int size = Width( radius );
				int xLeft = center.X - size / 2;
				int yTop = center.Y - size / 2;
				// The window is re-centred on the same screen point, so the point stays fixed
				// while the window grows or shrinks.
				SetDesktopBounds( xLeft, yTop, size, size );
				SetRegion();
				Invalidate();
				Update();
				if ( DiameterChanged != null )
					DiameterChanged( this, new DefaultsChangedEventArg( DefaultParameter.Diameter, value ));
				ThrowReshapeEvent();
			}
			get
			{
				return radius * 2 + 1;
			}
		}
		/// <summary>
		/// Конструктор для инициализации положения/размеров.
		/// </summary>
		/// <param name="p">Положение центра.</param>
		/// <param name="r">Скругленный до целого радиус в пикселах.</param>
		public PointSelector(Point p, int r)
		{
			this.center = p;
			savedRadius = this.radius = r;
			int size = Width( radius );
			int xLeft = center.X - size / 2;
			int yTop = center.Y - size / 2;
			SetDesktopBounds( xLeft, yTop, size, size );
			SetRegion();
		}
		/// <summary>
		/// Установка полей класса, исходя из текущих положения и радиуса.
		/// </summary>
		private void SetRegion()
		{
			// SetRegion must run after SetDesktopBounds, because this conversion depends on the
			// window's current location.
			Point relativePoint = PointToClient( center );
			int margin = radius + FrameMargin;
			if ( AppSettings.FrameContrast )
				margin++; //если включен контрастирующий белый бордюр, то при определении области нужно увеличить margin на 1
			int radius1 = 10; //радиус внутренней области перетаскивания
			// This places the small drag circle diagonally at the upper left, outside the frame
			// ring; dividing by √2 gives equal X and Y offsets along 45°.
			int radius2 = ( int) ( ( margin + radius1 + 5 ) / Math.Sqrt( 2 ) );
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse( relativePoint.X - radius1 - radius2, relativePoint.Y - radius1 - radius2, radius1 * 2, radius1 * 2 );
			// The shapes of the previous call are released as they are replaced.
			if ( circle != null ) circle.Dispose();
			circle = new Region( path );
			
			//Для внешней рамочки
			if ( edge != null ) edge.Dispose();
			edge = new GraphicsPath();
			edge.AddPath( path, false );

			// The two triangle legs lie 15° from the X and Y axes, so the arrow points along the
			// lower-right diagonal.
			int dx = (int) ( Math.Cos( Math.PI / 12 ) * TRIANGLE_SIDE );
			int dy = (int) ( Math.Sin( Math.PI / 12 ) * TRIANGLE_SIDE );
			radius2 = (int) ( ( margin + DIST ) / Math.Sqrt( 2 ) );
			Point[] points = new Point[4];
			points[0] = new Point( relativePoint.X + radius2, relativePoint.Y + radius2 );
			points[1].X = points[0].X + dx;
			points[1].Y = points[0].Y + dy;
			points[2].X = points[0].X + dy;
			points[2].Y = points[0].Y + dx;
			// Repeating the first vertex closes the outline, so the region and the edge path form
			// a closed triangle.
			points[3] = points[0];
			path.Dispose();
			path = new GraphicsPath();
			path.AddLines( points );
			if ( triangle != null ) triangle.Dispose();
			triangle = new Region( path );
			
			edge.AddPath( path, false );
			path.Dispose();
		}
		/// <summary>
		/// Обработчик события отрисовки.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnPaint( PaintEventArgs e )
		{
			Graphics g = e.Graphics;
			Point relativeCursor = PointToClient( Cursor.Position );
			Point relativePoint = PointToClient( center );

			//Нарисовать круг вокруг центра
			Pen pen = AppSettings.FramePen;
			Brush brush = AppSettings.FrameBrush;
			
			int x = radius + FrameMargin;
			g.DrawEllipse( pen, relativePoint.X - x, relativePoint.Y - x, x * 2, x * 2 );

			//Выделенность цветом в зависимости от положения курсора
			if( circle.IsVisible( relativeCursor ) )
				g.FillRegion( Brushes.Yellow, circle );
			else
				g.FillRegion( brush, circle );
			// The triangle stays highlighted for the whole resize, even after the cursor leaves
			// it.
			if( triangle.IsVisible( relativeCursor ) || triangleActive )
				g.FillRegion( Brushes.Yellow, triangle );
			else
				g.FillRegion( brush, triangle );

			//Для контрастности нарисовать белый круг
			x = radius + FrameMargin + 1;
			if( AppSettings.FrameContrast )
				g.DrawEllipse( AppSettings.ContrastPen, relativePoint.X - x, relativePoint.Y - x, x * 2, x * 2 );
			g.DrawPath( AppSettings.ContrastPen, edge );
		}
		/// <summary>
		/// Метод проверки попадания точки в зону перетаскивания.
		/// </summary>
		/// <param name="p">Проверяемая точка.</param>
		/// <returns></returns>
		protected override bool PnInDragRegion( Point p )
		{
			return circle.IsVisible( p );
		}
		/// <summary>
		/// Метод проверки попадания точки в зону изменения размера.
		/// </summary>
		/// <param name="p">Проверяемая точка.</param>
		/// <returns></returns>
		protected override bool PnInReshapeRegion( Point p )
		{
			return triangle.IsVisible( p );
		}
		/// <summary>
		/// Обработчик события перетаскивания.
		/// </summary>
		/// <param name="dx">Смещение по оси X.</param>
		/// <param name="dy">Смещение по оси Y.</param>
		/// <param name="dxInc">Смещение по оси X, отсчитанное с последнего вызова метода.</param>
		/// <param name="dyInc">Смещение по оси Y, отсчитанное с последнего вызова метода.</param>
		protected override void OnDrag( int dx, int dy, int dxInc, int dyInc )
		{
			//на случай изменения размера во время перетаскивания:
			Point shift = this.DesktopLocation;
			int side = Width( radius );
			// The centre is taken from the window's actual location, not from the drag deltas, so
			// it stays correct after a resize made during the drag.
			center.X = shift.X + side / 2;
			center.Y = shift.Y + side / 2;
		}
		/// <summary>
		/// Обработчик события изменения размеров.
		/// </summary>
		protected override void OnReshape()
		{
			int dxInc = Cursor.Position.X - prevCursorPoint.X; //изменение по x
			int dyInc = Cursor.Position.Y - prevCursorPoint.Y; //изменение по y
			// Both axes count toward the change, so dragging diagonally down and to the right by
			// 10 pixels grows the radius by 10.
			int dRadius = ( dxInc + dyInc ) / 2;

			//не выходить за границы
			if ( dRadius + savedRadius < 0 )
				dRadius = 0 - savedRadius;
			if ( dRadius + savedRadius > MAX_RADIUS )
				dRadius = MAX_RADIUS - savedRadius;
			
			radius = savedRadius + dRadius;

			int size = Width( radius );
			int xLeft = center.X - size / 2;
			int yTop = center.Y - size / 2;

			SetDesktopBounds( xLeft, yTop, size, size );
			SetRegion();
			Invalidate();
		}
		/// <summary>
		/// Инициализировать операцию изменения размера.
		/// Запоминается позиция курсора мыши,
		/// чтобы активное состояние не менялось при выходе курсора мыши за рамки формы,
		/// когда форма не перерисовывается.
		/// </summary>
		protected override void ReshapeBegin()
		{
			// Deltas are measured from this fixed point instead of the previous event, so missed
			// mouse events cause no drift.
			prevCursorPoint = Cursor.Position;
			triangleActive = true;
			savedRadius = radius;
		}
		/// <summary>
		/// Закончить изменение размера, сохранить текущий радиус.
		/// </summary>
		protected override void ReshapeEnd()
		{
			triangleActive = false;
			savedRadius = radius;
		}
		/// <summary>
		/// Проверка изменения радиуса.
		/// </summary>
		protected override bool ShapeChanged()
		{
			// ReshapeEnd sets savedRadius to radius, so this is true only while a resize is in
			// progress.
			return !( savedRadius == radius );
		}
	}
}
