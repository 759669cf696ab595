using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QAVIS
{
	public struct CenteredRing
	{
		public CenteredRing(int r1, int r2)
		{
			// The order of the radii is normalized, so the arguments may be passed either way
			// round.
			OuterRadius = Math.Max(r1, r2);
			InnerRadius = Math.Min(r1, r2);
		}
		public int OuterRadius;
		public int InnerRadius;
		public static Rectangle GetRectangle(int width, int height, int radius)
		{
			// Vertical radii are scaled by height/width, so on a 200x100 form a radius of 40 gives
			// an 80x40 rectangle.
			double ratio = (double)height / width;
			Rectangle res = new Rectangle();
			res.X = width / 2 - radius;
			res.Y = (int)(height / 2 - radius * ratio);
			res.Width = radius * 2;
			res.Height = (int)(res.Width * ratio);
			return res;
		}
		/// <summary>
		/// Gets outer rectangle bounding the ring. (Taking form into account)
		/// </summary>
		public Rectangle OuterRectangle(int width, int height)
		{
			return GetRectangle(width, height, OuterRadius);
		}
		/// <summary>
		/// Gets inner rectangle bounding the ring. (Taking form into account)
		/// </summary>
		public Rectangle InnerRectangle(int width, int height)
		{
			return GetRectangle(width, height, InnerRadius);
		}
		/// <summary>
		/// Gets radius for the pixel (x, y), scaled by the form's aspect ratio
		/// </summary>
		public static int GetRadius(int x, int y, int width, int height)
		{
			int x0 = width / 2;
			int y0 = height / 2;
			double ratio = (double)height / width;
			// The y offset is divided by the aspect ratio, so the ellipse of GetRectangle maps to
			// a single radius.
			return (int)Math.Sqrt((x - x0) * (x - x0) + (y - y0) * (y - y0) / ratio / ratio);
		}
		public static int GetMaxRadius(int width, int height)
		{
			// The radius of the corner pixel is the largest radius on the form.
			return GetRadius(0, 0, width, height);
		}
	}

	public class Spectrum2d : IDisposable, IModel
	{
		#region Model plugin data
#endregion

		public static bool Ellipses = true;

		[DllImport("QAVISwin32.dll", EntryPoint = "CreateCSpectrum2d")]
		private static extern System.IntPtr CreateCSpectrum2d(int cx, int cy, int spw, int sph, int mode);

		[DllImport("QAVISwin32.dll", EntryPoint = "DisposeCSpectrum2d")]
		private static extern void DisposeCSpectrum2d(System.IntPtr ptr);

		[DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum2dCalculate")]
		private static extern System.IntPtr CSpectrum2dCalculate(System.IntPtr ptr,int l, int t, float amplifier, 
			bool autoAdjust, int apfunc, int plot, bool log, int palette, 
			[In, Out] float[] stats, [In, Out] int[] stArray);
		
		[DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum2dGetResult")]
		private static extern float CSpectrum2dGetResult(System.IntPtr ptr, int ix, int iy);

		[DllImport("gdi32.dll")]
		private static extern System.IntPtr DeleteObject(System.IntPtr hObj);

		[DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum2dReadStatus")]
		private static extern int CSpectrum2dReadStatus(System.IntPtr ptr);

		[DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum2dGetPhase")]
		protected static extern double CSpectrum2dGetPhase(System.IntPtr ptr, int ix, int iy);

		[DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum2dRectMaximum")]
		protected static extern float CSpectrum2dRectMaximum(System.IntPtr ptr, int ix1, int iy1, int ix2, int iy2,
			ref int xmax, ref int ymax);

		[DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum2dRingMaximum")]
		protected static extern float CSpectrum2dRingMaximum(System.IntPtr ptr, int outerR, int innerR,
			ref int xmax, ref int ymax);

		/// <summary>
		/// Event occurs when new calculation made
		/// </summary>
		public event EventHandler Calculated;
		/// <summary>
		/// sub-model should this event when started model activity (i.e. recording)
		/// </summary>
		public event EventHandler RecordingStarted;
		/// <summary>
		/// Submodel should invoke this event when stopped model activity (i.e. recording)
		/// </summary>
		public event EventHandler RecordingStopped;

		#region Fields
		/// <summary>
		/// Pointer to C++ object that allows to calculate 2d spectrum
		/// </summary>
		private System.IntPtr m_pSpectrum2d;
		/// <summary>
		/// Handle to the bitmap containing current spectrum
		/// </summary>
		private System.IntPtr m_hbmp;

		private RectSelector m_selector;
		/// <summary>
		/// Dimensions of last selected rectangle
		/// </summary>
		private System.Drawing.Rectangle m_selectedRectangle;
		/// <summary>
		/// Dimensions of Spectrum
		/// </summary>
		private Size m_spectrumSize;
		/// <summary>
		/// Structure containing current spectrum's settings
		/// </summary>
		private SpectrumSettings m_settings;
		/// <summary>
		/// Amplifier
		/// </summary>
		public float m_amplifier;
		/// <summary>
		/// Show source or spectrum
		/// <see cref="PlotMode"/>
		/// </summary>
		public PlotMode m_plotMode;
		/// <summary>
		/// Logarithmic scale?
		/// </summary>
		private bool m_logarithmicScale;
		/// <summary>
		/// Autoscale spectrum once
		/// </summary>
		private bool m_autoscaleOnce;
		/// <summary>
		/// Do we need to calculate statistics?
		/// </summary>
		protected bool m_calcStats;
		/// <summary>
		/// Last calculated statistics
		/// </summary>
		protected float[] m_stats;
		/// <summary>
		/// Do we need to calculate color histogram
		/// </summary>
		protected bool m_calcHist;
		/// <summary>
		/// Last calculated color histogram
		/// </summary>
		protected int[] m_hist;
		/// <summary>
		/// Area where to search for maximum to highlight
		/// </summary>
		private Rectangle m_maxRect;
		/// <summary>
		///	Area where to search for maximum to highlight, if ellipses
		/// </summary>
		private CenteredRing m_maxRing;
		/// <summary>
		/// Search for maximum to highlight
		/// </summary>
		private bool m_findMax;
		/// <summary>
		/// Value of maximum
		/// </summary>
		private float m_max;
		/// <summary>
		/// X position of maximum
		/// </summary>
		private int m_xmax;
		/// <summary>
		/// Y position of maximum
		/// </summary>
		private int m_ymax;

		private int m_zoom;

		/// <summary>
		/// Represents the last sampling time measurement.
		/// It can contain inaccurate information when sampling speed
		/// is too high.
		/// </summary>
		private int m_lastSamplingTime;
		public int LastSamplingTime
		{
			get { return m_lastSamplingTime; }
		}

		private Ifc m_ifc;
		private Isc m_isc;
		#endregion
		#region Properties
		/// <summary>
		/// Pointer to C++ object that calculates spectrum
		/// To be used in C++ functions
		/// </summary>
		public System.IntPtr pSpectrum
		{
			get
			{
				return m_pSpectrum2d;
			}
		}
		/// <summary>
		/// Bitmap handle
		/// </summary>
		public System.IntPtr Bitmap
		{
			get
			{
				return m_hbmp;
			}
		}
		#endregion
		#region Constructor
		/// <summary>
		/// Creates C++ object and prepares everything
		/// </summary>
		public Spectrum2d(RectSelector slt)
		{
			m_settings = AppSettings.DefSpectrumS;
			
			m_amplifier = 1.0f;
			m_hbmp = System.IntPtr.Zero;
			
			m_selector = slt;
			m_logarithmicScale = false;
			m_selectedRectangle = m_selector.SelectedRectangle;
			m_zoom = 1;
			m_spectrumSize = new Size(this.SpectrumWidth, this.SpectrumHeight);
            System.Windows.Forms.Cursor previousCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			m_pSpectrum2d = CreateCSpectrum2d(
				slt.SelectedRectangle.Width, slt.SelectedRectangle.Height,
				SpectrumWidth, SpectrumHeight, (int)Spectrum2d.PlotMode.Source);
            System.Windows.Forms.Cursor.Current = previousCursor;
			NewBenchFile();
		}

		private void NewBenchFile()
		{
		}
		#endregion
		/// <summary>
		/// Sets palette number
		/// </summary>
		public int Palette
		{
			set
			{
				m_settings.Palette = value;
				AppSettings.DefSpectrumS.Palette = value;
			}
			get
			{
				return m_settings.Palette;
			}
		}
		/// <summary>
		/// Sets/reads whether changes in spectrum should be made automaticaly
		/// </summary>
		public bool AutoAdjust
		{
			get
			{
				return m_settings.AutoAdjust;
			}
			set
			{
				m_settings.AutoAdjust = AppSettings.DefSpectrumS.AutoAdjust = value;
			}
		}

		public bool Windowing
		{
			get
			{
				return m_settings.Windowing;
			}
			set
			{
				m_settings.Windowing = AppSettings.DefSpectrumS.Windowing = value;
			}
		}

		public int ZoomFactor
		{
			get
			{
				return m_zoom;
			}
			set
			{
				if (m_zoom == value)
				{
					return;
				}
				m_zoom = value;
				Reshape();
			}
		}
		public int SpectrumWidth
		{
			get
			{
				Rectangle r = m_selector.SelectedRectangle;
				if (m_settings.Square)
				{
					return Math.Max(r.Width, r.Height) * m_zoom;
				}
				else
				{
					return r.Width * m_zoom;
				}
			}
		}
		public int SpectrumHeight
		{
			get
			{
				Rectangle r = m_selector.SelectedRectangle;
				if (m_settings.Square)
				{
					return Math.Max(r.Width, r.Height) * m_zoom;
				}
				else
				{
					return r.Height * m_zoom;
				}
			}
		}

		public bool MoveMaxRect
		{
			get
			{
				return m_settings.MoveMaxRect;
			}
			set
			{
				m_settings.MoveMaxRect = value;
			}
		}

		private void Reshape()
		{
			// The native object is sized by the rectangle and the spectrum size, so it must be
			// recreated whenever either changes.
			DisposeCSpectrum2d(m_pSpectrum2d);

            System.Windows.Forms.Cursor previousCursor = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			m_pSpectrum2d = CreateCSpectrum2d(
				m_selector.SelectedRectangle.Width, m_selector.SelectedRectangle.Height,
				SpectrumWidth, SpectrumHeight, (int)PlotMode.Source);
            System.Windows.Forms.Cursor.Current = previousCursor;
			// The search area is stored in spectrum pixels, so it is rescaled from the old
			// spectrum size to the new one. This must happen before m_spectrumSize is overwritten.
			if (m_findMax)
			{
				// Have to resize maximum's area too
				double ratioW = (double)m_spectrumSize.Width / SpectrumWidth;
				double ratioH = (double)m_spectrumSize.Height / SpectrumHeight;
				if (m_settings.SearchAreaShape == SpectrumSettings.SearchAreaShapes.Rectangle)
				{
					m_maxRect.X = (int)(Math.Round(m_maxRect.X / ratioW));
					m_maxRect.Y = (int)(Math.Round(m_maxRect.Y / ratioH));
					m_maxRect.Width = (int)(Math.Round(m_maxRect.Width / ratioW));
					m_maxRect.Height = (int)(Math.Round(m_maxRect.Height / ratioH));
				}
				else
				{
					// Both ring radii scale by the width ratio only, because GetRadius measures
					// radius along x.
					m_maxRing.OuterRadius = (int)Math.Round(m_maxRing.OuterRadius / ratioW);
					m_maxRing.InnerRadius = (int)Math.Round(m_maxRing.InnerRadius / ratioW);
				}
			}
			m_spectrumSize.Height = this.SpectrumHeight;
			m_spectrumSize.Width = this.SpectrumWidth;
			m_selectedRectangle = m_selector.SelectedRectangle;

			NewBenchFile();
		}

		/// <summary>
		/// Should image be squared?
		/// </summary>
		public bool SquareSpectrum
		{
			get
			{
				return m_settings.Square;
			}
			set
			{
				if (value == m_settings.Square)
				{
					return;
				}
				m_settings.Square = value;
				AppSettings.DefSpectrumS.Square = value;
				Reshape();
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Invokes Dispose(true)
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool bDisposing)
		{
			if (m_pSpectrum2d != IntPtr.Zero)
			{
				DisposeCSpectrum2d(m_pSpectrum2d);
				m_pSpectrum2d = IntPtr.Zero;
			}
			// The bitmap handle is deleted here, but it is not zeroed.
			if (m_hbmp != IntPtr.Zero)
			{
				DeleteObject(m_hbmp);
			}
			if (bDisposing)
			{
				// release other object resources
				GC.SuppressFinalize(this);
			}
		}

		/// <summary>
		/// Tries to release spectrum object
		/// </summary>
		~Spectrum2d()
		{
			Dispose(false);
		}
		#endregion

		public bool FindMax
		{
			get
			{
				return m_findMax;
			}
			set
			{
				m_findMax = value;
			}
		}
		public SpectrumSettings.SearchAreaShapes SearchAreaShape
		{
			get
			{
				return m_settings.SearchAreaShape;
			}
			set
			{
				if (value != m_settings.SearchAreaShape)
				{
					m_findMax = false;
					m_settings.SearchAreaShape = value;
					AppSettings.DefSpectrumS.SearchAreaShape = value;
				}
			}
		}
		public System.Drawing.Rectangle MaxRectangle
		{
			get
			{
				return m_maxRect;
			}
			set
			{
				m_maxRect = value;
			}
		}
		public CenteredRing MaxRing
		{
			get
			{
				return m_maxRing;
			}
			set
			{
				m_maxRing = value;
			}
		}
		public int XMax
		{
			get
			{
				return m_xmax;
			}
		}
		public int YMax
		{
			get
			{
				return m_ymax;
			}
		}
		public float SMax
		{
			get
			{
				return m_max;
			}
		}
		/// <summary>
		/// Period in pixels that corresponds to point (ix, iy)
		/// </summary>
		public double Period(int ix, int iy)
		{
			double h = SpectrumWidth;
			double v = SpectrumHeight;
			double dx = ix - SpectrumWidth / 2;
			double dy = SpectrumHeight / 2 - iy;
			// Period is the reciprocal of the normalized frequency distance from the center. For
			// example, on a 100x100 spectrum a point 10 pixels right of center gives 10.
			return 1.0 / Math.Sqrt(dx * dx / h / h + dy * dy / v / v);
		}

		public double Angle(int ix, int iy)
		{
			double dx = ix - SpectrumWidth / 2;
			double dy = SpectrumHeight / 2 - iy;
			double angle = Math.Atan2(dy, dx) * 180 / Math.PI;
			// Maps the angle into [0, 360), measured counterclockwise from the positive x axis
			// with y pointing up.
			if (angle < 0)
			{
				angle += 360;
			}
			return angle;
		}

		/// <summary>
		/// Makes calculations for current area and width
		/// </summary>
		public void Calculate()
		{
			Rectangle r = m_selector.SelectedRectangle;
			if (r != m_selectedRectangle)
			{
				Reshape();
			}
			int apfunc = m_settings.Windowing ? (int)ApFunction.Hamming : (int)ApFunction.None;
			// A one-time autoscale request is consumed by this calculation.
			bool adjust = m_settings.AutoAdjust || m_autoscaleOnce;
			m_autoscaleOnce = false;

			m_lastSamplingTime = System.Environment.TickCount;
			if (m_plotMode != PlotMode.None)
			{
				// The previous bitmap is deleted before the handle is replaced, so it is not
				// leaked.
				if (m_hbmp != IntPtr.Zero)
				{
					DeleteObject(m_hbmp);
				}
				// The amplifier applies only to the spectrum; the source is drawn at gain 1.
				float amp = m_plotMode == PlotMode.Source ? 1.0f : m_amplifier;
				m_hbmp = CSpectrum2dCalculate(m_pSpectrum2d, r.Left, r.Top, amp, adjust, apfunc, (int)m_plotMode,
					m_logarithmicScale, m_settings.Palette, m_stats, m_hist);
				if (m_findMax && m_settings.SearchAreaShape == SpectrumSettings.SearchAreaShapes.Rectangle)
				{
					m_max = CSpectrum2dRectMaximum(m_pSpectrum2d, m_maxRect.Left, m_maxRect.Top, m_maxRect.Right, m_maxRect.Bottom,
						ref m_xmax, ref m_ymax);
					int w = SpectrumWidth;
					int h = SpectrumHeight;
					if (m_settings.MoveMaxRect)
					{
						// The search rectangle is recentred on the found maximum and clamped to
						// stay inside the spectrum.
						if (m_xmax + m_maxRect.Width / 2 > w)
						{
							m_maxRect.X = w - m_maxRect.Width;
						}
						else if (m_xmax - m_maxRect.Width / 2 < 0)
						{
							m_maxRect.X = 0;
						}
						else
						{
							m_maxRect.X = m_xmax - m_maxRect.Width / 2;
						}
						if (m_ymax + m_maxRect.Height / 2 > h)
						{
							m_maxRect.Y = h - m_maxRect.Height;
						}
						else if (m_ymax - m_maxRect.Height / 2 < 0)
						{
							m_maxRect.Y = 0;
						}
						else
						{
							m_maxRect.Y = m_ymax - m_maxRect.Height / 2;
						}
					}
				}
				else if (m_findMax)
				{
					m_max = CSpectrum2dRingMaximum(m_pSpectrum2d, m_maxRing.OuterRadius, m_maxRing.InnerRadius,
						ref m_xmax, ref m_ymax);
				}
			}
			else
			{
				// With no plot, the returned bitmap handle is ignored and m_hbmp keeps its
				// previous value.
				CSpectrum2dCalculate(m_pSpectrum2d, r.Left, r.Top, m_amplifier, adjust, apfunc, (int)PlotMode.None, m_logarithmicScale,
					m_settings.Palette, m_stats, m_hist);
			}

			if (Calculated != null)
			{
				Calculated(this, new EventArgs());
			}
		}
		public System.IntPtr Ptr
		{
			get
			{
				return m_pSpectrum2d;
			}
		}
		/// <summary>
		/// Get the value for the specified position
		/// </summary>
		public float GetResult(int ix, int iy)
		{
			return CSpectrum2dGetResult(m_pSpectrum2d, ix, iy);
		}
		/// <summary>
		/// Gets selector of the model
		/// See <see cref="IModel.GetSelector"/>
		/// </summary>
		public Selector GetSelector()
		{
			return m_selector;
		}
		public bool LogarithmicScale
		{
			get
			{
				return m_logarithmicScale;
			}
			set
			{
				// Switching scale requests one autoscale, because the value range changes.
				if (value != m_logarithmicScale)
				{
					m_autoscaleOnce = true;
				}
				m_logarithmicScale = value;
			}
		}
		public IModel GetParentModel()
		{
			return null;
		}
		public void DisposeModel()
		{
			Dispose();
		}

		public Ifc NewIfc()
		{
			IfcParam ifcPar = new IfcParam();
			ifcPar.angle1 = 0;
			ifcPar.angle2 = 360;
			ifcPar.N = 25;
			ifcPar.radius2 = Math.Min(SpectrumHeight, SpectrumWidth) / 2;
			ifcPar.radius1 = 0;
			ifcPar.full = false;
			m_ifc = new Ifc(this, m_selector, ifcPar);
			return m_ifc;
		}
		public Ifc GetIfc()
		{
			return m_ifc;
		}

		public Isc NewIsc()
		{
			IscParam param = new IscParam();
			int r = Math.Min(SpectrumHeight, SpectrumWidth) / 2;
			param.N = 48;
			param.radius2 = r;
			param.radius1 = 10;
			m_isc = new Isc(this, m_selector, param);
			return m_isc;
		}
		public Isc GetIsc()
		{
			return m_isc;
		}

		public void SaveResult()
		{
			string path = "Спектр 2d";
			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
			string measure;
			if (m_plotMode == PlotMode.Source)
			{
				measure = "Восстановленное изображение";
			}
			else if (m_logarithmicScale)
			{
				measure = "Спектр (логарифм)";
			}
			else
			{
				measure = "Спектр (модуль)";
			}
			// There is no file when no bitmap has been calculated yet.
			if (m_hbmp == IntPtr.Zero)
			{
				return;
			}
			System.Drawing.Bitmap bmp = System.Drawing.Image.FromHbitmap(m_hbmp);
			// GDI+ takes the name as it is, so the separator is the system's.
			string fileName = System.IO.Path.Combine(path, measure + " " + System.DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".bmp");
			bmp.Save(fileName, System.Drawing.Imaging.ImageFormat.Bmp);
		}

		public bool CalculateStats
		{
			set
			{
				m_calcStats = value;
				if (value)
				{
					m_stats = new float[StatisticsForm.StatisticsCount];
				}
				else
				{
					m_stats = null;
				}
			}
			get
			{
				return m_calcStats;
			}
		}

		public float[] Statistics
		{
			get
			{
				return m_stats;
			}
		}

		public bool CalculateHistogram
		{
			set
			{
				m_calcHist = value;
				if (value)
				{
					// One histogram bin per 8-bit level.
					m_hist = new int[256];
				}
				else
				{
					m_hist = null;
				}
			}
			get
			{
				return m_calcHist;
			}
		}

		public int[] Histogram
		{
			get
			{
				return m_hist;
			}
		}

		public double Phase(int ix, int iy)
		{
            return CSpectrum2dGetPhase(m_pSpectrum2d, ix, iy);
		}

		/// <summary>
		/// Frequency of spatial harmonic (c)
		/// </summary>
		public PointF Frequency(int ix, int iy)
		{
			float x = ix - SpectrumWidth / 2;
			float y = iy - SpectrumHeight / 2;
			Rectangle r = m_selector.SelectedRectangle;
			float rx = x * r.Width / SpectrumWidth;
			y = y * r.Height / SpectrumHeight;
			return new PointF(rx, y);
		}
		public void StopActivity()
		{
		}

		public enum PlotMode
		{
			None = 0,
			Spectrum,
			Source
		}
	}
}
