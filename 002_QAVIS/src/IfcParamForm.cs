using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Настройки ИЧХ: число колец, радиусы в процентах от наибольшего, сектор и его ширина в
	/// градусах, противоположный сектор.
	/// </summary>
	public class IfcParamForm : ParamForm
	{
		IfcParamX m_param;
		NumericUpDown nuN, nuRadius1, nuRadius2, nuAngle1, nuAngle2;
		CheckBox cbFull;

		public IfcParamForm(IfcParamX param, bool showInfo)
		{
			m_param = param;
			nuN = AddNumber("Количество колец:", 1, 1000, param.N);
			nuRadius1 = AddNumber("Внутренний радиус, %:", 0, 100, param.Radius1P);
			nuRadius2 = AddNumber("Внешний радиус, %:", 0, 100, param.Radius2P);
			nuAngle1 = AddNumber("Направление сектора, град.:", 0, 359, param.angle1);
			nuAngle2 = AddNumber("Ширина сектора, град.:", 1, 360, param.angle2);
			cbFull = AddCheck("И противоположный сектор", param.Full);
			AddPanels(showInfo);
		}

		public IfcParamX ParamX { get { return m_param; } }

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
			m_param.angle1 = (int)nuAngle1.Value;
			m_param.angle2 = (int)nuAngle2.Value;
			m_param.Full = cbFull.Checked;
			return base.ReadEntries();
		}
	}
}
