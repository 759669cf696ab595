/*
 * Builds numeric fields from the section window's current values and returns what the user entered
 * through getters; nothing is written to a model here, so the caller has to read SelectorWidth,
 * CacheSize, SedLeftSample and SedLength itself.
 */
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Настройки окна сечения. Осадок: SedLength точек (не больше длины сечения), пронумерованных от
	/// SedLeftSample.
	/// </summary>
	public class SectionViewOptions : ParamForm
	{
		NumericUpDown nuWidth, nuCache, nuSedLeft, nuSedLength;

		public SectionViewOptions(int lineLength, bool showInfo, bool showTools, SourcePlotter plotter, int selectorWidth,
			int cacheSize, int sedLeft, float sedLength)
		{
			AddPixelSize(AppSettings.PixelLength, AppSettings.PixelUnits);
			nuWidth = AddNumber("Ширина сечения, пикс.:", 1, 40, selectorWidth);
			AddPlotterRange(plotter);
			nuCache = AddNumber("Отсчётов корреляции:", 2, 1000, cacheSize);
			nuSedLeft = AddNumber("Первая точка осадка:", 0, 100000, sedLeft);
			// lineLength sits in the place the other calls give their upper limit, which keeps the
			// sediment no longer than the section; the float sedLength is truncated, so 12.7 is
			// shown as 12.
			nuSedLength = AddNumber("Точек осадка:", 0, lineLength, (int)sedLength);
			AddPanels(showInfo, showTools);
		}

		public int SelectorWidth { get { return (int)nuWidth.Value; } }
		public int CacheSize { get { return (int)nuCache.Value; } }
		public int SedLeftSample { get { return (int)nuSedLeft.Value; } }
		public float SedLength { get { return (float)nuSedLength.Value; } }
	}
}
