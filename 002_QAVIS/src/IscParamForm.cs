using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Настройки ИПХ: число секторов и радиусы кольца в процентах от наибольшего.
	/// </summary>
	public class IscParamForm : ParamForm
	{
		IscParamX m_param;
		NumericUpDown nuN, nuRadius1, nuRadius2;

		public IscParamForm(IscParamX param, bool showInfo)
		{
			m_param = param;
			nuN = AddNumber("Количество секторов:", 1, 360, param.N);
			nuRadius1 = AddNumber("Внутренний радиус, %:", 0, 100, param.Radius1P);
			nuRadius2 = AddNumber("Внешний радиус, %:", 0, 100, param.Radius2P);
			AddPanels(showInfo);
		}

		public IscParamX ParamX { get { return m_param; } }

		/// <summary>
		/// Refuses an inner radius not below the outer one; unchanged percentages keep their radii.
		/// </summary>
		protected override bool ReadEntries()
		{
			if (nuRadius1.Value >= nuRadius2.Value)
			{
				nuRadius1.Focus();
				return false;
			}
			m_param.N = (int)nuN.Value;
			if (m_param.Radius1P != nuRadius1.Value)
				m_param.Radius1P = (int)nuRadius1.Value;
			if (m_param.Radius2P != nuRadius2.Value)
				m_param.Radius2P = (int)nuRadius2.Value;
			return base.ReadEntries();
		}
	}
}
