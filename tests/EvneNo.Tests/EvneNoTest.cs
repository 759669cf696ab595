using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// What the test classes share: a shown main window, a data file written in the README's form
    /// and opened through Файл > Открыть's own method, commands from the channel strips' and the
    /// main menus, modal windows answered once they show, and the program's private members.
    /// </summary>
    [Collection("EvneNo")]
    public abstract class EvneNoTest : IDisposable
    {
        protected MainForm m_form = new MainForm();
        string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // The stored settings, which the views' dialogs save, are put back after each test.
        Dictionary<string, object> m_settings = Properties.Settings.Default.Properties.Cast<SettingsProperty>()
            .ToDictionary(p => p.Name, p => Properties.Settings.Default[p.Name]);

        protected EvneNoTest()
        {
            Directory.CreateDirectory(m_dir);
            m_form.Show();
            // Lets the events a previous test left behind run before this one starts.
            Application.DoEvents();
        }

        public virtual void Dispose()
        {
            m_form.Close();
            Directory.Delete(m_dir, true);
            foreach (var p in m_settings)
                Properties.Settings.Default[p.Key] = p.Value;
            Properties.Settings.Default.Save();
        }

        protected string WriteFile(string name, string text)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// A data file of the header lines and n rows of values.
        /// </summary>
        protected string WriteDataFile(string header, int n, Func<int, IEnumerable<double>> row, string name = "data.txt")
        {
            var text = new StringBuilder(header);
            for (int i = 0; i < n; i++)
                text.AppendLine(string.Join(" ", row(i).Select(v => v.ToString("R", CultureInfo.InvariantCulture))));
            return WriteFile(name, text.ToString());
        }

        /// <summary>
        /// Opens the data file as Файл > Открыть does; the user then selects the whole record.
        /// </summary>
        protected ChannelList Open(string header, int n, Func<int, IEnumerable<double>> row)
        {
            Assert.True(m_form.OpenDataFile(WriteDataFile(header, n, row)));
            ChannelList.Current.ChangeRange(0, n - 1);
            return ChannelList.Current;
        }

        protected static object Field(object owner, string name)
        {
            for (Type t = owner.GetType(); ; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (f != null)
                    return f.GetValue(owner);
            }
        }

        protected static object Call(object owner, string name, params object[] args)
        {
            for (Type t = owner.GetType(); ; t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (m != null)
                    return m.Invoke(owner, args);
            }
        }

        protected static object CallStatic(Type type, string name, params object[] args)
        {
            return type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, args);
        }

        protected static void Click(object owner, string item)
        {
            ((ToolStripItem)Field(owner, item)).PerformClick();
        }

        protected ChannelsForm Strips
        {
            get { return m_form.MdiChildren.OfType<ChannelsForm>().Single(); }
        }

        /// <summary>
        /// A command from the channel strip's context menu, as a click on its item.
        /// </summary>
        protected void ChannelMenu(int id, string item)
        {
            ChannelControl control = Strips.GetById(id);
            Call(control, "BuildMenu");
            Click(control, item);
        }

        /// <summary>
        /// A "… с" submenu command (correlation, cross-spectrum, XWT) with the second channel.
        /// </summary>
        protected void ChannelMenu(int id, string item, int otherId)
        {
            ChannelControl control = Strips.GetById(id);
            Call(control, "BuildMenu");
            var menu = (ToolStripMenuItem)Field(control, item);
            menu.DropDownItems.Cast<ToolStripItem>().Single(i => (int)i.Tag == otherId).PerformClick();
        }

        protected void MainMenu(string item)
        {
            m_form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>())
                .Single(i => i.Name == item).PerformClick();
        }

        protected ViewForm View(string text)
        {
            return m_form.MdiChildren.OfType<ViewForm>().SingleOrDefault(f => f.Text == text);
        }

        protected T Child<T>(string text) where T : Form
        {
            return m_form.MdiChildren.OfType<T>().Single(f => f.Text == text);
        }

        /// <summary>
        /// Answers the next modal window that matches once it is shown.
        /// </summary>
        protected static void WhenShown(Func<Form, bool> match, Action<Form> answer)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (dlg == null)
                    return;
                timer.Dispose();
                answer(dlg);
            };
            timer.Start();
        }

        /// <summary>
        /// Fills the next dialog of type T and presses its OK (button1); a dialog that refuses the
        /// entry stays open and is cancelled. Returns whether it closed with OK.
        /// </summary>
        protected static Func<bool> AnswerOK<T>(Action<Form> fill) where T : Form
        {
            bool ok = false;
            WhenShown(f => f is T, dlg =>
            {
                fill(dlg);
                Find<Button>(dlg, "button1").PerformClick();
                ok = dlg.DialogResult == DialogResult.OK;
                if (!ok)
                    dlg.DialogResult = DialogResult.Cancel;
            });
            return () => ok;
        }

        /// <summary>
        /// Drags a band over the plot from pixel x1 to x2 in band selection mode.
        /// </summary>
        protected static void DragBand(SpectrumView view, int x1, int x2)
        {
            ((ViewForm)view.Parent).IsInBandSelectionMode = true;
            var r = view.PlotRectangle;
            Call(view, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.Left + x1, r.Top, 0));
            Call(view, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 1, r.Left + x2, r.Top, 0));
        }

        /// <summary>
        /// The exception the action throws, or that the window events it leaves behind throw.
        /// </summary>
        protected static Exception Thrown(Action action)
        {
            Exception thrown = null;
            System.Threading.ThreadExceptionEventHandler caught = (s, e) => thrown = thrown ?? e.Exception;
            Application.ThreadException += caught;
            try
            {
                action();
                Application.DoEvents();
            }
            catch (Exception e)
            {
                thrown = e;
            }
            Application.ThreadException -= caught;
            return thrown;
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        protected static void Type(Control parent, string box, string text)
        {
            Find<TextBox>(parent, box).Text = text;
        }
    }
}
