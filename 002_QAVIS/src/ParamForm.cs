using System;
using System.Drawing;
using System.Windows.Forms;
using EvneNo.Controls;

namespace QAVIS
{
	/// <summary>
	/// Окно настроек представления, открываемое ViewParamMediator: строки "подпись - поле" и кнопки
	/// OK, Отмена, Применить. Применить вызывает ApplyChanges (отправитель - кнопка окна), OK
	/// закрывает окно с DialogResult.OK; оба лишь если ReadEntries принимает введённое.
	/// </summary>
	public class ParamForm : Form
	{
		public event EventHandler ApplyChanges;

		private TableLayoutPanel m_table;
		private FlowLayoutPanel m_buttons;
		private TextBox m_tbPixelLength;
		private TextBox m_tbPixelUnits;
		private CheckBox m_cbInfo;
		private CheckBox m_cbTools;
		private SourcePlotter m_plotter;
		private TextBox m_tbPlotMin;
		private TextBox m_tbPlotMax;
		protected Button buttonOK;
		protected Button buttonCancel;
		protected Button buttonApply;

		public ParamForm()
		{
			m_table = new TableLayoutPanel();
			m_table.ColumnCount = 2;
			m_table.AutoSize = true;
			m_table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			m_table.Padding = new Padding(5);
			m_buttons = new FlowLayoutPanel();
			m_buttons.AutoSize = true;
			buttonOK = AddButton("OK", buttonOK_Click);
			buttonCancel = AddButton("Отмена", buttonCancel_Click);
			buttonApply = AddButton("Применить", buttonApply_Click);
			Controls.Add(m_table);
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			TopMost = true;
			StartPosition = FormStartPosition.CenterScreen;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Text = Strings.StrOptions;
		}

		private Button AddButton(string text, EventHandler click)
		{
			Button b = new Button();
			b.Text = text;
			b.Click += click;
			m_buttons.Controls.Add(b);
			return b;
		}

		/// <summary>
		/// The buttons go below the rows that the derived constructor added.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			m_table.Controls.Add(m_buttons);
			m_table.SetColumnSpan(m_buttons, 2);
			base.OnLoad(e);
		}

		protected T AddRow<T>(string label, T control) where T : Control
		{
			Label l = new Label();
			l.Text = label;
			l.AutoSize = true;
			l.Anchor = AnchorStyles.Left;
			m_table.Controls.Add(l);
			m_table.Controls.Add(control);
			return control;
		}

		protected TextBox AddText(string label, object value)
		{
			TextBox tb = new TextBox();
			tb.Width = 150;
			tb.Text = Convert.ToString(value);
			return AddRow(label, tb);
		}

		protected CheckBox AddCheck(string text, bool value)
		{
			CheckBox cb = new CheckBox();
			cb.Text = text;
			cb.AutoSize = true;
			cb.Checked = value;
			return AddRow("", cb);
		}

		protected NumericUpDown AddNumber(string label, int min, int max, int value)
		{
			NumericUpDown nu = new NumericUpDown();
			nu.Minimum = min;
			nu.Maximum = max;
			nu.Value = Math.Max(min, Math.Min(max, value));
			return AddRow(label, nu);
		}

		protected ComboBox AddList(string label, object[] items, int index)
		{
			FlatComboBox cb = new FlatComboBox();
			cb.DropDownStyle = ComboBoxStyle.DropDownList;
			cb.Width = 150;
			cb.Items.AddRange(items);
			cb.SelectedIndex = index;
			return AddRow(label, cb);
		}

		protected void AddPixelSize(double pixelLength, string pixelUnits)
		{
			m_tbPixelLength = AddText("Размер пикселя:", pixelLength);
			m_tbPixelUnits = AddText("Единицы:", pixelUnits);
		}

		protected void AddPanels(bool showInfo)
		{
			m_cbInfo = AddCheck("Информационная панель", showInfo);
		}

		protected void AddPanels(bool showInfo, bool showTools)
		{
			AddPanels(showInfo);
			m_cbTools = AddCheck("Панель инструментов", showTools);
		}

		/// <summary>
		/// The range of the source graph is written to the plotter itself, which tells MainForm.
		/// </summary>
		protected void AddPlotterRange(SourcePlotter plotter)
		{
			m_plotter = plotter;
			m_tbPlotMin = AddText("Минимум графика:", plotter.Minimum);
			m_tbPlotMax = AddText("Максимум графика:", plotter.Maximum);
		}

		public double PixelLength { get; private set; }

		public string PixelUnits
		{
			get { return m_tbPixelUnits.Text; }
		}

		public bool ShowInfo
		{
			get { return m_cbInfo.Checked; }
		}

		public bool ShowTools
		{
			get { return m_cbTools.Checked; }
		}

		/// <summary>
		/// A number that does not parse is refused: the box gets the focus and false is returned.
		/// </summary>
		protected bool ReadNumber(TextBox tb, out double value)
		{
			if (double.TryParse(tb.Text, out value))
				return true;
			tb.Focus();
			tb.SelectAll();
			return false;
		}

		/// <summary>
		/// Refuses a minimum that is not below the maximum.
		/// </summary>
		protected bool ReadRange(TextBox tbMin, TextBox tbMax, out double min, out double max)
		{
			if (!ReadNumber(tbMin, out min) | !ReadNumber(tbMax, out max))
				return false;
			if (min < max)
				return true;
			tbMin.Focus();
			tbMin.SelectAll();
			return false;
		}

		/// <summary>
		/// Takes the entries over; a derived form adds its own and returns false to refuse them.
		/// </summary>
		protected virtual bool ReadEntries()
		{
			double value, min, max;
			if (m_tbPixelLength != null)
			{
				if (!ReadNumber(m_tbPixelLength, out value))
					return false;
				PixelLength = value;
			}
			if (m_plotter != null)
			{
				if (!ReadRange(m_tbPlotMin, m_tbPlotMax, out min, out max))
					return false;
				m_plotter.Minimum = (float)min;
				m_plotter.Maximum = (float)max;
			}
			return true;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (!ReadEntries())
				return;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void buttonApply_Click(object sender, EventArgs e)
		{
			if (ReadEntries() && ApplyChanges != null)
				ApplyChanges(sender, e);
		}
	}
}
