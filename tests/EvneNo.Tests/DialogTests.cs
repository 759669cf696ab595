using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// Each dialog is shown modally; once shown, its boxes are filled and OK is pressed through
    /// its own button. A refused entry leaves the dialog open, and the test then cancels it.
    /// </summary>
    [Collection("EvneNo")]
    public class DialogTests
    {
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        static DialogResult PressOK(Form dlg, Action<Form> fill)
        {
            DialogResult result = DialogResult.None;
            dlg.Shown += (s, e) =>
            {
                fill(dlg);
                Find<Button>(dlg, "button1").PerformClick();
                result = dlg.DialogResult;
                if (result == DialogResult.None)
                    dlg.DialogResult = DialogResult.Cancel;
            };
            dlg.ShowDialog();
            return result;
        }

        /// <summary>
        /// Stands for an open record: Welch sizes follow the selected range of the current list.
        /// </summary>
        static void SelectRange(int npoints)
        {
            ChannelList.Current = new ChannelList(IntPtr.Zero, new DataFileHeader { npoints = npoints });
            ChannelList.Current.ChangeRange(0, npoints - 1);
        }

        static void Type(Form dlg, string box, string text)
        {
            Find<TextBox>(dlg, box).Text = text;
        }

        [Fact]
        public void ScaleFormReturnsRangeAndRefusesMaxNotAboveMin()
        {
            var dlg = new ScaleForm(10, 0, "");
            Assert.Equal(DialogResult.OK, PressOK(dlg, f => { Type(f, "tbMax", "5.5"); Type(f, "tbMin", "-2"); }));
            Assert.Equal(5.5f, dlg.m_max);
            Assert.Equal(-2f, dlg.m_min);

            Assert.Equal(DialogResult.None, PressOK(new ScaleForm(10, 0, ""), f => Type(f, "tbMax", "0")));
        }

        [Fact]
        public void TimeRangeFormTurnsSecondsIntoIndicesWithinTheData()
        {
            ChannelList.m_header.freq = 10;
            Func<TimeRangeForm> open = () => new TimeRangeForm
            {
                Type = TimeRangeForm.Types.Time, SelectedLeft = 0, SelectedRight = 99, SelectableMax = 99
            };
            var dlg = open();
            Assert.Equal(DialogResult.OK, PressOK(dlg, f => { Type(f, "tbBegin", "2"); Type(f, "tbEnd", "5.5"); }));
            Assert.Equal(20, dlg.SelectedLeft);
            Assert.Equal(55, dlg.SelectedRight);

            Assert.Equal(DialogResult.None, PressOK(open(), f => Type(f, "tbEnd", "10")));
        }

        [Fact]
        public void DeleteRangeFormOffersBinaryChannelsAndNeedsAName()
        {
            var list = new ChannelList(IntPtr.Zero, new DataFileHeader());
            var channel = new Channel("A", 0, list);
            var mask = new Channel("M", 1, list, null, true);
            list.Add(channel);
            list.Add(mask);

            var dlg = new DeleteRangeForm(channel, 10, 20);
            Assert.Equal(DialogResult.OK, PressOK(dlg, f => Find<RadioButton>(f, "rbExistingChannel").Checked = true));
            Assert.Equal(DeleteRangeForm.SaveOptions.ExistingChannel, dlg.SaveOption);
            Assert.Same(mask, dlg.ExistingChannel);

            Assert.Equal(DialogResult.None, PressOK(new DeleteRangeForm(channel, 10, 20), f => Type(f, "tbName", " ")));
        }

        [Fact]
        public void LogViewFormShowsTheChannelLog()
        {
            string log = Path.GetTempFileName();
            File.WriteAllText(log, "spikes removed: 3");
            var channel = new Channel("A", 4, null);
            using (var form = new LogViewForm(log, channel))
            {
                Assert.Equal(4, form.ChannelId);
                Assert.Equal("spikes removed: 3", Find<TextBox>(form, "tbLog").Text);
            }
            File.Delete(log);
        }

        [Fact]
        public void SpectrumViewOptionsSetsWelchAndDisplayAndRefusesALevelOutsideZeroToOne()
        {
            SelectRange(1000);
            var settings = new SpectrumViewSettings();
            settings.LoadSettings();
            var dlg = new SpectrumViewOptions((SpectrumViewSettings)settings.Clone());
            Assert.Equal(DialogResult.OK, PressOK(dlg, f =>
            {
                Find<RadioButton>(f, "rbWelch").Checked = true;
                Type(f, "tbSegments", "4");
                Type(f, "tbOverlap", "25");
                Type(f, "tbSmoothing", "4");
                Find<CheckBox>(f, "cbDB").Checked = false;
            }));
            SpectrumViewSettings p = dlg.Parameters;
            Assert.True(p.useWelch);
            Assert.Equal(4, p.welchParam.NumberOfSegments);
            Assert.Equal(0.25, p.welchParam.DOverlap);
            Assert.Equal(5, p.periodogramParam.smoothingWindow);
            Assert.False(p.displayParam.dB);

            dlg = new SpectrumViewOptions((SpectrumViewSettings)settings.Clone());
            Assert.Equal(DialogResult.None, PressOK(dlg, f => Type(f, "tbLevel", "1.5")));
        }

        [Fact]
        public void CrossSpectrumViewOptionsEditsACopyAndRefusesSignificanceOfOneSegment()
        {
            SelectRange(1000);
            var settings = new CrossSpectrumViewSettings();
            settings.LoadSettings();
            var dlg = new CrossSpectrumViewOptions(settings);
            Assert.Equal(DialogResult.OK, PressOK(dlg, f => Find<CheckBox>(f, "cbXLog").Checked = true));
            Assert.True(dlg.Parameters.displayParam.xlog);
            Assert.False(settings.displayParam.xlog);

            dlg = new CrossSpectrumViewOptions(settings);
            Assert.Equal(DialogResult.None, PressOK(dlg, f => { Find<CheckBox>(f, "cbLevel").Checked = true; Type(f, "tbSmoothing", "1"); }));
        }

        [Fact]
        public void WaveletViewOptionsSetsTheReconstructionBandAndRefusesAnInvertedOne()
        {
            var p = new WaveletParam { DataLength = 1000, ImageWidth = 500 };
            var dlg = new WaveletViewOptions((WaveletParam)p.Clone(), new ReconstructionParam());
            Assert.Equal(DialogResult.OK, PressOK(dlg, f =>
            {
                Find<CheckBox>(f, "cbReconstruction").Checked = true;
                Type(f, "tbS1", "4");
                Type(f, "tbS2", "16");
            }));
            Assert.True(dlg.ReconstructionParameters.ReconstructionEnabled);
            Assert.Equal(4f, dlg.ReconstructionParameters.S1);
            Assert.Equal(16f, dlg.ReconstructionParameters.S2);

            dlg = new WaveletViewOptions((WaveletParam)p.Clone(), new ReconstructionParam());
            Assert.Equal(DialogResult.None, PressOK(dlg, f =>
            {
                Find<CheckBox>(f, "cbReconstruction").Checked = true;
                Type(f, "tbS1", "16");
                Type(f, "tbS2", "4");
            }));
        }

        [Fact]
        public void SpectrogramViewOptionsTakesTheWindowFromWindowingControl()
        {
            ChannelList.m_header.freq = 100;
            var param = new SpectrogramParam();
            Assert.Equal(DialogResult.OK, PressOK(new SpectrogramViewOptions(param), f =>
            {
                Find<ComboBox>(f, "cmbWindow").SelectedIndex = 2;
                Type(f, "tbParameter", "0.3");
                Find<CheckBox>(f, "cbRemovePolynom").Checked = true;
                Type(f, "tbDegree", "1");
            }));
            Assert.Equal(WindowingParam.Window.Tukey, param.winParam.winType);
            Assert.Equal(0.3, param.winParam.winFactor);
            Assert.Equal(1, param.polyfitDegree);
        }
    }

    [Collection("EvneNo")]
    public class SettingsTests
    {
        [Fact]
        public void ASavedSettingIsReadBackByAFreshInstance()
        {
            var param = new WaveletParam();
            int saved = param.Palette;
            param.Palette = saved == 3 ? 4 : 3;
            param.SaveSettings();
            var fresh = new Properties.Settings();
            Assert.Equal(param.Palette, fresh.WvgPalette);
            Assert.Equal(System.Drawing.Color.White, fresh.GraphBackColor);

            param.Palette = saved;
            param.SaveSettings();
        }
    }
}
