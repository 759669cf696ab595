/*
 * Builds the general options dialog from AppSettings: pixel size, polling frequency, source
 * channel, palette source with its value and index range, the on-screen palette rectangle, marker
 * flags, frame and marker colours, frame thickness and arrow stretch. Most properties read the
 * controls directly, but MinValue, MaxValue and ArrowStretchFactor are parsed from text and hold
 * values only after ReadEntries has accepted all entries.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Wellanix.Controls.ColorPicker;

namespace QAVIS
{
	/// <summary>
	/// Общие настройки: размер пикселя, частота опроса, канал или палитра источника, маркеры и
	/// рамки выделителей. Текущие значения берутся из AppSettings, MainForm применяет и сохраняет.
	/// </summary>
	public class MainOptions : ParamForm
	{
		ComboBox cbFrequency, cbSource, cbPalette;
		TextBox tbPaletteFile, tbMinValue, tbMaxValue, tbArrowStretch;
		NumericUpDown nuMinIndex, nuMaxIndex, nuX, nuY, nuWidth, nuHeight, nuThickness;
		CheckBox cbSpectrumMarkers, cbSectionMarkers, cbCorrelationMarkers, cbContrast;
		ColorPicker cpFrame, cpMarker;

		public MainOptions(int sourceType)
		{
			AddPixelSize(AppSettings.PixelLength, AppSettings.PixelUnits);
			cbFrequency = AddList("Частота опроса:", AppSettings.Frequencies, AppSettings.m_curFreqIndex);
			cbSource = AddList("Канал источника:", SourceTypes.GetSourceTypes(), sourceType);
			// The list order must match PaletteOptions, because PaletteOption casts the selected
			// index straight to that enum.
			cbPalette = AddList("Палитра:", new string[] { "нет", "из файла", "с экрана" }, (int)AppSettings.paletteOption);
			tbPaletteFile = AddText("Файл палитры:", AppSettings.paletteFileName);
			tbMinValue = AddText("Наименьшее значение:", AppSettings.minValue);
			tbMaxValue = AddText("Наибольшее значение:", AppSettings.maxValue);
			nuMinIndex = AddNumber("Первый индекс палитры:", 0, 255, AppSettings.minPaletteInd);
			nuMaxIndex = AddNumber("Последний индекс палитры:", 0, 255, AppSettings.maxPaletteInd);
			Rectangle r = AppSettings.screenPaletteRect;
			// AddNumber clamps a stored rectangle that falls outside these ranges, so a saved
			// width of 0 shows as 1.
			nuX = AddNumber("Палитра на экране, X:", 0, 100000, r.X);
			nuY = AddNumber("Y:", 0, 100000, r.Y);
			nuWidth = AddNumber("Ширина:", 1, 100000, r.Width);
			nuHeight = AddNumber("Высота:", 1, 100000, r.Height);
			cbSpectrumMarkers = AddCheck("Маркеры спектра", AppSettings.UseSpectrumMarkers);
			cbSectionMarkers = AddCheck("Маркеры сечения", AppSettings.UseSectionMarkers);
			cbCorrelationMarkers = AddCheck("Маркеры корреляции", AppSettings.UseCorrelationMarkers);
			// The marker boxes are disabled when markers cannot be used, but their Checked state
			// is still reported by the properties.
			cbSpectrumMarkers.Enabled = cbSectionMarkers.Enabled = cbCorrelationMarkers.Enabled = AppSettings.IsOktoUseMarkers;
			CustomColorCollection colors = new CustomColorCollection();
			// The same list of non-system known colours is given to both pickers.
			foreach (KnownColor k in Enum.GetValues(typeof(KnownColor)))
				if (!Color.FromKnownColor(k).IsSystemColor)
					colors.Add(Color.FromKnownColor(k));
			cpFrame = AddRow("Цвет рамки:", new ColorPicker());
			cpFrame.Items = colors;
			// The picker is matched by colour name, and FrameColor and MarkerColor hand back the
			// selected name as text, not as a Color.
			cpFrame.SelectedText = AppSettings.FrameColor.Name;
			cpMarker = AddRow("Цвет маркеров:", new ColorPicker());
			cpMarker.Items = colors;
			cpMarker.SelectedText = AppSettings.MarkerColor.Name;
			cbContrast = AddCheck("Контрастная рамка", AppSettings.FrameContrast);
			nuThickness = AddNumber("Толщина рамки:", 1, 10, AppSettings.FrameThickness);
			tbArrowStretch = AddText("Растяжение стрелки:", AppSettings.ArrowStretchFactor);
		}

		/// <summary>
		/// An index into AppSettings.Frequencies, not a frequency value.
		/// </summary>
		public int SelectedFrequency { get { return cbFrequency.SelectedIndex; } }
		public int SelectedSource { get { return cbSource.SelectedIndex; } }
		public PaletteOptions PaletteOption { get { return (PaletteOptions)cbPalette.SelectedIndex; } }
		public string PaletteFile { get { return tbPaletteFile.Text; } }
		public float MinValue { get; private set; }
		public float MaxValue { get; private set; }
		public int MinPaletteIndex { get { return (int)nuMinIndex.Value; } }
		public int MaxPaletteIndex { get { return (int)nuMaxIndex.Value; } }
		public Rectangle PaletteRectangle { get { return new Rectangle((int)nuX.Value, (int)nuY.Value, (int)nuWidth.Value, (int)nuHeight.Value); } }
		public bool UseSpectrumMarkers { get { return cbSpectrumMarkers.Checked; } }
		public bool UseSectionMarkers { get { return cbSectionMarkers.Checked; } }
		public bool UseCorrelationMarkers { get { return cbCorrelationMarkers.Checked; } }
		public string FrameColor { get { return cpFrame.SelectedText; } }
		public string MarkerColor { get { return cpMarker.SelectedText; } }
		public bool FrameContrast { get { return cbContrast.Checked; } }
		public int FrameThickness { get { return (int)nuThickness.Value; } }
		public double ArrowStretchFactor { get; private set; }

		protected override bool ReadEntries()
		{
			double min, max, stretch;
			// The base entries are checked first, then the value range, then the stretch;
			// evaluation stops at the first refusal, so that box keeps the focus and later boxes
			// are not parsed. A minimum of 0 and a maximum of 0 are refused because ReadRange
			// needs the minimum strictly below the maximum.
			if (!base.ReadEntries() || !ReadRange(tbMinValue, tbMaxValue, out min, out max) || !ReadNumber(tbArrowStretch, out stretch))
				return false;
			// Equal indices are accepted: 10 and 10 pass, while 11 and 10 are refused and the
			// first index gets the focus.
			if (nuMinIndex.Value > nuMaxIndex.Value)
			{
				nuMinIndex.Focus();
				return false;
			}
			// The parsed values are stored only once every check has passed, so a refused entry
			// leaves the earlier values in place.
			MinValue = (float)min;
			MaxValue = (float)max;
			ArrowStretchFactor = stretch;
			return true;
		}
	}
}
