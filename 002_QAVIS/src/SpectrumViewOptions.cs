/*
 * Builds the 2-D spectrum window's settings from a Spectrum2d and hands the chosen palette, square
 * mode, zoom, search-area shape and max-tracking flag back through getters for the caller to
 * apply. The selection's width and height are display-only: the form seeds them from the
 * spectrum's selector, and the view rewrites them through the two setters while the user drags.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Настройки окна двумерного спектра.
	/// </summary>
	public class SpectrumViewOptions : ParamForm
	{
		TextBox tbWidth, tbHeight;
		ComboBox cbPalette, cbSearchArea;
		CheckBox cbSquare, cbMoveMax;
		NumericUpDown nuZoom;

		public SpectrumViewOptions(Spectrum2d sp, bool showInfo, bool showTools)
		{
			AddPixelSize(AppSettings.PixelLength, AppSettings.PixelUnits);
			// The selector is cast to RectSelector, so a spectrum whose selector is of any other
			// type throws InvalidCastException here.
			Rectangle r = ((RectSelector)sp.GetSelector()).SelectedRectangle;
			tbWidth = AddText("Ширина области, пикс.:", r.Width);
			tbHeight = AddText("Высота области, пикс.:", r.Height);
			// Read-only and returned by no getter, so the user can change the selection size only
			// on the plot, never in this form.
			tbWidth.ReadOnly = tbHeight.ReadOnly = true;
			cbPalette = AddList("Палитра:", Palettes.GetPalettes(), sp.Palette);
			cbSquare = AddCheck("Квадратный спектр", sp.SquareSpectrum);
			nuZoom = AddNumber("Увеличение спектра:", 1, 4, sp.ZoomFactor);
			// The list's order must match SpectrumSettings.SearchAreaShapes, because the index is
			// cast to the enum here and cast back from SelectedIndex: item 0 means the first
			// member, item 1 the second.
			cbSearchArea = AddList("Область поиска максимума:", new string[] { "прямоугольник", "кольцо" }, (int)sp.SearchAreaShape);
			cbMoveMax = AddCheck("Перемещать область за максимумом", sp.MoveMaxRect);
			AddPanels(showInfo, showTools);
		}

		public int Palette { get { return cbPalette.SelectedIndex; } }
		public bool SquareSpectrum { get { return cbSquare.Checked; } }
		public int ZoomFactor { get { return (int)nuZoom.Value; } }
		public bool MoveMaxRect { get { return cbMoveMax.Checked; } }
		public SpectrumSettings.SearchAreaShapes SearchAreaShape { get { return (SpectrumSettings.SearchAreaShapes)cbSearchArea.SelectedIndex; } }

		/// <summary>
		/// The view keeps writing the selection size, also after the mediator disposed the form.
		/// </summary>
		public int SelectedWidth
		{
			set { if (!IsDisposed) tbWidth.Text = value.ToString(); }
		}

		public int SelectedHeight
		{
			set { if (!IsDisposed) tbHeight.Text = value.ToString(); }
		}
	}
}
