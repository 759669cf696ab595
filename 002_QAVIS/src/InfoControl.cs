/*
 * Builds a one-row table of three equal-width DisplayBox cells followed by an auto-sized flat
 * drop-down button, and exposes the cells only through write-only text and tooltip indexers. The
 * nested ToolTipCollection reaches back into its owner's single ToolTip and cell array, so
 * tooltips set through it attach to the same cells whose text the indexer writes.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Информационная панель внизу окна представления: три текстовые ячейки с подсказками и кнопка
	/// раскрывающегося меню справа, которую окно может занять своим меню.
	/// </summary>
	public class InfoControl : UserControl
	{
		private DisplayBox[] m_cells;
		private ToolTip m_toolTip;
		private ToolTipCollection m_toolTips;
		private Button m_dropDownButton;

		public InfoControl()
		{
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.RowCount = 1;
			// Four columns: the cells take columns 0 to 2 and the button takes column 3.
			table.ColumnCount = 4;
			m_cells = new DisplayBox[3];
			for (int i = 0; i < m_cells.Length; i++)
			{
				table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3f));
				m_cells[i] = new DisplayBox();
				m_cells[i].Dock = DockStyle.Fill;
				m_cells[i].Margin = new Padding(1);
				m_cells[i].TextAlign = ContentAlignment.MiddleLeft;
				table.Controls.Add(m_cells[i], i, 0);
			}
			// The button's column is sized to the button, so the three percent columns share what
			// is left.
			table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			m_dropDownButton = new Button();
			m_dropDownButton.FlatStyle = FlatStyle.Flat;
			m_dropDownButton.Margin = new Padding(1);
			m_dropDownButton.Size = new Size(18, 19);
			m_dropDownButton.Text = "▼";
			table.Controls.Add(m_dropDownButton, 3, 0);
			Controls.Add(table);
			Size = new Size(220, 23);
			m_toolTip = new ToolTip();
			// The collection keeps this control as its owner and works on its ToolTip and cells.
			m_toolTips = new ToolTipCollection(this);
		}

		/// <summary>
		/// Текст ячейки i (0..2).
		/// </summary>
		public string this[int i]
		{
			set
			{
				// Setting a cell's text removes its earlier lines, so the cell shows only the new
				// text; an index outside 0..2 throws IndexOutOfRangeException.
				m_cells[i].DeleteLines();
				m_cells[i].AddLine(value);
			}
		}

		public void Clear()
		{
			foreach (DisplayBox cell in m_cells)
				cell.DeleteLines();
		}

		public ToolTipCollection ToolTips
		{
			get { return m_toolTips; }
		}

		public Button DropDownButton
		{
			get { return m_dropDownButton; }
		}

		/// <summary>
		/// Подсказки ячеек.
		/// </summary>
		public class ToolTipCollection
		{
			private InfoControl m_owner;

			public ToolTipCollection(InfoControl owner)
			{
				m_owner = owner;
			}

			public string this[int i]
			{
				set { m_owner.m_toolTip.SetToolTip(m_owner.m_cells[i], value); }
			}

			public void RemoveAll()
			{
				m_owner.m_toolTip.RemoveAll();
			}
		}
	}
}
