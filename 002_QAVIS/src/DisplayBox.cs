/*
 * Label that shows a list of lines. Each add or clear, and each resize, rejoins the list with
 * newlines into Text.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace QAVIS
{
    public class DisplayBox : Label
    {
        private List<string> lines;

        public DisplayBox()
        {
            AutoSize = false;
            lines = new List<string>();
            BackColor = Color.White;
            BorderStyle = BorderStyle.None;
        }

        public void DeleteLines()
        {
            lines.Clear();
            UpdateText();
        }

        public void AddLines(string[] strs)
        {
            lines.AddRange(strs);
            UpdateText();
        }

        public void AddLine(string str)
        {
            lines.Add(str);
            UpdateText();
        }
        
        private void UpdateText()
        {
            // An empty list gives empty text.
            Text = string.Join("\n", lines.ToArray());
        }

        /// <summary>
        /// A resize sets the same text again, which the label redraws.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateText();
        }
    }
}
