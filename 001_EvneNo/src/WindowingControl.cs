/*
 * Lets the user pick a spectral window with its parameter and, optionally, a polynomial degree to
 * remove, and packs these into a WindowingParam and an int. The WindowingParam property converts
 * between the combo index and the window enum with an offset of one, and between the parameter
 * text and a double; setting it also refreshes the parameter box. The change handlers keep the
 * parameter box enabled only for windows that accept a parameter, and the degree box enabled only
 * while its checkbox is ticked. ShowRemovePolynom hides or shows the checkbox and degree box
 * together.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Edits a spectral window and the degree of the polynomial removed before the transform. The
    /// window list has no Rectangular entry, so no selection stands for Rectangular.
    /// </summary>
    public class WindowingControl : UserControl
    {
        private IContainer components;
        private Label label1;
        private EvneNo.Controls.FlatComboBox cmbWindow;
        private Label label2;
        private TextBox tbParameter;
        private CheckBox cbRemovePolynom;
        private TextBox tbDegree;
        private ToolTip toolTip1;

        public WindowingControl()
        {
            InitializeComponent();
            cmbWindow.Items.AddRange(WindowingParam.Windows);
        }

        public WindowingParam WindowingParam
        {
            get
            {
                WindowingParam p = new WindowingParam();
                // Combo index i maps to window value i + 1, so index 0 gives 1; with nothing
                // selected, index -1 gives 0.
                p.winType = (WindowingParam.Window)(cmbWindow.SelectedIndex + 1);
                // Empty text reads as 0; other text is parsed with MainSettings.m_nfi, and Convert
                // throws if it is not a number.
                p.winFactor = tbParameter.Text == "" ? 0 : Convert.ToDouble(tbParameter.Text, MainSettings.m_nfi);
                return p;
            }
            set
            {
                // Reverses the getter's offset, so window value 0 clears the selection with index
                // -1.
                cmbWindow.SelectedIndex = (int)value.winType - 1;
                tbParameter.Text = value.winFactor.ToString(MainSettings.m_nfi);
                // Called directly because assigning an unchanged index raises no
                // SelectedIndexChanged, which would leave the enabled state and tooltip out of
                // date.
                cmbWindow_SelectedIndexChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// -1 means no polynomial is removed.
        /// </summary>
        public int PolyfitDegree
        {
            get { return cbRemovePolynom.Checked && tbDegree.Text != "" ? Convert.ToInt32(tbDegree.Text) : -1; }
            set
            {
                // A negative degree unticks the box and shows 0, e.g. -1 gives an unchecked box
                // holding "0".
                cbRemovePolynom.Checked = value >= 0;
                tbDegree.Text = Math.Max(value, 0).ToString();
            }
        }

        public bool ShowRemovePolynom
        {
            get { return cbRemovePolynom.Visible; }
            set { cbRemovePolynom.Visible = tbDegree.Visible = value; }
        }

        private void cmbWindow_SelectedIndexChanged(object sender, EventArgs e)
        {
            WindowingParam.Window window = (WindowingParam.Window)(cmbWindow.SelectedIndex + 1);
            // AcceptParameter is indexed by the enum value, not by the combo index.
            tbParameter.Enabled = WindowingParam.AcceptParameter[(int)window];
            toolTip1.SetToolTip(tbParameter, WindowingParam.ParameterToolTip(window));
        }

        private void tbParameter_TextChanged(object sender, EventArgs e)
        {
            TextBoxProcessor.ProcessDecimal((TextBox)sender, false);
        }

        private void tbDegree_TextChanged(object sender, EventArgs e)
        {
            TextBoxProcessor.ProcessInteger((TextBox)sender);
        }

        private void cbRemovePolynom_CheckedChanged(object sender, EventArgs e)
        {
            // Matches the disabled degree box set in InitializeComponent for the initially
            // unticked checkbox.
            tbDegree.Enabled = cbRemovePolynom.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.label1 = new Label();
            this.cmbWindow = new EvneNo.Controls.FlatComboBox();
            this.label2 = new Label();
            this.tbParameter = new TextBox();
            this.cbRemovePolynom = new CheckBox();
            this.tbDegree = new TextBox();
            this.toolTip1 = new ToolTip(this.components);
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 9);
            this.label1.Name = "label1";
            this.label1.Text = "Окно";
            // 
            // cmbWindow
            // 
            this.cmbWindow.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbWindow.Location = new Point(103, 6);
            this.cmbWindow.Name = "cmbWindow";
            this.cmbWindow.Size = new Size(144, 21);
            this.cmbWindow.TabIndex = 0;
            this.cmbWindow.SelectedIndexChanged += new EventHandler(this.cmbWindow_SelectedIndexChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(3, 37);
            this.label2.Name = "label2";
            this.label2.Text = "Параметр окна";
            // 
            // tbParameter
            // 
            this.tbParameter.BorderStyle = BorderStyle.FixedSingle;
            this.tbParameter.Location = new Point(182, 34);
            this.tbParameter.Name = "tbParameter";
            this.tbParameter.Size = new Size(65, 20);
            this.tbParameter.TabIndex = 1;
            this.tbParameter.TextAlign = HorizontalAlignment.Right;
            this.tbParameter.TextChanged += new EventHandler(this.tbParameter_TextChanged);
            // 
            // cbRemovePolynom
            // 
            this.cbRemovePolynom.AutoSize = true;
            this.cbRemovePolynom.FlatStyle = FlatStyle.Flat;
            this.cbRemovePolynom.Location = new Point(6, 64);
            this.cbRemovePolynom.Name = "cbRemovePolynom";
            this.cbRemovePolynom.TabIndex = 2;
            this.cbRemovePolynom.Text = "Удалять полином степени";
            this.cbRemovePolynom.CheckedChanged += new EventHandler(this.cbRemovePolynom_CheckedChanged);
            // 
            // tbDegree
            // 
            this.tbDegree.BorderStyle = BorderStyle.FixedSingle;
            this.tbDegree.Enabled = false;
            this.tbDegree.Location = new Point(182, 62);
            this.tbDegree.Name = "tbDegree";
            this.tbDegree.Size = new Size(65, 20);
            this.tbDegree.TabIndex = 3;
            this.tbDegree.TextAlign = HorizontalAlignment.Right;
            this.tbDegree.TextChanged += new EventHandler(this.tbDegree_TextChanged);
            // 
            // WindowingControl
            // 
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmbWindow);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbParameter);
            this.Controls.Add(this.cbRemovePolynom);
            this.Controls.Add(this.tbDegree);
            this.Name = "WindowingControl";
            this.Size = new Size(253, 90);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
