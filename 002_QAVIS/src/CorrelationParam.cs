/*
 * Builds the parameter form for the 2-D correlation and writes the accepted values back into the
 * model. The sample count drives a read-only duration box, and choosing a filter loads that
 * filter's order and cutoffs into the edit fields. On accept, the entries are stored into this
 * form's copy of the filter array, the edited entry becomes the model's filter, and the sample
 * count is applied.
 */
using System;
using System.Windows.Forms;

namespace QAVIS
{
	/// <summary>
	/// Настройки окна корреляции: размер пикселя, число отсчётов между кадрами, частотный фильтр
	/// (порядок и частоты среза в долях частоты Найквиста), оси и вектор смещения.
	/// </summary>
	public class CorrelationParam : ParamForm
	{
		Correlation m_model;
		Filter[] m_filters;
		double m_interval;
		NumericUpDown nuSamples, nuOrder;
		TextBox tbDuration, tbCutoff1, tbCutoff2;
		ComboBox cbFilter;
		CheckBox cbAxis, cbVector;

		public CorrelationParam(Correlation model, Filter[] filters, double actualInterval, bool drawAxis, bool drawVector,
			string pixelUnits, double pixelLength)
		{
			m_model = model;
			// Edits go into this copy, which Filters hands back to the caller.
			m_filters = (Filter[])filters.Clone();
			m_interval = actualInterval;
			AddPixelSize(pixelLength, pixelUnits);
			nuSamples = AddNumber("Отсчётов между кадрами:", 2, 1000, model.NumberOfSamples);
			tbDuration = AddText("Длительность, с:", "");
			tbDuration.ReadOnly = true;
			nuSamples.ValueChanged += new EventHandler(nuSamples_ValueChanged);
			// Fills the duration once for the starting sample count, before any change event.
			nuSamples_ValueChanged(null, null);
			// Selects the filter whose type matches the model's; FindIndex gives -1 when none
			// does, and Math.Max then falls back to the first entry.
			cbFilter = AddList("Фильтр:", Array.ConvertAll(m_filters, f => (object)f), Math.Max(0, Array.FindIndex(m_filters, f => f.type == model.m_filter.type)));
			cbFilter.DisplayMember = "Name";
			nuOrder = AddNumber("Порядок фильтра:", 1, 10, m_filters[cbFilter.SelectedIndex].order);
			tbCutoff1 = AddText("Частота среза 1:", m_filters[cbFilter.SelectedIndex].cutoff1);
			tbCutoff2 = AddText("Частота среза 2:", m_filters[cbFilter.SelectedIndex].cutoff2);
			cbFilter.SelectedIndexChanged += new EventHandler(cbFilter_SelectedIndexChanged);
			cbAxis = AddCheck("Оси", drawAxis);
			cbVector = AddCheck("Вектор смещения", drawVector);
		}

		void nuSamples_ValueChanged(object sender, EventArgs e)
		{
			// Interval in milliseconds times the gaps between the two frames, e.g. 40 ms and 26
			// samples give 40 * 25 / 1000 = 1 s.
			tbDuration.Text = Math.Round(m_interval * ((double)nuSamples.Value - 1) / 1000, 2).ToString();
		}

		void cbFilter_SelectedIndexChanged(object sender, EventArgs e)
		{
			Filter f = m_filters[cbFilter.SelectedIndex];
			// Clamped to the order box's minimum of 1, so a stored order of 0 shows as 1.
			nuOrder.Value = Math.Max(1, f.order);
			tbCutoff1.Text = f.cutoff1.ToString();
			tbCutoff2.Text = f.cutoff2.ToString();
		}

		public bool DrawAxis { get { return cbAxis.Checked; } }
		public bool DrawVector { get { return cbVector.Checked; } }
		public Filter[] Filters { get { return m_filters; } }

		/// <summary>
		/// The chosen filter and the number of samples go straight to the model; a band-pass needs
		/// its first cutoff below the second.
		/// </summary>
		protected override bool ReadEntries()
		{
			double cutoff1, cutoff2;
			if (!base.ReadEntries())
				return false;
			int i = cbFilter.SelectedIndex;
			// The || short-circuits, so reading stops at the first cutoff that fails.
			if (m_filters[i].type == FilterType.Bandpass ? !ReadRange(tbCutoff1, tbCutoff2, out cutoff1, out cutoff2)
				: !ReadNumber(tbCutoff1, out cutoff1) || !ReadNumber(tbCutoff2, out cutoff2))
				return false;
			m_filters[i].order = (int)nuOrder.Value;
			m_filters[i].cutoff1 = cutoff1;
			m_filters[i].cutoff2 = cutoff2;
			m_model.m_filter = m_filters[i];
			// Only set when changed, since the setter rebuilds the native correlator and the
			// frames it collected are lost.
			if (m_model.NumberOfSamples != (int)nuSamples.Value)
				m_model.NumberOfSamples = (int)nuSamples.Value;
			return true;
		}
	}
}
