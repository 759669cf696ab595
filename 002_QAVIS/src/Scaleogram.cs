using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace QAVIS
{
	/// <summary>
	/// Вейвлетная скейлограмма сигнала сечения или точки: строка y изображения - масштаб
	/// YToScale(y), столбец - отсчёт сигнала. Полоса строк m_recY1..m_recY2 задаёт восстановление.
	/// </summary>
	public class Scaleogram : IModel
	{
		// HBITMAP CScaleogramCalculate(void* generic1d, const float* scales, int height, int wavelet,
		//     BOOL modulus, BOOL autoscale, float amplifier, float* range, float* result,
		//     int recY1, int recY2, float* reconstructed)
		// generic1d is the CSpectrum1d or CSpectrum0d object (Generic1d.Ptr); s[0..L-1], L its length,
		// is the source series it sampled last, before smoothing (for a point the mean series), NaN
		// entries counted as the mean m of the others. For each row y < height with scale
		// a = scales[y] (samples): W(a, x) = a^-1/2 * sum_t (s[t] - m) * conj(psi((t - x) / a)),
		// x = 0..L-1, samples past the ends being 0 (by FFT with zero padding to at least 2L). psi by
		// wavelet (WaveletType): 0 Gauss -t*exp(-t^2/2); 1 Sombrero (1 - t^2)*exp(-t^2/2);
		// 2 Morlet pi^-1/4 * exp(6it) * exp(-t^2/2). result[y*L + x] = |W(a, x)| with modulus, else
		// Re W(a, x). With autoscale *range is first set to the largest |result| (1 if that is 0);
		// otherwise it is used as given. Returns a new L x height bitmap, freed by the caller with
		// DeleteObject, pixel (x, y) coloured by the JET palette (palette 0 of CSpectrum2dCalculate)
		// at index clamp(255 * amplifier * result / *range, 0, 255) with modulus, else
		// clamp(128 + 127 * amplifier * result / *range, 0, 255). reconstructed (L floats, may be NULL)
		// gets m + real IFFT(S(w) * G(w)), S the FFT of s - m (same padding), w in radians per sample,
		// G(w) = sum over y = recY1..recY2 of |PSI(a_y * |w|)|^2 * da_y / a_y / C, PSI the Fourier
		// transform of psi, da_y = |scales[y+1] - scales[y-1]| / 2 (one-sided at the first and last
		// row), C = integral over u > 0 of |PSI(u)|^2 / u du (pi for Gauss and Sombrero; numerically
		// for Morlet), so that all scales together pass the whole signal.
		[DllImport("QAVISwin32.dll")]
		static extern IntPtr CScaleogramCalculate(IntPtr generic1d, [In] float[] scales, int height, int wavelet,
			bool modulus, bool autoscale, float amplifier, ref float range, [In, Out] float[] result,
			int recY1, int recY2, [In, Out] float[] reconstructed);

		[DllImport("gdi32.dll")]
		static extern IntPtr DeleteObject(IntPtr hObj);

		Generic1d m_source;
		IntPtr m_hbmp;
		int m_height;
		float m_range;
		float[] m_result;
		float[] m_reconstructed;

		public int m_recY1, m_recY2;
		public float m_wvAmplifier;

		public event EventHandler Calculated;
		public event EventHandler RecordingStarted;
		public event EventHandler RecordingStopped;

		/// <summary>
		/// Morlet modulus over scales from 2 samples to half the signal, autoscaled.
		/// </summary>
		public Scaleogram(Generic1d source)
		{
			m_source = source;
			m_wvAmplifier = 1;
			m_height = 2;
			Wavelet = (int)WaveletType.Morlet;
			Modulus = true;
			Autoscale = true;
			Scale1 = 2;
			Scale2 = Math.Max(4, source.Length / 2);
		}

		public Generic1d Source
		{
			get { return m_source; }
		}

		public int Wavelet { get; set; }
		public bool Modulus { get; set; }
		public bool Autoscale { get; set; }
		public bool ReconstructionEnabled { get; set; }
		/// <summary>
		/// Масштабы первой и последней строки в отсчётах.
		/// </summary>
		public float Scale1 { get; set; }
		public float Scale2 { get; set; }

		public int ImageHeight
		{
			get { return m_height; }
			set { m_height = Math.Max(2, value); }
		}

		public int ImageWidth
		{
			get { return m_source.Length; }
		}

		public IntPtr Bitmap
		{
			get { return m_hbmp; }
		}

		/// <summary>
		/// Rows are spaced evenly on a logarithmic scale from Scale1 to Scale2.
		/// </summary>
		public float YToScale(int y)
		{
			return Scale1 * (float)Math.Pow(Scale2 / Scale1, (double)y / (m_height - 1));
		}

		public float GetResult(int x, int y)
		{
			if (m_result == null || x < 0 || y < 0 || x >= ImageWidth || y >= m_height || m_result.Length != ImageWidth * m_height)
				return float.NaN;
			return m_result[y * ImageWidth + x];
		}

		/// <summary>
		/// The signal restored from the band of rows m_recY1..m_recY2.
		/// </summary>
		public float[] ReconstructedSignal
		{
			get { return m_reconstructed; }
		}

		public void Calculate()
		{
			int w = ImageWidth;
			if (m_result == null || m_result.Length != w * m_height)
				m_result = new float[w * m_height];
			if (m_reconstructed == null || m_reconstructed.Length != w)
				m_reconstructed = new float[w];
			float[] scales = new float[m_height];
			for (int y = 0; y < m_height; y++)
				scales[y] = YToScale(y);
			if (m_hbmp != IntPtr.Zero)
				DeleteObject(m_hbmp);
			m_hbmp = CScaleogramCalculate(m_source.Ptr, scales, m_height, Wavelet, Modulus, Autoscale, m_wvAmplifier, ref m_range,
				m_result, m_recY1, m_recY2, ReconstructionEnabled ? m_reconstructed : null);
			if (Calculated != null)
				Calculated(this, new EventArgs());
		}

		/// <summary>
		/// Saves the values as text, one line per scale, into "Скейлограмма".
		/// </summary>
		public void SaveResult()
		{
			string dirname = "Скейлограмма";
			if (!Directory.Exists(dirname))
				Directory.CreateDirectory(dirname);
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberDecimalSeparator = ".";
			StreamWriter wr = new StreamWriter(dirname + "\\" + dirname + " " + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt", false, Encoding.Default);
			wr.WriteLine("# " + (Modulus ? "Модуль" : "Действительная часть") + ", вейвлет " + ((WaveletType)Wavelet).ToString());
			wr.WriteLine("# Масштаб (отсчёты); значения по отсчётам сигнала");
			for (int y = 0; y < m_height; y++)
			{
				StringBuilder line = new StringBuilder(Math.Round(YToScale(y), 2).ToString(nfi));
				for (int x = 0; x < ImageWidth; x++)
					line.Append(" " + Math.Round(GetResult(x, y), 2).ToString(nfi));
				wr.WriteLine(line);
			}
			wr.Close();
		}

		public Selector GetSelector()
		{
			return ((IModel)m_source).GetSelector();
		}

		public IModel GetParentModel()
		{
			return (IModel)m_source;
		}

		public int LastSamplingTime
		{
			get { return ((IModel)m_source).LastSamplingTime; }
		}

		public void StopActivity()
		{
		}

		public void DisposeModel()
		{
			if (m_hbmp != IntPtr.Zero)
				DeleteObject(m_hbmp);
			m_hbmp = IntPtr.Zero;
		}
	}
}
