using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Класс реализует выделение прямоугольной области экрана. Кружок слева сверху перемещает рамку,
	/// треугольник справа снизу меняет её размер.
	/// </summary>
	public class RectSelector : Selector
	{
		const int TRIANGLE_SIDE = 20; //сторона треугольника и диаметр кружка
		const int DIST = 5; //зазор у края окна
		const int MIN_SIDE = 8; //наименьшая сторона области
		Region circle; //область перетаскивания
		Region triangle; //область изменения размера
		GraphicsPath edge; //края деталей формы
		Rectangle m_rect; //текущая область в координатах экрана
		Rectangle m_savedRect; //зафиксированная область
		Point prevCursorPoint;
		enum MarkerTypes { None, Frequency, Correlation };
		MarkerTypes m_markerType;
		PointF m_freq;
		double m_phase;
		Point m_corrMarker;

		/// <summary>
		/// Минимальное смещение рамки от области, как у PointSelector.
		/// </summary>
		private int FrameMargin
		{
			get
			{
				if ( IsCompositionEnabled() )
					return 1 + (int) AppSettings.FramePen.Width;
				else
					return 1;
			}
		}

		/// <summary>
		/// Поле окна вокруг области: рамка, ручки и зазор.
		/// </summary>
		private int Border
		{
			get { return TRIANGLE_SIDE + FrameMargin + DIST + 1; }
		}

		/// <summary>
		/// Область 128x128 в центре основного монитора.
		/// </summary>
		public RectSelector()
		{
			Size monSz = SystemInformation.PrimaryMonitorSize;
			m_rect = m_savedRect = new Rectangle( monSz.Width / 2 - 64, monSz.Height / 2 - 64, 128, 128 );
			Place();
		}

		/// <summary>
		/// Выделенная область в координатах экрана; меняется только по окончании перемещения или
		/// изменения размера.
		/// </summary>
		public Rectangle SelectedRectangle
		{
			get { return m_savedRect; }
		}

		private Rectangle ClientSelection
		{
			get { return new Rectangle( Border, Border, m_rect.Width, m_rect.Height ); }
		}

		private void Place()
		{
			Rectangle r = m_rect;
			r.Inflate( Border, Border );
			SetDesktopBounds( r.X, r.Y, r.Width, r.Height );
			SetRegion();
			Invalidate();
		}

		private void SetRegion()
		{
			Rectangle r = ClientSelection;
			int m = FrameMargin + 1;
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse( r.Left - m - TRIANGLE_SIDE, r.Top - m - TRIANGLE_SIDE, TRIANGLE_SIDE, TRIANGLE_SIDE );
			circle = new Region( path );
			edge = new GraphicsPath();
			edge.AddPath( path, false );
			int x = r.Right + m, y = r.Bottom + m;
			path = new GraphicsPath();
			path.AddLines( new Point[] { new Point( x + TRIANGLE_SIDE, y ), new Point( x + TRIANGLE_SIDE, y + TRIANGLE_SIDE ),
				new Point( x, y + TRIANGLE_SIDE ), new Point( x + TRIANGLE_SIDE, y ) } );
			triangle = new Region( path );
			edge.AddPath( path, false );
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			Graphics g = e.Graphics;
			Point cp = PointToClient( Cursor.Position );
			Rectangle r = ClientSelection;
			int x = FrameMargin;
			g.DrawRectangle( AppSettings.FramePen, r.X - x, r.Y - x, r.Width + 2 * x - 1, r.Height + 2 * x - 1 );
			if ( AppSettings.FrameContrast )
				g.DrawRectangle( AppSettings.ContrastPen, r.X - x - 1, r.Y - x - 1, r.Width + 2 * x + 1, r.Height + 2 * x + 1 );
			g.FillRegion( circle.IsVisible( cp ) ? Brushes.Yellow : AppSettings.FrameBrush, circle );
			g.FillRegion( triangle.IsVisible( cp ) ? Brushes.Yellow : AppSettings.FrameBrush, triangle );
			g.DrawPath( AppSettings.ContrastPen, edge );
			if ( m_markerType == MarkerTypes.Frequency )
				DrawFrequencyMarker( m_freq, (float) ( m_phase / 2 / Math.PI ), r, g, AppSettings.MarkerPen );
			if ( m_markerType == MarkerTypes.Correlation )
			{
				// The arrow runs from the centre to the marked point, stretched like LineSelector's.
				float x0 = r.X + r.Width / 2, y0 = r.Y + r.Height / 2;
				float x1 = x0 + (float) ( ( m_corrMarker.X - r.Width / 2 ) * AppSettings.ArrowStretchFactor );
				float y1 = y0 + (float) ( ( m_corrMarker.Y - r.Height / 2 ) * AppSettings.ArrowStretchFactor );
				g.DrawLine( AppSettings.MarkerPen, x0, y0, x1, y1 );
				PointF[] arr = Arrow( x0, y0, x1, y1 );
				g.FillPolygon( Selector.markerBrush, arr );
				g.DrawLines( AppSettings.MarkerPen, arr );
			}
		}

		/// <summary>
		/// Рисует гребни пространственной гармоники: freq - число периодов по ширине и высоте rect
		/// (ось Y вниз), angle - фаза в долях полного оборота.
		/// </summary>
		public static void DrawFrequencyMarker( PointF freq, float angle, Rectangle rect, Graphics g, Pen p )
		{
			double kx = freq.X / rect.Width, ky = freq.Y / rect.Height;
			double k = Math.Sqrt( kx * kx + ky * ky );
			if ( k == 0 || double.IsNaN( k ) || double.IsNaN( angle ) )
				return;
			// A crest is the line kx*x + ky*y = n - angle, x and y counted from the rectangle's corner.
			double c1 = Math.Min( 0, kx * rect.Width ) + Math.Min( 0, ky * rect.Height );
			double c2 = Math.Max( 0, kx * rect.Width ) + Math.Max( 0, ky * rect.Height );
			float len = rect.Width + rect.Height;
			GraphicsState state = g.Save();
			g.SetClip( rect );
			for ( int n = (int) Math.Ceiling( c1 + angle ); n <= c2 + angle; n++ )
			{
				double c = ( n - angle ) / k / k;
				float x0 = (float) ( rect.X + kx * c ), y0 = (float) ( rect.Y + ky * c );
				float dx = (float) ( -ky / k * len ), dy = (float) ( kx / k * len );
				g.DrawLine( p, x0 - dx, y0 - dy, x0 + dx, y0 + dy );
			}
			g.Restore( state );
		}

		public void SetFrequencyMarker( PointF freq, double phase )
		{
			m_markerType = MarkerTypes.Frequency;
			m_freq = freq;
			m_phase = phase;
			Invalidate();
		}

		/// <summary>
		/// p - конец стрелки в пикселях области; стрелка идёт из её центра.
		/// </summary>
		public void SetCorrelationMarker( Point p )
		{
			m_markerType = MarkerTypes.Correlation;
			m_corrMarker = p;
			Invalidate();
		}

		public void RemoveMarker()
		{
			if ( m_markerType == MarkerTypes.None )
				return;
			m_markerType = MarkerTypes.None;
			Invalidate();
		}

		protected override bool PnInDragRegion( Point p )
		{
			return circle.IsVisible( p );
		}

		protected override bool PnInReshapeRegion( Point p )
		{
			return triangle.IsVisible( p );
		}

		protected override void OnDrag( int dxTotal, int dyTotal, int dxInc, int dyInc )
		{
			// The base class has already moved the window, so the area follows its location.
			m_rect.Location = new Point( DesktopLocation.X + Border, DesktopLocation.Y + Border );
			m_savedRect = m_rect;
		}

		protected override void ReshapeBegin()
		{
			prevCursorPoint = Cursor.Position;
		}

		/// <summary>
		/// Размер меняется на смещение курсора от точки нажатия; левый верхний угол стоит на месте.
		/// </summary>
		protected override void OnReshape()
		{
			Size monSz = SystemInformation.PrimaryMonitorSize;
			m_rect.Width = Math.Min( monSz.Width, Math.Max( MIN_SIDE, m_savedRect.Width + Cursor.Position.X - prevCursorPoint.X ) );
			m_rect.Height = Math.Min( monSz.Height, Math.Max( MIN_SIDE, m_savedRect.Height + Cursor.Position.Y - prevCursorPoint.Y ) );
			Place();
		}

		protected override void ReshapeEnd()
		{
			m_savedRect = m_rect;
		}

		protected override bool ShapeChanged()
		{
			return m_rect != m_savedRect;
		}
	}
}
