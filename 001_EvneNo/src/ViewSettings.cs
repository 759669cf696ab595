namespace EvneNo
{
    /// <summary>
    /// Display options that a ViewForm shares with its plots. Grid, sample circles and
    /// interpolation are not stored, so the base LoadSettings and SaveSettings have nothing to
    /// keep; the derived settings store their own values.
    /// </summary>
    public class ViewSettings
    {
        public bool Samples;
        public bool Interpolation;
        public bool Grid = true;
        public ScalingTypes ScalingType;

        public virtual void LoadSettings()
        {
        }

        public virtual void SaveSettings()
        {
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public virtual void NotStoredDefault()
        {
            Grid = true;
            Interpolation = false;
        }

        public virtual void Default()
        {
            NotStoredDefault();
        }
    }

    /// <summary>
    /// The displayed band is kept as fractions of the sampling rate, 0 to 0.5, so views added
    /// later open at the same zoom.
    /// </summary>
    public class FrequencyDomainSettings : ViewSettings
    {
        public double lowDisplayedFrequency;
        public double highDisplayedFrequency = 0.5;
    }
}
