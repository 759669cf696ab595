/*
 * Holds the display and scale settings for a wavelet color plot, mapping image rows to wavelet
 * scales on a linear or logarithmic axis and converting scales to periods and pixel units. The
 * scale range is either derived from DataLength and ImageWidth (all-scales mode) or taken from
 * stored base values. The constructor loads persisted settings through the virtual LoadSettings,
 * so a subclass's override runs there instead of this one.
 */
using System;
using System.Windows.Forms;
using EvneNo.Properties;
namespace EvneNo
{
public class WaveletParam : ColorPlotParam, ICloneable
{
    public enum Wavelets { Gauss, Sombrero, Morlet }
    public Wavelets Wavelet;

    public enum ExtentionMethod { Mirror, Channel, None }
    public ExtentionMethod ExtMethod;

    public bool LogarithmicScale;
    public bool Modulus;

    private float BaseScale1, BaseScale2;
    private bool s1ToL, s2ToL;

    private bool useAllScales;
    public bool ShowCOI;
    public bool ShowSignificance;
    public bool EnableDerivativeView;
    public int DataLength;

    /// <summary>
    /// With an extension method, the transform works on twice the image width; with None it uses
    /// the width as is.
    /// </summary>
    public int ExtendedWidth
    {
        get
        {
            if (ExtMethod == ExtentionMethod.None)
                return ImageWidth;
            return ImageWidth*2;
        }
    }

    /// <summary>
    /// In all-scales mode the lowest scale is samples per pixel, e.g. 1000 / 500 = 2, and the
    /// setter is ignored.
    /// </summary>
    public virtual float Scale1
    {
        get
        {
            if (useAllScales) return (float)DataLength/ImageWidth;
            return BaseScale1;
        }
        set { if (!useAllScales) BaseScale1 = value; }
    }

    /// <summary>
    /// In all-scales mode the top scale is twice DataLength, or four times it when the data are
    /// extended; when S2ToL is set, an assigned value is divided by DataLength before it is stored.
    /// </summary>
    public virtual float Scale2
    {
        get
        {
            if (useAllScales)
            {
                if (ExtMethod == ExtentionMethod.None) return DataLength*2;
                else return DataLength*4;
            }
            return BaseScale2;
        }
        set
        {
            BaseScale2 = S2ToL ? value/DataLength : value;
        }
    }

    public bool S1ToL
    {
        get
        {
            return s1ToL;
        }
        set
        {
        }
    }

    public bool S2ToL
    {
        get { return s2ToL; }
        set
        {
        }
    }

    /// <summary>
    /// When all-scales mode is left with both base scales still zero, the computed range is copied
    /// into them first; after the flag changes, the bases are refreshed from the getters, so
    /// entering all-scales mode stores the derived range.
    /// </summary>
    public bool UseAllScales
    {
        get { return useAllScales; }
        set
        {
            if (useAllScales && BaseScale1 == 0 && BaseScale2 == 0)
            {
                BaseScale1 = Scale1;
                BaseScale2 = Scale2;
            }
            useAllScales = value;
            BaseScale1 = Scale1;
            BaseScale2 = Scale2;
        }
    }

    /// <summary>
    /// Rows at or outside the edges clamp to Scale1 or Scale2. Log case: Scale1 = 2, Scale2 = 32
    /// and ImageHeight = 5 give ratio 2, so y = 2 maps to 8; linear step is 7.5, so y = 2 maps to
    /// 17.
    /// </summary>
    public float YToScale(int y)
    {
        if (y <= 0) return Scale1;
        if (y >= ImageHeight - 1) return Scale2;
        if (LogarithmicScale)
        {
            float ratio = (float)Math.Pow(Scale2 / Scale1, 1d / (ImageHeight - 1));
            return Scale1 * (float)Math.Pow(ratio, y);
        }
        else
        {
            float step = (Scale2 - Scale1) / (ImageHeight - 1);
            return Scale1 + y * step;
        }
    }

    /// <summary>
    /// Inverse of YToScale with rounding: in the log case 8 gives log(4) * 4 / log(16) = 2.
    /// </summary>
    public int ScaleToY(float s)
    {
        if (s < Scale1) return 0;
        if (s > Scale2) return ImageHeight - 1;
        if (LogarithmicScale)
        {
            return Convert.ToInt32(Math.Round(Math.Log(s / Scale1) * (ImageHeight - 1) / Math.Log(Scale2 / Scale1), 0));
        }
        else
        {
            float step = (Scale2 - Scale1) / (ImageHeight - 1);
            return Convert.ToInt32(Math.Round((double)((s - Scale1) / step), 0));
        }
    }

    /// <summary>
    /// Gauss keeps the scale unchanged; Morlet and Sombrero multiply it by a fixed factor.
    /// </summary>
    public float ScaleToPeriod(float s)
    {
        float p = s;
        if (Wavelet == Wavelets.Morlet) p = s * 1.03304f;
        else if (Wavelet == Wavelets.Sombrero) p = s * 3.9738f;
        return p;
    }

    public float Period1
    {
        get { return ScaleToPeriod(Scale1); }
    }

    public float Period2
    {
        get { return ScaleToPeriod(Scale2); }
    }

    /// <summary>
    /// Pixel scales are data scales times ImageWidth / DataLength, e.g. 0.5 for 500 pixels over
    /// 1000 samples, so this divides by that factor before mapping to a row.
    /// </summary>
    public int PixelScaleToY(float s)
    {
        float scale = (float)ImageWidth / DataLength;
        return ScaleToY(s / scale);
    }

    public float YToPixelScale(int y)
    {
        return ScaleToPixelScale(YToScale(y));
    }

    public float ScaleToPixelScale(float s)
    {
        float scale = (float)ImageWidth / DataLength;
        return s * scale;
    }

    public float PixelScale1
    {
        get { return ScaleToPixelScale(Scale1); }
    }

    public float PixelScale2
    {
        get { return ScaleToPixelScale(Scale2); }
    }

    public bool ReconstructionValid
    {
        get
        { return LogarithmicScale; }
    }

    /// <summary>
    /// Display names in the same order as the Wavelets enum, so an enum index selects its name.
    /// </summary>
    public static string[] WaveletFunctions
    {
        get
        {
            string[] names = { "Гаусс", "Сомбреро", "Морле" };
            return names;
        }
    }

    public WaveletParam()
    {
        useAllScales = true;

        LoadSettings();
    }

    public void Defaults()
    {
        Wavelet = Wavelets.Morlet;
        Modulus = false;
        Palette = P_JET;
        LogarithmicScale = true;
        Autoscale = true;
        ExtMethod = ExtentionMethod.Channel;
        ShowLegend = true;
        ShowCOI = false;
        ShowSignificance = false;
    }

    /// <summary>
    /// Out-of-range stored palette, extension or wavelet indices fall back to defaults, and a
    /// logarithmic palette forces modulus display.
    /// </summary>
    public virtual void LoadSettings()
    {
        Settings settings = Settings.Default;
        Palette = settings.WvgPalette;
        if (Palette < 0 || Palette > 4) Palette = P_JET;
        Autoscale = settings.WvgAutoscale;
        ShowLegend = settings.WvgShowLegend;
        LogarithmicScale = settings.WvgLogScale;
        if (settings.WvgExtMethod >= 0 && settings.WvgExtMethod <= 2) ExtMethod = (ExtentionMethod)settings.WvgExtMethod;
        else ExtMethod = ExtentionMethod.Channel;
        if (settings.WvgWavelet >= 0 && settings.WvgWavelet <= 2) Wavelet = (Wavelets)settings.WvgWavelet;
        else Wavelet = Wavelets.Morlet;
        Modulus = settings.WvgModulus;
        ShowCOI = settings.WvgShowCOI;
        ShowSignificance = settings.WvgShowSignificance;
        LogPalette = settings.WvgLogPalette;
        if (LogPalette) Modulus = true;
        EnableDerivativeView = settings.WvgEnableDerivativeView;
    }

    public virtual void SaveSettings()
    {
        Settings settings = Settings.Default;
        settings.WvgPalette = Palette;
        settings.WvgAutoscale = Autoscale;
        settings.WvgShowLegend = ShowLegend;
        settings.WvgLogScale = LogarithmicScale;
        settings.WvgExtMethod = (int)ExtMethod;
        settings.WvgWavelet = (int)Wavelet;
        settings.WvgModulus = Modulus;
        settings.WvgShowCOI = ShowCOI;
        settings.WvgShowSignificance = ShowSignificance;
        settings.WvgLogPalette = LogPalette;
        settings.WvgEnableDerivativeView = EnableDerivativeView;
        settings.Save();
    }

    /// <summary>
    /// Shallow copy: all fields are value types, so the clone is independent.
    /// </summary>
    public virtual object Clone()
    {
        return this.MemberwiseClone();
    }
}
}
