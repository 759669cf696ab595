using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace QAVIS
{
	/// <summary>
	/// Двумерная корреляция выделенной области: смещение изображения между кадрами, взятыми через
	/// NumberOfSamples - 1 отсчётов (STATIC), или пространственная автокорреляция кадра (FCS).
	/// </summary>
	public class Correlation : IDisposable, IModel
	{
		public enum CALC_MODE { STATIC = 0, FCS = 1 }

		// void* CreateCCorrelation(int cx, int cy, int n)
		// A correlator for a cx x cy selection that keeps the last n sampled frames (n >= 2).
		[DllImport("QAVISwin32.dll")]
		static extern IntPtr CreateCCorrelation(int cx, int cy, int n);

		// void DisposeCCorrelation(void* p)
		[DllImport("QAVISwin32.dll")]
		static extern void DisposeCCorrelation(IntPtr ptr);

		// HBITMAP CCorrelationCalculate(void* p, int l, int t, int mode, BOOL advance, BOOL source,
		//     BOOL autoscale, float amplifier, int apfunc, int filterType, int order,
		//     double cutoff1, double cutoff2, int* xmax, int* ymax)
		// Samples the screen rectangle (l, t, cx, cy) as values, as CSpectrum2dCalculate does. With
		// advance the frame is pushed into the ring of n frames (the oldest dropped), otherwise it
		// replaces the newest (or becomes the first). A is the oldest frame in the ring (mode 0,
		// STATIC: n - 1 samples before B while the ring is full) or the newest (mode 1, FCS); B is
		// the newest. Each frame has its mean removed and is multiplied by the 2-D separable window
		// apfunc (ApFunction: 0 none, 1 Hann, 2 Hamming), then FA, FB are its 2-D FFTs.
		// C = real IFFT(conj(FA) * FB * H) * cx*cy / sqrt(sum(|FA|^2 H) * sum(|FB|^2 H)), the IFFT with
		// its 1/(cx*cy), so C lies in -1..1 and C = 1 at zero shift in FCS. H is a Butterworth gain of the radial frequency
		// rho = 2 * sqrt((fx/cx)^2 + (fy/cy)^2) (1 = Nyquist) by filterType (FilterType): 0 none
		// (H = 1); 1 low-pass 1/sqrt(1 + (rho/cutoff1)^(2*order)); 3 high-pass
		// 1/sqrt(1 + (cutoff2/rho)^(2*order)), 0 at rho = 0; 2 band-pass: the high-pass at cutoff1
		// times the low-pass at cutoff2. C is shifted so that pixel (cx/2 + sx, cy/2 + sy) holds the
		// correlation for B being A moved by sx to the right and sy down; *xmax, *ymax get the pixel
		// of the largest C. Returns a new cx x cy bitmap, freed by the caller with DeleteObject: with
		// source, B's values drawn in grey as CSpectrum2dCalculate draws its source; otherwise C in
		// grey, clamp(128 + 127 * amplifier * C / M, 0, 255), M = max |C| with autoscale, else 1.
		[DllImport("QAVISwin32.dll")]
		static extern IntPtr CCorrelationCalculate(IntPtr ptr, int l, int t, int mode, bool advance, bool source,
			bool autoscale, float amplifier, int apfunc, int filterType, int order, double cutoff1, double cutoff2,
			ref int xmax, ref int ymax);

		// float CCorrelationGetResult(void* p, int x, int y)
		// C at pixel (x, y) of the last calculation; NaN outside the area or before the first one.
		[DllImport("QAVISwin32.dll")]
		static extern float CCorrelationGetResult(IntPtr ptr, int x, int y);

		[DllImport("gdi32.dll")]
		static extern IntPtr DeleteObject(IntPtr hObj);

		IntPtr m_ptr;
		IntPtr m_hbmp;
		RectSelector m_selector;
		Size m_size;
		int m_nSamples;
		bool m_onTimer;
		int m_lastSamplingTime;
		Point m_maximum;
		PoiTextFile m_rec;

		public bool m_autoscale;
		public bool m_getSource;
		public float m_amplifier;
		/// <summary>
		/// Частотный фильтр, выбирается в CorrelationParam.
		/// </summary>
		public Filter m_filter;

		public event EventHandler Calculated;
		public event EventHandler RecordingStarted;
		public event EventHandler RecordingStopped;

		public Correlation(RectSelector sel, int numberOfSamples)
		{
			m_selector = sel;
			m_nSamples = numberOfSamples;
			m_amplifier = 1;
			m_autoscale = true;
			Mode = CALC_MODE.STATIC;
			Reshape();
		}

		/// <summary>
		/// The native object is sized by the selection and the number of frames, so it is rebuilt
		/// when either changes.
		/// </summary>
		private void Reshape()
		{
			if (m_ptr != IntPtr.Zero)
				DisposeCCorrelation(m_ptr);
			m_size = m_selector.SelectedRectangle.Size;
			m_ptr = CreateCCorrelation(m_size.Width, m_size.Height, m_nSamples);
		}

		public CALC_MODE Mode { get; set; }

		public bool Apodization { get; set; }

		public int NumberOfSamples
		{
			get { return m_nSamples; }
			set
			{
				m_nSamples = value;
				Reshape();
			}
		}

		public IntPtr Bitmap
		{
			get { return m_hbmp; }
		}

		/// <summary>
		/// Положение максимума корреляции в пикселях изображения.
		/// </summary>
		public Point Maximum
		{
			get { return m_maximum; }
		}

		public float GetResult(int x, int y)
		{
			return CCorrelationGetResult(m_ptr, x, y);
		}

		/// <summary>
		/// In timer mode every calculation adds a frame; otherwise it replaces the newest one.
		/// </summary>
		public void SetUpdateMode(bool onTimer)
		{
			m_onTimer = onTimer;
		}

		public void Calculate()
		{
			if (m_ptr == IntPtr.Zero)
				return;
			Rectangle r = m_selector.SelectedRectangle;
			if (r.Size != m_size)
				Reshape();
			m_lastSamplingTime = Environment.TickCount;
			if (m_hbmp != IntPtr.Zero)
				DeleteObject(m_hbmp);
			int x = 0, y = 0;
			m_hbmp = CCorrelationCalculate(m_ptr, r.Left, r.Top, (int)Mode, m_onTimer, m_getSource, m_autoscale, m_amplifier,
				Apodization ? (int)ApFunction.Hamming : (int)ApFunction.None, (int)m_filter.type, m_filter.order,
				m_filter.cutoff1, m_filter.cutoff2, ref x, ref y);
			m_maximum = new Point(x, y);
			// The shift of the maximum from the centre, with y pointing up as the view shows it.
			if (m_rec != null)
				m_rec.NewRow(m_lastSamplingTime, (x - m_size.Width / 2) * AppSettings.PixelLength,
					(m_size.Height / 2 - y) * AppSettings.PixelLength);
			if (Calculated != null)
				Calculated(this, new EventArgs());
		}

		/// <summary>
		/// Saves the shown image as .bmp into "Корреляция", as Spectrum2d does.
		/// </summary>
		public void SaveResult()
		{
			if (m_hbmp == IntPtr.Zero)
				return;
			string path = "Корреляция";
			if (!System.IO.Directory.Exists(path))
				System.IO.Directory.CreateDirectory(path);
			string measure = m_getSource ? "Исходное изображение" : "Корреляция";
			System.Drawing.Image.FromHbitmap(m_hbmp).Save(System.IO.Path.Combine(path, measure + " " + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".bmp"),
				System.Drawing.Imaging.ImageFormat.Bmp);
		}

		/// <summary>
		/// Records the shift of the maximum (X to the right, Y up, in pixel units) on every
		/// calculation.
		/// </summary>
		public void StartRecording()
		{
			NumberFormatInfo nfi = new NumberFormatInfo();
			nfi.NumberDecimalSeparator = ".";
			StopRecording();
			string head = "Корреляция " + m_size.Width + " x " + m_size.Height + " пикс., " + (Mode == CALC_MODE.STATIC ?
				"длительность = " + Math.Round(AppSettings.CurrentFrequency.actualInterval * (m_nSamples - 1) / 1000d, 2).ToString(nfi) + " с"
				: "автокорреляция") + ", 1 пикс. = " + AppSettings.PixelLength.ToString(nfi) + AppSettings.PixelUnits;
			m_rec = new PoiTextFile("Корреляция", "2d ", head, 2, "X;Y;");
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
			return m_selector;
		}

		public IModel GetParentModel()
		{
			return null;
		}

		public int LastSamplingTime
		{
			get { return m_lastSamplingTime; }
		}

		public void StopActivity()
		{
			StopRecording();
		}

		public void DisposeModel()
		{
			Dispose();
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool bDisposing)
		{
			if (m_ptr != IntPtr.Zero)
			{
				DisposeCCorrelation(m_ptr);
				m_ptr = IntPtr.Zero;
			}
			if (m_hbmp != IntPtr.Zero)
			{
				DeleteObject(m_hbmp);
				m_hbmp = IntPtr.Zero;
			}
			if (bDisposing)
				GC.SuppressFinalize(this);
		}

		~Correlation()
		{
			Dispose(false);
		}
	}
}
