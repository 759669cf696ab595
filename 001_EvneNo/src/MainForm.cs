using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Shows the progress of a long native calculation, in percent.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ProgressProc(int percent);

    /// <summary>
    /// The main window: the MDI parent of the channel strips, the views and the tool windows.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Static, so the delegate handed to the native library stays alive.
        /// </summary>
        public static ProgressProc m_displayProgressProc;
        public Filtration.FiltrationForm m_filtrationForm;

        public MainForm()
        {
            IsMdiContainer = true;
            Text = "EvneNo";
        }
    }
}
