using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Объект отрисовки данных спектра.
	/// </summary>
	public class SpectrumPlotter
	{
		/// <summary>
		/// Флаг автомасштабирования.
		/// </summary>
		public bool m_autoscale;
		/// <summary>
		/// Усилитель отображения.
		/// </summary>
		public float m_amplifier;
		/// <summary>
		/// Флаг логарифмического отображения.
		/// </summary>
		bool m_decibels;
		/// <summary>
		/// Максимальное значение.
		/// </summary>
		float m_max;
		/// <summary>
		/// Минимальное значение.
		/// </summary>
		float m_min;
		/// <summary>
		/// Максимальное значение для текущего кадра.
		/// </summary>
		float m_dmax;
		/// <summary>
		/// Минимальное значение для текущего кадра.
		/// </summary>
		float m_dmin;
		/// <summary>
		/// Конструктор.
		/// </summary>
		public SpectrumPlotter()
		{
			m_autoscale = false;
			m_amplifier = 1;
			m_max = 0;
			m_min = 0;
		}
		/// <summary>
		/// Устанавливает или возвращает флаг логарифмического отображения.
		/// </summary>
		public bool SpectrumInDecibels
		{
			get
			{
				return m_decibels;
			}
			set
			{
				m_decibels = value;
				//чтобы заставить перестроить изображение
				m_max = m_min = 0;
			}
		}
		/// <summary>
		/// Метод отображения.
		/// </summary>
		/// <param name="g">Графический контекст.</param>
		/// <param name="rect">Область отображения.</param>
		/// <param name="data">Отображаемые данные.</param>
		/// <param name="max">Максимальное значение для отображения.</param>
		/// <param name="min">Минимальное значение для отображения.</param>
		/// <param name="zero">Позиция нуля на графике.</param>
		public void Draw( Graphics g, Rectangle rect, float[] data, float max, float min, int zero )
		{
			//при автомасштабировании или незаданном максимуме заново установить максимум и минимум
			if ( m_autoscale || m_max == 0 )
			{
				m_max = max;
				m_min = min;
			}
			//вычисляем границы отображения с учетом коэффициента масштабирования
			if ( m_min < 0 ) //центрируем сигнал, если минимальное значение отрицательное
			{
				// For signed data, the amplifier shrinks the span while keeping zero at the same
				// fraction of it; for min -10, max 30 and an amplifier of 2 the result is -5..15.
				float dint = ( m_max - m_min ) / m_amplifier;
				m_dmax = dint * m_max / ( m_max - m_min );
				m_dmin = dint * m_min / ( m_max - m_min );
			}
			else
			{
				// For non-negative data only the top is divided, so the bottom stays at the
				// minimum.
				m_dmax = m_max / m_amplifier;
				m_dmin = m_min;
			}
			Plotter.DrawPolyline( g, rect, data, m_dmax, m_dmin, zero, Pens.Black );
		}
		/// <summary>
		/// Метод вспомогательного отображения.
		/// </summary>
		/// <param name="g">Графический контекст.</param>
		/// <param name="rect">Область отображения.</param>
		/// <param name="data">Отображаемые данные.</param>
		/// <param name="zero">Позиция нуля на графике.</param>
		public void DrawAux( Graphics g, Rectangle rect, float[] data, int zero )
		{
			// This reuses the range of the last Draw call, so it is valid only after Draw has run.
			Plotter.DrawPolyline( g, rect, data, m_dmax, m_dmin, zero, Pens.Red );//Другой цвет
		}
	}
}
