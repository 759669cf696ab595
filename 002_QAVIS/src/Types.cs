namespace QAVIS
{
	/// <summary>
	/// Defaults for new views that MainForm takes over when a view changes them.
	/// </summary>
	public enum DefaultParameter { OneDGraphMax, OneDGraphMin, SectionWidth, Diameter }

	public delegate void DefaultsChangedEventHandler(object sender, DefaultsChangedEventArg e);

	/// <summary>
	/// Frequency filter of the 2-D correlation; the values cross to QAVISwin32.
	/// </summary>
	public enum FilterType { None = 0, Lowpass = 1, Bandpass = 2, Highpass = 3 }

	/// <summary>
	/// How screen pixels become values: by the source channel, a palette file or the colours of a
	/// screen area.
	/// </summary>
	public enum PaletteOptions { NoPalette, FilePalette, ScreenPalette }

	/// <summary>
	/// Apodization window; the values cross to QAVISwin32.
	/// </summary>
	public enum ApFunction { None = 0, Hann = 1, Hamming = 2 }

	/// <summary>
	/// Mother wavelet of the scaleogram, in the order of its names in Strings; the values cross to
	/// QAVISwin32.
	/// </summary>
	public enum WaveletType { Gauss = 0, Sombrero = 1, Morlet = 2 }

	public static class Win32
	{
		public const int WM_KEYDOWN = 0x100;
		public const int WM_SYSKEYDOWN = 0x104;
	}
}
