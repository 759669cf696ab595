/*
 * Draws a colour-bar legend into an off-screen bitmap: the right third of the control holds a
 * vertical strip of palette colours fetched from the native library, and the left two thirds hold
 * a value axis. The PaletteId setter and SetScale each redraw only their own region into the
 * bitmap and copy that region straight to the screen, while Paint copies the whole bitmap. Resize
 * replaces the bitmap and redraws both regions, because the new buffer starts blank. The
 * constructor builds the buffer before InitializeComponent, so the first bitmap has the control's
 * size at that moment.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvneNo
{
    public partial class ColorLegend : UserControl
    {
        /// <summary>
        /// Fills the caller's 256-entry array with the colours of palette `id`; the In/Out
        /// marshalling copies the native writes back into the managed array.
        /// </summary>
        [DllImport("EvneNoLib.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void GetPalette(int id, [In][Out] RGBQUAD[] buffer);

        int m_paletteId;
        float m_maxValue;
        float m_minValue;
        bool m_log;

        Bitmap m_legendBitmap;
        Graphics m_legendGraphics;

        RGBQUAD[] m_paletteRGB;

        public ColorLegend()
        {
            // -1 means no palette is chosen yet; DrawPalette returns early on it, so the strip
            // stays blank until another id is set.
            m_paletteId = -1;
            m_paletteRGB = new RGBQUAD[256];
            InitBuffer();
            InitializeComponent();
        }

        public int PaletteId
        {
            get { return m_paletteId; }
            set
            {
                // Setting the same id again skips both the native call and the redraw.
                if (m_paletteId != value)
                {
                    m_paletteId = value;
                    GetPalette(m_paletteId, m_paletteRGB);
                    DrawPalette();
                }
            }
        }

        public float MaxValue { get { return m_maxValue; } }
        public float MinValue { get { return m_minValue; } }

        /// <summary>
        /// There is no check on the pair; DrawScale draws the axis only when max exceeds min, so an
        /// equal or inverted pair leaves the axis region plain white.
        /// </summary>
        public void SetScale(float max, float min, bool log = false)
        {
            m_maxValue = max;
            m_minValue = min;
            m_log = log;
            DrawScale();
        }

        /// <summary>
        /// The old bitmap and its Graphics are disposed before being replaced. A zero width or
        /// height would make the Bitmap constructor throw, which is why Resize returns early on an
        /// empty size.
        /// </summary>
        void InitBuffer()
        {
            if (m_legendBitmap != null)
                m_legendBitmap.Dispose();

            if (m_legendGraphics != null)
                m_legendGraphics.Dispose();

            m_legendBitmap = new Bitmap(this.Width, this.Height);
            m_legendGraphics = Graphics.FromImage(m_legendBitmap);
        }

        /// <summary>
        /// Half the height of a line of text in the control font. The palette strip and the axis
        /// both start and end this far from the top and bottom edges, so they line up.
        /// </summary>
        int Margin(Graphics g)
        {
            return (int)(g.MeasureString("123", this.Font).Height / 2);
        }

        void DrawPalette()
        {
            if (m_paletteId == -1)
                return;

            Graphics graph = this.CreateGraphics();
            int margin = Margin(graph);
            int length = this.Height - 2 * margin;

            // Splits the control at two thirds of its width; for example, a width of 90 gives an
            // axis area of 60 px and a strip of 30 px.
            int bound = (int)(this.Width / 3.0 * 2.0);

            int w = this.Width - bound;
                
            for (int i = 0; i < length; i++)
            {
                // Maps row i of `length` rows onto a palette index from 0 to 255. With length 512,
                // rows 0 and 1 both use index 0 and row 511 uses 255; because i < length, the
                // index never reaches 256. Row 0 is drawn at Height - margin, so low palette
                // entries sit at the bottom.
                int x = i * 256 / length;
                Pen p = new Pen(Color.FromArgb(m_paletteRGB[x].rgbRed, m_paletteRGB[x].rgbGreen, m_paletteRGB[x].rgbBlue));
                m_legendGraphics.DrawLine(p, bound, this.Height - i - margin, this.Right, this.Height - i - margin);
                p.Dispose();
            }

            // Copies only the strip region from the buffer to the screen, leaving the axis area as
            // it is.
            graph.DrawImage(m_legendBitmap, bound, 0, new Rectangle(bound, 0, w, this.Height), GraphicsUnit.Pixel);
            graph.Dispose();
        }

        void DrawScale()
        {
            Graphics graph = this.CreateGraphics();

            int bound = (int)(this.Width / 3.0 * 2.0);
            Rectangle r = new Rectangle(0, 0, bound, this.Height);

            // Clears the axis area first, so an old axis does not show through when the new scale
            // is narrower or invalid.
            m_legendGraphics.FillRectangle(Brushes.White, r);
            if (m_maxValue > m_minValue)
            {
                NeatScale ns;
                if (m_log)
                {
                    // The log flag swaps the linear NeatScale for NeatLogScale(10); both are
                    // created over the same min..max range.
                    ns = new NeatLogScale(10);
                }
                else
                    ns = new NeatScale();

                ns.Create(m_minValue, m_maxValue, false);
                Font font = this.Font;
                int margin = Margin(graph);
                // The axis runs from margin + 1 down to Height - margin, matching the rows that
                // DrawPalette fills.
                Axis.DrawOY(m_legendGraphics, margin + 1, this.Height - margin, bound, ns, 3, font, Color.Black, "");
            }

            graph.DrawImage(m_legendBitmap, 0, 0, r, GraphicsUnit.Pixel);
            graph.Dispose();
        }

        private void ColorLegend_Resize(object sender, EventArgs e)
        {
            // A minimized parent leaves the legend no area, and a bitmap cannot have one; the old
            // buffer is kept until it is restored.
            if (Width == 0 || Height == 0)
                return;
            // The new bitmap is blank, so both the strip and the axis must be drawn again, in
            // either order.
            InitBuffer();
            DrawPalette();
            DrawScale();
        }

        private void ColorLegend_Paint(object sender, PaintEventArgs e)
        {
            // Paint does no drawing of its own; it shows whatever the palette and scale methods
            // last wrote to the buffer.
            e.Graphics.DrawImage(m_legendBitmap, new Point(0, 0));
        }

        private void ColorLegend_FontChanged(object sender, EventArgs e)
        {

        }
    }
}
