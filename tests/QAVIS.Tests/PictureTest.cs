using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QAVIS.Tests
{
    /// <summary>
    /// MainForm on the Xvfb screen, its buttons and dialogs worked by their texts as a user works
    /// them, and a picture of known content that the test puts up where a selector samples: a
    /// borderless window shown after the views, so nothing covers it but the selectors, which the
    /// screen source leaves out. Files are written in a directory of their own.
    /// </summary>
    public abstract class PictureTest : IDisposable
    {
        protected MainForm main;
        protected Form picture = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, ShowInTaskbar = false };
        protected string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        string previousDirectory = Directory.GetCurrentDirectory();

        /// <summary>
        /// frequencyIndex sets MainForm's timer interval (AppSettings.Frequencies: 0 is 15 ms, 7 is 1 s).
        /// </summary>
        protected PictureTest(int frequencyIndex)
        {
            Directory.CreateDirectory(directory);
            Directory.SetCurrentDirectory(directory);
            AppSettings.m_curFreqIndex = frequencyIndex;
            main = new MainForm();
            main.Show();
        }

        public virtual void Dispose()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Reverse().ToList())
                if (!(f is Selector) && !f.IsDisposed)
                    f.Close();
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(directory, true);
        }

        /// <summary>
        /// Puts the picture colour(x, y), x and y counted from the top left of area, over area.
        /// </summary>
        protected void Show(Rectangle area, Func<int, int, Color> colour)
        {
            picture.Bounds = area;
            picture.Show();
            Paint(area, colour);
            Application.DoEvents();
        }

        /// <summary>
        /// Changes the picture shown, at once.
        /// </summary>
        protected void Paint(Rectangle area, Func<int, int, Color> colour)
        {
            Bitmap bmp = new Bitmap(area.Width, area.Height);
            for (int y = 0; y < area.Height; y++)
                for (int x = 0; x < area.Width; x++)
                    bmp.SetPixel(x, y, colour(x, y));
            picture.BackgroundImage = bmp;
            picture.Bounds = area;
            using (Graphics g = picture.CreateGraphics())
                g.DrawImageUnscaled(bmp, 0, 0);
            // A round trip to the X server (the pointer's position) has it draw the picture before
            // the screen is read.
            Point unused = Cursor.Position;
        }

        /// <summary>
        /// Has xdotool work the pointer and waits until done.
        /// </summary>
        protected static void Pointer(string actions, Func<bool> done)
        {
            System.Diagnostics.Process.Start("xdotool", actions).WaitForExit();
            for (int i = 0; i < 500 && !done(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        protected static Color Grey(int level)
        {
            return Color.FromArgb(level, level, level);
        }

        protected static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        /// <summary>
        /// Clicks the toolbar button with the text and returns the form of type T it opened.
        /// </summary>
        protected static T Click<T>(Form form, string text) where T : Form
        {
            All(form).OfType<ToolStrip>().SelectMany(t => t.Items.OfType<ToolStripButton>()).First(b => b.Text == text).PerformClick();
            return Application.OpenForms.OfType<T>().Last();
        }

        protected static void Click(Form form, string text)
        {
            Click<Form>(form, text);
        }

        /// <summary>
        /// The field in the row labelled label.
        /// </summary>
        protected static T Field<T>(Form dlg, string label) where T : Control
        {
            Control l = All(dlg).First(c => c is Label && c.Text == label);
            return (T)l.Parent.Controls[l.Parent.Controls.GetChildIndex(l) + 1];
        }

        protected static void Type(Form dlg, string label, string text)
        {
            Field<TextBox>(dlg, label).Text = text;
        }

        protected static void Press(Form dlg, string button)
        {
            All(dlg).OfType<Button>().First(b => b.Text == button).PerformClick();
        }

        /// <summary>
        /// The texts of the view's information panel.
        /// </summary>
        protected static string Shown(Form view)
        {
            return string.Join(" ", All(view).OfType<DisplayBox>().Select(b => b.Text));
        }

        /// <summary>
        /// The one file written in folder whose name matches pattern, line by line.
        /// </summary>
        protected string[] Written(string folder, string pattern)
        {
            return File.ReadAllLines(Directory.GetFiles(Path.Combine(directory, folder), pattern).Single(), System.Text.Encoding.Default);
        }
    }
}
