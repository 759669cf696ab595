/*
 * Drop-down list that draws each entry as a colour swatch followed by its name. Assigning Items
 * copies the colour names into the base list, so the base index matches the collection index.
 * OnDrawItem rebuilds each colour from its stored name with Color.FromName. SelectedText maps
 * between names and indices through the collection. The style is held at DropDownList.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using EvneNo.Controls;

namespace Wellanix.Controls.ColorPicker
{
    public class ColorPicker : FlatComboBox
	{
		private const int	RECTCOLOR_LEFT		= 4;
		private const int	RECTCOLOR_TOP		= 2;
		private const int	RECTCOLOR_WIDTH		= 40;
		private const int	RECTTEXT_MARGIN		= 10;
		private const int	RECTTEXT_LEFT		= 54;
		/// <summary>
		/// Null until Items is first assigned a collection.
		/// </summary>
		private ColorCollection	m_ColorCollection;

		public ColorPicker()
		{
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		public ColorCollection Items
		{
			get
			{
				return m_ColorCollection;
			}
			set
			{
				// Null or the same collection is ignored; a new collection replaces the names in the
				// base items, so their indices stay those of the collection.
				if(m_ColorCollection!=value && value!=null)
				{
					m_ColorCollection = value;
					base.Items.Clear();
					foreach(Color item in value)
					{
						base.Items.Add(item.Name);
					}
					Refresh();
				}
			}
		}

		public string SelectedText
		{
			get
			{
				// Needs SelectedIndex to point inside the collection; with no selection the
				// collection indexer receives -1.
				return Items[SelectedIndex].Name;
			}
			set
			{
				// A name that is not found leaves the selection unchanged.
				int index = Items.IndexOf(value);
				if(index >= 0)
				{
					SelectedIndex = index;
				}
			}

		}
        
		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;
			Color	 textColor = Color.Empty;
            int rectColorLeft = RECTCOLOR_LEFT;
			// Every state gets its background (the highlight when selected), whatever other
			// flags, such as focus, come with it.
			e.DrawBackground();
			if(e.Index==-1)
			{
                // Index -1 is the closed box; with nothing selected the swatch is filled with the
                // control's BackColor.
                textColor = SelectedIndex < 0 ? BackColor : Color.FromName(SelectedText);
			}
			else
			{
				textColor = Color.FromName((string)base.Items[e.Index]);
			}
			// The swatch sits 4 px from the left, is 40 px wide and is inset 2 px top and bottom,
			// so an ItemHeight of 16 gives a 12 px tall swatch. The text starts at x = 54.
			g.FillRectangle(new SolidBrush(textColor), rectColorLeft, e.Bounds.Top + RECTCOLOR_TOP,
				RECTCOLOR_WIDTH, ItemHeight - RECTCOLOR_TOP - RECTCOLOR_TOP);
			g.DrawRectangle(Pens.Black,rectColorLeft, e.Bounds.Top + RECTCOLOR_TOP,
				RECTCOLOR_WIDTH, ItemHeight - RECTCOLOR_TOP - RECTCOLOR_TOP);
			g.DrawString(textColor.Name, e.Font, new SolidBrush(ForeColor),
				new Rectangle(RECTTEXT_LEFT, e.Bounds.Top, e.Bounds.Width - RECTTEXT_LEFT, ItemHeight));
			base.OnDrawItem(e);
		}
        
        /// <summary>
        /// Any other style is set back at once, and the base handler is not called.
        /// </summary>
        protected override void OnDropDownStyleChanged(EventArgs e)
        {
            if (DropDownStyle != ComboBoxStyle.DropDownList)
            {
                DropDownStyle = ComboBoxStyle.DropDownList;
            }
        }

	}
}
