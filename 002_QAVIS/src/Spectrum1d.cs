/*
 * Wraps a native one-dimensional spectrum calculator for the segment chosen by a LineSelector, and
 * saves its results to text files. The native object behind m_ptr is created at the selector's
 * length, recreated by Reshape whenever that length changes, and freed by Dispose or the
 * finalizer. Each Calculate reads the selector's vertices and width, fills either the source
 * buffer or the spectrum, extrema and phase buffers, then updates the scaleogram and raises
 * Calculated. Selector drag and reshape events keep the sediment interval (m_sedLeft, m_sedLength)
 * in step with the selector. SaveAnything writes that interval when it is set, and otherwise a
 * section file with a commented header.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.Globalization;
using System.IO;

namespace QAVIS
{
	/// <summary>
	/// Class for encapsulating computations of 1d spectrum
	/// </summary>
	public class Spectrum1d : Generic1d, IDisposable, IModel
    {
        #region Model plugin data
		/// <summary>
		/// Event occurs when new calculation made
		/// </summary>
		public event EventHandler Calculated;
		/// <summary>
		/// Sub-model should invoke this event when started model activity (i.e. recording)
		/// </summary>
		public event EventHandler RecordingStarted;
		/// <summary>
		/// Sub-model should invoke this event when stopped model activity (i.e. recording)
		/// </summary>
		public event EventHandler RecordingStopped;
#endregion Model plugin data

        /// <summary>
        /// The handle returned here is owned by this object and must reach DisposeCSpectrum1d once;
        /// Reshape and Dispose are the only places that release it.
        /// </summary>
        [DllImport("QAVISwin32.dll", EntryPoint = "CreateCSpectrum1d")]
        private static extern IntPtr CreateCSpectrum1d(int length);

        [DllImport("QAVISwin32.dll", EntryPoint = "DisposeCSpectrum1d")]
        private static extern void DisposeCSpectrum1d(IntPtr ptr);

        /// <summary>
        /// The [In, Out] arrays are filled by the native side: output gets the spectrum, maxMin
        /// gets the maximum at index 0 and the minimum at index 1, and phase gets one value per
        /// spectrum bin.
        /// </summary>
        [DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum1dCalculate")]
        private static extern void CSpectrum1dCalculate(IntPtr ptr, int x1, int y1, int x2, int y2, byte width,
            [In, Out] float[] output, [In, Out] float[] maxMin, int intpLeft, int intpRight, int intpN,
            [In, Out] float[] stats, [In, Out] int[] stArray, [In, Out] float[] phase);

        /// <summary>
        /// Fills output with the source values for the same segment and width, together with the
        /// statistics and histogram arrays.
        /// </summary>
        [DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum1dGetSource")]
        private static extern int CSpectrum1dGetSource(IntPtr ptr, int x1, int y1, int x2, int y2, byte width,
            [In, Out] float[] output, [In, Out] float[] stats, [In, Out] int[] stArray);

        /// <summary>
        /// Returns two bitmap handles by value, so PairHBitmap must keep the same sequential field
        /// order as the native struct.
        /// </summary>
        [DllImport("QAVISwin32.dll", EntryPoint = "CSpectrum1dDebugBitmaps")]
        private static extern PairHBitmap CSpectrum1dDebugBitmaps(IntPtr ptr, int x1, int y1, int x2, int y2, byte width);


		/// <summary>
		/// pointer to the sediment color selection
		/// </summary>
		public int m_sedLeft;
		/// <summary>
		/// length of the interval (number of points) of the image
		/// </summary>
		public float m_sedLength;
		/// <summary>
		/// type of color data: <see cref="SourceTypes"/>
		/// </summary>
		public int m_sourceType;

		/// <summary>
		/// last sampling time ( System.Environment.TickCount())
		/// </summary>
		int m_lastSamplingTime;
		/// <summary>
		/// Last sampling time
		/// </summary>
		public int LastSamplingTime
		{
			get { return m_lastSamplingTime; }
		}

		/// <summary>
		/// creates a new Spectrum1d object. Its length is defined by the selector's length property
		/// </summary>
		public Spectrum1d(LineSelector selector)
			: base(selector.Length)
		{
			m_selector = selector;
            System.Windows.Forms.Cursor tmp = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			m_ptr = CreateCSpectrum1d(m_selector.Length);
            System.Windows.Forms.Cursor.Current = tmp;
			// These handlers only move the sediment interval; buffer sizes are corrected later,
			// when Calculate sees a new length.
			selector.SelectorReshape += new EventHandler(selector_SelectorReshape);
			selector.SelectorDrag += new EventHandler(selector_SelectorDrag);
			// These are the baselines the drag and reshape handlers measure from; without them the
			// first event would be measured from zero.
			m_prevLeft = m_selector.SelectedVertex1.X;
			m_prevLength = m_selector.Length;
		}

		/// <summary>
		/// Shifts the sediment start by the drag. While no sediment interval is set (m_sedLength 0
		/// or less), m_sedLeft is left alone, but m_prevLeft is still updated so the next drag
		/// starts from the current position.
		/// </summary>
		private void selector_SelectorDrag(object sender, EventArgs e)
		{
            if (m_sedLength > 0)
            {
                // Selector pixels per sediment point. For example, a 200-pixel selector over 50
                // sediment points gives 4, so a 20-pixel drag moves the start by 5 points. The
                // points are counted on a grid of that step, so drags of fewer pixels add up.
                double resize = m_selector.Length / m_sedLength;
                m_sedLeft += (int)(Math.Floor(m_selector.SelectedVertex1.X / resize) - Math.Floor(m_prevLeft / resize));
            }
			m_prevLeft = m_selector.SelectedVertex1.X;
		}

		/// <summary>
		/// Scales the sediment length in proportion to the selector. For example, 50 points over a
		/// 200-pixel selector become 75 points when it is stretched to 300 pixels.
		/// </summary>
		private void selector_SelectorReshape(object sender, EventArgs e)
		{
            if (m_sedLength > 0)
            {
                m_sedLength = (m_sedLength * m_selector.Length) / m_prevLength;
            }
			m_prevLength = m_selector.Length;
		}

		/// <summary>
		/// SetNewLength runs first so that m_length already holds the new size when the native
		/// object is recreated. For example, a new length of 64 with a smoothing window of 40 caps
		/// the window at 32.
		/// </summary>
		private void Reshape()
		{
			SetNewLength(m_selector.Length);
			DisposeCSpectrum1d(m_ptr);
            System.Windows.Forms.Cursor tmp = System.Windows.Forms.Cursor.Current;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			m_ptr = CreateCSpectrum1d(m_length);
            // The new native object starts without smoothing: the settings are pushed to it, and
            // again after a window is capped at half the new length.
            SetSourceSmoothing();
            SetSpectrumSmoothing();
            if (m_smoothingWindowS > m_length / 2)
            {
                m_smoothingWindowS = m_length / 2;
                SetSourceSmoothing();
            }
            if (m_smoothingWindowF > m_length / 2)
            {
                m_smoothingWindowF = m_length / 2;
                SetSpectrumSmoothing();
            }
            // The decibel mode is pushed again because it was set on the native object that was
            // just disposed.
            if (m_decibels)
            {
                CGeneric1dFunction(m_ptr, SpectrumMode.LogMagnitude);
            }
            System.Windows.Forms.Cursor.Current = tmp;
		}

		/// <summary>
		/// Calculates output
		/// </summary>
		public void Calculate()
		{
			// Reshaping before anything else keeps the native object and the result arrays at the
			// selector's current length for the calls below.
			if (m_length != m_selector.Length)
				Reshape();

			Point p1 = m_selector.SelectedVertex1;
			Point p2 = m_selector.SelectedVertex2;

			// The time is stamped before the native call, in milliseconds from
			// Environment.TickCount.
			m_lastSamplingTime = System.Environment.TickCount;
			// Source mode writes only m_resultS; the spectrum, the extrema, m_maxIndex and m_phase
			// keep their values from the last spectrum run.
			if (m_getSource)
			{
				CSpectrum1dGetSource(m_ptr, p1.X, p1.Y, p2.X, p2.Y, (byte)m_selector.SelectedWidth,
					m_resultS, m_stats, m_hist);
			}
			else
			{
                // The phase buffer is created on the first spectrum run and recreated whenever the
                // spectrum length changes, so the native side always writes into an array of
                // matching size.
                if (m_phase == null || m_phase.Length != m_resultF.Length)
                {
                    m_phase = new float[m_resultF.Length];
                }
				float[] maxmin = new float[2];
				CSpectrum1dCalculate(m_ptr, p1.X, p1.Y, p2.X, p2.Y, (byte)m_selector.SelectedWidth,
					m_resultF, maxmin, m_intpLeft, m_intpRight, m_intpN, 
					m_stats, m_hist, m_phase);
                
				m_max = maxmin[0];
				m_min = maxmin[1];
				// Takes the first index whose value equals m_max exactly; if no element matches,
				// m_maxIndex keeps its previous value.
				for (int i = 0; i < m_resultF.Length; i++)
				{
					if (m_resultF[i] == m_max)
					{
						m_maxIndex = i;
						break;
					}
				}
			}

            

            // The scaleogram is recalculated after this object's buffers are updated, and
            // subscribers are notified last so they see both results.
            if (m_scaleogram != null)
            {
                m_scaleogram.Calculate();
            }
            if (Calculated != null)
            {
                Calculated(this, new EventArgs());
            }
		}
		/// <summary>
		/// Gets phase at the specified position
		/// </summary>
		/// <returns></returns>
		public override double Phase(int index)
		{
            // Returns 0 until the first spectrum run allocates m_phase; an index outside the
            // spectrum length throws IndexOutOfRangeException.
            if (m_phase == null)
            {
                return 0;
            }
			return m_phase[index];
		}

		private float[] m_phase;

        /// <summary>
        /// Last length
        /// </summary>
        int m_prevLength;
        /// <summary>
        /// Last left boundary
        /// </summary>
        int m_prevLeft;


        #region IDisposable Members

        /// <summary>
        /// Invokes Dispose(true)
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The native object is freed on both paths, and m_ptr is zeroed so that a later call or
        /// the finalizer does not free it again; finalization is suppressed only on an explicit
        /// Dispose.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (m_ptr != IntPtr.Zero)
            {
                DisposeCSpectrum1d(m_ptr);
                m_ptr = IntPtr.Zero;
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
        ~Spectrum1d()
        {
            Dispose(false);
        }
        #endregion

		#region Model implementation
        private LineSelector m_selector;
        /// <summary>
        /// Gets selector of the model
        /// See <see cref="IModel.GetSelector"/>
        /// </summary>
        public Selector GetSelector()
        {
            return m_selector;
        }
		/// <summary>
		/// Returning null marks this model as top level.
		/// </summary>
		public IModel GetParentModel()
		{
			return null;
		}
		public void DisposeModel()
		{
			Dispose();
		}

        public bool m_useModel;
        /// <summary>
        /// Saves sediment color array to file
        /// </summary>
        private void SaveSed()
        {
            // The folder is relative to the current working directory.
            string path = "Sediment color";
            if (!System.IO.Directory.Exists(path) )
            {
                System.IO.Directory.CreateDirectory(path);
            }
            string measurement;
            if (m_sourceType == SourceTypes.Intensity)
            {
                measurement = "intensity";
            }
            else if (m_sourceType == SourceTypes.Red)
            {
                measurement = "red";
            }
            else if (m_sourceType == SourceTypes.Green)
            {
                measurement = "green";
            }
            else
            {
                measurement = "blue";
            }
            // The range uses the float length, so a start of 10 with 50 points names the file
            // "10-59".
            string fileBase = path + "\\sediment " + measurement + " " + m_sedLeft
                + "-" + (m_sedLeft + m_sedLength - 1).ToString();
            string fileName = fileBase + ".txt";
            // Suffixes are added until a free name is found: if the base name and _1 both exist,
            // the file becomes _2.
            for (int i = 1; System.IO.File.Exists(fileName); i++)
            {
                fileName = fileBase + "_" + i.ToString() + ".txt";
            }
            System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, false, Encoding.Default);
            // A decimal point is forced so that the numbers do not follow the regional format.
            NumberFormatInfo numberFormat = new NumberFormatInfo();
            numberFormat.NumberDecimalSeparator = ".";
            sw.WriteLine("# Øèðèíà ñå÷åíèÿ = " + m_selector.SelectedWidth);
            sw.WriteLine("2");
            sw.WriteLine(m_sedLength);
            sw.WriteLine("# Sampling frequency (1/cm)");
            sw.WriteLine((1).ToString(numberFormat));

            string date = System.DateTime.Now.ToString("dd-MM-yyyy");
            sw.WriteLine(date);
            string time = System.DateTime.Now.ToString("HH:mm:ss");
            sw.WriteLine(time);
            sw.WriteLine("Depth" + "; " + measurement);

            // Each sediment point is the mean of the source samples in [i*resize, (i+1)*resize).
            // For example, 200 samples over 50 points gives resize 4, so point 0 averages samples
            // 0 to 3. With resize below 1 some ranges are empty and the value becomes 0/0, which
            // is NaN.
            double resize = (double)m_resultS.Length / m_sedLength;
            for (int i = 0; i < m_sedLength; i++)
            {
                int ind1 = (int)(i * resize), ind2 = (int)((i + 1) * resize);
                float value = 0;
                for (int j = ind1; j < ind2; j++)
                {
                    value += m_resultS[j];
                }
                value /= ind2 - ind1;
                int depth = m_sedLeft + i;
                sw.WriteLine(depth.ToString() + " " + value.ToString(numberFormat));
            }

            sw.Close();
            sw.Dispose();
        }

		/// <summary>
		/// A set sediment interval takes precedence over the section format. Otherwise res, and rec
		/// when reconstruction is on, must hold at least m_resultS.Length values, because the loops
		/// below index both up to that count.
		/// </summary>
		protected override void SaveAnything(float[] res, float[] rec, bool bCorr)
		{
            if (m_sedLength > 0)
            {
                SaveSed();
                return;
            }

			string path = "Сечение";
			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
			string measurement;
			if (bCorr)
				measurement = "Корреляция сечения";
			else if (m_getSource)
				measurement = "Сечение";
			else
				measurement = "Спектр сечения";

			// The name has one-second resolution, and the writer does not append, so two saves in
			// the same second produce one file holding the later data.
			string fileName = path + "\\" + measurement + " "
				+ System.DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt";

			System.IO.StreamWriter sw = new System.IO.StreamWriter(fileName, false, Encoding.Default);
			NumberFormatInfo numberFormat = new NumberFormatInfo();
			numberFormat.NumberDecimalSeparator = ".";
            // Lengths and widths are converted from pixels with this multiplier and then suffixed
            // with the units string.
            double pixelLength = AppSettings.PixelLength;
            string pixelUnits = AppSettings.PixelUnits;

			sw.WriteLine("# " + measurement);
            sw.WriteLine("# Длина сечения = " + (Length * pixelLength).ToString(numberFormat) + pixelUnits);
			sw.WriteLine("# Наклон сечения = " + m_selector.Angle.ToString() + " градусов");
            sw.WriteLine("# Ширина сечения = " + (m_selector.SelectedWidth * pixelLength).ToString(numberFormat) + pixelUnits);
			// Reconstruction requires both an existing scaleogram and reconstruction enabled on
			// it; it adds the filter-scale line and the second data column.
			bool recon = m_scaleogram != null && m_scaleogram.ReconstructionEnabled;
            
			if (recon)
			{
                float minScale = m_scaleogram.YToScale(m_scaleogram.m_recY1);
                float maxScale = m_scaleogram.YToScale(m_scaleogram.m_recY2);
				string s = "# Масштабы фильтрации = ("
                    + Math.Round(minScale, 2).ToString(numberFormat) + " - "
                    + Math.Round(maxScale, 2).ToString(numberFormat) + ")п";
                // The scales are repeated in physical units only when the pixel scale differs from
                // one pixel per unit.
                if (pixelLength != 1.0 && pixelUnits != "п")
                {
                    s = s + ", (" + Math.Round(minScale * pixelLength, 2).ToString(numberFormat)
                        + " - " + Math.Round(maxScale * pixelLength, 2).ToString(numberFormat)
                        + ")" + pixelUnits;
                }
                sw.WriteLine(s);
			}
            // The scale line is written whenever either the length or the units differ from their
            // pixel defaults.
            if (pixelUnits != "п" || pixelLength != 1.0)
            {
                sw.WriteLine("# масштаб 1п = " + pixelLength.ToString(numberFormat) + pixelUnits);
            }
			sw.WriteLine("# Количество каналов");
			sw.WriteLine(recon ? 2 : 1);
			sw.WriteLine("# Количество точек");
			sw.WriteLine(m_resultS.Length.ToString());
            sw.WriteLine("# Частота дискретизации (1/" + pixelUnits + ")");
			// The sampling frequency is the inverse of the pixel length; for example, 0.5 units
			// per pixel gives 2.
			sw.WriteLine(Math.Round(1.0 / pixelLength, 2).ToString(numberFormat));

			string date = System.DateTime.Now.ToString("dd-MM-yyyy");
			sw.WriteLine("# Дата начала записи (" + date + ")");
			sw.WriteLine(date);
			string time = System.DateTime.Now.ToString("HH:mm:ss");
			sw.WriteLine("# Время начала записи (" + time + ")");
			sw.WriteLine(time);
			sw.WriteLine("# Названия каналов");
            // The branches are checked in order (reconstruction with correlation, reconstruction,
            // correlation, source, spectrum), so the first match names the channels.
            if (recon && bCorr)
            {
                sw.WriteLine("Корреляция исходного сигнала; Корреляция восстановленного сигнала");
            }
            else if (recon)
            {
                sw.WriteLine("Исходный сигнал; Восстановленный сигнал");
            }
            else if (bCorr)
            {
                sw.WriteLine("Корреляция");
            }
            else if (m_getSource)
            {
                sw.WriteLine("Исходный сигнал");
            }
            else
            {
                sw.WriteLine("Значение спектра");
            }
			sw.WriteLine("# Значения отсчётов сигнала");
            // One row is written per sample, with values rounded to two decimals and separated by
            // a space when there are two channels.
            if (recon)
            {
                for (int i = 0; i < m_resultS.Length; i++)
                {
                    sw.WriteLine(Math.Round(res[i], 2).ToString(numberFormat) + " "
                        + Math.Round(rec[i], 2).ToString(numberFormat));
                }
            }
            else
            {
                for (int i = 0; i < m_resultS.Length; i++)
                {
                    sw.WriteLine(Math.Round(res[i], 2).ToString(numberFormat));
                }
            }

			sw.Close();
			sw.Dispose();
		}

		public void StopActivity()
		{
		}

		#endregion

        [StructLayout(LayoutKind.Sequential)]
        private struct PairHBitmap
        {
            public IntPtr source;
            public IntPtr used;
        }

        /// <summary>
        /// Saves the source and used debug images as BMP files in a Debug folder, named with an
        /// HHmmss suffix; it returns without writing anything if either handle is zero.
        /// </summary>
        public void SaveDebugImages()
        {
            Point p1 = m_selector.SelectedVertex1;
            Point p2 = m_selector.SelectedVertex2;

            PairHBitmap hbFinal = CSpectrum1dDebugBitmaps(m_ptr, p1.X, p1.Y, p2.X, p2.Y, (byte)m_selector.SelectedWidth);
            if (hbFinal.source == IntPtr.Zero || hbFinal.used == IntPtr.Zero)
            {
                return;
            }
            string path = "Debug" + System.IO.Path.DirectorySeparatorChar;
            string name = System.DateTime.Now.ToString("HHmmss") + ".bmp";
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            // Each handle is converted to a GDI+ Bitmap, saved, and then disposed before the next
            // one is converted.
            System.Drawing.Bitmap src = System.Drawing.Image.FromHbitmap(hbFinal.source);
            src.Save(path + "source" + name, System.Drawing.Imaging.ImageFormat.Bmp);
            src.Dispose();

            System.Drawing.Bitmap used = System.Drawing.Image.FromHbitmap(hbFinal.used);
            used.Save(path + "used" + name, System.Drawing.Imaging.ImageFormat.Bmp);
            used.Dispose();
        }


        /// <summary>
        /// Returns only the used handle from the pair, computed for the current selector geometry.
        /// </summary>
        public IntPtr GetDebugImage()
        {
            Point p1 = m_selector.SelectedVertex1;
            Point p2 = m_selector.SelectedVertex2;
            return CSpectrum1dDebugBitmaps(m_ptr, p1.X, p1.Y, p2.X, p2.Y, (byte)m_selector.SelectedWidth).used;
        }
	}
}
