/*
 * Draws rubber-band shapes on a GDI+ Graphics by borrowing its device context and drawing with raw
 * GDI in XOR raster mode, so drawing the same shape twice with the same pen restores the pixels
 * underneath. Calls must run Begin, then optional SetClipRect and SelectPen, then the draw
 * methods, then End. End restores the saved raster mode, pen and brush, releases the HDC and
 * deletes the pen and region created meanwhile.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace QAVIS
{
    class XORPlotter
    {
        [DllImport("gdi32.dll", EntryPoint = "SetROP2")]
        protected static extern int SetROP2
            (IntPtr hdc, int fnDrawMode);

        [DllImport("gdi32.dll", EntryPoint = "CreatePen")]
        private static extern IntPtr CreatePen(int enPenStyle, int nWidth,
                                                int crColor);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        private static extern bool DeleteObject
                    (IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "SelectObject", CharSet = CharSet.Auto, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern IntPtr SelectObject(
                    IntPtr hdc, IntPtr hObject);

        [DllImport("gdi32.dll", EntryPoint = "LineTo")]
        protected static extern bool LineTo(
                    IntPtr hdc, int nXEnd, int nYEnd);

        [DllImport("gdi32.dll", EntryPoint = "MoveToEx")]
        protected static extern bool MoveToEx
                (IntPtr hdc, int x, int y, IntPtr lpPoint);

        [DllImport("gdi32.dll", EntryPoint = "Ellipse")]
        protected static extern bool Ellipse(IntPtr hdc,
            int nLeftRect, 
			int nTopRect, 
			int nRightRect,
            int nBottomRect);

        [DllImport("gdi32.dll", EntryPoint = "GetStockObject")]
        protected static extern IntPtr GetStockObject(int fnObject);

        [DllImport("gdi32.dll", EntryPoint = "CreateRectRgn")]
        protected static extern IntPtr CreateRectRgn(
            int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

        [DllImport("gdi32.dll", EntryPoint = "SelectClipRgn")]
        protected static extern int SelectClipRgn(
            IntPtr hdc, IntPtr hrgn);

        private const int R2_XORPEN = 7;
        private const int R2_NOT = 6;
        private const int R2_COPYPEN = 13;

        private const int HOLLOW_BRUSH = 5;
        private const int PS_SOLID = 0;

        private Graphics m_g;		
        IntPtr m_hdc;		
        /// <summary>
        /// Pen that was selected in the DC before the first SelectPen, kept so End can put it back.
        /// </summary>
        IntPtr m_hpen;	
        IntPtr m_hnewPen;	
        /// <summary>
        /// Brush that was selected before Begin, restored by End.
        /// </summary>
        IntPtr m_hbrush;	
        IntPtr m_hrgn;	

        public XORPlotter(Graphics g)
        {
            m_g = g;
        }

        public void Begin()
        {		
            m_hdc = m_g.GetHdc();

            SetROP2(m_hdc, R2_XORPEN);	
            // The hollow stock brush makes Ellipse draw outlines only, so XOR touches just the
            // border.
            m_hbrush = SelectObject(m_hdc, GetStockObject(HOLLOW_BRUSH));		
        }

        public void SetClipRect(Rectangle rect)
        {		
            // Coordinates are device pixels of the borrowed HDC. End deletes this region handle.
            m_hrgn = CreateRectRgn(rect.Left, rect.Top, rect.Right, rect.Bottom);		
            SelectClipRgn(m_hdc, m_hrgn);		
        }

        public void End()
        {		
            SetROP2(m_hdc, R2_COPYPEN);		
            // Putting the original pen back first means the created pen is no longer selected when
            // End deletes it.
            SelectObject(m_hdc, m_hpen);		
            SelectObject(m_hdc, m_hbrush);		
            m_g.ReleaseHdc();		
            m_hdc = IntPtr.Zero;		
            DeleteObject(m_hnewPen);		
            m_hnewPen = IntPtr.Zero;
            if(m_hrgn != IntPtr.Zero) 
                DeleteObject(m_hrgn);		
            m_hrgn = IntPtr.Zero;
        }

        public void SelectPen(Color c)
        {	
            // GDI colour layout is 0x00BBGGRR, and alpha is dropped. For example, pure red
            // (255,0,0) becomes 0x0000FF.
            int iCol = ((int)c.R | (int)c.G << 8 | (int)c.B << 16);
		
            // Only the first call stores the DC's original pen in m_hpen. Later calls replace the
            // created pen without overwriting that saved original.
            if(m_hnewPen != IntPtr.Zero)
            {			
                DeleteObject(m_hnewPen);			
                m_hnewPen = CreatePen(PS_SOLID, 1, iCol);			
                SelectObject(m_hdc, m_hnewPen);		
            }		
            else		
            {			
                m_hnewPen = CreatePen(PS_SOLID, 1, iCol);			
                m_hpen = SelectObject(m_hdc, m_hnewPen);		
            }			
        }

	
        public void DrawRectangle(Rectangle rect)
        {		
            // LineTo leaves out its end pixel, so each corner is drawn exactly once and the closed
            // outline erases cleanly on a second XOR pass.
            MoveToEx(m_hdc, rect.Left, rect.Top, IntPtr.Zero );		
            LineTo( m_hdc, rect.Right, rect.Top);		
            LineTo( m_hdc, rect.Right, rect.Bottom);		
            LineTo( m_hdc, rect.Left, rect.Bottom);		
            LineTo( m_hdc, rect.Left, rect.Top);		
        }

        public void DrawLine(int x1, int y1, int x2, int y2)
        {		
            MoveToEx(m_hdc, x1, y1, IntPtr.Zero );		
            // The pixel at (x2, y2) is not drawn.
            LineTo( m_hdc, x2, y2);		
        }

        public void DrawEllipse(Rectangle rect)
        {		
            Ellipse (m_hdc, rect.Left, rect.Top, rect.Right, rect.Bottom);		
        }

    }
}
