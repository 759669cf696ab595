using System.Collections;
using System.Drawing;

namespace Wellanix.Controls.ColorPicker
{
    /// <summary>
    /// The colours a ColorPicker lists.
    /// </summary>
    public interface ColorCollection : IEnumerable
    {
        Color this[int iColor] { get; }
        int IndexOf(string ColorName);
    }
}
