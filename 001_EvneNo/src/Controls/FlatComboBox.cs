using System.Windows.Forms;

namespace EvneNo.Controls
{
    /// <summary>
    /// A combo box drawn flat; otherwise a plain ComboBox. QAVIS's ColorPicker derives from it too.
    /// </summary>
    public class FlatComboBox : ComboBox
    {
        public FlatComboBox()
        {
            FlatStyle = FlatStyle.Flat;
        }
    }
}
