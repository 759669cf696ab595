/*
 * Shows one channel of a recorded signal as a min/max trace with its name beneath it, and lets the
 * user mark a span of it with two red lines. SetChannel binds a Channel and fills a ChannelBuffer
 * through DataFile.GetPoints with one column per plot pixel. The trace and name are drawn into an
 * off-screen bitmap; painting copies that bitmap to the screen and adds the selection lines on
 * top. Mouse drags, arrow keys and the + - * keys move the pixel selection m_s1..m_s2, and
 * SetRange turns it into sample indices for the channel list, whose RangeChanged event places the
 * lines again. The context menu raises Command for analysis views of this channel, alone or paired
 * with another, and asks the parent form to hide or show channels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace EvneNo
{
    public class ChannelControl : UserControl
    {
        // Контроллер канала
        private const int MARGIN = 3;   // отступ в пикселах
        /// <summary>
        /// Height in pixels of the band under the plot where DrawText writes the channel name.
        /// </summary>
        private const int TEXT_HEIGHT = 15;

        /// <summary>
        /// Off-screen copy of the trace and name only; it never holds the selection lines, so a
        /// line is erased by copying its pixel column back from here.
        /// </summary>
        private Bitmap m_memoryBitmap;
        /// <summary>
        /// Graphics that draws into m_memoryBitmap; InitBuffer replaces both of them together.
        /// </summary>
        private Graphics m_memoryGraphics;
        /// <summary>
        /// Form that holds all channel controls; used to list the other channels and to hide or
        /// show channels by id.
        /// </summary>
        private ChannelsForm m_parent;

        /// <summary>
        /// Raised by the context-menu handlers with the channel id, an optional partner channel id
        /// and the kind of view to open; each handler returns early when nobody subscribes.
        /// </summary>
        public event CommandEventHandler Command;
        /// <summary>
        /// Null until SetChannel is called.
        /// </summary>
        public Channel ThisChannel
        { 
            get
            {
                return m_channel;
            }
        }

        /// <summary>
        /// Starts with no selection and no opened view; the drawing buffer comes later from Resize,
        /// and the channel from SetChannel.
        /// </summary>
        public ChannelControl(ChannelsForm parent)
        {
            // Конструктор
            m_parent = parent;
            this.InitializeComponent();
            m_noSelection = true;
            m_Opened = false;
        }

        /// <summary>
        /// Finalizer that releases the drawing buffer made by InitBuffer.
        /// </summary>
        ~ChannelControl()
        {
            // Деструктор
            m_memoryGraphics.Dispose();
            m_memoryBitmap.Dispose();
        }

        /// <summary>
        /// Same width as PlotRectangle, which is the number of trace columns.
        /// </summary>
        public int GetChannelWidth()
        {
            return ClientRectangle.Width - 2*MARGIN;
        }


        /// <summary>
        /// Client area less MARGIN on the left, top and right, and less MARGIN plus TEXT_HEIGHT at
        /// the bottom. With the designer size of 150 by 82 this gives X 3, Y 3, width 144 and
        /// height 64.
        /// </summary>
        private Rectangle PlotRectangle
        {
            get
            {
                Rectangle rect;

                rect = this.ClientRectangle;
                rect.X += MARGIN;
                rect.Y += MARGIN;
                rect.Height -= (MARGIN + TEXT_HEIGHT);
                rect.Width -= 2*MARGIN;

                return rect;
            } 
        }

        /// <summary>
        /// Band TEXT_HEIGHT pixels high, one pixel below the plot, at the same left margin and
        /// width; in the 150 by 82 case it starts at Y 68.
        /// </summary>
        private RectangleF TextRectangle
        {
            get
            {
                Rectangle rect = this.PlotRectangle;
                RectangleF textRectangle = new RectangleF(MARGIN, rect.Bottom + 1, rect.Width, TEXT_HEIGHT);
                return textRectangle;
            }
        }

        /// <summary>
        /// Disposes the old bitmap and Graphics and makes new ones the size of the whole control,
        /// so the plot and the text band both fit.
        /// </summary>
        private void InitBuffer()
        {
            if (m_memoryBitmap != null)
                m_memoryBitmap.Dispose();
            if (m_memoryGraphics != null)
                m_memoryGraphics.Dispose();

            this.m_memoryBitmap = new Bitmap(Width, Height);
            this.m_memoryGraphics = Graphics.FromImage(m_memoryBitmap);
        }

        /// <summary>
        /// Runs on each resize, so the buffer always matches the control size; its content is blank
        /// until DrawChannel runs again.
        /// </summary>
        private void ChannelControl_Resize(object sender, EventArgs e)
        {
            this.InitBuffer();
        }

        /// <summary>
        /// Paints by copying the buffer and overlaying the selection, the same steps as Redraw, on
        /// a Graphics from CreateGraphics rather than the one in the event arguments.
        /// </summary>
        private void ChannelControl_Paint(object sender, PaintEventArgs e)
        {
            Graphics g;

            if (!this.Visible) 
                return;
            g = CreateGraphics();
            g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
            DrawSelection(g);
            g.Dispose();
        }

        /// <summary>
        /// Shows the buffer again with the current selection without recomputing the trace; used
        /// after selection changes and name changes.
        /// </summary>
        private void Redraw()
        {
            // Перерисовать канал
            Graphics g;

            if (!this.Visible) 
                return;
            g = CreateGraphics();
            g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
            DrawSelection(g);
            g.Dispose();
         }

        /// <summary>
        /// Слотуем буфер
        /// </summary>
        private void UpdateChannel()
        {
            // The total sample count comes from the shared file header, not from the channel.
            int npoints;	// Полное число отсчетов
            Rectangle rect;
            float[] vmax, vmin;

            npoints = ChannelList.m_header.npoints;
            rect = this.PlotRectangle;
            // Sizes the view for one column per plot pixel across all samples before the arrays
            // are read below.
            m_view.Init(rect.Width, npoints);
            
            // With a single value array, max and min both point at it and each column is one
            // value; otherwise separate max and min arrays are filled.
            if (m_view.m_v != null)
                vmax = vmin = m_view.m_v;
            else
            {
                vmax = m_view.m_vmax;
                vmin = m_view.m_vmin;
            }
            // Reads samples 0 to npoints - 1 of this channel, compressed into rect.Width columns,
            // into the arrays chosen above.
            DataFile.GetPoints(m_channel.id, 0, npoints - 1, rect.Width, vmax, vmin, -1);
        }

        /// <summary>
        /// Перерисовать его
        /// </summary>
        private void DrawChannel()
        {
            Rectangle rect;
            float min, max; // Минимальное и максимальное значение

            rect = this.PlotRectangle;
            // The vertical scale starts from the view's own Max and Min and is widened by the
            // column values below.
            max = m_view.Max;
            min = m_view.Min;
            float[] vmax, vmin;

            if (m_view.m_v != null)
                vmax = vmin = m_view.m_v;
            else
            {
                vmax = m_view.m_vmax;
                vmin = m_view.m_vmin;
            }

            // Only columns 1 to Width - 2 widen the range; the first and last columns are not
            // looked at here.
            for (int i = 1; i < rect.Width - 1; i++)
            {
                // Пройдем по всем точкам
                if (vmax[i] > max)
                    max = vmax[i];
                if (vmin[i] < min)
                    min = vmin[i];
            }

            // Нарисуем рамку
            m_memoryGraphics.FillRectangle(Brushes.White, rect);
            // The frame is drawn in white, the same colour as the fill, so no border shows.
            m_memoryGraphics.DrawRectangle(Pens.White, rect);

            // A flat or non-finite range cannot be scaled, so the else branch draws a single
            // middle line instead.
            if ((max > min) && !float.IsInfinity(max) && !float.IsInfinity(min))
            {
                float perpixel;		// коэффициент пересчета в пиксели
                int pixtop, pixbottom, px;
                int npixtop, npixbottom, npx;

                // Example: plot height 64 and range -1..1 give 32 pixels per unit, so a value of 0
                // lands 32 pixels above rect.Bottom and 1 lands on rect.Top.
                perpixel = rect.Height / (max - min);	// (амплитуда в пикселах)/(амплитуда в ед.изм)
                px = rect.Left;
                // Y grows downward, so the maximum gives the upper pixel, kept in pixbottom, and
                // the minimum the lower one, in pixtop. Both start from column 0, so the first
                // join in the loop is to column 0 itself.
                pixbottom = rect.Bottom - (int)((vmax[0] - min) * perpixel);	// Положение максимума
                pixtop = rect.Bottom - (int)((vmin[0] - min) * perpixel);		// Положение минимума
                for (int i = 0; i < rect.Width - 1; i++)
                {
                    // Drawing stops at the first column with a NaN or infinite value; the columns
                    // after it stay white.
                    if (float.IsNaN(vmax[i]) || float.IsNaN(vmin[i]) ||
                        float.IsInfinity(vmax[i]) || float.IsInfinity(vmin[i]))
                        break;
                    npixbottom = rect.Bottom - (int)((vmax[i] - min) * perpixel);	// Положение максимума
                    npixtop = rect.Bottom - (int)((vmin[i] - min) * perpixel);		// Положение минимума
                    // Joins this column to the previous one. If the new lower end lies below the
                    // previous upper end, a line runs from that upper end; otherwise, if the new
                    // upper end lies above the previous lower end, a line runs from that lower
                    // end.
                    if (npixtop > pixbottom)
                        m_memoryGraphics.DrawLine(Pens.Black, px - 1, pixbottom, px, npixtop);
                    else
                        if (npixbottom < pixtop)
                        m_memoryGraphics.DrawLine(Pens.Black, px - 1, pixtop, px, npixbottom);

                    // A column with some height is drawn as a vertical line; a zero-height column
                    // sets a single pixel.
                    if (npixtop > npixbottom)
                    {
                        // Цикл, в котором осциллограмма рисуется
                        m_memoryGraphics.DrawLine(Pens.Black, px, npixbottom, px, npixtop);
                    }
                    else
                        m_memoryBitmap.SetPixel(px, npixbottom, Color.Black);
                    // The current ends become the previous ones for the next column's join.
                    pixbottom = npixbottom;
                    pixtop = npixtop;
                    px++;
                }
            }
            else
            {
                // Если не задана амплитуда, т.е. нули
                int y = rect.Top + rect.Height / 2;
                m_memoryGraphics.DrawLine(Pens.Black, rect.Left, y, rect.Right, y);
            }
            // Writes the name into the buffer, then shows the finished buffer with the selection
            // at once instead of waiting for a paint.
            DrawText();

            Graphics g = CreateGraphics();
            g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
            DrawSelection(g);
            g.Dispose();
        }

        /// <summary>
        /// Показать новый канал вместо. Связываем канал и контроллер.
        /// </summary>
        /// <param name="c"></param>
        public void SetChannel(Channel c) 
        {
            // Stores the channel and subscribes to its events and to its list's RangeChanged, so
            // later renames, recalculations, hiding and range changes reach this control.
            m_channel = c;
            m_channel.ZeroViews += new Channel.ChannelEventHandler(m_channel_ZeroViews);
            m_channel.OneView += new Channel.ChannelEventHandler(m_channel_OneView);
            m_channel.List.RangeChanged += new ChannelList.RangeChangedEventHandler(m_channel_RangeChanged);
            m_channel.Recalculated += new Channel.ChannelEventHandler(m_channel_Recalculated);
            m_channel.HiddenChanged += new Channel.ChannelEventHandler(m_channel_HiddenChanged);
            m_channel.NameChanged += new Channel.ChannelEventHandler(m_channel_NameChanged);

            // A new buffer for the channel's main view. UpdateChannel fills it, and DrawChannel
            // draws it into the bitmap from the last InitBuffer.
            m_view = new ChannelBuffer(c, OneDBuffer.Types.Main);
            
            UpdateChannel();
            // Новый канал
            DrawChannel();
        }

        /// <summary>
        /// DrawText writes only into the buffer, so Redraw is needed to show the new name.
        /// </summary>
        void m_channel_NameChanged(Channel c)
        {
            DrawText();
            Redraw();
        }

        /// <summary>
        /// Passes the channel's new hidden state to the parent as a one-element id list.
        /// </summary>
        void m_channel_HiddenChanged(Channel c)
        {
            if (!m_channel.Hidden)
                m_parent.ShowChannels(new int[] { m_channel.id });
            else
                m_parent.HideChannels(new int[] { m_channel.id });
        }

        /// <summary>
        /// A view of this channel was opened: give it a selection if it has none, and keep that
        /// selection when focus leaves.
        /// </summary>
        void m_channel_OneView(Channel c)
        {
            if (m_noSelection)
                DefaultSelection();
            m_Opened = true;
        }

        /// <summary>
        /// The data changed, so the columns are reloaded and the trace is drawn again.
        /// </summary>
        void m_channel_Recalculated(Channel c)
        {
            UpdateChannel();
            DrawChannel();
        }

        /// <summary>
        /// Moves the lines to a range set through the channel list, converting sample indices to
        /// pixels; it is ignored while no selection is shown. With width 500 and 10000 samples,
        /// fraction is 0.05, so left 200 gives pixel 10 and right 2219 gives ceil(110.95) - 1 =
        /// 110, which reverses SetRange.
        /// </summary>
        void m_channel_RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
        {
            double fraction;
            if (m_noSelection)
                return;

            // Диапазон пикселов от прямоугольника
            Rectangle rect = this.PlotRectangle;
            // Доля одного пиксела
            fraction = (double)rect.Width / ChannelList.m_header.npoints;

            // Переставляем в новое положение
            m_s1 = (int)Math.Ceiling(left * fraction);
            m_s2 = (int)Math.Ceiling(right * fraction) - 1;
            Redraw();
        }

        /// <summary>
        /// No views remain open: drop the selection and its opened state, and erase the lines.
        /// </summary>
        void m_channel_ZeroViews(Channel c)
        {
            m_noSelection = true;
            m_Opened = false;
            Redraw();
        }

        /// <summary>
        /// Нарисовать линии выбора
        /// </summary>
        /// <param name="g"></param>
        private void DrawSelection(Graphics g)
        {
            // Draws both lines straight onto g, not into the buffer, at pixel offsets from the
            // plot's left edge.
            Rectangle rect;

            if (m_noSelection)
                return;
            rect = this.PlotRectangle;
            g.DrawLine(Pens.Red, m_s1 + rect.Left, rect.Top, m_s1 + rect.Left, rect.Bottom);
            g.DrawLine(Pens.Red, m_s2 + rect.Left, rect.Top, m_s2 + rect.Left, rect.Bottom);
        }

        /// <summary>
        /// Перерисовать линии выбора
        /// </summary>
        /// <param name="s1_new"></param>
        /// <param name="s1_old"></param>
        /// <param name="s2_new"></param>
        /// <param name="s2_old"></param>
        /// <param name="plotRect"></param>
        private void DrawSelectionLines(int s1_new, int s1_old, int s2_new, int s2_old, Rectangle plotRect)
        {
            // Moves the two lines with as little repainting as possible. When a line's position
            // changes, its old column is copied back from the buffer and the line is drawn at its
            // new place.
            Graphics g;
            int x1_new, x2_new, x1_old, x2_old;			// Абсолютные координаты 

            g = CreateGraphics();
            x1_new = s1_new + plotRect.Left;
            x2_new = s2_new + plotRect.Left;
            x1_old = s1_old + plotRect.Left;
            x2_old = s2_old + plotRect.Left;
            if (s1_new != s1_old)
            {
                // The old column is not restored when the other line now stands there, so that
                // line is not erased.
                if (s1_old != s2_new)
                    g.DrawImage(m_memoryBitmap, x1_old, plotRect.Top, new Rectangle(x1_old, plotRect.Top, 1, plotRect.Height + 1), GraphicsUnit.Pixel);
                g.DrawLine(Pens.Red, x1_new, plotRect.Top, x1_new, plotRect.Bottom);
            }
            if (s2_new != s2_old)
            {
                // Same guard for the second line: its old column is left alone when the first line
                // now stands on it.
                if (s2_old != s1_new)
                    g.DrawImage(m_memoryBitmap, x2_old, plotRect.Top, new Rectangle(x2_old, plotRect.Top, 1, plotRect.Height + 1), GraphicsUnit.Pixel);
                g.DrawLine(Pens.Red, x2_new, plotRect.Top, x2_new, plotRect.Bottom);
            }
            g.Dispose();
        }

        /// <summary>
        /// Вывести название канала
        /// </summary>
        private void DrawText()
        {
            // Clears the text band in the buffer and writes the channel name centred in it, in
            // blue, with the control's font.
            RectangleF rect = TextRectangle;
            m_memoryGraphics.FillRectangle(Brushes.White, rect);
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            m_memoryGraphics.DrawString(m_channel.Name, this.Font, Brushes.Blue, rect, format);
        }

        public bool NoSelection
        {
            get
            {
                return m_noSelection;
            }
        }

        /// <summary>
        /// Задать новый диапазон
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        private void SetRange(int s1, int s2)
        {
            // Новый диапазон
            double fraction;

            // Sorts the ends so that a drag to the left works, then sends them to the channel list
            // as samples. With width 500 and 10000 samples, fraction is 0.05, so pixels 10..110
            // become samples 200 and 111 / 0.05 - 1 = 2219; the right end covers the whole last
            // pixel.
            m_noSelection = false;
            m_s1 = Math.Min(s1, s2);
            m_s2 = Math.Max(s1, s2);
            
            // Диапазон пикселов от прямоугольника
            Rectangle rect = this.PlotRectangle;
            // Доля одного пиксела
            fraction = (double)rect.Width / ChannelList.m_header.npoints;

            // Переставляем в новое положение
            m_channel.List.ChangeRange((int)(m_s1 / fraction), (int)((m_s2 + 1) / fraction) - 1);
            Redraw();
        }
        #region [Mouse and Keyboard events]

        /// <summary>
        /// A left press with Shift held arms a drag of the channel; a plain left press inside the
        /// plot starts a new selection at the press point.
        /// </summary>
        private void ChannelControl_MouseDown(object sender, MouseEventArgs e)
        {
            // Нажатие мыши
            if (e.Button != MouseButtons.Left)
                return;

            if (Control.ModifierKeys == Keys.Shift)
            {
                m_isDragging = true;
                return;
            }

            Rectangle rect = PlotRectangle;
            Point p = e.Location;
            if (rect.Contains(p) && p.X >= rect.Left && p.X <= rect.Right)
            {
               
                m_inSelection = true;
                // Both lines move to the press column and the old ones are erased; the press
                // column becomes the anchor m_s1.
                DrawSelectionLines(p.X - rect.Left, m_s1, p.X - rect.Left, m_s2, rect);
                m_s1 = m_s2 = p.X - rect.Left;
            }
        }

        /// <summary>
        /// While the left button is held, this either starts the drag and drop of the channel or
        /// moves the free end m_s2 to the mouse column.
        /// </summary>
        private void ChannelControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Движение мыши
            if (e.Button != MouseButtons.Left)
                return;

            if (m_isDragging)
            {
                // Hands the Channel object to drag and drop as a move.
                this.DoDragDrop(this.m_channel, DragDropEffects.Move);
                return;
            }

            if (m_inSelection)
            {
                Rectangle rect;
                Point p;
                int x;

                rect = this.PlotRectangle;
                p = e.Location;

                // Clamps the column to the plot, from rect.Left to rect.Right - 1, that is pixel 0
                // to Width - 1; moves above or below the plot are ignored.
                x = Math.Min(p.X, rect.Right - 1);
                x = Math.Max(x, rect.Left);
                if (p.Y <= rect.Bottom && p.Y >= rect.Top)
                {
                    // The argument order makes the first line the moving end: it goes from the old
                    // m_s2 to x while the second line stays at m_s1, so only the moving line is
                    // repainted.
                    DrawSelectionLines(x - rect.Left, m_s2, m_s1, m_s1, rect);
                    m_s2 = x - rect.Left;
                }
            }
        }

        /// <summary>
        /// Releasing the button always ends a drag. After a selection gesture with the left button,
        /// the selection is committed through SetRange.
        /// </summary>
        private void ChannelControl_MouseUp(object sender, MouseEventArgs e)
        {
            // Отпустить мышь
            m_isDragging = false;
            if (e.Button != MouseButtons.Left)
                return;
            
            if (!m_inSelection)
                return;
            // The selection ends with the release, so a later press outside the plot starts none.
            m_inSelection = false;

            SetRange(m_s1, m_s2);
        }

        /// <summary>
        /// Left and Right shift the whole selection by up to 10 pixels within the plot, keeping its
        /// width, and commit it.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) 
 		{

            // Without a selection the arrows are reported as handled, so they do nothing here and
            // are not passed on; other keys (Tab, the menus' shortcuts) go on as usual.
            if (m_noSelection)
                return keyData == Keys.Left || keyData == Keys.Right || base.ProcessCmdKey(ref msg, keyData);
            if (msg.Msg == 0x0100 || msg.Msg == 0x0104)  //WM_KEYDOWN || WM_SYSKEYDOWN
            {
                if (keyData == Keys.Left)
                {
                    // Already at the left edge, so the key is consumed with no change.
                    if (m_s1 == 0)
                        return true;
                    int inc = 10;
                    // The step shrinks near the edge: with m_s1 at 4 the step is 4, so the
                    // selection lands on pixel 0.
                    inc = (inc < m_s1) ? inc : m_s1;
                    m_s1 -= inc;
                    m_s2 -= inc;
 				}
                else if (keyData == Keys.Right)
 				{
                    // Прямоугольник
                    Rectangle rect = PlotRectangle;
                    if (m_s2 == rect.Width - 1)
                        return true;
                    // The same rule applies on the right: with width 144 and m_s2 at 138, the step
                    // is 143 - 138 = 5.
                    int inc = (10 < rect.Width - 1 - m_s2) ? 10 : rect.Width - 1 - m_s2;
                    m_s1 += inc;
                    m_s2 += inc;
				}
				else 
					return base.ProcessCmdKey(ref msg, keyData);
			}
 			else 
                return base.ProcessCmdKey(ref msg, keyData);

            SetRange(m_s1, m_s2);
			return true;
		}

        /// <summary>
        /// Нажатие кнопок +/-*
        /// </summary>
        /// <param name="c"></param>
        public void OnKeyPress(char c)
        {
            // '+' narrows the selection, '-' widens it and '*' selects the whole plot; the result
            // goes through SetRange. size is m_s1 - m_s2, which is zero or negative because
            // SetRange keeps m_s1 <= m_s2.
            int size = m_s1 - m_s2;
            if (m_noSelection)
                return;
            
            if (c == '+')
            {
                // For '+' with m_s1 10 and m_s2 110, size is -100 and inc is -30 / 2 = -15, so the
                // lines move in to 25 and 95. A difference of 6 pixels or less gives inc 0 and no
                // change.
                int inc = (int)(size * 0.3);
                inc = inc / 2;
                if (inc == 0)
                    return;
                m_s1 -= inc;
                m_s2 += inc;
            }
            else if (c == '-')
            {
                // '-' does nothing when the whole plot is already selected.
                if (m_s1 == 0 && m_s2 == PlotRectangle.Width - 1)
                    return;
                // For '-' with the same 10..110, dec is (int)(300 / 7) = 42, so the lines move out
                // to 0 after clamping and to 152, which is then limited to Width - 1.
                int dec = (int)(-size * 3.0 / 7.0);
                m_s1 = Math.Max(0, m_s1 - dec);
                m_s2 = Math.Min(PlotRectangle.Width - 1, m_s2 + dec);
            }
            else if (c == '*')
            {
                m_s1 = 0;
                m_s2 = PlotRectangle.Width - 1;
            }
            else
                return;

            SetRange(m_s1, m_s2);
        }

        private void ChannelControl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Forwards the typed character to OnKeyPress.
            this.OnKeyPress(e.KeyChar);
        }

        /// <summary>
        /// Установить диапазон по умолчанию
        /// </summary>
        private void DefaultSelection()
        {
            // Equal channel bounds mean no range is set, so the whole plot is selected and sent to
            // the list through SetRange.
            if (m_channel.Left == m_channel.Right)
            {
                // Весь диапазон
                SetRange(0, PlotRectangle.Width - 1);
                return;
            }

            // Диапазон пикселов от прямоугольника
            double fraction = (double)PlotRectangle.Width / ChannelList.m_header.npoints;

            // Otherwise the channel's sample range is turned into pixels and only shown, not sent
            // back. With width 500, 10000 samples and Left 2000, m_s1 is 100.
            m_s1 = (int)(m_channel.Left * fraction);
            m_s2 = (int)(m_channel.Right * fraction);
            m_noSelection = false;
            Redraw();
        }
        #endregion

        #region [Context menu]

        /// <summary>
        /// Построить новое меню
        /// </summary>
        private void BuildMenu()
        {
            // Rebuilds the three pairing submenus each time the menu opens, with one item for each
            // channel that is not hidden, this one included. Each item's Tag holds the channel id,
            // which its click handler reads back.
            int i;
            ChannelsForm parent = m_parent;

            tsmiCorrelation.DropDownItems.Clear();
            tsmiCorrelation.DropDown = new ContextMenuStrip();
            ((ContextMenuStrip)tsmiCorrelation.DropDown).ShowImageMargin = false;
            ((ContextMenuStrip)tsmiCorrelation.DropDown).ShowCheckMargin = false;
            for (i = 0; i < parent.Count; i ++)
            {
                // Добавить канал
                ChannelControl ctrl = parent[i];
                if (!ctrl.m_channel.Hidden)
                {
                    ToolStripMenuItem tsmiNew = new ToolStripMenuItem(ctrl.ThisChannel.Name);
                    tsmiNew.Click += new EventHandler(CorrelationClick);
                    tsmiNew.Tag = ctrl.ThisChannel.id;
                    tsmiCorrelation.DropDownItems.Add(tsmiNew);
                }
            }

            tsmiXWT.DropDownItems.Clear();
            tsmiXWT.DropDown = new ContextMenuStrip();
            ((ContextMenuStrip)tsmiXWT.DropDown).ShowImageMargin = false;
            ((ContextMenuStrip)tsmiXWT.DropDown).ShowCheckMargin = false;
            for (i = 0; i < parent.Count; i++)
            {
                // Добавить канал
                ChannelControl ctrl = parent[i];
                if (!ctrl.m_channel.Hidden)
                {
                    ToolStripMenuItem tsmiNew = new ToolStripMenuItem(ctrl.ThisChannel.Name);
                    tsmiNew.Click += new EventHandler(XwtClick);
                    tsmiNew.Tag = ctrl.ThisChannel.id;
                    tsmiXWT.DropDownItems.Add(tsmiNew);
                }
            }

            tsmiCrossSpectrum.DropDownItems.Clear();
            tsmiCrossSpectrum.DropDown = new ContextMenuStrip();
            ((ContextMenuStrip)tsmiCrossSpectrum.DropDown).ShowImageMargin = false;
            ((ContextMenuStrip)tsmiCrossSpectrum.DropDown).ShowCheckMargin = false;
            for (i = 0; i < parent.Count; i++)
            {
                // Добавить канал
                ChannelControl ctrl = parent[i];
                if (!ctrl.m_channel.Hidden)
                {
                    ToolStripMenuItem tsmiNew = new ToolStripMenuItem(ctrl.ThisChannel.Name);
                    tsmiNew.Click += new EventHandler(CrossSpectrumClick);
                    tsmiNew.Tag = ctrl.ThisChannel.id;
                    tsmiCrossSpectrum.DropDownItems.Add(tsmiNew);
                }
            }

            // The filtration statistics item appears only for channels that have a log file name.
            tsmiShowStatistics.Visible = (m_channel.logFileName != null);
        }

        /// <summary>
        /// Each pairing handler marks a view as opened, makes sure a selection exists, and raises
        /// Command with this channel and the channel in the clicked item's Tag.
        /// </summary>
        private void CrossSpectrumClick(object sender, EventArgs e)
        {
            if (Command == null)
                return;
            
            m_Opened = true;
            if (m_noSelection)
                DefaultSelection();
            CommandArguments args;

            args = new CommandArguments();
            args.ChannelId = m_channel.id;
            args.CorrChannelId = (int)((ToolStripMenuItem)sender).Tag;
            args.Type = ContentType.CrossSpectrum;
            Command(this, args);
        }

        private void XwtClick(object sender, EventArgs e)
        {
            if (Command == null)
                return;
            
            m_Opened = true;
            if (m_noSelection)
                DefaultSelection();
            CommandArguments args;

            args = new CommandArguments();
            args.ChannelId = m_channel.id;
            args.CorrChannelId = (int)((ToolStripMenuItem)sender).Tag;
            args.Type = ContentType.XWT;
            Command(this, args);
        }

        private void CorrelationClick(object sender, EventArgs e)
        {
            if (Command == null)
                return;
            
            m_Opened = true;
            if (m_noSelection)
                DefaultSelection();
            CommandArguments args;

            args = new CommandArguments();
            args.ChannelId = m_channel.id;
            args.CorrChannelId = (int)((ToolStripMenuItem)sender).Tag;
            args.Type = ContentType.Correlation;
            Command(this, args);
        }

        /// <summary>
        /// Shared handler for the single-channel items. The sender picks the content type; a sender
        /// not listed keeps whatever Type CommandArguments starts with.
        /// </summary>
        private void ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Контекстное меню
            if (Command == null)
                return;
            
            m_Opened = true;
            if (m_noSelection)
                DefaultSelection();
            CommandArguments args;

            args = new CommandArguments();
            args.ChannelId = m_channel.id;
            if (sender == this.tsmiSpectrogram)
                args.Type = ContentType.Spectrogram;
            else if (sender == this.tsmiSource)
                args.Type = ContentType.Source;
            else if (sender == this.tsmiSpectrum)
                args.Type = ContentType.Spectrum;
            else if (sender == this.tsmiWavelet)
                args.Type = ContentType.Wavelet;
            else if (sender == tsmiChannelStats)
                args.Type = ContentType.Statistics; 
            else if (sender == this.tsmiWaveStatistics)
                args.Type = ContentType.WaveStatistics;
            Command(this, args);  
        }

        /// <summary>
        /// The menu is rebuilt before it is shown, so it lists the current channels and their
        /// hidden states.
        /// </summary>
        private void ChannelControl_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Если щелкнули правой
                BuildMenu();
                contextMenuStrip1.Show(this, e.Location.X, e.Location.Y);
            }

        }

        /// <summary>
        /// Hides only this channel, through the parent.
        /// </summary>
        private void tsmiHideRemove_Click(object sender, EventArgs e)
        {
            int[] ids = new int[1];
            ids[0] = m_channel.id;
            m_parent.HideChannels(ids);
        }

        /// <summary>
        /// Collects the ids of all the parent's other controls; the array has room for Count - 1,
        /// one per control other than this one.
        /// </summary>
        private void tsmiHideAllButThis_Click(object sender, EventArgs e)
        {
            int[] items = new int[m_parent.Count - 1];
            int j = 0;
            for (int i = 0; i < m_parent.Count; i++)
            {
                ChannelControl ctrl = m_parent[i];
                if (ctrl.Equals(this))
                    continue;
                items[j] = ctrl.m_channel.id;
                j++;
            }
            m_parent.HideChannels(items);
        }

        /// <summary>
        /// Sends the ids of every control of the parent, hidden or not, to ShowChannels.
        /// </summary>
        private void tsmiShowAll_Click(object sender, EventArgs e)
        {
            int[] items = new int[m_parent.Count];
            for (int i = 0; i < items.Length; i++)
            {
                ChannelControl ctrl = m_parent[i];
                items[i] = ctrl.m_channel.id;
            }
            m_parent.ShowChannels(items);
        }

        /// <summary>
        /// Unlike the other view commands, filtration does not create a selection first.
        /// </summary>
        private void tsmiFiltration_Click(object sender, EventArgs e)
        {
            if (Command == null)
                return;
            
            CommandArguments args = new CommandArguments();
            args.ChannelId = m_channel.id;
            args.Type = ContentType.Filtration;

            m_Opened = true;
            Command(this, args);
        }

        #endregion

        /// <summary>
        /// Losing focus drops the selection unless a view was opened from it; an opened selection
        /// stays until ZeroViews.
        /// </summary>
        private void ChannelControl_Leave(object sender, EventArgs e)
        {
            if (!m_noSelection)
                if (!m_Opened)
                {
                    m_noSelection = true;
                    Redraw();
                }
        }

        /// <summary>
        /// Данные по фильтрации
        /// </summary>
        private void tsmiShowStatistics_Click(object sender, EventArgs e)
        {
            // Looks among the MDI children of the parent's MDI parent for a log window of this
            // channel and shows and activates it if found; otherwise opens a new one for the
            // channel's log file.
            Form parent = this.m_parent.MdiParent;

            foreach (Form form in parent.MdiChildren)
            {
                if (form.GetType() == typeof(LogViewForm))
                {
                    if (((LogViewForm)form).ChannelId == m_channel.id)
                    {
                        form.Visible = true;
                        form.Activate();
                        return;
                    }
                }
            }
            LogViewForm frm = new LogViewForm(m_channel.logFileName, m_channel);
            frm.MdiParent = parent;
            frm.Visible = true;
        }

        #region [User fields]

        private Channel m_channel;
        /// <summary>
        /// True from a left press in the plot until the release; only then do mouse moves change
        /// m_s2.
        /// </summary>
        private bool m_inSelection;
        /// <summary>
        /// True while no selection is shown; DrawSelection, RangeChanged, the arrow keys and
        /// OnKeyPress do nothing then.
        /// </summary>
        private bool m_noSelection;
        private int m_s1, m_s2;		// Левая и правая координаты выбора в пикселах от начала прямоугольника 
        /// <summary>
        /// Set once a view has been opened for the selection, so the selection stays when focus
        /// leaves; cleared by ZeroViews.
        /// </summary>
        private bool m_Opened;

        /// <summary>
        /// Данные канала
        /// </summary>
        private ChannelBuffer m_view;

        /// <summary>
        /// Set by a Shift+left press and cleared on release or when the mouse leaves the control.
        /// </summary>
        private bool m_isDragging;

        #endregion

        private void ChannelControl_MouseLeave(object sender, EventArgs e)
        {
            m_isDragging = false;

        }

        private void ChannelControl_DoubleClick(object sender, EventArgs e)
        {
        }

        private void ChannelControl_SizeChanged(object sender, EventArgs e)
        {
            // Skipped before SetChannel, since there is no channel or view to draw yet.
            if (m_channel == null) return;
            // The columns are taken again for the new plot width before they are drawn.
            UpdateChannel();
            DrawChannel();
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem tsmiCorrelation;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem tsmiHideRemove;
        private System.Windows.Forms.ToolStripMenuItem tsmiHideAllButThis;
        private System.Windows.Forms.ToolStripMenuItem tsmiShowAll;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem tsmiFiltration;
        private System.Windows.Forms.ToolStripMenuItem tsmiShowStatistics;
        private System.Windows.Forms.ToolStripMenuItem tsmiSpectrogram;
        private System.Windows.Forms.ToolStripMenuItem tsmiXWT;
        private System.Windows.Forms.ToolStripMenuItem tsmiSource;
        private System.Windows.Forms.ToolStripMenuItem tsmiSpectrum;
        private System.Windows.Forms.ToolStripMenuItem tsmiWavelet;
        private System.Windows.Forms.ToolStripMenuItem tsmiCrossSpectrum;
        private System.Windows.Forms.ToolStripMenuItem tsmiChannelStats;
        private System.Windows.Forms.ToolStripMenuItem tsmiWaveStatistics;

        /// <summary>
        /// Disposes the designer container; the drawing buffer is released by the finalizer above.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu and hooks every mouse, key, paint and size handler. The three
        /// pairing items get no Click handler, since their submenus come from BuildMenu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tsmiSource = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiSpectrum = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiWavelet = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsmiSpectrogram = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCorrelation = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiCrossSpectrum = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiXWT = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiChannelStats = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiWaveStatistics = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiHideRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiHideAllButThis = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiShowAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiFiltration = new System.Windows.Forms.ToolStripMenuItem();
            this.tsmiShowStatistics = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsmiSource
            // 
            this.tsmiSource.Name = "tsmiSource";
            this.tsmiSource.Size = new System.Drawing.Size(232, 22);
            this.tsmiSource.Text = "осциллограмма";
            this.tsmiSource.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // tsmiSpectrum
            // 
            this.tsmiSpectrum.Name = "tsmiSpectrum";
            this.tsmiSpectrum.Size = new System.Drawing.Size(232, 22);
            this.tsmiSpectrum.Text = "Спектр Фурье";
            this.tsmiSpectrum.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // tsmiWavelet
            // 
            this.tsmiWavelet.Name = "tsmiWavelet";
            this.tsmiWavelet.Size = new System.Drawing.Size(232, 22);
            this.tsmiWavelet.Text = "Вейвлетограмма";
            this.tsmiWavelet.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSource,
            this.tsmiSpectrum,
            this.tsmiWavelet,
            this.tsmiSpectrogram,
            this.tsmiCorrelation,
            this.tsmiCrossSpectrum,
            this.tsmiXWT,
            this.tsmiChannelStats,
            this.tsmiWaveStatistics,
            this.toolStripSeparator1,
            this.tsmiHideRemove,
            this.tsmiHideAllButThis,
            this.tsmiShowAll,
            this.toolStripSeparator2,
            this.tsmiFiltration,
            this.tsmiShowStatistics});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(233, 346);
            // 
            // tsmiSpectrogram
            // 
            this.tsmiSpectrogram.Name = "tsmiSpectrogram";
            this.tsmiSpectrogram.Size = new System.Drawing.Size(232, 22);
            this.tsmiSpectrogram.Text = "Спектрограмма";
            this.tsmiSpectrogram.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // tsmiCorrelation
            // 
            this.tsmiCorrelation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.tsmiCorrelation.Name = "tsmiCorrelation";
            this.tsmiCorrelation.Size = new System.Drawing.Size(232, 22);
            this.tsmiCorrelation.Text = "Корреляция с ...";
            // 
            // tsmiCrossSpectrum
            // 
            this.tsmiCrossSpectrum.Name = "tsmiCrossSpectrum";
            this.tsmiCrossSpectrum.Size = new System.Drawing.Size(232, 22);
            this.tsmiCrossSpectrum.Text = "Кросс-спектр с ...";
            // 
            // tsmiXWT
            // 
            this.tsmiXWT.Name = "tsmiXWT";
            this.tsmiXWT.Size = new System.Drawing.Size(232, 22);
            this.tsmiXWT.Text = "XWT с ...";
            // 
            // tsmiChannelStats
            // 
            this.tsmiChannelStats.Name = "tsmiChannelStats";
            this.tsmiChannelStats.Size = new System.Drawing.Size(232, 22);
            this.tsmiChannelStats.Text = "Статистики 1-го порядка";
            this.tsmiChannelStats.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // tsmiWaveStatistics
            // 
            this.tsmiWaveStatistics.Name = "tsmiWaveStatistics";
            this.tsmiWaveStatistics.Size = new System.Drawing.Size(232, 22);
            this.tsmiWaveStatistics.Text = "Распределение волн";
            this.tsmiWaveStatistics.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(229, 6);
            // 
            // tsmiHideRemove
            // 
            this.tsmiHideRemove.Name = "tsmiHideRemove";
            this.tsmiHideRemove.Size = new System.Drawing.Size(232, 22);
            this.tsmiHideRemove.Text = "Скрыть";
            this.tsmiHideRemove.Click += new System.EventHandler(this.tsmiHideRemove_Click);
            // 
            // tsmiHideAllButThis
            // 
            this.tsmiHideAllButThis.Name = "tsmiHideAllButThis";
            this.tsmiHideAllButThis.Size = new System.Drawing.Size(232, 22);
            this.tsmiHideAllButThis.Text = "Скрыть все кроме этого";
            this.tsmiHideAllButThis.Click += new System.EventHandler(this.tsmiHideAllButThis_Click);
            // 
            // tsmiShowAll
            // 
            this.tsmiShowAll.Name = "tsmiShowAll";
            this.tsmiShowAll.Size = new System.Drawing.Size(232, 22);
            this.tsmiShowAll.Text = "Показать все";
            this.tsmiShowAll.Click += new System.EventHandler(this.tsmiShowAll_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(229, 6);
            // 
            // tsmiFiltration
            // 
            this.tsmiFiltration.Name = "tsmiFiltration";
            this.tsmiFiltration.Size = new System.Drawing.Size(232, 22);
            this.tsmiFiltration.Text = "Фильтрация";
            this.tsmiFiltration.Click += new System.EventHandler(this.tsmiFiltration_Click);
            // 
            // tsmiShowStatistics
            // 
            this.tsmiShowStatistics.Name = "tsmiShowStatistics";
            this.tsmiShowStatistics.Size = new System.Drawing.Size(232, 22);
            this.tsmiShowStatistics.Text = "Показать статистику фильтрации";
            this.tsmiShowStatistics.Click += new System.EventHandler(this.tsmiShowStatistics_Click);
            // 
            // ChannelControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ChannelControl";
            this.Size = new System.Drawing.Size(150, 82);
            this.SizeChanged += new System.EventHandler(this.ChannelControl_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ChannelControl_Paint);
            this.DoubleClick += new System.EventHandler(this.ChannelControl_DoubleClick);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ChannelControl_KeyPress);
            this.Leave += new System.EventHandler(this.ChannelControl_Leave);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ChannelControl_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChannelControl_MouseDown);
            this.MouseLeave += new System.EventHandler(this.ChannelControl_MouseLeave);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ChannelControl_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ChannelControl_MouseUp);
            this.Resize += new System.EventHandler(this.ChannelControl_Resize);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
