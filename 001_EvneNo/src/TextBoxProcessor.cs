/*
 * Filters a WinForms TextBox's text in place, rebuilding it one character at a time and then
 * replacing TextBox.Text with the result, so the caret position is not kept.
 */
using System.Windows.Forms;

namespace EvneNo
{
public class TextBoxProcessor
{
    /// <summary>
    /// Keeps digits, the first decimal separator, one 'e' or 'E' only after that separator, and '-'
    /// either at input index 0 (when signed) or anywhere after the exponent; with separator "," the
    /// text "-1,2,3e-4x" becomes "-1,23e-4", while "1e5" becomes "15".
    /// </summary>
    public static void ProcessDecimal(TextBox txt, bool signed = true)
    {
        string dotsep = MainSettings.m_nfi.NumberDecimalSeparator;
        string outStr = "";
        bool isSeparated = false;
        bool isExponential = false;
        for (int i = 0; i < txt.Text.Length; i++)
        {
            char ch = txt.Text[i];
            if (ch == '-' && (i == 0 && signed || isExponential))
            {
                outStr += ch;
                continue;
            }
            if (ch.ToString() == dotsep)
            {
                if (!isSeparated)
                {
                    outStr += ch;
                    isSeparated = true;
                }
                continue;
            }
            if (ch == 'E' || ch == 'e')
            {
                if (!isExponential && isSeparated)
                {
                    outStr += ch;
                    isExponential = true;
                }
                continue;
            }
            if (char.IsNumber(ch))
            {
                outStr += ch;
            }
        }
        txt.Text = outStr;
    }

    /// <summary>
    /// Keeps only characters for which char.IsNumber is true, so signs and separators are dropped:
    /// "-12.5" becomes "125".
    /// </summary>
    public static void ProcessInteger(TextBox txt)
    {
        string outStr = "";
        string text = txt.Text;
        for (int i = 0; i < text.Length; i++)
        {
            char ch = text[i];
            if (char.IsNumber(ch))
            {
                outStr += ch;
            }
        }
        txt.Text = outStr;
    }
}
}
