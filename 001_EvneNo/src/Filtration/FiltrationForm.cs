using System.Windows.Forms;

namespace EvneNo.Filtration
{
    /// <summary>
    /// The filtration tool window of MainForm.
    /// </summary>
    public class FiltrationForm : Form
    {
        /// <summary>
        /// The wavelet filter page; MainForm hands it to each wavelet view (SetFiltrationControl).
        /// </summary>
        public FiltrationWavelet WaveletControl { get; } = new FiltrationWavelet();

        /// <summary>
        /// Shows the window for the channel the filters apply to.
        /// </summary>
        public void SetChannel(Channel channel)
        {
        }

        /// <summary>
        /// Takes the band picked on a spectrum: cut-off frequencies in Hz and the Butterworth order
        /// for the channel.
        /// </summary>
        public void SetFilterParam(double f1, double f2, int order, int channelId)
        {
        }
    }
}
