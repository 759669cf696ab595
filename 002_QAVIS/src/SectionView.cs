using System;
using System.Drawing;
using System.Windows.Forms;
using EvneNo;

namespace QAVIS
{
	/// <summary>
	/// Summary description for SectionView.
	/// </summary>
	public class SectionView : Generic1dView, IView
	{
		// Override in base to access section selector object
		private LineSelector m_selector;
		private int m_selectedLength;

		#region Initialization & Destruction

		/// <summary>
		/// Returns section view model (Spectrum1d)
		/// </summary>
		/// <returns></returns>
		public IModel GetModel()
		{
			return m_spectrum as Spectrum1d;
		}

		/// <summary>
		/// Returns section view selector object (LineSelector)
		/// </summary>
		/// <returns></returns>
		public Selector GetSelector()
		{
			return m_selector;
		}

		/// <summary>
		/// Indicates whether updating in real time is turned on
		/// </summary>
		/// <param name="onTimer"></param>
		public void SetUpdateMode(bool onTimer)
		{
			m_onTimer = onTimer;

			if (m_corr != null)
				m_corr.SetUpdateMode(m_onTimer);

			// Recording is stopped whenever the update mode changes, whichever way it was
			// switched.
			if (mf_recording)
			{
				m_corr.StopRecording();
				StopRecording();
			}

			// Recording is offered only while updating on the timer in correlation mode.
			tsbRecord.Enabled = onTimer && m_mode == Mode.Correlation;
		}

		/// <summary>
		/// Sets source plotter, creates a new view, subscribes to it's events
		/// </summary>
		/// <param name="sp"></param>
		/// <param name="p"></param>
		public SectionView(Spectrum1d sp, SourcePlotter p, MainForm parent) : base(sp, p)
		{
			m_parent = parent;
			m_selector = sp.GetSelector() as LineSelector;

			this.FormClosing += new FormClosingEventHandler(SectionView_FormClosing);

			// Setting button
			button1Image = Resource1.Image10;
			button1Text = Strings.StrSection;

			SetCaption();

			// Scaleogram button
			toolStripButton5.Click += new EventHandler(toolStripButton5_Click);

			// Resizes window to fit correlation data
			ResizeView();

			// Records the starting length so later calculations can detect a change in length.
			m_selectedLength = m_selector.Length;

			// Subscribe to calculation completed event
			sp.Calculated += new EventHandler(sp_Calculated);

			// Info tooltips
			info.ToolTips[0] = Strings.StrInfValue;
			info.ToolTips[1] = Strings.StrInfWDistance;
			toolStripButton1.Click += new EventHandler(toolStripButton1_Click);

			DoubleClick += new EventHandler(SectionView_DoubleClick);

			m_parent.m_mediator.ApplyChanges += new ViewParamMediator.ApplyChangesEventHandler(m_mediator_ApplyChanges);

			tsbRecord.Enabled = false;

			MouseMove += new MouseEventHandler(SectionView_MouseMove);
			MouseLeave += new EventHandler(SectionView_MouseLeave);
		}
		
		private void SectionView_MouseLeave(object sender, EventArgs e)
		{
			m_selector.RemoveMarker();
		}

		private void SectionView_MouseMove(object sender, MouseEventArgs e)
		{
			Point p = e.Location;
			Rectangle r = DrawingRectangle;
			
			// The marker is removed when the mouse is outside the drawing area or past the line
			// length measured from its left edge.
			if (!r.Contains(p) || (p.X < r.Left || p.X > r.Left + m_selector.Length))
			{
				m_selector.RemoveMarker();
				return;
			}
		}
		private void SectionView_DoubleClick(object sender, EventArgs e)
		{
		}

		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			if (m_mode == Mode.Source)
			{
				info.ToolTips[0] = Strings.StrInfValue;
				info.ToolTips[1] = Strings.StrInfWDistance;
				return;
			}
			
			if (m_mode == Mode.Spectrum) 
			{
				info.ToolTips[0] = Strings.StrInfSpectrumValue;
				info.ToolTips[1] = Strings.StrInfWPeriod;
				return;
			}
			
			// Correlation mode is the remaining case; it alone enables recording and uses the
			// third tooltip.
			tsbRecord.Enabled = this.m_onTimer;
			info.ToolTips[0] = Strings.StrInfCorrelationValue;
			info.ToolTips[1] = Strings.StrInfCorrMaxShift;
			info.ToolTips[2] = Strings.StrInfCorrMaxShiftRec;
		}

		private void sp_Calculated(object sender, EventArgs e)
		{
			// The calculation event can still fire after the window is closed, so disposed views
			// return early.
			if (IsDisposed)
				return;
			
			// Resizes only when the selected line length changed since the last calculation. The
			// spinner maximum is half the new length, e.g. length 101 gives a maximum of 50.5.
			if (m_selectedLength != m_selector.Length)
			{
				ResizeView();
				numericUpDown1.Maximum = (decimal)m_selector.Length / 2;
				m_selectedLength = m_selector.Length;
			}
			
			// Spectrum cannot be calculated excessively
			if (sender.GetType() == typeof(Spectrum1d) && m_mode == Mode.Correlation)
				return;
			
			SetCaption();
			UpdateView();
		}

		/// <summary>
		/// Opens scaleogram view
		/// </summary>
		private void toolStripButton5_Click(object sender, EventArgs e)
		{
			m_parent.OpenScaleogramView(m_spectrum as Spectrum1d);
		}

		/// <summary>
		/// Forces updating
		/// </summary>
		public void UpdateView()
		{
			UpdateViewCore();
		}

		#endregion

		// Resizes the view to fit drawing area to selector's length
		private void ResizeView()
		{
			// The data area is the line length plus a 20 pixel margin but never less than 150;
			// e.g. length 300 gives 320, length 50 gives 150. The extra 2 pixels below allow for
			// the border.
			var dataWidth = Math.Max(150, m_selector.Length + 20);

			if (DrawingRectangle.Width < m_selector.Length + 20)
				SetClientSizeCore(dataWidth + 2, ClientRectangle.Height);

			MinimumSize = new Size(dataWidth + 2, MinimumSize.Height);
			
			// Move window to vieable zone, if needed
			if(DesktopLocation.X + this.Width > SystemInformation.PrimaryMonitorSize.Width)
			{
				int x = SystemInformation.PrimaryMonitorSize.Width - this.Width;
				DesktopLocation = new Point(x, DesktopLocation.Y);
			}
		}

		/// <summary>
		/// Opens view options window
		/// </summary>
		protected override void ShowOptions()
		{
			Spectrum1d sp = m_spectrum as Spectrum1d;
			m_parent.m_mediator.Open(this, m_selector.Length, panelInfo.Visible, panelTools.Visible, 
				m_sourcePlotter, m_selector.SelectedWidth, m_nSamples, sp.m_sedLeft, sp.m_sedLength);
		}

		// Applies changes made in options window
		private void m_mediator_ApplyChanges(object sender, object receiver, object param)
		{
			// The mediator raises this event for every open view; only the view the options were
			// opened for applies them.
			if (!receiver.Equals(this))
				return;

			SectionViewOptions options = (SectionViewOptions) param;
			Spectrum1d sp = m_spectrum as Spectrum1d;

			// Pixel size
			AppSettings.SetPixelSize(options.PixelLength, options.PixelUnits);

			// Selector width
			int width = options.SelectorWidth;
			// Forces an odd selector width, presumably so the band is symmetric about the line;
			// e.g. 4 becomes 3, 5 stays 5, and 0 becomes -1.
			if (width % 2 == 0) width--;
			m_selector.SelectedWidth = width;
			
			// Panels visibility
			panelInfo.Visible = options.ShowInfo;
			panelTools.Visible = options.ShowTools;
			SetCaption();
			
			// Sample accumulation
			m_nSamples = options.CacheSize;
			if (m_corr != null)
				m_corr.NumberOfSamples = m_nSamples;
			// Without timer updates nothing else recalculates, so the new cache size is applied by
			// calculating right away.
			if (!m_onTimer)
				sp.Calculate();

			// Special event detection
			sp.m_sedLeft = options.SedLeftSample;
			sp.m_sedLength = options.SedLength;
		}

		private void SetCaption()
		{
			Spectrum1d sp = m_spectrum as Spectrum1d;
			string units = AppSettings.PixelUnits;
			// The caption length is pixel count times pixel size, rounded to 2 places; e.g. 200
			// pixels at 0.5 gives 100 in the current units.
			string lengthS = Math.Round(AppSettings.PixelLength * m_selector.Length, 2).ToString("0.##########") + " " + units;
			string angle = m_selector.Angle.ToString() + "º";
			this.Text = Strings.StrCapSection + " (" + lengthS + " " + angle + " W=" + m_selector.SelectedWidth + "п)";
		}

		/// <summary>
		/// Fills data on information panel from appropriate observation result
		/// </summary>
		/// <param name="index"></param>
		/// <param name="data"></param>
		protected override void SetInfo(int index, float data)
		{
			// NaN or infinite values clear the whole info panel rather than showing a number.
			if (float.IsNaN(data) || float.IsInfinity(data))
			{
				info.Clear();
				return;
			}

			Spectrum1d sp = m_spectrum as Spectrum1d;
			double length = AppSettings.PixelLength;
			string units = AppSettings.PixelUnits;

			if (m_mode == Mode.Source)
			{
				if (AppSettings.paletteOption != PaletteOptions.NoPalette)
					info[0] = "V=" + NeatValue.Round(data, 2);
				else
				{
					info[0] = SourceTypes.Letter(m_parent.SourceType) + "=" + Math.Round(data, 0);
				}
				double x = length * index;
				info[1] = "x=" + Math.Round(x, 2).ToString() + units;
				if (AppSettings.UseSectionMarkers)
					m_selector.SetSpaceMarker(index);
			}
			else if (m_mode == Mode.Spectrum)
			{
				double P = sp.Period(index);
				// An infinite period shows an empty P= label instead of a number.
				if (double.IsInfinity(P))
					info[1] = "P=";
				else
					info[1] = "P=" + Convert.ToString(Math.Round(P * length, 2)) + units;
				if (m_spectrum.SpectrumInDecibels)
					data = (float) Math.Sqrt(Math.Pow(10, data / 5));
				info[0] = "S=" + Convert.ToString(Math.Round(data, 2));
				if (AppSettings.UseSectionMarkers)
					m_selector.SetFrequencyMarker(P, sp.Phase(index));
			}
			else
			{
				// In correlation mode there may be no result yet; the marker and info are cleared
				// instead of indexing into a missing array.
				if (m_corr.Result == null)
				{
					m_selector.RemoveMarker();
					info.Clear();
					return;
				}
				
				float r = m_corr.Result[index];
				if (float.IsInfinity(r) || float.IsNaN(r))
					info[0] = "";
				else
					info[0] = "B=" + Math.Round(r, 2);
				// The shift is measured from the correlation's zero index, so M is negative left
				// of zero and positive right of it, in physical units.
				info[1] = "M=" + ((index - m_corr.ZeroIndex) * length).ToString() + units;
				if (m_corr.ResultRec != null)
					info[2] = "Mw=" + ((m_corr.MaximumIndexRec - m_corr.ZeroIndex) * length).ToString() + units;

				if (AppSettings.UseSectionMarkers)
					m_selector.SetCorrelationMarker(index - m_corr.ZeroIndex);
			}
		}

		private void SectionView_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The model and the mediator outlive the view: they no longer call it.
			((Spectrum1d)m_spectrum).Calculated -= sp_Calculated;
			m_parent.m_mediator.ApplyChanges -= m_mediator_ApplyChanges;
		}

		/// <summary>
		/// Saves debug scaleogram images
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// Shift+D saves the spectrum's debug images and does not pass the key on to the base
			// handler.
			if(e.Shift && e.KeyCode == Keys.D)
			{
				(m_spectrum as Spectrum1d).SaveDebugImages();
				return;
			}
			base.OnKeyDown(e);
		}
	}
}
