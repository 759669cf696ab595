/*
 * Declares user-scoped settings kept through ApplicationSettingsBase. Each property reads and
 * writes the base indexer with its own name as the key, and each default is a string that the
 * settings system converts to the property's type. One synchronized instance is created in the
 * static initializer and exposed through Default.
 */
using System.Configuration;
using System.Drawing;

namespace QAVIS.Properties
{
	/// <summary>
	/// Настройки пользователя, которые читает и сохраняет AppSettings (user.config).
	/// </summary>
	public sealed class Settings : ApplicationSettingsBase
	{
		/// <summary>
		/// Synchronized wraps the instance so that reads and writes through it are thread-safe.
		/// </summary>
		private static Settings defaultInstance = (Settings)Synchronized(new Settings());

		public static Settings Default
		{
			get { return defaultInstance; }
		}

		[UserScopedSetting, DefaultSettingValue("3")]
		public int appCurFreqIndex { get { return (int)this["appCurFreqIndex"]; } set { this["appCurFreqIndex"] = value; } }
		[UserScopedSetting, DefaultSettingValue("1")]
		public double appPixelLength { get { return (double)this["appPixelLength"]; } set { this["appPixelLength"] = value; } }
		[UserScopedSetting, DefaultSettingValue("")]
		public string appPixelUnits { get { return (string)this["appPixelUnits"]; } set { this["appPixelUnits"] = value; } }
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool appUseSpMarkers { get { return (bool)this["appUseSpMarkers"]; } set { this["appUseSpMarkers"] = value; } }
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool appUseCorrMarkers { get { return (bool)this["appUseCorrMarkers"]; } set { this["appUseCorrMarkers"] = value; } }
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool appUseSecMarkers { get { return (bool)this["appUseSecMarkers"]; } set { this["appUseSecMarkers"] = value; } }
		/// <summary>
		/// Colour defaults are given by name and converted to Color when the setting is first read.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("Yellow")]
		public Color appMarkerColor { get { return (Color)this["appMarkerColor"]; } set { this["appMarkerColor"] = value; } }
		[UserScopedSetting, DefaultSettingValue("Red")]
		public Color appFrameColor { get { return (Color)this["appFrameColor"]; } set { this["appFrameColor"] = value; } }
		[UserScopedSetting, DefaultSettingValue("True")]
		public bool appFrameContrast { get { return (bool)this["appFrameContrast"]; } set { this["appFrameContrast"] = value; } }
		[UserScopedSetting, DefaultSettingValue("2")]
		public int appFrameThickness { get { return (int)this["appFrameThickness"]; } set { this["appFrameThickness"] = value; } }
		[UserScopedSetting, DefaultSettingValue("1")]
		public double appArrowStretchFactor { get { return (double)this["appArrowStretchFactor"]; } set { this["appArrowStretchFactor"] = value; } }
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool appUsePalette { get { return (bool)this["appUsePalette"]; } set { this["appUsePalette"] = value; } }
		[UserScopedSetting, DefaultSettingValue("")]
		public string appPaletteFileName { get { return (string)this["appPaletteFileName"]; } set { this["appPaletteFileName"] = value; } }
		/// <summary>
		/// The defaults of 0 for the minimum and 1 for the maximum satisfy the
		/// minimum-below-maximum rule that MainOptions applies to these values.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("1")]
		public float appMaxValue { get { return (float)this["appMaxValue"]; } set { this["appMaxValue"] = value; } }
		[UserScopedSetting, DefaultSettingValue("0")]
		public float appMinValue { get { return (float)this["appMinValue"]; } set { this["appMinValue"] = value; } }
		/// <summary>
		/// The default index range of 0 to 245 lies within the 0 to 255 that MainOptions allows.
		/// </summary>
		[UserScopedSetting, DefaultSettingValue("245")]
		public int appMaxPaletteInd { get { return (int)this["appMaxPaletteInd"]; } set { this["appMaxPaletteInd"] = value; } }
		[UserScopedSetting, DefaultSettingValue("0")]
		public int appMinPaletteInd { get { return (int)this["appMinPaletteInd"]; } set { this["appMinPaletteInd"] = value; } }
		[UserScopedSetting, DefaultSettingValue("True")]
		public bool spAutoAdjust { get { return (bool)this["spAutoAdjust"]; } set { this["spAutoAdjust"] = value; } }
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool spApodization { get { return (bool)this["spApodization"]; } set { this["spApodization"] = value; } }
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool spSquare { get { return (bool)this["spSquare"]; } set { this["spSquare"] = value; } }
		[UserScopedSetting, DefaultSettingValue("0")]
		public int spSearchAreaShape { get { return (int)this["spSearchAreaShape"]; } set { this["spSearchAreaShape"] = value; } }
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool spUseFindMax { get { return (bool)this["spUseFindMax"]; } set { this["spUseFindMax"] = value; } }
		[UserScopedSetting, DefaultSettingValue("False")]
		public bool spMoveMaxRect { get { return (bool)this["spMoveMaxRect"]; } set { this["spMoveMaxRect"] = value; } }
		[UserScopedSetting, DefaultSettingValue("0")]
		public int spPalette { get { return (int)this["spPalette"]; } set { this["spPalette"] = value; } }
	}
}
