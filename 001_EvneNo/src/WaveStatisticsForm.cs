using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// The wave statistics of a channel (ContentType.WaveStatistics).
    /// </summary>
    public class WaveStatisticsForm : Form
    {
        public WaveStatisticsForm(Channel channel)
        {
        }
    }
}
