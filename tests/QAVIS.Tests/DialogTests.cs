/*
 * Works MainOptions and each view's options dialog as a user would and checks what reaches the
 * models, AppSettings and Properties.Settings.Default. A refused entry keeps the dialog open and
 * the old values. OK applies and closes, and Применить applies and keeps the dialog open. The file
 * also checks window placement, the recording stopped by a new frequency, and the colour picker's
 * focus highlight. SettingsTests checks that saved settings are read back. All tests share static
 * settings, and the xUnit collection keeps them from running in parallel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QAVIS.Tests
{
    /// <summary>
    /// Each dialog is opened as a user opens it: a button of the main toolbar puts up a view, the
    /// view's options button has ViewParamMediator open the dialog, which is filled and taken
    /// through its own buttons. A refused entry leaves the dialog open and changes nothing.
    /// </summary>
    [Collection("QAVIS")]
    public class DialogTests : PictureTest
    {
        public DialogTests() : base(7)
        {
        }

        [Fact]
        public void MainOptionsRefusesAnEmptyPixelLengthAndAnInvertedRangeAndAppliesTheRest()
        {
            // Mono keeps the test host's settings across runs: the values this test saves are set back first.
            AppSettings.SetPixelSize(1, "мм");
            // Resets the persisted index, so the final assertion of 6 proves that this dialog
            // wrote it.
            Properties.Settings.Default.appCurFreqIndex = 0;
            var dlg = Click<MainOptions>(main, "Настройки");
            Type(dlg, "Размер пикселя:", "");
            // An empty pixel length: OK is refused and the dialog stays open for the next entries.
            Press(dlg, "OK");
            Type(dlg, "Размер пикселя:", "0.5");
            Type(dlg, "Единицы:", "мкм");
            Type(dlg, "Наименьшее значение:", "3");
            Type(dlg, "Наибольшее значение:", "2");
            // 3 above 2 is an inverted range. The whole OK is refused, so even the valid units мкм
            // are not applied, as the мм assertion shows.
            Press(dlg, "OK");
            Assert.True(dlg.Visible);
            Assert.Equal("мм", AppSettings.PixelUnits);

            Type(dlg, "Наибольшее значение:", "4");
            // Index 6 is expected to give a 500 ms interval.
            Field<ComboBox>(dlg, "Частота опроса:").SelectedIndex = 6;
            Field<NumericUpDown>(dlg, "Толщина рамки:").Value = 3;
            Press(dlg, "OK");
            Assert.True(dlg.IsDisposed);
            Assert.Equal(0.5, AppSettings.PixelLength);
            Assert.Equal("мкм", AppSettings.PixelUnits);
            Assert.Equal(new[] { 3f, 4f }, new[] { AppSettings.minValue, AppSettings.maxValue });
            Assert.Equal(500, AppSettings.CurrentFrequency.interval);
            Assert.Equal(3, AppSettings.FrameThickness);
            // The frequency index must reach the persisted settings as well as AppSettings.
            Assert.Equal(6, Properties.Settings.Default.appCurFreqIndex);
        }

        /// <summary>
        /// A new polling frequency ends the correlation recording; the view's record button then starts a new one.
        /// </summary>
        [Fact]
        public void MainOptionsFrequencyEndsTheCorrelationRecordingAndItsButtonStartsAgain()
        {
            var correlation = Click<CorrelationView>(main, "Корреляция");
            Click(correlation, "Начать запись");
            var dlg = Click<MainOptions>(main, "Настройки");
            Field<ComboBox>(dlg, "Частота опроса:").SelectedIndex = 6;
            Press(dlg, "OK");
            // The test reads main.MinimizeBox as false while a recording runs and true otherwise.
            // After the frequency change it is true, so the recording has ended.
            Assert.True(main.MinimizeBox);

            // The same button toggles recording: first on, then off.
            Click(correlation, "Начать запись");
            Assert.False(main.MinimizeBox);
            Click(correlation, "Начать запись");
            Assert.True(main.MinimizeBox);
        }

        [Fact]
        public void FrameColourPickerWithTheFocusHighlightsItsColour()
        {
            var dlg = Click<MainOptions>(main, "Настройки");
            var picker = Field<Wellanix.Controls.ColorPicker.ColorPicker>(dlg, "Цвет рамки:");
            picker.Focus();
            // Focus and then Refresh make the picker repaint with focus before its screen area is
            // copied.
            picker.Refresh();
            using (Bitmap shown = new Bitmap(picker.Width, picker.Height))
            {
                using (Graphics g = Graphics.FromImage(shown))
                    g.CopyFromScreen(picker.PointToScreen(Point.Empty), Point.Empty, shown.Size);
                Color highlight = SystemColors.Highlight;
                // Colours compare by ToArgb because a system colour and a pixel read from a bitmap
                // are unequal as Color values even when their components match.
                Assert.Contains(Enumerable.Range(0, shown.Width).Select(x => shown.GetPixel(x, shown.Height / 2)), c => c.ToArgb() == highlight.ToArgb());
            }
        }

        [Fact]
        public void IscAndIfcOptionsRefuseAnInnerRadiusNotBelowTheOuterOne()
        {
            var iscView = Click<IscView>(main, "Пространственный спектр и ВЗК");
            var isc = (Isc)iscView.GetModel();
            var dlg = Click<IscParamForm>(iscView, "Настройки");
            // An inner radius of 100 % is not below the outer one, so OK is refused and N stays at
            // its starting 48.
            Field<NumericUpDown>(dlg, "Внутренний радиус, %:").Value = 100;
            Field<NumericUpDown>(dlg, "Количество секторов:").Value = 36;
            Press(dlg, "OK");
            Assert.Equal(48, isc.ParamX.N);
            Field<NumericUpDown>(dlg, "Внутренний радиус, %:").Value = 50;
            Press(dlg, "OK");
            // At 50 % the change applies: 36 sectors, 36 results, and an inner radius of 32.
            Assert.Equal(36, isc.ParamX.N);
            Assert.Equal(36, isc.Result.Length);
            Assert.Equal(32, isc.ParamX.Radius1);

            var ifcView = Click<IfcView>(main, "Пространственный спектр и ФВ");
            var ifc = (Ifc)ifcView.GetModel();
            var ifcDlg = Click<IfcParamForm>(ifcView, "Настройки");
            // An outer radius of 0 is refused, and the dialog stays visible.
            Field<NumericUpDown>(ifcDlg, "Внешний радиус, %:").Value = 0;
            Press(ifcDlg, "OK");
            Assert.True(ifcDlg.Visible);
            Field<NumericUpDown>(ifcDlg, "Внешний радиус, %:").Value = 50;
            Field<NumericUpDown>(ifcDlg, "Количество колец:").Value = 10;
            Field<NumericUpDown>(ifcDlg, "Направление сектора, град.:").Value = 45;
            Field<NumericUpDown>(ifcDlg, "Ширина сектора, град.:").Value = 90;
            // The only check box sits in a row with an empty label, so Field finds it by "".
            Field<CheckBox>(ifcDlg, "").Checked = true;
            Press(ifcDlg, "Применить");
            IfcParam p = ifc.ParamX.Param;
            // The sector width is expected in angle2. A 50 % outer radius gives radius2 32, as 50
            // % inner gave Radius1 32 above.
            Assert.Equal(new[] { 45, 90, 10, 0, 32 }, new[] { p.angle1, p.angle2, p.N, p.radius1, p.radius2 });
            Assert.True(p.full);
            Assert.Equal(10, ifc.Result.Length);
        }

        /// <summary>
        /// The toolbar starts at the right edge of the screen, 100 pixels down; views open below it,
        /// one under the other.
        /// </summary>
        [Fact]
        public void ViewsOpenInAColumnBelowTheToolbar()
        {
            var first = Click<SectionView>(main, "Сечение");
            var second = Click<PointView>(main, "Длительность озвучивания");
            Assert.Equal(new Point(SystemInformation.PrimaryMonitorSize.Width - main.Width, 100), main.Location);
            // The first view's top is main.Bottom, and the second view's top is the first view's
            // Bottom.
            Assert.Equal(new[] { new Point(main.Left, main.Bottom), new Point(main.Left, first.Bottom) }, new[] { first.Location, second.Location });
        }

        [Fact]
        public void SectionOptionsSetTheGraphRangeAndSelectorWidthAndRefuseAMinimumAboveTheMaximum()
        {
            var view = Click<SectionView>(main, "Сечение");
            var selector = (LineSelector)view.GetSelector();
            var dlg = Click<SectionViewOptions>(view, "Настройки");
            // A minimum of 300 is refused, so the width of 21 is not applied either, and the
            // selector keeps 9.
            Type(dlg, "Минимум графика:", "300");
            Field<NumericUpDown>(dlg, "Ширина сечения, пикс.:").Value = 21;
            Press(dlg, "OK");
            Assert.Equal(9, selector.SelectedWidth);

            Type(dlg, "Минимум графика:", "20");
            Press(dlg, "OK");
            Assert.Equal(21, selector.SelectedWidth);
            // The new range reached MainForm as the default of the next section.
            var next = Click<SectionViewOptions>(Click<SectionView>(main, "Сечение"), "Настройки");
            Assert.Equal("20", Field<TextBox>(next, "Минимум графика:").Text);
            Assert.Equal("21", Field<NumericUpDown>(next, "Ширина сечения, пикс.:").Text);
        }

        [Fact]
        public void PointOptionsRefuseNeitherAverageNorRmsdAndResizeTheBuffer()
        {
            var view = Click<PointView>(main, "Длительность озвучивания");
            var sp = (Spectrum0d)view.GetModel();
            var dlg = Click<PointViewOptions>(view, "Настройки");
            // With the check box cleared OK is refused, so the buffer keeps 200 instead of taking
            // 100.
            Field<CheckBox>(dlg, "").Checked = false;
            Field<NumericUpDown>(dlg, "Длина развёртки, отсчётов:").Value = 100;
            Press(dlg, "OK");
            Assert.Equal(200, sp.BufferLength);

            Field<CheckBox>(dlg, "").Checked = true;
            Press(dlg, "OK");
            Assert.Equal(100, sp.BufferLength);
        }

        [Fact]
        public void SpectrumOptionsSetPaletteZoomAndSearchShapeAndRefuseAnEmptyPixelLength()
        {
            var view = Click<SpectrumView>(main, "Пространственный спектр");
            var sp = (Spectrum2d)view.GetModel();
            // Picks an index in 0 to 2 that differs from the current palette, so the assertion can
            // tell whether it was applied.
            int palette = (sp.Palette + 1) % 3;
            var dlg = Click<SpectrumViewOptions>(view, "Настройки");
            // An empty pixel length makes Применить refuse everything, the palette included.
            Type(dlg, "Размер пикселя:", "");
            Field<ComboBox>(dlg, "Палитра:").SelectedIndex = palette;
            Press(dlg, "Применить");
            Assert.NotEqual(palette, sp.Palette);

            Type(dlg, "Размер пикселя:", "2");
            Field<NumericUpDown>(dlg, "Увеличение спектра:").Value = 2;
            Field<ComboBox>(dlg, "Область поиска максимума:").SelectedIndex = 1;
            Press(dlg, "OK");
            Assert.Equal(palette, sp.Palette);
            // A zoom of 2 is expected to give a spectrum width of 256. Index 1 of the search area
            // is expected to be Ring.
            Assert.Equal(256, sp.SpectrumWidth);
            Assert.Equal(SpectrumSettings.SearchAreaShapes.Ring, sp.SearchAreaShape);
            Assert.Equal(2, AppSettings.PixelLength);
        }

        [Fact]
        public void ScaleogramOptionsWriteTheWaveletScalesAndBandToTheModel()
        {
            var view = Click<ScaleogramView>(main, "Сечение со скейлограммой");
            var model = (Scaleogram)view.GetModel();
            var dlg = Click<ScaleogramViewOptions>(view, "Настройки");
            // A smallest scale of 150 is refused, and Scale1 keeps 2.
            Type(dlg, "Наименьший масштаб, отсчётов:", "150");
            Press(dlg, "OK");
            Assert.Equal(2f, model.Scale1);

            Type(dlg, "Наименьший масштаб, отсчётов:", "4");
            Field<ComboBox>(dlg, "Вейвлет:").SelectedIndex = (int)WaveletType.Sombrero;
            Field<NumericUpDown>(dlg, "Первая строка полосы:").Value = 10;
            Field<NumericUpDown>(dlg, "Последняя строка полосы:").Value = 20;
            Field<CheckBox>(dlg, "").Checked = true;
            Press(dlg, "OK");
            Assert.Equal((int)WaveletType.Sombrero, model.Wavelet);
            Assert.Equal(4f, model.Scale1);
            Assert.True(model.ReconstructionEnabled);
            Assert.Equal(new[] { 10, 20 }, new[] { model.m_recY1, model.m_recY2 });
        }
    }

    /// <summary>
    /// Has no base class and no MainForm. It uses only the static AppSettings and
    /// Properties.Settings.Default.
    /// </summary>
    [Collection("QAVIS")]
    public class SettingsTests
    {
        [Fact]
        public void OptionsSavedByAppSettingsAreReadBackAfterARestart()
        {
            // Non-default values are set; AppSettings and the spectrum defaults each have their
            // own Save.
            AppSettings.SetPixelSize(0.25, "мм");
            AppSettings.m_curFreqIndex = 5;
            AppSettings.FrameColor = System.Drawing.Color.Blue;
            AppSettings.DefSpectrumS.Palette = 2;
            AppSettings.paletteFileName = "";
            AppSettings.Save();
            AppSettings.DefSpectrumS.Save();

            // The values are overwritten in memory, and Reload drops unsaved settings. Default is
            // expected to read AppSettings back, so the assertions see only what Save persisted.
            AppSettings.SetPixelSize(1, "");
            AppSettings.m_curFreqIndex = 0;
            Properties.Settings.Default.Reload();
            AppSettings.Default();
            Assert.Equal(0.25, AppSettings.PixelLength);
            Assert.Equal("мм", AppSettings.PixelUnits);
            Assert.Equal(5, AppSettings.m_curFreqIndex);
            Assert.Equal(System.Drawing.Color.Blue, AppSettings.FrameColor);
            Assert.Equal(2, AppSettings.DefSpectrumS.Palette);
            Assert.Equal("", AppSettings.paletteFileName);
        }
    }
}
