/*
 * Dialog that edits the regression flag on a clone of the given settings. m_param must be set
 * before Checked is assigned, since the CheckedChanged handler writes into it. Both buttons only
 * close the dialog, and the outcome comes from their DialogResult; Parameters returns the clone.
 */
using System;
using System.Windows.Forms;

namespace EvneNo
{
    public partial class CorrelationViewOptions : Form
    {
        CorrelationViewSettings m_param;

        public CorrelationViewOptions(CorrelationViewSettings param)
        {
            InitializeComponent();
            m_param = (CorrelationViewSettings)param.Clone();
            cbShowRegression.Checked = param.ShowRegression;
        }

        private void cbShowRegression_CheckedChanged(object sender, EventArgs e)
        {
            m_param.ShowRegression = cbShowRegression.Checked;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        public CorrelationViewSettings Parameters
        {
            get
            {
                return m_param;
            }
        }
    }
}
