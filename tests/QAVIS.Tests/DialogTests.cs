using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Xunit;

namespace QAVIS.Tests
{
    /// <summary>
    /// Each dialog is opened by ViewParamMediator for a view of its exact type, filled, and taken
    /// through its own Apply and OK buttons. The views need QAVISwin32 to be built, so an
    /// unconstructed object of the view's type stands for the view, as the mediator's key.
    /// </summary>
    [Collection("QAVIS")]
    public class DialogTests
    {
        ViewParamMediator mediator = new ViewParamMediator();
        List<object> applied = new List<object>();
        Form view;

        public DialogTests()
        {
            mediator.ApplyChanges += (sender, receiver, param) =>
            {
                Assert.Same(view, receiver);
                applied.Add(param);
            };
        }

        T Open<T>(Type viewType, params object[] p) where T : ParamForm
        {
            view = (Form)FormatterServices.GetUninitializedObject(viewType);
            GC.SuppressFinalize(view);
            return (T)mediator.Open(view, p);
        }

        static IEnumerable<Control> All(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in All(c))
                    yield return d;
            }
        }

        /// <summary>
        /// The field in the row labelled label.
        /// </summary>
        static T Field<T>(Form dlg, string label) where T : Control
        {
            foreach (Control c in All(dlg))
                if (c is Label && c.Text == label)
                    return (T)c.Parent.Controls[c.Parent.Controls.GetChildIndex(c) + 1];
            throw new ArgumentException(label);
        }

        static void Type(Form dlg, string label, string text)
        {
            Field<TextBox>(dlg, label).Text = text;
        }

        static void Press(Form dlg, string button)
        {
            foreach (Control c in All(dlg))
                if (c is Button && c.Text == button)
                    ((Button)c).PerformClick();
        }

        [Fact]
        public void MainOptionsRefusesAnEmptyPixelLengthAndAnInvertedRangeThenAppliesAndClosesWithOK()
        {
            var dlg = Open<MainOptions>(typeof(MainForm), 2);
            Type(dlg, "Размер пикселя:", "");
            Press(dlg, "OK");
            Type(dlg, "Размер пикселя:", "0.5");
            Type(dlg, "Наименьшее значение:", "3");
            Type(dlg, "Наибольшее значение:", "2");
            Press(dlg, "Применить");
            Assert.Empty(applied);
            Assert.True(dlg.Visible);

            Type(dlg, "Наибольшее значение:", "4");
            Field<ComboBox>(dlg, "Палитра:").SelectedIndex = 1;
            Press(dlg, "Применить");
            Assert.Same(dlg, Assert.Single(applied));
            Assert.Equal(0.5, dlg.PixelLength);
            Assert.Equal(3f, dlg.MinValue);
            Assert.Equal(4f, dlg.MaxValue);
            Assert.Equal(PaletteOptions.FilePalette, dlg.PaletteOption);
            Assert.Equal(2, dlg.SelectedSource);
            Assert.Equal(AppSettings.FrameColor.Name, dlg.FrameColor);

            Press(dlg, "OK");
            Assert.Equal(2, applied.Count);
            Assert.True(dlg.IsDisposed);
        }

        [Fact]
        public void IscAndIfcParamFormsRefuseAnInnerRadiusNotBelowTheOuterOne()
        {
            var isc = new IscParamX(new IscParam { N = 48, radius1 = 10, radius2 = 64 }, 64);
            var iscForm = Open<IscParamForm>(typeof(IscView), isc, true);
            Field<NumericUpDown>(iscForm, "Внутренний радиус, %:").Value = 100;
            Press(iscForm, "OK");
            Assert.Empty(applied);
            Field<NumericUpDown>(iscForm, "Внутренний радиус, %:").Value = 50;
            Field<NumericUpDown>(iscForm, "Количество секторов:").Value = 36;
            Press(iscForm, "OK");
            Assert.Equal(32, iscForm.ParamX.Radius1);
            Assert.Equal(64, iscForm.ParamX.Radius2);
            Assert.Equal(36, iscForm.ParamX.Param.N);

            var ifc = new IfcParamX(new IfcParam { angle2 = 360, N = 25, radius2 = 64 }, 64);
            var ifcForm = Open<IfcParamForm>(typeof(IfcView), ifc, false);
            Field<NumericUpDown>(ifcForm, "Внешний радиус, %:").Value = 0;
            Press(ifcForm, "OK");
            Assert.Single(applied);
            Field<NumericUpDown>(ifcForm, "Внешний радиус, %:").Value = 50;
            Field<NumericUpDown>(ifcForm, "Направление сектора, град.:").Value = 45;
            Field<NumericUpDown>(ifcForm, "Ширина сектора, град.:").Value = 90;
            Field<CheckBox>(ifcForm, "").Checked = true;
            Press(ifcForm, "OK");
            Assert.Equal(2, applied.Count);
            IfcParam p = ifcForm.ParamX.Param;
            Assert.Equal(new[] { 45, 90, 25, 0, 32 }, new[] { p.angle1, p.angle2, p.N, p.radius1, p.radius2 });
            Assert.True(p.full);
            Assert.False(ifcForm.ShowInfo);
        }

        [Fact]
        public void SectionViewOptionsSetsThePlotterRangeAndRefusesAMinimumAboveTheMaximum()
        {
            var plotter = new SourcePlotter(0, 255);
            var defaults = new List<DefaultParameter>();
            plotter.MinMaxChanged += (s, e) => defaults.Add(e.parameter);
            var dlg = Open<SectionViewOptions>(typeof(SectionView), 200, true, false, plotter, 9, 4, 0, 0f);
            Type(dlg, "Минимум графика:", "300");
            Press(dlg, "OK");
            Assert.Empty(applied);
            Assert.Equal(0f, plotter.Minimum);

            Type(dlg, "Минимум графика:", "20");
            Type(dlg, "Максимум графика:", "200");
            Field<NumericUpDown>(dlg, "Точек осадка:").Value = 50;
            Press(dlg, "OK");
            Assert.Single(applied);
            Assert.Equal(20f, plotter.Minimum);
            Assert.Equal(200f, plotter.Maximum);
            Assert.Equal(new[] { DefaultParameter.OneDGraphMin, DefaultParameter.OneDGraphMax }, defaults.ToArray());
            Assert.Equal(50f, dlg.SedLength);
            Assert.False(dlg.ShowTools);
        }

        [Fact]
        public void ScaleogramViewOptionsWritesTheWaveletScalesAndBandToTheModel()
        {
            var model = new Scaleogram(new Generic1d(200));
            var dlg = Open<ScaleogramViewOptions>(typeof(ScaleogramView), model, true, true);
            Type(dlg, "Наименьший масштаб, отсчётов:", "150");
            Press(dlg, "OK");
            Assert.Empty(applied);
            Assert.Equal(2f, model.Scale1);

            Type(dlg, "Наименьший масштаб, отсчётов:", "4");
            Field<ComboBox>(dlg, "Вейвлет:").SelectedIndex = (int)WaveletType.Sombrero;
            Field<NumericUpDown>(dlg, "Первая строка полосы:").Value = 10;
            Field<NumericUpDown>(dlg, "Последняя строка полосы:").Value = 20;
            Field<CheckBox>(dlg, "").Checked = true;
            Press(dlg, "Применить");
            Assert.Single(applied);
            Assert.Equal((int)WaveletType.Sombrero, model.Wavelet);
            Assert.Equal(4f, model.Scale1);
            Assert.True(model.ReconstructionEnabled);
            Assert.Equal(new[] { 10, 20 }, new[] { model.m_recY1, model.m_recY2 });
            Press(dlg, "Отмена");
            Assert.Single(applied);
        }
    }

    [Collection("QAVIS")]
    public class SettingsTests
    {
        [Fact]
        public void OptionsSavedByAppSettingsAreReadBackAfterARestart()
        {
            AppSettings.SetPixelSize(0.25, "мм");
            AppSettings.m_curFreqIndex = 5;
            AppSettings.FrameColor = System.Drawing.Color.Blue;
            AppSettings.DefSpectrumS.Palette = 2;
            AppSettings.Save();
            AppSettings.DefSpectrumS.Save();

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
