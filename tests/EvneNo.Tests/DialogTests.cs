/*
 * Checks the view option dialogs on a record, opened by the constructor, of a sine and a cosine
 * sampled 1000 times at 10 Hz. Each test arms AnswerOK before the click that opens the dialog,
 * then reads the settings the view or channel holds afterwards. A second answer with a refused
 * entry returns false, and the test then checks that the earlier values are kept.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EvneNo.Tests
{
    /// <summary>
    /// Each dialog opened from the view that calls it, on 1000 samples at 10 Hz of two channels;
    /// once shown, its boxes are filled and OK is pressed through its own button. A refused entry
    /// leaves the dialog open, and the test then cancels it.
    /// </summary>
    [Collection("EvneNo")]
    public class DialogTests : EvneNoTest
    {
        public DialogTests()
        {
            // 1000 samples at 10 Hz make 100 s of data; xUnit builds a new instance, and so a
            // fresh window and record, for each test.
            Open("# freq = 10\n", 1000, i => new[] { Math.Sin(i / 3.0), Math.Cos(i / 7.0) });
        }

        [Fact]
        public void ScaleFormSetsTheViewsScaleAndRefusesMaxNotAboveMin()
        {
            ChannelMenu(0, "tsmiSource");
            ViewForm osc = View("осциллограмма");
            ViewControl view = osc[0];
            // as a right click on the plot
            Call(osc, "BuildMenu", view);
            ((ContextMenuStrip)Field(osc, "contextMenuStrip1")).Tag = view;
            // The answer is armed before the click because the click opens the dialog, and the
            // test reads the outcome only once that call returns.
            var ok = AnswerOK<ScaleForm>(f => { Type(f, "tbMax", "5.5"); Type(f, "tbMin", "-2"); });
            Click(osc, "tsmiCustomScale");
            Assert.True(ok());
            // Both bounds reach the view unchanged.
            Assert.Equal(new[] { 5.5f, -2f }, new[] { view.CurrentMax, view.CurrentMin });

            // A max of -3 is below the min of -2 still in the dialog, so OK is refused.
            ok = AnswerOK<ScaleForm>(f => Type(f, "tbMax", "-3"));
            Click(osc, "tsmiCustomScale");
            Assert.False(ok());
            Assert.Equal(5.5f, view.CurrentMax);
        }

        [Fact]
        public void TimeRangeFormTurnsSecondsIntoTheSelectedRangeWithinTheData()
        {
            ChannelMenu(0, "tsmiSource");
            var ok = AnswerOK<TimeRangeForm>(f => { Type(f, "tbBegin", "2"); Type(f, "tbEnd", "5.5"); });
            Click(View("осциллограмма"), "tsbCustomRange");
            Assert.True(ok());
            // At 10 Hz, 2 s and 5.5 s become samples 20 and 55.
            Assert.Equal(new[] { 20, 55 }, new[] { ChannelList.Current.Left, ChannelList.Current.Right });

            // 100 s is sample 1000, one past the last sample 999, so the end is refused.
            ok = AnswerOK<TimeRangeForm>(f => Type(f, "tbEnd", "100"));
            Click(View("осциллограмма"), "tsbCustomRange");
            Assert.False(ok());
            Assert.Equal(55, ChannelList.Current.Right);
        }

        [Fact]
        public void SpectrumViewOptionsSetWelchAndDisplayForThisAndTheNextSpectrumAndRefuseALevelOutsideZeroToOne()
        {
            ChannelMenu(0, "tsmiSpectrum");
            ViewForm spectrum = View("Спектр Фурье");
            var ok = AnswerOK<SpectrumViewOptions>(f =>
            {
                Find<RadioButton>(f, "rbWelch").Checked = true;
                Type(f, "tbSegments", "4");
                Type(f, "tbOverlap", "25");
                Type(f, "tbSmoothing", "4");
                Find<CheckBox>(f, "cbDB").Checked = false;
            });
            Click(spectrum, "tsbViewOptions");
            Assert.True(ok());
            var p = (SpectrumViewSettings)spectrum.Settings;
            Assert.True(p.useWelch);
            Assert.Equal(4, p.welchParam.NumberOfSegments);
            // The overlap typed as 25 is stored as the fraction 0.25.
            Assert.Equal(0.25, p.welchParam.DOverlap);
            // A typed smoothing of 4 is stored as a window of 5.
            Assert.Equal(5, p.periodogramParam.smoothingWindow);
            Assert.False(p.displayParam.dB);

            ok = AnswerOK<SpectrumViewOptions>(f => Type(f, "tbLevel", "1.5"));
            Click(spectrum, "tsbViewOptions");
            // A level of 1.5 lies outside 0..1.
            Assert.False(ok());

            // A new spectrum on another channel starts with Welch and 4 segments, so the options
            // carry over to the next spectrum; the base class puts the stored settings back after
            // the test.
            spectrum.Close();
            ChannelMenu(1, "tsmiSpectrum");
            p = (SpectrumViewSettings)View("Спектр Фурье").Settings;
            Assert.Equal(new[] { 1, 4 }, new[] { p.useWelch ? 1 : 0, p.welchParam.NumberOfSegments });
        }

        [Fact]
        public void CrossSpectrumViewOptionsEditACopyAndRefuseSignificanceOfOneSegment()
        {
            ChannelMenu(0, "tsmiCrossSpectrum", 1);
            ViewForm cross = View("Кросс-спектр");
            var ok = AnswerOK<CrossSpectrumViewOptions>(f => Find<CheckBox>(f, "cbXLog").Checked = true);
            Click(cross, "tsbViewOptions");
            Assert.True(ok());
            // The view for the pair of channels 0 and 1 now has xlog set.
            Assert.True(((CrossSpectrumView)cross[0, 1]).Parameters.displayParam.xlog);

            ok = AnswerOK<CrossSpectrumViewOptions>(f =>
            {
                Find<CheckBox>(f, "cbXLog").Checked = false;
                Find<CheckBox>(f, "cbLevel").Checked = true;
                Type(f, "tbSmoothing", "1");
            });
            Click(cross, "tsbViewOptions");
            Assert.False(ok());
            // xlog stays true although the refused dialog had cleared it, so the dialog edits a
            // copy of the parameters.
            Assert.True(((CrossSpectrumView)cross[0, 1]).Parameters.displayParam.xlog);
        }

        [Fact]
        public void WaveletViewOptionsSetTheReconstructionBandAndRefuseAnInvertedOne()
        {
            ChannelMenu(0, "tsmiWavelet");
            var view = m_form.MdiChildren.OfType<WaveletView>().Single();
            var ok = AnswerOK<WaveletViewOptions>(f =>
            {
                Find<CheckBox>(f, "cbReconstruction").Checked = true;
                Type(f, "tbS1", "4");
                Type(f, "tbS2", "16");
            });
            Click(view, "tsbParameters");
            Assert.True(ok());
            // The band is stored in the channel's own reconstruction parameters.
            ReconstructionParam rec = ChannelList.Current[0].rec;
            Assert.True(rec.ReconstructionEnabled);
            Assert.Equal(new[] { 4f, 16f }, new[] { rec.S1, rec.S2 });

            ok = AnswerOK<WaveletViewOptions>(f => { Type(f, "tbS1", "16"); Type(f, "tbS2", "4"); });
            Click(view, "tsbParameters");
            // S1 above S2 is refused, and S1 keeps 4.
            Assert.False(ok());
            Assert.Equal(4f, ChannelList.Current[0].rec.S1);
        }

        [Fact]
        public void SpectrogramViewOptionsTakeTheWindowFromWindowingControl()
        {
            ChannelMenu(0, "tsmiSpectrogram");
            var view = m_form.MdiChildren.OfType<SpectrogramView>().Single();
            var ok = AnswerOK<SpectrogramViewOptions>(f =>
            {
                Find<ComboBox>(f, "cmbWindow").SelectedIndex = 2;
                Type(f, "tbParameter", "0.3");
                Find<CheckBox>(f, "cbRemovePolynom").Checked = true;
                Type(f, "tbDegree", "1");
            });
            Click(view, "tsbParameters");
            Assert.True(ok());
            SpectrogramParam param = view.Parameters;
            // Index 2 of the window list is Tukey, with 0.3 as its factor.
            Assert.Equal(WindowingParam.Window.Tukey, param.winParam.winType);
            Assert.Equal(0.3, param.winParam.winFactor);
            Assert.Equal(1, param.polyfitDegree);
        }
    }
}
