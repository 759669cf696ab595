using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// The main window as the program runs it: a data file opened through MainForm, views opened
    /// from the channel strips' and the views' own menus, modal dialogs answered once they show.
    /// </summary>
    [Collection("EvneNo")]
    public class MainFormTests : IDisposable
    {
        MainForm m_form = new MainForm();
        string m_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public MainFormTests()
        {
            Directory.CreateDirectory(m_dir);
            m_form.Show();
            // Lets the events a previous test left behind run before this one starts.
            Application.DoEvents();
        }

        public void Dispose()
        {
            m_form.Close();
            Directory.Delete(m_dir, true);
        }

        /// <summary>
        /// A record of n samples at 4 Hz: a wave, a speed and a direction.
        /// </summary>
        string WriteDataFile(string name, int nchan = 3, int n = 1024)
        {
            var text = new StringBuilder("# freq = 4\n# start = 2024-05-01 12:00:00\n# names = Level; Speed; Dir\n");
            for (int i = 0; i < n; i++)
            {
                double[] row = { Math.Sin(i / 5.0), 5 + Math.Sin(i / 100.0), 180 + 90 * Math.Sin(i / 70.0) };
                text.AppendLine(string.Join(" ", row.Take(nchan).Select(v => v.ToString("F4", MainSettings.m_nfi))));
            }
            string path = Path.Combine(m_dir, name);
            File.WriteAllText(path, text.ToString());
            return path;
        }

        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        static void Call(object owner, string name, params object[] args)
        {
            owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, args);
        }

        ChannelsForm Strips
        {
            get { return m_form.MdiChildren.OfType<ChannelsForm>().Single(); }
        }

        /// <summary>
        /// A command from the channel strip's context menu, as a click on its item.
        /// </summary>
        void ChannelMenu(int id, string item)
        {
            ((ToolStripMenuItem)Field(Strips.GetById(id), item)).PerformClick();
        }

        /// <summary>
        /// A "… с" submenu command (correlation, cross-spectrum, XWT) with the second channel.
        /// </summary>
        void ChannelMenu(int id, string item, int otherId)
        {
            ChannelControl control = Strips.GetById(id);
            Call(control, "BuildMenu");
            var menu = (ToolStripMenuItem)Field(control, item);
            menu.DropDownItems.Cast<ToolStripItem>().Single(i => (int)i.Tag == otherId).PerformClick();
        }

        ViewForm View(string text)
        {
            return m_form.MdiChildren.OfType<ViewForm>().SingleOrDefault(f => f.Text == text);
        }

        /// <summary>
        /// Answers the next modal window that matches once it is shown.
        /// </summary>
        static void WhenShown(Func<Form, bool> match, Action<Form> answer)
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

        void MainMenu(string item)
        {
            m_form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>())
                .Single(i => i.Name == item).PerformClick();
        }

        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void OpeningADataFileShowsItsChannelsAndReplacesTheOpenFile()
        {
            string first = WriteDataFile("first.txt");
            Assert.True(m_form.OpenDataFile(first));
            Assert.Equal(first, ChannelList.m_fileName);
            Assert.Equal(new[] { 0, 1, 2 }, ChannelList.Current.Select(c => c.id));
            Assert.Equal(new[] { "Level", "Speed", "Dir" }, ChannelList.Current.Select(c => c.Name));
            Assert.Equal(3, Strips.Count);
            ChannelMenu(0, "tsmiSource");

            Assert.True(m_form.OpenDataFile(WriteDataFile("second.txt", 2)));
            Assert.Equal(2, ChannelList.Current.Count);
            Assert.Equal(2, Strips.Count);
            Assert.Empty(m_form.MdiChildren.OfType<ViewForm>());

            MainMenu("tsmiClose");
            Assert.Null(ChannelList.Current);
            Assert.Empty(m_form.MdiChildren.OfType<ChannelsForm>());
        }

        [Fact]
        public void ClosedChannelStripsComeBackFromTheMenu()
        {
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            ChannelsForm strips = Strips;
            strips.Close();
            Assert.False(strips.Visible);
            MainMenu("tsmiChannels");
            Assert.True(strips.Visible);
        }

        [Fact]
        public void AFileThatIsNotADataFileIsRefusedAndTheOpenOneStays()
        {
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            ChannelList list = ChannelList.Current;
            string junk = Path.Combine(m_dir, "junk.txt");
            File.WriteAllText(junk, "not a number\n");

            string message = null;
            WhenShown(f => f.GetType().Name == "MessageBoxForm", f => { message = GetText(f); f.Close(); });
            Assert.False(m_form.OpenDataFile(junk));
            Assert.Contains("не является файлом данных", message);
            Assert.Same(list, ChannelList.Current);
            Assert.Equal(3, Strips.Count);
        }

        /// <summary>
        /// Mono's message box keeps its text in a field of its own.
        /// </summary>
        static string GetText(Form f)
        {
            return string.Join(" ", f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(x => x.FieldType == typeof(string)).Select(x => (string)x.GetValue(f)));
        }

        [Fact]
        public void EachChannelCommandOpensOrReusesItsViewWithThatChannel()
        {
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            ChannelMenu(0, "tsmiSource");
            ChannelMenu(1, "tsmiSource");
            ViewForm osc = View("осциллограмма");
            Assert.NotNull(osc[0]);
            Assert.NotNull(osc[1]);

            ChannelMenu(1, "tsmiSpectrum");
            Assert.NotNull(View("Спектр Фурье")[1]);
            ChannelMenu(0, "tsmiCorrelation", 2);
            Assert.NotNull(View("Корреляционная функция")[0, 2]);
            ChannelMenu(2, "tsmiCrossSpectrum", 1);
            Assert.NotNull(View("Кросс-спектр")[2, 1]);

            ChannelMenu(2, "tsmiChannelStats");
            Assert.Equal("Статистики 1-го порядка Dir", m_form.MdiChildren.OfType<ChannelStatisticsForm>().Single().Text);
            ChannelMenu(0, "tsmiWaveStatistics");
            Assert.Single(m_form.MdiChildren.OfType<WaveStatisticsForm>());
            Assert.Equal(1, m_form.MdiChildren.OfType<ViewForm>().Count(f => f.Text == "осциллограмма"));
        }

        [Fact]
        public void ColourPlotsAndFiltrationOpenForTheChannel()
        {
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            ChannelMenu(0, "tsmiSpectrogram");
            ChannelMenu(0, "tsmiWavelet");
            ChannelMenu(0, "tsmiXWT", 1);
            var plots = m_form.MdiChildren.OfType<BaseCPView>().ToList();
            Assert.Equal(new[] { "Level - Спектрограмма", "Level - Вейвлетограмма", "Level - Speed" }, plots.Select(v => v.Text));
            Assert.All(plots, v => Assert.True(v.Initialized));

            ChannelMenu(1, "tsmiFiltration");
            Assert.True(m_form.m_filtrationForm.Visible);

            plots.ForEach(v => v.Close());
        }

        [Fact]
        public void ACommandFromAViewOpensTheOtherView()
        {
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            ChannelMenu(1, "tsmiSource");
            ViewForm osc = View("осциллограмма");
            Call(osc, "BuildMenu", osc[1]);
            ((ToolStripMenuItem)Field(osc, "tsmiSpectrum")).PerformClick();
            Assert.NotNull(View("Спектр Фурье")[1]);
        }

        [Fact]
        public void AChannelAddedLaterHasItsCommandsToo()
        {
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            int id = DataFile.NewChannel(ChannelList.m_dataFile, 1, new[] { 0 }, new[] { 2f }, new[] { 0 }, 0);
            ChannelList.Current.Add(new Channel("2 Level", id, ChannelList.Current));
            ChannelMenu(id, "tsmiSource");
            Assert.NotNull(View("осциллограмма")[id]);
        }

        [Fact]
        public void ALongCalculationShowsItsProgress()
        {
            bool useWelch = Properties.Settings.Default.SpUseWelch;
            Properties.Settings.Default.SpUseWelch = true;
            m_form.Close();
            try
            {
                m_form = new MainForm();
                m_form.Show();
            }
            finally
            {
                Properties.Settings.Default.SpUseWelch = useWelch;
            }
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            var bar = (ToolStripProgressBar)m_form.Controls.OfType<StatusStrip>().Single().Items[0];
            ChannelMenu(0, "tsmiSpectrum");
            Assert.True(bar.Value > 0);
        }

        [Fact]
        public void APlotWidthTheUserSetsIsTakenByTheOtherViews()
        {
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            ChannelMenu(0, "tsmiSource");
            ChannelMenu(0, "tsmiSpectrum");
            ViewForm osc = View("осциллограмма"), spectrum = View("Спектр Фурье");
            int width = osc[0].PlotRectangle.Width;

            Call(osc, "OnResizeBegin", EventArgs.Empty);
            osc.Width -= 150;
            Call(osc, "OnResizeEnd", EventArgs.Empty);
            width = osc[0].PlotRectangle.Width;
            Assert.Equal(width, spectrum[0].PlotRectangle.Width);

            ChannelMenu(0, "tsmiCorrelation", 1);
            Assert.Equal(width, View("Корреляционная функция")[0, 1].PlotRectangle.Width);
        }

        [Fact]
        public void SpeedDirectionAndRoseOpenForTheChosenChannels()
        {
            m_form.OpenDataFile(WriteDataFile("data.txt"));
            Action<Form> choose = dlg =>
            {
                Find<ComboBox>(dlg, "cbSpeed").SelectedIndex = 1;
                Find<ComboBox>(dlg, "cbDirection").SelectedIndex = 2;
                Find<Button>(dlg, "button1").PerformClick();
            };

            WhenShown(f => f is SpeedDirectionForm, choose);
            MainMenu("tsmiSpeedDirection");
            Assert.NotNull(View("Скорость и направление")[1, 2]);

            WhenShown(f => f is SpeedDirectionForm, choose);
            MainMenu("tsmiRose");
            RoseForm rose = m_form.MdiChildren.OfType<RoseForm>().Single();
            Assert.Same(ChannelList.Current[1], rose.SpeedChannel);
        }

        [Fact]
        public void TheSettingsDialogChangesWhatOpenViewsShow()
        {
            var saved = (MainSettings)MainSettings.Current.Clone();
            try
            {
                MainSettings.Current.ArgumentString = MainSettings.StrSeconds;
                MainSettings.Current.m_timeDisplayType = MainSettings.TimeDisplayTypes.DateTime;
                m_form.OpenDataFile(WriteDataFile("data.txt"));
                ChannelMenu(0, "tsmiSource");
                ViewControl view = View("осциллограмма")[0];
                Assert.IsType<DateScale>(view.OXScale);

                WhenShown(f => f is MainSettingsForm, dlg =>
                {
                    Find<ComboBox>(dlg, "cbTimeDisplay").SelectedIndex = (int)MainSettings.TimeDisplayTypes.Seconds;
                    Find<Button>(dlg, "button1").PerformClick();
                });
                MainMenu("tsmiSettings");
                Assert.Equal(MainSettings.TimeDisplayTypes.Seconds, MainSettings.Current.m_timeDisplayType);
                Assert.IsType<NeatScale>(view.OXScale);
            }
            finally
            {
                saved.CopyTo(MainSettings.Current);
                MainSettings.Current.SaveSettings();
            }
        }
    }
}
