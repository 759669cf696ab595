/*
 * Captures a magnified bitmap of the screen around the mouse cursor through a native call and
 * keeps a single GDI bitmap handle, deleting the old one before each new capture and on disposal.
 * Calculate samples the cursor position and tick count, then raises Calculated so listeners can
 * read Bitmap, CursorPosition and LastSamplingTime. Increase and Decrease step the zoom ratio
 * within 1 to 100.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QAVIS
{
	public class Magnifier : IDisposable, IModel
	{

		[DllImport("QAVISwin32.dll")]
		static extern IntPtr Magnify(int x, int y, int ratio);

		[DllImport("gdi32.dll")]
		static extern IntPtr DeleteObject(IntPtr hObj);

		private IntPtr m_hbmp;
		private int m_ratio;
		private const int m_side = 101;
		private Point m_cursorPosition;
		private int m_lastSamplingTime;

		public event EventHandler Calculated;
        public event EventHandler RecordingStarted;
        public event EventHandler RecordingStopped;

        public Magnifier()
		{
			m_ratio = 5;
		}

		public void Calculate()
		{
			// Deleting before replacing keeps only one bitmap alive, so a handle read earlier from
			// Bitmap is invalid after this call.
			if(m_hbmp != IntPtr.Zero)
				DeleteObject(m_hbmp);
			
			m_cursorPosition = Cursor.Position;
			m_lastSamplingTime = Environment.TickCount;
			m_hbmp = Magnify(m_cursorPosition.X, m_cursorPosition.Y, m_ratio);
			if(Calculated != null)
				Calculated(this, new EventArgs());
		}

		public IntPtr Bitmap {get {return m_hbmp;} }
		/// <summary>
		/// Reported as one less than m_side, so 100 by 100.
		/// </summary>
		public Size BitmapSize {get {return new Size(m_side-1, m_side-1);} }

		public Point CursorPosition {get {return m_cursorPosition;} }

		public void Increase()
		{
			// At 100, Increase yields 101, which is clamped back to 100.
			m_ratio++;
			if(m_ratio > 100)
				m_ratio = 100;
		}

		public void Decrease()
		{
			m_ratio--;
			if(m_ratio < 1)
				m_ratio = 1;
		}

		public int LastSamplingTime
		{
			get {return m_lastSamplingTime;}
		}

		public Selector GetSelector()
		{
			return null;
		}

		public IModel GetParentModel()
		{
			return null;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool bDisposing)
		{
			if(m_hbmp != IntPtr.Zero)
				DeleteObject(m_hbmp);
			
			// The finalizer passes false, so finalization is suppressed only on explicit disposal.
			if(bDisposing)
				GC.SuppressFinalize(this);
		}

		~Magnifier()
		{
			Dispose(false);
		}

		#region IModel Members

        public void DisposeModel()
        {
            Dispose();
        }

        /// <summary>
        /// Fixed at 1.0, and assignments are ignored.
        /// </summary>
        public double PixelLength
        {
            get
            {
                return 1.0;
            }
            set
            {
            }
        }

        public string PixelUnits
        {
            get
            {
                return "п.";
            }
            set
            {
            }
        }
		#endregion

		#region IModel Members


		public void StopActivity()
		{
		}

		#endregion
	}
}
