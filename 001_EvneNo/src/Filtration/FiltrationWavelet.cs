/*
 * A user control that edits wavelet filtration settings: the basis wavelet, the lower and upper
 * scales, the resolution and the edge padding method. Editing a scale box sets its change flag and
 * passes the text to TextBoxProcessor. Validating then blocks negative values, and Validated
 * raises ParamChanged only if that box was edited. Until the user edits a box, the scale getters
 * return the value last set in code rather than reparsing the text.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Windows.Forms;

namespace EvneNo.Filtration {
    /// <summary>
    /// Specifies filtration methods, that deal with padding data at the ends
    /// </summary>
    public enum DataPaddingMethod {
        /// <summary>
        /// Edges are padded with constant boundary values
        /// </summary>
        Constant,
        /// <summary>
        /// Edges are padded with mirrored edge values
        /// </summary>
        Mirror
    }

    public partial class FiltrationWavelet : System.Windows.Forms.UserControl {
        /// <summary>
        /// Each flag turns true on any TextChanged of its box; while false, the matching getter
        /// returns the cached field, so a value set in code comes back exactly as given.
        /// </summary>
        private bool m_lowerChanged = false, m_upperChanged = false;
        private float m_lowerScale = 0, m_upperScale = 0;

        /// <summary>
        /// Only the two scale boxes raise this; resolution, wavelet and padding edits do not.
        /// </summary>
        public event EventHandler ParamChanged;
        public FiltrationWavelet() {
            InitializeComponent();

            var wavelets = WaveletParam.WaveletFunctions;
            for (int i = 0; i < wavelets.Length; i++)
                cmbWavelets.Items.Add(wavelets[i]);

            // The Morlet index needs at least three entries in WaveletFunctions, or this throws. List
            // order must match WaveletParam.Wavelets because Wavelet casts the index directly.
            cmbWavelets.SelectedIndex = (int)WaveletParam.Wavelets.Morlet;
            // Sets rbConstant.Checked, so one radio button is checked from the start.
            this.PaddingMethod = DataPaddingMethod.Constant;
        }

        public int Resolution {
            // An empty box reads as 0; other text goes through Convert.ToInt32.
            get { return tbResolution.Text != "" ? Convert.ToInt32(tbResolution.Text) : 0; }
            set { tbResolution.Text = value.ToString(MainSettings.m_nfi); }
        }
        public float LowerScale {
            // Example: setting 2.5 writes "2.5", clears the flag and returns 2.5 from the cache;
            // typing "3" then sets the flag, so the getter parses 3. An empty box gives 0.
            get { return m_lowerChanged ? (tbLower.Text != "" ? Convert.ToSingle(tbLower.Text, MainSettings.m_nfi) : 0f) : m_lowerScale; }
            // The flag is cleared after the text is set, as setting it raises TextChanged.
            set { tbLower.Text = value.ToString(MainSettings.m_nfi); m_lowerScale = value; m_lowerChanged = false; }
        }
        public float UpperScale {
            get { return m_upperChanged ? (tbUpper.Text != "" ? Convert.ToSingle(tbUpper.Text, MainSettings.m_nfi) : 0f) : m_upperScale; }
            set { tbUpper.Text = value.ToString(MainSettings.m_nfi); m_upperScale = value; m_upperChanged = false; }
        }
        public WaveletParam.Wavelets Wavelet {
            get { return (WaveletParam.Wavelets)cmbWavelets.SelectedIndex; }
            set { cmbWavelets.SelectedIndex = (int)value; }
        }
        public DataPaddingMethod PaddingMethod {
            // Mirror is returned only when rbMirror is checked; any other state reads as Constant.
            get { return rbMirror.Checked ? DataPaddingMethod.Mirror : DataPaddingMethod.Constant; }
            set {
                if (value == DataPaddingMethod.Mirror) rbMirror.Checked = true;
                else rbConstant.Checked = true;
            }
        }

        private void tbLower_TextChanged(object sender, EventArgs e) {
            m_lowerChanged = true;
            TextBoxProcessor.ProcessDecimal(tbLower, true);
        }
        private void tbUpper_TextChanged(object sender, EventArgs e) {
            m_upperChanged = true;
            TextBoxProcessor.ProcessDecimal(tbUpper, true);
        }
        private void tbResolution_TextChanged(object sender, EventArgs e) {
            TextBoxProcessor.ProcessInteger(tbResolution);
        }

        /// <summary>
        /// A cancelled Validating keeps focus in the box and skips Validated, so a negative scale
        /// raises no ParamChanged.
        /// </summary>
        private void tbLower_Validating(object sender, CancelEventArgs e) {
            if (LowerScale < 0) e.Cancel = true;
        }
        private void tbUpper_Validating(object sender, CancelEventArgs e) {
            if (UpperScale < 0) e.Cancel = true;
        }
        /// <summary>
        /// A negative resolution keeps focus here, but since this box has no Validated handler, a
        /// valid change raises no event.
        /// </summary>
        private void tbResolution_Validating(object sender, CancelEventArgs e) {
            if (Resolution < 0) e.Cancel = true;
        }
        private void tbLower_Validated(object sender, EventArgs e) {
            if (ParamChanged != null && m_lowerChanged) ParamChanged(this, new EventArgs());
        }
        private void tbUpper_Validated(object sender, EventArgs e) {
            if (ParamChanged != null && m_upperChanged) ParamChanged(this, new EventArgs());
        }
    }
}
