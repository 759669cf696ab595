using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace EvneNo
{
	//Honestly couldn't find any other way to prevent the Tooltip from stealing focus so
	//the user could still use the arrow keys to zoom in and out.

	//Came across this answer, tried it and it worked like a charm
	//https://stackoverflow.com/questions/11814262/how-to-set-form-click-ability-without-activate-it-in-windows-form-application
	public partial class PopupForm : Form
	{
		private string m_text;
		private Graphics m_memoryGraphics;
		private Bitmap m_memoryBitmap;

		/// <summary>
		/// SetWindowPos and ShowWindow act on the native handle directly, so the window can be
		/// shown and raised without Windows Forms activating it.
		/// </summary>
		[DllImport("user32.dll")]
		protected static extern bool
			SetWindowPos(IntPtr hwnd, Int32 hWndInsertAfter,
						 Int32 x, Int32 y, Int32 cx, Int32 cy, uint flags);
		[DllImport("user32.dll")]
		protected static extern bool ShowWindow(IntPtr hwnd, Int32 nCmdShow);

		public PopupForm()
		{
			m_text = "";
			InitializeComponent();

			// Topmost is set per call in ShowOnTopWithoutActivation instead, together with the
			// no-activate flag.
			TopMost = false;
			InitBuffer();
		}

		//Update the window size only if the padded text size differs from the current size.
		//Else, unnecessary updates will cause flickering whenever the cursor is moved.
		public void SetSize(string text)
		{
			Size s = TextRenderer.MeasureText(text, Font);

			//and some additional padding
			s.Width = ((s.Width / 10) + 1) * 10;
			s.Height = ((s.Height / 10) + 1) * 10;

			//check, whether the new size differs from the old size
			if (s != Size)
			{
				Width = s.Width;
				Height = s.Height;

				InitBuffer();
			}
		}

		public void DrawText(string text)
		{
			m_text = text;

			Size s = TextRenderer.MeasureText(text, Font);

			// The buffer only grows here; a shorter text keeps the larger window, so moving the
			// cursor does not trigger a reallocation each time.
			bool draw = false;

			//only resize if additional space is required
			if (s.Width > m_memoryBitmap.Width)
			{
				// Rounds up to the next multiple of ten, always adding at least ten pixels: a 37
				// pixel width becomes 40, and exactly 40 becomes 50.
				Width = ((s.Width / 10) + 1) * 10;
				draw = true;
			}

			//only resize if additional space is required
			if (s.Height > m_memoryBitmap.Height)
			{
				Height = ((s.Height / 10) + 1) * 10;
				draw = true;
			}

			//reallocate memory layers only if new memory is needed
			if (draw)
			{
				InitBuffer();
			}

			// Draws immediately rather than waiting for a Paint message, so the new text appears
			// while the window stays inactive.
			Graphics g = CreateGraphics();

			Redraw(g);

			g.Dispose();
		}

		private void InitBuffer()
		{
			if (m_memoryGraphics != null)
			{
				m_memoryGraphics.Dispose();
			}
			if (m_memoryBitmap != null)
			{
				m_memoryBitmap.Dispose();
			}

			// The buffer matches the window size, so it must be rebuilt after every resize or the
			// border and fill would not cover the window.
			m_memoryBitmap = new Bitmap(Width, Height);
			m_memoryGraphics = Graphics.FromImage(m_memoryBitmap);
		}

		private void Redraw(Graphics g)
		{
			//Clear buffer
			m_memoryGraphics.FillRectangle(Brushes.White, 0, 0, m_memoryBitmap.Width, m_memoryBitmap.Height);
			//draw black border
			m_memoryGraphics.DrawRectangle(Pens.Black, 0, 0, m_memoryBitmap.Width - 1, m_memoryBitmap.Height - 1);

			//Draw text
			PointF location = new PointF(2, 2);
			m_memoryGraphics.DrawString(m_text, Font, Brushes.Black, location);

			//Draw image to screen
			g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
		}

		private void PopupForm_Paint(object sender, PaintEventArgs e)
		{
			Redraw(e.Graphics);
		}

		public void ShowOnTopWithoutActivation(Point l)
		{
			//don't steal focus, don't move
			ShowWindow(Handle, 4);


			//Pixel offset otherwise the tooltip sits right below the cursor,
			//which makes it flicker whenever the displayed tooltip is hidden
			//by moving the cursor over it.
			l.Y += Cursor.Size.Height / 2;

			//always on top without resizing
			SetWindowPos(Handle, -1, l.X, l.Y, Width, Height, 0x0050);
		}

		public void Hide()
		{
			ShowWindow(Handle, 0/*hide*/);
		}

		private void PopupForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// The buffer is created in the constructor, so both fields are non-null here.
			m_memoryGraphics.Dispose();
			m_memoryBitmap.Dispose();
		}
	}
}
