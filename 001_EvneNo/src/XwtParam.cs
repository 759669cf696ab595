/*
 * Cross-transform parameters with a fixed scale range and only the argument display options
 * persisted. Base construction runs this LoadSettings, so Defaults then fills the remaining
 * fields.
 */
using EvneNo.Properties;

namespace EvneNo
{
public class XwtParam : WaveletParam
{
    public bool ShowArg;
    public int ArgStep;

    public XwtParam()
    {
        Defaults();
        ExtMethod = ExtentionMethod.None;
    }

    public override float Scale1
    {
        get { return 2; }
    }

    public override float Scale2
    {
        // Top scale is 0.34 × DataLength, e.g. 340 for 1000 samples.
        get { return DataLength * 0.17f * 2; }
    }

    public override void LoadSettings()
    {
        Settings settings = Settings.Default;
        ShowArg = settings.XwtShowArg;
        ArgStep = settings.XwtArgStep;
    }

    public override void SaveSettings()
    {
        Settings settings = Settings.Default;
        settings.XwtArgStep = ArgStep;
        settings.XwtShowArg = ShowArg;
    }

    public override object Clone()
    {
        return this.MemberwiseClone();
    }
}
}
