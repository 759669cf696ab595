/*
 * Correlation view settings with a regression flag, loaded at construction after the base
 * settings. SaveSettings only writes the flag into Properties.Settings.Default, without calling
 * Save. Clone is a shallow copy.
 */
namespace EvneNo
{
    public class CorrelationViewSettings: ViewSettings
    {
        public bool ShowRegression;

        public CorrelationViewSettings()
        {
            LoadSettings();
        }

        public override void LoadSettings()
        {
            base.LoadSettings();
            ShowRegression = Properties.Settings.Default.CorrRegression;
        }

        public override void SaveSettings()
        {
            Properties.Settings.Default.CorrRegression = ShowRegression;
        }

        public override object Clone()
        {
            return (CorrelationViewSettings)this.MemberwiseClone();
        }
    }
}
