using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Настройки скейлограммы: вейвлет, наименьший и наибольший масштаб в отсчётах, полоса строк
	/// для восстановления сигнала. Пишутся прямо в модель.
	/// </summary>
	public class ScaleogramViewOptions : ParamForm
	{
		Scaleogram m_model;
		ComboBox cbWavelet;
		TextBox tbScale1, tbScale2;
		CheckBox cbReconstruction;
		NumericUpDown nuY1, nuY2;

		public ScaleogramViewOptions(Scaleogram model, bool showInfo, bool showTools)
		{
			m_model = model;
			cbWavelet = AddList("Вейвлет:", new string[] { Strings.StrWaveletGauss, Strings.StrWaveletSombrero, Strings.StrWaveletMorlet }, model.Wavelet);
			tbScale1 = AddText("Наименьший масштаб, отсчётов:", model.Scale1);
			tbScale2 = AddText("Наибольший масштаб, отсчётов:", model.Scale2);
			cbReconstruction = AddCheck("Восстановление по полосе", model.ReconstructionEnabled);
			nuY1 = AddNumber("Первая строка полосы:", 0, 100000, model.m_recY1);
			nuY2 = AddNumber("Последняя строка полосы:", 0, 100000, model.m_recY2);
			AddPanels(showInfo, showTools);
		}

		/// <summary>
		/// The view writes the band chosen with the mouse, also after the mediator disposed the form.
		/// </summary>
		public int Y1 { set { if (!IsDisposed) nuY1.Value = value; } }
		public int Y2 { set { if (!IsDisposed) nuY2.Value = value; } }
		public bool DoReconstruction { set { if (!IsDisposed) cbReconstruction.Checked = value; } }

		/// <summary>
		/// Refuses a smallest scale that is not positive or not below the largest, and a band whose
		/// first row is below its last.
		/// </summary>
		protected override bool ReadEntries()
		{
			double scale1, scale2;
			if (!base.ReadEntries() || !ReadRange(tbScale1, tbScale2, out scale1, out scale2))
				return false;
			if (scale1 <= 0 || nuY1.Value > nuY2.Value)
			{
				tbScale1.Focus();
				return false;
			}
			m_model.Wavelet = cbWavelet.SelectedIndex;
			m_model.Scale1 = (float)scale1;
			m_model.Scale2 = (float)scale2;
			m_model.ReconstructionEnabled = cbReconstruction.Checked;
			m_model.m_recY1 = (int)nuY1.Value;
			m_model.m_recY2 = (int)nuY2.Value;
			return true;
		}
	}
}
