/*
 * Builds the options dialog for a point time sweep: sweep length, average and RMSD flags, selector
 * diameter, the plotter's graph range, correlation sample count, and both panel flags. The
 * properties read the controls directly.
 */
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Настройки окна временной развёртки в точке.
	/// </summary>
	public class PointViewOptions : ParamForm
	{
		NumericUpDown nuBuffer, nuDiameter, nuCache;
		CheckBox cbAverage, cbRmsd;

		public PointViewOptions(Spectrum0d sp, bool showInfo, bool showTools, SourcePlotter plotter, int cacheSize)
		{
			nuBuffer = AddNumber("Длина развёртки, отсчётов:", 8, 10000, sp.BufferLength);
			cbAverage = AddCheck("Среднее", sp.ShowAverage);
			cbRmsd = AddCheck("СКО", sp.ShowRmsd);
			// The spectrum's selector must be a PointSelector; any other selector throws
			// InvalidCastException here.
			nuDiameter = AddNumber("Диаметр, пикс.:", 1, 601, ((PointSelector)sp.GetSelector()).SelectedDiameter);
			AddPlotterRange(plotter);
			nuCache = AddNumber("Отсчётов корреляции:", 2, 1000, cacheSize);
			AddPanels(showInfo, showTools);
		}

		public int BufferLength { get { return (int)nuBuffer.Value; } }
		public bool ShowAverage { get { return cbAverage.Checked; } }
		public bool ShowRmsd { get { return cbRmsd.Checked; } }
		public int SelectorDiameter { get { return (int)nuDiameter.Value; } }
		public int CacheSize { get { return (int)nuCache.Value; } }

		/// <summary>
		/// At least one of the average and the RMSD must be shown.
		/// </summary>
		protected override bool ReadEntries()
		{
			// The base runs first, so the plotter range is already written even when both boxes
			// are unchecked; that refusal focuses no control.
			return base.ReadEntries() && (cbAverage.Checked || cbRmsd.Checked);
		}
	}
}
