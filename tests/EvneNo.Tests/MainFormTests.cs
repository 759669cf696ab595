/*
 * Drives the main window through the shared EvneNoTest fixture. Each test opens a generated data
 * file with m_form.OpenDataFile, then reaches menus, mouse handlers and private members through
 * helpers such as ChannelMenu, MainMenu, Call and Field, and checks ChannelList.Current, the
 * channel strips and the MDI children. A modal dialog blocks the action that shows it, so
 * WhenShown or AnswerOK is always registered before that action. Some tests write to
 * Properties.Settings or MainSettings.Current, which other tests share; the settings-dialog test
 * saves and puts back MainSettings.Current itself.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// The main window as the program runs it: a data file opened through MainForm, views opened
    /// from the channel strips' and the views' own menus, modal dialogs answered once they show.
    /// </summary>
    [Collection("EvneNo")]
    public class MainFormTests : EvneNoTest
    {
        /// <summary>
        /// A record of 1024 samples at 4 Hz: a wave, a speed and a direction.
        /// </summary>
        string Record(string name, int nchan = 3)
        {
            // The header gives the frequency, start time and three names. The lambda yields three
            // values per sample and Take(nchan) keeps the first nchan of them; at i = 0 these are
            // 0, 5 and 180.
            return WriteDataFile("# freq = 4\n# start = 2024-05-01 12:00:00\n# names = Level; Speed; Dir\n", 1024,
                i => new[] { Math.Sin(i / 5.0), 5 + Math.Sin(i / 100.0), 180 + 90 * Math.Sin(i / 70.0) }.Take(nchan), name);
        }

        [Fact]
        public void OpeningADataFileShowsItsChannelsAndReplacesTheOpenFile()
        {
            string first = Record("first.txt");
            Assert.True(m_form.OpenDataFile(first));
            Assert.Equal(first, ChannelList.m_fileName);
            Assert.Equal(new[] { 0, 1, 2 }, ChannelList.Current.Select(c => c.id));
            Assert.Equal(new[] { "Level", "Speed", "Dir" }, ChannelList.Current.Select(c => c.Name));
            Assert.Equal(3, Strips.Count);
            // A view is opened on the first file so the second open can be shown to drop it.
            ChannelMenu(0, "tsmiSource");

            // A two-channel file replaces the three-channel one, and the strips are rebuilt to
            // match.
            Assert.True(m_form.OpenDataFile(Record("second.txt", 2)));
            Assert.Equal(2, ChannelList.Current.Count);
            Assert.Equal(2, Strips.Count);
            Assert.Empty(m_form.MdiChildren.OfType<ViewForm>());

            // Closing the file clears ChannelList.Current and removes the strips window.
            MainMenu("tsmiClose");
            Assert.Null(ChannelList.Current);
            Assert.Empty(m_form.MdiChildren.OfType<ChannelsForm>());
        }

        [Fact]
        public void APressOutsideTheStripsPlotAfterASelectionSelectsNothing()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelControl strip = Strips.GetById(0);
            Func<int, int, MouseEventArgs> at = (x, y) => new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            // A left drag from x = 20 to x = 60 on the plot makes a selection, and its bounds are
            // kept for the comparison below.
            Call(strip, "ChannelControl_MouseDown", strip, at(20, 20));
            Call(strip, "ChannelControl_MouseMove", strip, at(60, 20));
            Call(strip, "ChannelControl_MouseUp", strip, at(60, 20));
            int[] range = { ChannelList.Current.Left, ChannelList.Current.Right };
            // below the plot, on the channel's name
            Call(strip, "ChannelControl_MouseDown", strip, at(100, strip.Height - 5));
            // This drag starts below the plot, so it must leave Left and Right as they were.
            Call(strip, "ChannelControl_MouseMove", strip, at(120, 20));
            Call(strip, "ChannelControl_MouseUp", strip, at(120, 20));
            Assert.Equal(range, new[] { ChannelList.Current.Left, ChannelList.Current.Right });
        }

        [Fact]
        public void AMenuShortcutReachesTheMenuFromAStripWithoutASelection()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelControl strip = Strips.GetById(1);
            bool shown = false;
            // The Ctrl+O command shows a DialogForm; the handler records that it appeared and
            // closes it so the modal call returns.
            WhenShown(f => f.GetType().Name == "DialogForm", f => { shown = true; f.Close(); });
            // 0x0100 is the Win32 key-down message and carries only Keys.O; the Control modifier
            // is passed in the keyData argument below.
            var ctrlO = Message.Create(strip.Handle, 0x0100, (IntPtr)(int)Keys.O, IntPtr.Zero);
            // ProcessCmdKey returns true only when the strip passes the shortcut on to a menu that
            // handles it.
            Assert.True((bool)Call(strip, "ProcessCmdKey", ctrlO, Keys.Control | Keys.O));
            Assert.True(shown);
        }

        [Fact]
        public void ClosedChannelStripsComeBackFromTheMenu()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelsForm strips = Strips;
            // Closing the strips window hides it rather than disposing it, so the same object can
            // be shown again.
            strips.Close();
            Assert.False(strips.Visible);
            MainMenu("tsmiChannels");
            Assert.True(strips.Visible);
        }

        [Fact]
        public void AFileThatIsNotADataFileIsRefusedAndTheOpenOneStays()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelList list = ChannelList.Current;
            string junk = WriteFile("junk.txt", "not a number\n");

            string message = null;
            // The message box's text is read through GetText before the box is closed, because the
            // open call waits on it.
            WhenShown(f => f.GetType().Name == "MessageBoxForm", f => { message = GetText(f); f.Close(); });
            Assert.False(m_form.OpenDataFile(junk));
            Assert.Contains("не является файлом данных", message);
            // The refused file must not replace the list: the very same ChannelList object is
            // still current.
            Assert.Same(list, ChannelList.Current);
            Assert.Equal(3, Strips.Count);
        }

        /// <summary>
        /// Mono's message box keeps its text in a field of its own.
        /// </summary>
        static string GetText(Form f)
        {
            // Collects every non-public instance string field of the form's runtime type and joins
            // them with spaces. A null field adds an empty piece.
            return string.Join(" ", f.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(x => x.FieldType == typeof(string)).Select(x => (string)x.GetValue(f)));
        }

        [Fact]
        public void EachChannelCommandOpensOrReusesItsViewWithThatChannel()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelMenu(0, "tsmiSource");
            // Both source commands land in one oscillogram window, which the indexer addresses by
            // channel id.
            ChannelMenu(1, "tsmiSource");
            ViewForm osc = View("осциллограмма");
            Assert.NotNull(osc[0]);
            Assert.NotNull(osc[1]);

            ChannelMenu(1, "tsmiSpectrum");
            Assert.NotNull(View("Спектр Фурье")[1]);
            // The trailing argument names the second channel, so the correlation plot is addressed
            // as [0, 2].
            ChannelMenu(0, "tsmiCorrelation", 2);
            Assert.NotNull(View("Корреляционная функция")[0, 2]);
            ChannelMenu(2, "tsmiCrossSpectrum", 1);
            Assert.NotNull(View("Кросс-спектр")[2, 1]);

            ChannelMenu(2, "tsmiChannelStats");
            // The statistics window's title ends with the channel's name, here "Dir" for channel
            // 2.
            Assert.Equal("Статистики 1-го порядка Dir", m_form.MdiChildren.OfType<ChannelStatisticsForm>().Single().Text);
            ChannelMenu(0, "tsmiWaveStatistics");
            Assert.Single(m_form.MdiChildren.OfType<WaveStatisticsForm>());
            // After all the commands only one oscillogram window exists.
            Assert.Equal(1, m_form.MdiChildren.OfType<ViewForm>().Count(f => f.Text == "осциллограмма"));
        }

        [Fact]
        public void OneUndoTakesTheOscillogramBackFromAZoomAndFromAMouseSelection()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelMenu(0, "tsmiSource");
            ViewForm osc = View("осциллограмма");
            Func<int[]> range = () => new[] { ChannelList.Current.Left, ChannelList.Current.Right };
            // Selects samples 100..899; zooming in then keeps the middle half of that span. Its
            // centre is 499.5 and the half width 200, which gives 300..699.
            Call(osc[0], "OnSelection", 100, 899);
            Click(osc, "tsbZoomIn");
            Assert.Equal(new[] { 300, 699 }, range());
            // Each undo steps back one range: first to the selection, then to the whole record
            // 0..1023.
            Click(osc, "tsbUndoSelection");
            Assert.Equal(new[] { 100, 899 }, range());
            Click(osc, "tsbUndoSelection");
            Assert.Equal(new[] { 0, 1023 }, range());
        }

        [Fact]
        public void MinimizedWindowsFollowTheRangeAndComeBack()
        {
            // This setting makes the statistics window follow the selected range, so ChangeRange
            // reaches it below.
            Properties.Settings.Default.chanStatSelectedInterval = true;
            m_form.OpenDataFile(Record("data.txt"));
            ChannelMenu(0, "tsmiChannelStats");
            ChannelMenu(0, "tsmiSpectrogram");
            // The speed-and-direction dialog is accepted unchanged; ok() reports whether it was
            // answered.
            var ok = AnswerOK<SpeedDirectionForm>(f => { });
            MainMenu("tsmiRose");
            Assert.True(ok());
            // For each window, the range changes while it is minimized, and then it is restored;
            // Thrown returns the exception raised, or null.
            foreach (Form form in m_form.MdiChildren.Where(f => f is ChannelStatisticsForm || f is RoseForm || f is BaseCPView))
            {
                Assert.Null(Thrown(() => form.WindowState = FormWindowState.Minimized));
                Assert.Null(Thrown(() => ChannelList.Current.ChangeRange(100, 599)));
                Assert.Null(Thrown(() => form.WindowState = FormWindowState.Normal));
            }
        }

        [Fact]
        public void AWiderChannelStripTakesItsColumnsAgain()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelControl strip = Strips.GetById(0);
            // Widening the strip by 100 pixels must not throw while its columns are laid out
            // again.
            Assert.Null(Thrown(() => strip.Width += 100));
        }

        [Fact]
        public void ClosedWindowsAndPlotsLeaveTheEventsOfTheChannelsTheirListAndTheSettings()
        {
            Properties.Settings.Default.chanStatSelectedInterval = true;
            m_form.OpenDataFile(Record("data.txt"));
            ChannelList list = ChannelList.Current;
            ChannelMenu(0, "tsmiSource");
            ChannelMenu(1, "tsmiSource");
            ChannelMenu(0, "tsmiSpectrum");
            ChannelMenu(0, "tsmiChannelStats");
            // One plot closed from its menu, then every window.
            ViewForm osc = View("осциллограмма");
            // Setting the menu's Tag to the plot of channel 1 stands for opening the menu over
            // that plot, so its Close item closes only that plot.
            var menu = (ContextMenuStrip)Field(osc, "contextMenuStrip1");
            menu.Tag = osc[1];
            menu.Items["tsmiClose"].PerformClick();
            // Every visible view is closed; the strips window stays open.
            foreach (Form form in m_form.MdiChildren.Where(f => f.Visible && !(f is ChannelsForm)))
                form.Close();

            Assert.Null(Thrown(() =>
            {
                // The range, settings and recalculation events fire after the windows are gone; no
                // handler may throw.
                list.ChangeRange(100, 599);
                MainSettings.Current.InvokeSettingsChanged();
                list[0].InvokeRecalculated();
            }));
            // Reads the delegate fields behind the list's, the settings' and each channel's
            // events.
            var events = new[] { Field(list, "RangeChanged"), Field(MainSettings.Current, "SettingsChanged") }
                .Concat(list.SelectMany(c => new[] { Field(c, "Recalculated"), Field(c, "HiddenChanged"), Field(c, "ReconstructionChanged") }));
            // No handler left in those invocation lists may belong to a disposed control.
            Assert.DoesNotContain(events.OfType<Delegate>().SelectMany(d => d.GetInvocationList()), d => d.Target is Control c && c.IsDisposed);
        }

        [Fact]
        public void HidingTheChannelsOfTwoCorrelationPlotsInTurnClosesThem()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelMenu(0, "tsmiCorrelation", 1);
            ChannelMenu(0, "tsmiCorrelation", 2);
            // Hiding channel 2 and then channel 0 must not throw, and after both no correlation
            // window remains.
            Assert.Null(Thrown(() => ChannelMenu(2, "tsmiHideRemove")));
            Assert.Null(Thrown(() => ChannelMenu(0, "tsmiHideRemove")));
            Assert.Null(View("Корреляционная функция"));
        }

        [Fact]
        public void AChannelDraggedFromAnotherPlotLeavesItsNewPlotWhenHidden()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelMenu(0, "tsmiSource");
            ChannelMenu(1, "tsmiSource");
            var plot = (SingleChannelView)View("осциллограмма")[0];
            // Dropping channel 1 on channel 0's oscillogram adds it to that plot as a second main
            // view.
            Call(plot, "OnDragDrop", new DragEventArgs(new DataObject(ChannelList.Current[1]), 0, 0, 0, DragDropEffects.All, DragDropEffects.Move));
            Assert.Equal(2, plot.MainViewCount);
            // Hiding channel 1 removes it from the plot it was dropped on, leaving one main view.
            ChannelMenu(1, "tsmiHideRemove");
            Assert.Equal(1, plot.MainViewCount);
        }

        [Fact]
        public void ClosingTheMainWindowClosesTheViewsBeforeTheChannelStrips()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelMenu(0, "tsmiSpectrum");
            Exception thrown = null;
            // Errors raised while the form closes would arrive through
            // Application.ThreadException. The handler records them and is removed after Close.
            System.Threading.ThreadExceptionEventHandler caught = (s, e) => thrown = e.Exception;
            Application.ThreadException += caught;
            m_form.Close();
            Application.ThreadException -= caught;
            Assert.Null(thrown);
        }

        [Fact]
        public void ACommandFromAViewOpensTheOtherView()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelMenu(1, "tsmiSource");
            ViewForm osc = View("осциллограмма");
            // BuildMenu with the plot of channel 1 makes the view's menu items act on that
            // channel.
            Call(osc, "BuildMenu", osc[1]);
            Click(osc, "tsmiSpectrum");
            Assert.NotNull(View("Спектр Фурье")[1]);
        }

        [Fact]
        public void ALongCalculationShowsItsProgressAndEmptiesTheBarWhenDone()
        {
            // Welch averaging is switched on, and the test then works on a new, shown MainForm
            // held in m_form.
            Properties.Settings.Default.SpUseWelch = true;
            m_form.Close();
            m_form = new MainForm();
            m_form.Show();
            m_form.OpenDataFile(Record("data.txt"));
            // The progress bar is the first item of the form's only status strip.
            var bar = (ToolStripProgressBar)m_form.Controls.OfType<StatusStrip>().Single().Items[0];
            var shown = new System.Collections.Generic.List<int>();
            // Each repaint request records the bar's value, which samples the progress shown
            // during the calculation.
            bar.ProgressBar.Invalidated += (s, e) => shown.Add(bar.Value);
            ChannelMenu(0, "tsmiSpectrum");
            Assert.Contains(shown, p => p > 0 && p < 100);
            // At least one value lay strictly between 0 and 100, and the bar is back at 0
            // afterwards.
            Assert.Equal(0, bar.Value);
        }

        [Fact]
        public void APlotWidthTheUserSetsIsTakenByTheOtherViews()
        {
            m_form.OpenDataFile(Record("data.txt"));
            ChannelMenu(0, "tsmiSource");
            ChannelMenu(0, "tsmiSpectrum");
            ViewForm osc = View("осциллограмма"), spectrum = View("Спектр Фурье");

            // Wrapping the width change in OnResizeBegin and OnResizeEnd makes it count as a
            // resize made by the user.
            Call(osc, "OnResizeBegin", EventArgs.Empty);
            osc.Width -= 150;
            Call(osc, "OnResizeEnd", EventArgs.Empty);
            int width = osc[0].PlotRectangle.Width;
            Assert.Equal(width, spectrum[0].PlotRectangle.Width);

            // A view opened after the resize also takes the width the user set.
            ChannelMenu(0, "tsmiCorrelation", 1);
            Assert.Equal(width, View("Корреляционная функция")[0, 1].PlotRectangle.Width);
        }

        [Fact]
        public void TheSettingsDialogChangesWhatOpenViewsShow()
        {
            // The settings are cloned first. The finally block copies them back and saves them so
            // later tests see the originals.
            var saved = (MainSettings)MainSettings.Current.Clone();
            try
            {
                MainSettings.Current.ArgumentString = MainSettings.StrSeconds;
                MainSettings.Current.m_timeDisplayType = MainSettings.TimeDisplayTypes.DateTime;
                // a sample every 100000 s: 1200 samples span 3.8 years, labelled at their first days
                Open("# freq = 0.00001\n# start = 2021-03-10 00:00:00\n", 1200, i => new[] { Math.Sin(i / 5.0) });
                ChannelMenu(0, "tsmiSource");
                ViewControl view = View("осциллограмма")[0];
                NeatScale scale = view.OXScale;
                Assert.IsType<DateScale>(scale);
                // Labels are seconds from ChannelList.Beginning. Those inside the record fall in
                // 2022, 2023 and 2024, and every label is on 1 January.
                Assert.Equal(new[] { 2022, 2023, 2024 }, scale.labels.Select(x => ChannelList.Beginning.AddSeconds(x))
                    .Where(t => t >= ChannelList.Beginning && t <= ChannelList.End).Select(t => t.Year).Distinct());
                Assert.All(scale.labels.Select(x => ChannelList.Beginning.AddSeconds(x)), t => Assert.Equal(new DateTime(t.Year, 1, 1), t));

                // The dialog switches the time display to plain seconds; once it is accepted, the
                // open view's axis is an ordinary NeatScale instead of a DateScale.
                var ok = AnswerOK<MainSettingsForm>(dlg =>
                    Find<ComboBox>(dlg, "cbTimeDisplay").SelectedIndex = (int)MainSettings.TimeDisplayTypes.Seconds);
                MainMenu("tsmiSettings");
                Assert.True(ok());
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
