using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Объект отрисовки данных источника.
	/// </summary>
	public class SourcePlotter
	{
		/// <summary>
		/// OriginalRange uses the stored min/max as is, Autoscale uses each frame's own extremes,
		/// and Amplifier zooms around the middle of the stored range.
		/// </summary>
		public enum Mode {OriginalRange, Autoscale, Amplifier};
		public Mode m_mode;
		/// <summary>
		/// Усилитель отображения.
		/// </summary>
		public float m_amplifier;
		/// <summary>
		/// Минимальное значение.
		/// </summary>
		float m_min;
		/// <summary>
		/// Максимальное значение.
		/// </summary>
		float m_max;
		/// <summary>
		/// Параметры из предыдущего вычисления.
		/// </summary>
		float m_lastMin, m_lastMax;
		/// <summary>
		/// Конструктор.
		/// </summary>
		public SourcePlotter()
		{
			m_mode = Mode.OriginalRange;
			m_amplifier = 1;
			m_min = 0;
			m_max = 255;
		}
		/// <summary>
		/// Конструктор.
		/// </summary>
		public SourcePlotter( float min, float max )
		{
			m_mode = Mode.OriginalRange;
			m_amplifier = 1;
			m_min = min;
			m_max = max;
		}
		public event DefaultsChangedEventHandler MinMaxChanged;
		public float Minimum
		{
			get
			{
				return m_min;
			}
			set
			{
				// Assigning the same value raises no MinMaxChanged, so listeners are not notified
				// twice.
				if( m_min == value )
					return;
				m_min = value;
				if( MinMaxChanged != null )
					MinMaxChanged( this, new DefaultsChangedEventArg( DefaultParameter.OneDGraphMin, value ) );
			}
		}
		public float Maximum
		{
			get
			{
				return m_max;
			}
			set
			{
				if( m_max == value )
					return;
				m_max = value;
				if( MinMaxChanged != null )
					MinMaxChanged( this, new DefaultsChangedEventArg( DefaultParameter.OneDGraphMax, value ) );
			}
		}
		/// <summary>
		/// Метод отображения.
		/// </summary>
		/// <param name="g">Графический контекст.</param>
		/// <param name="rect">Область отображения.</param>
		/// <param name="data">Отображаемые данные.</param>
		/// <param name="oyPosition">Позиция оси OY.</param>
		public void Draw( Graphics g, Rectangle rect, float[] data, int oyPosition )
		{
			// Every branch saves the range it drew with in m_lastMin/m_lastMax so that DrawAux can
			// overlay a second curve on the same scale.
			if( m_mode == Mode.OriginalRange )
			{
				m_lastMin = m_min;
				m_lastMax = m_max;
				Plotter.DrawPolyline( g, rect, data, m_max, m_min, oyPosition, Pens.Black );
			}
			else if( m_mode == Mode.Amplifier ) //Амплитудный масштаб
			{
				// The range narrows around its midpoint; with 0..255 and an amplifier of 2 it
				// becomes 63.75..191.25.
				float center = ( m_max + m_min ) / 2;
				float max = ( m_max - center ) / m_amplifier + center;
				float min = ( m_min - center ) / m_amplifier + center;
				m_lastMin = min;
				m_lastMax = max;
				Plotter.DrawPolyline( g, rect, data, max, min, oyPosition, Pens.Black );
			}
			else //автомасштабирование
			{
				// Autoscale reads data[0], so an empty array throws here. A constant frame gives
				// min == max, which DrawPolyline draws as a flat line.
				m_lastMax = data[0];
				m_lastMin = data[0];
				for( int i = 1; i < data.Length; i++ )
				{
					if ( m_lastMax < data[i] )
						m_lastMax = data[i];
					if ( m_lastMin > data[i] )
						m_lastMin = data[i];
				}						
				Plotter.DrawPolyline( g, rect, data, m_lastMax, m_lastMin, oyPosition, Pens.Black );
			}
		}
		/// <summary>
		/// Метод вспомогательного отображения.
		/// </summary>
		/// <param name="g">Графический контекст.</param>
		/// <param name="rect">Область отображения.</param>
		/// <param name="data">Отображаемые данные.</param>
		/// <param name="oyPosition">Позиция оси OY.</param>
		public void DrawAux( Graphics g, Rectangle rect, float[] data, int oyPosition )
		{
			// DrawAux must come after Draw; before the first Draw the saved range is still 0..0
			// and the curve falls into the degenerate flat-line case.
			Plotter.DrawPolyline( g, rect, data, m_lastMax, m_lastMin, oyPosition, Pens.Red );//Другой цвет
		}
	}
}
