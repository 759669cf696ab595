namespace EvneNo
{
    /// <summary>
    /// Cross-spectrum parameters. The caller passes the settings in use, so the dialog edits a
    /// copy, read back through Parameters after OK.
    /// </summary>
    public class CrossSpectrumViewOptions : FrequencyDomainViewOptions
    {
        CrossSpectrumViewSettings m_param;

        public CrossSpectrumViewOptions(CrossSpectrumViewSettings param)
        {
            m_param = (CrossSpectrumViewSettings)param.Clone();
            Name = "CrossSpectrumViewOptions";
            Text = "Параметры (Кросс-спектр)";
            cbLevel.Text = "Уровень значимости когерентности";
            SetEstimate(param.useWelch, param.welchParam, param.periodogramParam, param.displayParam.xlog,
                param.showSignificantLevel, param.significantLevel);
        }

        public CrossSpectrumViewSettings Parameters
        {
            get { return m_param; }
        }

        protected override bool Accept()
        {
            // The significance level needs at least two averaged segments (SignificantLevel).
            if (cbLevel.Checked && (rbWelch.Checked ? m_segments : m_smoothing) < 2)
                return false;
            m_param.useWelch = rbWelch.Checked;
            StoreEstimate(m_param.welchParam, ref m_param.periodogramParam);
            m_param.displayParam.xlog = cbXLog.Checked;
            m_param.showSignificantLevel = cbLevel.Checked;
            m_param.significantLevel = m_level;
            return true;
        }
    }
}
