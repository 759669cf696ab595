using System;
using System.Collections.Generic;
using System.Globalization;

namespace QAVIS
{
	/// <summary>
	/// Временная корреляция сигнала сечения или точки: коэффициент взаимной корреляции последнего
	/// сигнала с сигналом, взятым NumberOfSamples - 1 отсчётов раньше, как функция сдвига.
	/// </summary>
	public class Correlation1d : IModel
	{
		Generic1d m_source;
		int m_nSamples;
		bool m_onTimer;
		bool m_started;
		/// <summary>
		/// The last signals, oldest first, and the reconstructed ones (null where there was none).
		/// </summary>
		List<float[]> m_cache = new List<float[]>();
		List<float[]> m_cacheRec = new List<float[]>();
		float[] m_result;
		float[] m_resultRec;
		float m_max, m_min;
		int m_maxIndex, m_maxIndexRec;
		PoiTextFile m_rec;
		double m_duration;

		public event EventHandler Calculated;
		public event EventHandler RecordingStarted;
		public event EventHandler RecordingStopped;

		public Correlation1d(Generic1d source, int numberOfSamples)
		{
			m_source = source;
			m_nSamples = numberOfSamples;
			((IModel)source).Calculated += new EventHandler(source_Calculated);
		}

		void source_Calculated(object sender, EventArgs e)
		{
			Calculate();
		}

		public void Start()
		{
			m_started = true;
		}

		public void Stop()
		{
			m_started = false;
			ClearCache();
		}

		public void ClearCache()
		{
			m_cache.Clear();
			m_cacheRec.Clear();
			m_result = m_resultRec = null;
		}

		/// <summary>
		/// In timer mode each calculation adds a signal; otherwise it replaces the newest one.
		/// </summary>
		public void SetUpdateMode(bool onTimer)
		{
			m_onTimer = onTimer;
		}

		public int NumberOfSamples
		{
			get { return m_nSamples; }
			set
			{
				m_nSamples = value;
				ClearCache();
			}
		}

		public float[] Result { get { return m_result; } }
		public float[] ResultRec { get { return m_resultRec; } }
		public float Maximum { get { return m_max; } }
		public float Minimum { get { return m_min; } }
		public int MaximumIndex { get { return m_maxIndex; } }
		public int MaximumIndexRec { get { return m_maxIndexRec; } }
		/// <summary>
		/// Индекс нулевого сдвига.
		/// </summary>
		public int ZeroIndex { get { return m_source.Length / 2; } }

		private void Push(List<float[]> cache, float[] signal)
		{
			if (!m_onTimer && cache.Count > 0)
				cache.RemoveAt(cache.Count - 1);
			cache.Add(signal == null ? null : (float[])signal.Clone());
			while (cache.Count > m_nSamples)
				cache.RemoveAt(0);
		}

		/// <summary>
		/// r[j] = sum over the overlap of (a[i] - mean a) * (b[i + k] - mean b) / sqrt(sum (a - mean a)^2 *
		/// sum (b - mean b)^2), k = j - ZeroIndex, so a peak at k means the pattern moved k samples from
		/// a to b. NaN samples give NaN.
		/// </summary>
		private float[] Correlate(float[] a, float[] b, out int maxIndex)
		{
			int n = a.Length;
			double ma = 0, mb = 0, sa = 0, sb = 0;
			for (int i = 0; i < n; i++)
			{
				ma += a[i] / n;
				mb += b[i] / n;
			}
			for (int i = 0; i < n; i++)
			{
				sa += (a[i] - ma) * (a[i] - ma);
				sb += (b[i] - mb) * (b[i] - mb);
			}
			double norm = Math.Sqrt(sa * sb);
			float[] r = new float[n];
			maxIndex = ZeroIndex;
			for (int j = 0; j < n; j++)
			{
				int k = j - ZeroIndex;
				double s = 0;
				for (int i = Math.Max(0, -k); i < Math.Min(n, n - k); i++)
					s += (a[i] - ma) * (b[i + k] - mb);
				r[j] = (float)(s / norm);
				if (r[j] > r[maxIndex])
					maxIndex = j;
			}
			return r;
		}

		public void Calculate()
		{
			if (!m_started)
				return;
			float[] signal = m_source.Result[0];
			if (m_cache.Count > 0 && m_cache[0].Length != signal.Length)
				ClearCache();
			Scaleogram scg = m_source.GetScaleogram();
			Push(m_cache, signal);
			Push(m_cacheRec, scg != null && scg.ReconstructionEnabled ? scg.ReconstructedSignal : null);
			m_result = m_resultRec = null;
			if (m_cache.Count == m_nSamples)
			{
				m_result = Correlate(m_cache[0], m_cache[m_nSamples - 1], out m_maxIndex);
				m_max = m_min = m_result[0];
				foreach (float v in m_result)
				{
					m_max = Math.Max(m_max, v);
					m_min = Math.Min(m_min, v);
				}
				if (m_cacheRec[0] != null && m_cacheRec[m_nSamples - 1] != null)
					m_resultRec = Correlate(m_cacheRec[0], m_cacheRec[m_nSamples - 1], out m_maxIndexRec);
				if (m_rec != null)
				{
					double shift = (m_maxIndex - ZeroIndex) * (m_source is Spectrum1d ? AppSettings.PixelLength : 1);
					m_rec.NewRow(LastSamplingTime, shift, shift / m_duration);
				}
			}
			if (Calculated != null)
				Calculated(this, new EventArgs());
		}

		/// <summary>
		/// Records the shift of the maximum (in pixel units for a section, in samples for a point) and
		/// its speed over durationSeconds, the time between the two correlated signals.
		/// </summary>
		public void StartRecording(double durationSeconds)
		{
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberDecimalSeparator = ".";
			StopRecording();
			m_duration = durationSeconds;
			m_rec = new PoiTextFile("Корреляция", "1d ", "Корреляция, длительность = " + Math.Round(durationSeconds, 2).ToString(nfi)
				+ " с, 1 пикс. = " + AppSettings.PixelLength.ToString(nfi) + AppSettings.PixelUnits, 2, "Сдвиг;Скорость;");
			if (RecordingStarted != null)
				RecordingStarted(this, new EventArgs());
		}

		public void StopRecording()
		{
			if (m_rec == null)
				return;
			m_rec.Close();
			m_rec = null;
			if (RecordingStopped != null)
				RecordingStopped(this, new EventArgs());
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
			StopRecording();
		}

		public void DisposeModel()
		{
			StopRecording();
			((IModel)m_source).Calculated -= new EventHandler(source_Calculated);
		}
	}
}
