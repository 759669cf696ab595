using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using EvneNo.Properties;
using System.Globalization;

namespace EvneNo
{
	public class ViewForm : Form
	{
		/// <summary>
		/// Views in reverse order of insertion: index 0 is the newest, docked Fill and drawn with
		/// the bottom axis, and the last element is the oldest, topmost view, which draws the top
		/// axis.
		/// </summary>
		private List<ViewControl> m_views;
		private ContentType m_type;
		private int m_dataLength;
		private IntPtr m_dataFile;
		private DataFileHeader m_dfh;
		private ChannelList m_channelList;
		private MainSettings m_gs;
		/// <summary>
		/// Earlier selections for undo: MoveRangeStack pushes onto the end, UndoSelection pops from
		/// the end, and the oldest entry is dropped once the list passes 20.
		/// </summary>
		private List<SelectionRange> m_rangeStack;
		/// <summary>
		/// Last recorded selection, held as sample indices for time-domain types and as fractions
		/// index / (2 * DataLength) for frequency-domain types, the same units the range stack
		/// uses.
		/// </summary>
		private SelectionRange m_currentSelection;
		private ViewSettings m_settings;
		public event CommandEventHandler Command;
		public event EventHandler WidthChanged;
		/// <summary>
		/// Pixel height given to each newly inserted view, and the amount the client area grows by
		/// for every view after the first.
		/// </summary>
		private const int VIEW_HEIGHT = 140;
		/// <summary>
		/// Off-screen buffer for the legend: InitBuffer recreates it on each resize, DrawLegend
		/// paints into it and then copies it to the panel in one call.
		/// </summary>
		Graphics m_memoryGraphics;
		Bitmap m_memoryBitmap;
		/// <summary>
		/// Plot-area width the user last set by resizing, or passed in through PlotWidth; zero or
		/// less means unset, and the getter then reads the width from the first view.
		/// </summary>
		private int m_plotWidth;
		/// <summary>
		/// Set in ResizeBegin, while the form layout is suspended, and cleared at the end of each
		/// Resize, so a drag by the user can be told apart from resizes caused by
		/// SetClientSizeCore.
		/// </summary>
		private bool m_userResize;
		/// <summary>
		/// Number of Rescaled events received since the last shared fragment rescale;
		/// newView_Rescaled and SetGlobalFragmentScale reset it.
		/// </summary>
		private int m_viewsRescaled;
		/// <summary>
		/// Size at the end of the previous Resize, used to tell which dimension changed and whether
		/// the form grew or shrank.
		/// </summary>
		private int m_width;
		private int m_height;
		private FormWindowState m_prevState;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private HScrollBar hScrollBar1;
		private ContextMenuStrip contextMenuStrip1;
		private ToolStripMenuItem tsmiCorrelation;
		private ToolStripMenuItem tsmiSource;
		private ToolStripMenuItem tsmiSpectrum;
		private ToolStripMenuItem tsmiWavelet;
		private Panel panelLegend;
		private ToolStrip toolStrip1;
		private ToolStripButton tsbGrid;
		private ToolStripButton tsbLog;
		private ToolStripButton tsbViewOptions;
		private ToolStripButton tsbCircles;
		private ToolStripButton tsbSpline;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem tsmiFragmentScale;
		private ToolStripMenuItem tsmiChannelScale;
		private ToolStripMenuItem tsmiCustomScale;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem tsmiGlobalFragmentScale;
		private ToolStripMenuItem tsmiGlobalChannelScale;
		private ContextMenuStrip contextMenuStrip2;
		private ToolStripMenuItem tsmiFragmentScaleForAll;
		private ToolStripMenuItem tsmiChannelScaleForAll;
		private ToolStripMenuItem tsmiCustomScaleForAll;
		private ToolStripSeparator toolStripSeparator4;
		private ToolStripMenuItem tsmiGlobalFragmentScale2;
		private ToolStripMenuItem tsmiGlobalChannelScale2;
		private ToolStripSeparator toolStripSeparator3;
		private ToolStripMenuItem tsmiCancelReconstruction;
		private ToolStripSeparator tssTools;
		private ToolStripSeparator tssVisual;
		private ToolStripButton tsbZoomIn;
		private ToolStripButton tsbZoomOut;
		private ToolStripButton tsbUndoSelection;
		private ToolStripSeparator tssSpectrum;
		private ToolStripButton tsbCustomRange;
		private ToolStripMenuItem tsmiSpectrogram;
		private ToolStripSeparator tssFilter;
		private ToolStripButton tsbSelectFilterBand;
		private ToolStripMenuItem tsmiPlots;
		private ToolStripComboBox tscbDisplayOption;
		private ToolStripMenuItem tsmiCrossSpectrum;
		private ToolStripSeparator tssCrossSpectrum;
		private ToolStripSeparator tssOscButtons;
		private ToolStripButton tsbSelectRange;
		private ToolStripMenuItem tsmiMissingDataMasks;

		/// <summary>
		/// vs must be the settings subclass that fits type: the Spectrum and CrossSpectrum branches
		/// cast it here, and AddView casts it again for the other types. The toolbar buttons exist
		/// only after InitializeComponent, so their checked state is copied from the settings after
		/// that call.
		/// </summary>
		public ViewForm(ContentType type, DataFileHeader dh, ChannelList list, IntPtr dataFile, ViewSettings vs)
		{
			m_settings = vs;
			m_gs = MainSettings.Current;
			m_type = type;
			// Window title for each content type; a type not listed leaves Text as it was.
			switch (type)
			{
				case ContentType.Source:
					Text = "осциллограмма";
					break;
				case ContentType.Spectrum:
					Text = "Спектр Фурье";
					break;
				case ContentType.Correlation:
					Text = "Корреляционная функция";
					break;
				case ContentType.CrossSpectrum:
					Text = "Кросс-спектр";
					break;
				case ContentType.SpeedDirection:
					Text = "";
					break;
			}
			m_channelList = list;
			m_dfh = dh;
			m_dataLength = m_dfh.npoints;
			m_dataFile = dataFile;
			m_views = new List<ViewControl>();
			InitializeComponent();

			tsbCircles.Checked = vs.Samples;
			tsbSpline.Checked = vs.Interpolation;
			tsbGrid.Checked = vs.Grid;
			if (type == ContentType.Spectrum)
			{
				SpectrumViewSettings spectrumViewSettings = (SpectrumViewSettings)vs;
				tsbLog.Checked = spectrumViewSettings.displayParam.dB;
				// Band selection is only offered on a linear frequency axis, and
				// tsbViewOptions_Click keeps the same rule when xlog changes.
				tsbSelectFilterBand.Enabled = !spectrumViewSettings.displayParam.xlog;
				// Setting SelectedIndex raises SelectedIndexChanged before any view exists, which
				// is why tscbDisplayOption_SelectedIndexChanged returns on an empty view list. The
				// index is cast straight to the enum, so the order of the strings added here must
				// match the enum order.
				tscbDisplayOption.Items.AddRange(SpectrumDisplayParam.SpectrumMethodString);
				tscbDisplayOption.SelectedIndex = (int)spectrumViewSettings.displayParam.spectrumMethod;
			}
			else if (type == ContentType.CrossSpectrum)
			{
				tscbDisplayOption.Items.AddRange(CrossSpectrumDisplayParam.DisplayModeString);
				CrossSpectrumViewSettings crossSpectrumViewSettings = (CrossSpectrumViewSettings)vs;
				tscbDisplayOption.SelectedIndex = (int)crossSpectrumViewSettings.displayParam.displayMode;
			}

			SetMenuVisibility(m_type);
			SetToolboxVisibility(m_type);

			m_rangeStack = new List<ViewForm.SelectionRange>(10);

			m_prevState = this.WindowState;

			// The handler is removed again in ViewForm_FormClosed.
			list.RangeChanged += new ChannelList.RangeChangedEventHandler(list_RangeChanged);
		}

		/// <summary>
		/// Hides the context-menu entry that would reopen the window's own kind of view (Source or
		/// Spectrum); for the two-channel types every analysis entry is hidden, leaving only
		/// scaling, closing and related items.
		/// </summary>
		void SetMenuVisibility(ContentType type)
		{
			if (type == ContentType.Source)
			{
				tsmiSource.Visible = false;
			}
			else if (type == ContentType.Spectrum)
			{
				tsmiSpectrum.Visible = false;
			}
			else
			{
				tsmiCorrelation.Visible = false;
				tsmiSource.Visible = false;
				tsmiSpectrum.Visible = false;
				tsmiWavelet.Visible = false;
				tsmiSpectrogram.Visible = false;
				tsmiCrossSpectrum.Visible = false;
			}
		}

		void SetToolboxVisibility(ContentType type)
		{
			ToolStripButton[] buttons = new[] { 
				tsbViewOptions/*0*/, 
				tsbLog/*1*/, 
				tsbGrid/*2*/, 
				tsbCircles/*3*/, 
				tsbSpline/*4*/, 
				tsbZoomIn/*5*/, 
				tsbZoomOut/*6*/, 
				tsbCustomRange/*7*/,
				tsbUndoSelection/*8*/,
				tsbSelectFilterBand/*9*/,
				tsbSelectRange /*10*/};

			// Rows are indexed by (int)ContentType, so their order must stay Source, Spectrum,
			// Correlation, CrossSpectrum, SpeedDirection. Columns follow the indexes in the
			// buttons array above, and 1 means visible. The log (dB) button is the spectrum's
			// alone: it sets SpectrumViewSettings on SpectrumView plots.
			byte[][] isVisible = new byte[][] {
				/*осц.*/ new byte[]{ 0, 0, 1, 1, 1, 1, 1, 1, 1, 0, 1},
				/*спектр*/ new byte[]{ 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0},
				/*корр.*/ new byte[]{ 1, 0, 0, 1, 1, 1, 1, 1, 1, 0, 0 },
				/*кросс-спектр*/ new byte[]{ 1, 0, 1, 1, 1, 1, 1, 1, 1, 0, 0},
				/*скорость*/ new byte[]{ 0, 0, 0, 0, 0, 1, 1, 1, 1, 0, 0}
			};
			// (int)type is a row index, so a ContentType value above 4 would fall outside the
			// table and throw.
			var visible = isVisible[(int)type];
			for (int index = 0; index < 11; ++index)
				buttons[index].Visible = visible[index] == 1;
			// Each separator is shown when at least one button in its group is visible. For a
			// Correlation window, for example, visible[5..8] are all 1, so tssOscButtons shows,
			// and visible[2..4] are 0, 1, 1, so tssVisual shows as well.
			this.tssFilter.Visible = visible[9] > 0;
			this.tssOscButtons.Visible = visible[5] + visible[6] + visible[7] + visible[8] > 0;
			this.tssTools.Visible = visible[0] > 0;
			this.tssSpectrum.Visible = visible[1] > 0;
			this.tssVisual.Visible = visible[2] + visible[3] + visible[4] > 0;
			// The display-option combo box and its separator appear only for frequency-domain
			// types, whose constructor branches fill the combo.
			tssCrossSpectrum.Visible = tscbDisplayOption.Visible = ContentTypeClassification.IsFrequencyDomain(type);
		}

		void m_channelList_ScrollStepChanged(object sender, EventArgs e)
		{
			// Re-syncs the scroll bar to the channel list's current left and right bounds.
			UpdateScrollBarPosition(m_channelList.Left, m_channelList.Right);
		}

		void InsertNewView(ViewControl newView)
		{
			// Records the current width as the baseline that ViewForm_Resize compares against, so
			// the resize caused below is not taken for a width change.
			m_width = Width;
			newView.Dock = DockStyle.Fill;
			newView.Width = ClientSize.Width;
			SuspendLayout();
			// A later view is stacked on top of the existing ones. Redraw is suspended on every
			// view while docking and sizes change, then resumed once the new view is in place.
			if (m_views.Count > 0)
			{
				foreach (ViewControl view in m_views)
				{
					view.SuspendRedraw();
				}
				// The old bottom view changes from Fill to Top; its bounds are saved before the
				// client area grows and restored after, so it keeps its height instead of being
				// stretched.
				Rectangle r = m_views[0].Bounds;
				m_views[0].Dock = DockStyle.Top;
				// Growing the client area by exactly VIEW_HEIGHT leaves the existing views their
				// sizes and gives the space to the new view.
				SetClientSizeCore(ClientRectangle.Width, ClientRectangle.Height + VIEW_HEIGHT);

				this.hScrollBar1.Location = new Point(0, this.ClientSize.Height - this.hScrollBar1.Height);
				m_views[0].Bounds = r;
				// Only the bottom view draws the lower axis. The view leaving the bottom keeps the
				// top axis only if it was the sole view, and so is also the topmost.
				m_views[0].DrawBottomOx = false;
				m_views[0].DrawTopOx = m_views.Count == 1;
				// The 3-pixel splitter height is the same 3 that SetMinimumHeight and
				// ViewForm_Resize allow per splitter.
				var sp = new Splitter
				{
					Dock = DockStyle.Top,
					Height = 3,
					Width = ClientSize.Width,
					BackColor = m_gs.AuxColor2
				};
				sp.SplitterMoved += new SplitterEventHandler(sp_SplitterMoved);
				Controls.Add(sp);
				// Docking lays out controls from the highest Controls index down, so index 0 is
				// placed last. The splitter, then the new Fill view, go to index 0, which puts the
				// splitter just below the older views and lets the new view take the remaining
				// space.
				this.Controls.SetChildIndex(sp, 0);
				m_views.Insert(0, newView);
				newView.Bounds = new Rectangle(0, r.Bottom + 4, ClientSize.Width, VIEW_HEIGHT);
				Controls.Add(newView);
				Controls.SetChildIndex(newView, 0);
				foreach (ViewControl view in m_views)
				{
					view.ResumeRedraw();
				}
				ActiveControl = newView;
			}
			else
			{
				// First view: the client area is sized to hold exactly one view plus the scroll
				// bar, legend and toolbar.
				SetClientSizeCore(this.ClientRectangle.Width, VIEW_HEIGHT + hScrollBar1.Height + panelLegend.Height + toolStrip1.Height);
				Controls.Add(newView);
				Controls.SetChildIndex(newView, 0);
				newView.Height = VIEW_HEIGHT;
				m_views.Add(newView);

				// Re-applies any stored plot width; the setter resizes the form now that a view
				// exists to measure.
				this.PlotWidth = m_plotWidth;

				// Starts the selection from the first view's fragment, converted by
				// DSelectionIndex to the units the range stack uses.
				m_currentSelection.left = DSelectionIndex(m_views[0].FragmentLeft);
				m_currentSelection.right = DSelectionIndex(m_views[0].FragmentRight);
			}
			ResumeLayout();
			// Right clicks open the per-view context menu, and Rescaled events drive the shared
			// fragment scale.
			newView.MouseClick += new MouseEventHandler(newView_MouseClick);
			newView.Rescaled += new EventHandler(newView_Rescaled);
			DrawLegend();

			SetMinimumHeight();
		}

		void sp_SplitterMoved(object sender, SplitterEventArgs e)
		{
			// Gap between the bottom of the views and the top of the scroll bar. A negative gap
			// means a splitter drag pushed the views past the scroll bar, so the client area grows
			// by that overflow: scroll bar top 400 and view bottom 420 give h = -20, and the
			// height grows by 20.
			int h = this.hScrollBar1.Top - this.m_views[0].Bottom;
			if (h < 0)
			{
				this.SetClientSizeCore(this.ClientRectangle.Width, this.ClientRectangle.Height - h);
			}
		}

		public void AddView(Channel c)
		{
			// Read before insertion, while m_views[0] is still the previous bottom view whose
			// scaling mode decides whether the new view must join a shared scale.
			bool needRecalc = m_views.Count > 0 && (m_views[0].ScalingType == ScalingTypes.GlobalChannelScale || m_views[0].ScalingType == ScalingTypes.GlobalFragmentScale);

			//проверяем, есть ли каналы на экране
			foreach (ViewControl view in m_views)
			{
				for (int i = 0; i < view.MainViewCount; i++)
				{
					if (view[i].m_channel.Equals(c))
					{
						return;
					}
				}
			}

			ViewControl newView;

			// A Source window gets an OscView; every other single-channel window is treated as a
			// spectrum, and its settings are cast to SpectrumViewSettings.
			if (m_type == ContentType.Source)
			{
				newView = new OscView(m_settings);
			}
			else
			{
				newView = new SpectrumView(m_settings as SpectrumViewSettings);
			}

			InsertNewView(newView);

			(newView as SingleChannelView).AddChannel(c);

			// The new view is now m_views[0] and the previous bottom view is m_views[1], which
			// SetScaleToJustInsertedView relies on.
			if (needRecalc)
			{
				SetScaleToJustInsertedView();
			}

			// The scroll bar follows the new view's fragment, since m_views[0] is the view
			// UpdateScrollBarPosition measures.
			UpdateScrollBarPosition(newView.FragmentLeft, newView.FragmentRight);
		}

		public void AddView(Channel c1, Channel c2)
		{
			ViewControl newView;

			// Only the three two-channel types build a view here; for any other type the call does
			// nothing. Unlike the single-channel overload, this one does not check for a pair that
			// is already shown.
			switch (m_type)
			{
				default:
					return;
				case ContentType.Correlation:
					newView = new CorrelationView(c1, c2, (CorrelationViewSettings)m_settings, 0, 0);
					break;
				case ContentType.CrossSpectrum:
					newView = new CrossSpectrumView(c1, c2, (CrossSpectrumViewSettings)m_settings);
					break;
				case ContentType.SpeedDirection:
					newView = new SpeedDirectionView(c1, c2, (SpeedDirectionSettings)m_settings);
					break;
			}
			bool needRecalc = m_views.Count > 0 && (m_views[0].ScalingType == ScalingTypes.GlobalChannelScale || m_views[0].ScalingType == ScalingTypes.GlobalFragmentScale);

			InsertNewView(newView);

			if (needRecalc)
			{
				SetScaleToJustInsertedView();
			}

			// The scroll bar is set up only for the window's first view; later views take the
			// range already in place.
			if (this.m_views.Count == 1)
			{
				UpdateScrollBarPosition(newView.FragmentLeft, newView.FragmentRight);
			}
		}

		void SetMinimumHeight()
		{
			// Starts from the window frame (bounds minus client area) and adds the toolbar,
			// legend, scroll bar, each view's minimum height and 3 pixels per splitter. With three
			// views of minimum height 60 the views part is 180 + 6.
			int delta = Bounds.Height - ClientRectangle.Height;
			delta += toolStrip1.Height;
			delta += panelLegend.Height;
			delta += hScrollBar1.Height;
			delta += m_views[0].MinimumSize.Height * m_views.Count;
			delta += 3 * (m_views.Count - 1);
			// The minimum width keeps the first view's minimum width plus everything around it on
			// the form.
			int areaWidth = this.MinimumSize.Width;
			if (m_views.Count > 0)
			{
				areaWidth = this.Width - m_views[0].Width + m_views[0].MinimumSize.Width;
			}
			MinimumSize = new System.Drawing.Size(areaWidth, delta);
		}

		/// <summary>
		/// Converts a sample index to the stored selection unit. For frequency-domain types it
		/// returns index / DataLength / 2, so with DataLength 512 index 256 becomes 0.25, which
		/// UndoSelection turns back into 256 by multiplying by DataLength * 2. Time types keep the
		/// index.
		/// </summary>
		private double DSelectionIndex(int index)
		{
			if (ContentTypeClassification.IsFrequencyDomain(m_type))
			{
				return (double)index / (double)m_views[0].DataLength / 2.0;
			}
			return (double)index;
		}

		private void list_RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
		{
			if (m_views.Count == 0)
				return;

			// Only time-selecting types follow the shared channel range; the other types keep
			// their own fragment.
			if (ContentTypeClassification.IsTimeSelecting(m_type))
			{
				SetFragmentRange(left, right);
			}
		}

		private void MoveRangeStack()
		{
			double newLeft, newRight;
			// For frequency types the new bounds are read from the settings, where
			// SetFragmentRange has just stored them as fractions; otherwise from the bottom view's
			// fragment.
			if (ContentTypeClassification.IsFrequencyDomain(m_type))
			{
				newLeft = ((FrequencyDomainSettings)m_settings).lowDisplayedFrequency;
				newRight = ((FrequencyDomainSettings)m_settings).highDisplayedFrequency;
			}
			else
			{
				newLeft = m_views[0].FragmentLeft;
				newRight = m_views[0].FragmentRight;
			}
			// The previous selection is pushed only if the new bounds differ from it, so a
			// repeated range does not fill the history; an empty stack always takes one entry.
			if (m_rangeStack.Count > 0)
			{
				if (m_currentSelection.left != newLeft || m_currentSelection.right != newRight)
				{
					m_rangeStack.Add(m_currentSelection);
				}
			}
			else
			{
				m_rangeStack.Add(m_currentSelection);
			}

			m_currentSelection.left = newLeft;
			m_currentSelection.right = newRight;

			// Keeps at most 20 entries by dropping the oldest.
			if (m_rangeStack.Count > 20)
			{
				m_rangeStack.RemoveAt(0);
			}
		}

		/// <summary>
		/// Restores the most recent stacked selection; nothing happens when the stack is empty.
		/// </summary>
		private void UndoSelection()
		{
			if (m_rangeStack.Count == 0)
				return;
			var range = m_rangeStack[m_rangeStack.Count - 1];
			//сохраняем выделенный диапазон, чтобы сразу выделить его при необходимости
			m_currentSelection = range;

			int left, right;
			// Converts stored values back to sample indices for Navigate: a frequency fraction of
			// 0.25 with DataLength 512 becomes 0.25 * 512 * 2 = 256, and time values are truncated
			// to int.
			if (ContentTypeClassification.IsFrequencyDomain(m_type))
			{
				left = (int)(range.left * m_views[0].DataLength * 2.0);
				right = (int)(range.right * m_views[0].DataLength * 2.0);
			}
			else
			{
				left = (int)range.left;
				right = (int)range.right;
			}

			Navigate(left, right);

			//сам диапазон в стеке удаляем только после
			m_rangeStack.RemoveAt(m_rangeStack.Count - 1);
		}

		/// <summary>
		/// Clears the whole undo history and makes the given bounds the current selection, then
		/// updates the scroll bar and the legend to match.
		/// </summary>
		public void ResetRangeStack(int left, int right)
		{
			m_rangeStack.Clear();
			m_currentSelection.left = left;
			m_currentSelection.right = right;
			UpdateScrollBarPosition((int)m_currentSelection.left, (int)m_currentSelection.right);
			DrawLegend();
		}

		public void SetFragmentRange(int newLeft, int newRight)
		{
			// Frequency-domain windows store the range as fractions index / DataLength / 2 in the
			// shared settings, the same values MoveRangeStack reads back.
			if (ContentTypeClassification.IsFrequencyDomain(m_type))
			{
				double left = (double)newLeft / (double)m_views[0].DataLength / 2;
				double right = (double)newRight / (double)m_views[0].DataLength / 2;

				((FrequencyDomainSettings)m_settings).lowDisplayedFrequency = left;
				((FrequencyDomainSettings)m_settings).highDisplayedFrequency = right;
			}

			// Views of time-selecting types are not changed here; only the range stack, scroll bar
			// and legend follow. Other types apply the range to every view.
			if (!ContentTypeClassification.IsTimeSelecting(m_type))
			{
				foreach (ViewControl view in m_views)
				{
					view.SetFragmentRange(newLeft, newRight);
				}
			}
			// A new undo entry is taken only when the width of the range changes, so scrolling,
			// which keeps the width, does not add entries.
			double prevLength = m_currentSelection.right - m_currentSelection.left;
			double length = newRight - newLeft;
			if (prevLength != length)
			{
				MoveRangeStack();
			}
			UpdateScrollBarPosition(newLeft, newRight);
			DrawLegend();
		}

		private void UpdateScrollBarPosition(
			int left,
			int right
			)
		{
			int step;

			// A Source window uses the channel list's scroll step while SpectrogramView.Current is
			// set, and otherwise derives one from the view.
			if (m_type == ContentType.Source && SpectrogramView.Current != null)
			{
				step = ChannelList.Current.ScrollStep;
			}
			else
			{
				// Integer division gives the samples per pixel, times 16: a 4000-sample fragment
				// over 800 pixels gives 5 * 16 = 80, while a 500-sample fragment over 800 pixels
				// gives 0 and so the floor of 1.
				step = Math.Max(m_views[0].FragmentLength / m_views[0].PlotRectangle.Width * 16, 1);
			}
			// LargeChange is the width of the shown range, inclusive: left 100 and right 199 give
			// 100. As usual for ScrollBar, Value can only reach Maximum - LargeChange + 1 by user
			// scrolling.
			int largeChange = right - left + 1;
			this.hScrollBar1.SmallChange = step;
			this.hScrollBar1.LargeChange = largeChange;
			this.hScrollBar1.Maximum = m_views[0].DataLength - step;
			this.hScrollBar1.Minimum = 0;
			this.hScrollBar1.Value = left;
		}

		private void hScrollBar1_Scroll(object sender, System.Windows.Forms.ScrollEventArgs e)
		{
			// The scroll bar reports positions; only the difference is used, and both ends move by
			// it, so the width stays the same.
			int delta = e.NewValue - e.OldValue;
			if (delta == 0)
				return;

			int newLeft = m_views[0].FragmentLeft + delta;
			int newRight = m_views[0].FragmentRight + delta;
			// Time-selecting types move the shared channel range, whose RangeChanged event this
			// form handles; other types set their own fragment directly.
			if (ContentTypeClassification.IsTimeSelecting(m_type))
			{
				m_channelList.ChangeRange(newLeft, newRight);
			}
			else
			{
				SetFragmentRange(newLeft, newRight);
			}
			// A scroll changes the data in view, so the shared fragment scale is recomputed for
			// views using it.
			if (IsFragmentGlobal())
			{
				SetGlobalFragmentScale();
			}
			DrawLegend();
			// Re-records the selection from the bottom view after the move, in the units the range
			// stack uses.
			m_currentSelection.left = DSelectionIndex(m_views[0].FragmentLeft);
			m_currentSelection.right = DSelectionIndex(m_views[0].FragmentRight);
		}

		/// <summary>
		/// Finds the single-channel view that shows the channel with id i. Two-channel windows
		/// always return null here and use the two-index indexer instead.
		/// </summary>
		public ViewControl this[int i]
		{
			get
			{
				if (ContentTypeClassification.IsDoubleChannel(m_type))
				{
					return null;
				}
				foreach (SingleChannelView view in m_views)
				{
					if (view.ContainsChannel(i))
						return view;
				}
				return null;
			}
		}

		/// <summary>
		/// Finds the two-channel view for the ordered pair (i, j); a view built as (j, i) does not
		/// match.
		/// </summary>
		public ViewControl this[int i, int j]
		{
			get
			{
				if (ContentTypeClassification.IsDoubleChannel(m_type))
				{
					foreach (DoubleChannelView view in m_views)
					{
						if (view.ChannelID1 == i && view.ChannelID2 == j)
							return view;
					}
					return null;
				}
				return null;
			}
		}

		private void ViewForm_Resize(object sender, System.EventArgs e)
		{
			// Nothing is resized while minimized; the buffer is rebuilt for every other resize
			// because the legend bitmap follows the client width.
			if (WindowState == FormWindowState.Minimized)
				return;
			InitBuffer();
			// Heights are spread across the views only when the user changed the height with more
			// than one view; other resizes leave the views to docking.
			if (this.Height != m_height && m_views.Count > 1 && m_userResize)
			{
				m_prevState = WindowState;
				int delta = 0;
				int minHeight = m_views[0].MinimumSize.Height;
				for (int i = 0; i < m_views.Count; ++i)
				{
					delta += m_views[i].Height;
				}
				// targetHeight is the client height left for views once the legend, scroll bar,
				// toolbar and 3 pixels per splitter are taken off.
				int targetHeight = ClientRectangle.Height - panelLegend.Height - hScrollBar1.Height - (m_views.Count - 1) * 3 - toolStrip1.Height;
				// When shrinking, each view keeps its minimum and shares the remaining height in
				// proportion to its height above that minimum. Views of 200 and 100 with minimum
				// 50 and target 200: freeHeight 100, freeTotal 200, giving 50 + 75 = 125 and 50 +
				// 25 = 75.
				if (m_height > Height)
				{
					int freeHeight = targetHeight - m_views.Count * minHeight;
					int freeTotal = delta - m_views.Count * minHeight;
					for (int i = m_views.Count - 1; i >= 0; --i)
					{
						var free = (float)(m_views[i].Height - minHeight) / freeTotal;
						m_views[i].Height = minHeight + (int)((float)freeHeight * free);
					}
				}
				else
				{
					// When growing, each view scales with its share of the total: views of 200 and
					// 100 (total 300) with target 450 become 300 and 150.
					for (int i = 0; i < m_views.Count; ++i)
					{
						var ratio = (float)m_views[i].Height / delta;
						m_views[i].Height = (int)(targetHeight * ratio);
					}
				}
			}
			// Ends the layout suspension begun in ViewForm_ResizeBegin.
			if (m_userResize)
			{
				ResumeLayout();
			}

			// A user width change stores the new plot width and raises WidthChanged; any width
			// change redraws the legend.
			if (Width != m_width && m_views.Count > 0)
			{
				if (m_userResize)
				{
					m_plotWidth = m_views[0].PlotRectangle.Width;
					if (WidthChanged != null)
					{
						WidthChanged(this, new EventArgs());
					}
				}
				DrawLegend();
			}
			m_width = Width;
			m_height = Height;
			m_userResize = false;
		}

		private void tsmiMissingDataMasks_DropDownOpening(object sender, EventArgs e)
		{
			// The list is rebuilt each time it opens: a remove item, a separator, then every
			// channel for which IsBinaryChannel is true, tagged with its id.
			tsmiMissingDataMasks.DropDownItems.Clear();
			var removeItem = new ToolStripMenuItem("Удалить");
			removeItem.Click += new EventHandler(this.RemoveMask_Click);
			tsmiMissingDataMasks.DropDownItems.Add(removeItem);
			tsmiMissingDataMasks.DropDownItems.Add(new ToolStripSeparator());
			
			for (int i=0;i<m_channelList.Count;++i)
			{
				float value1,value2;
				if(m_channelList[i].IsBinaryChannel(out value1,out value2))
				{
					var newItem = new ToolStripMenuItem(m_channelList[i].Name);
					newItem.Click += new EventHandler(MissingDataMaskClick);
					newItem.Tag = m_channelList[i].id;
					tsmiMissingDataMasks.DropDownItems.Add(newItem);
				}
			}
		}

		/// <summary>
		/// Rebuilds the context menu for the view v that was right-clicked, so each entry reflects
		/// the channels and scaling of that view at that moment.
		/// </summary>
		private void BuildMenu(ViewControl v)
		{
			tsmiCorrelation.DropDownItems.Clear();
			tsmiCorrelation.DropDown = new ContextMenuStrip { ShowImageMargin = false, ShowCheckMargin = false };
			tsmiCrossSpectrum.DropDownItems.Clear();
			tsmiCrossSpectrum.DropDown = new ContextMenuStrip { ShowImageMargin = false, ShowCheckMargin = false };
			tsmiPlots.DropDownItems.Clear();
			tsmiPlots.DropDown = new ContextMenuStrip();

			for (int i = 0; i < m_channelList.Count;i++ )
			{
                // Hidden channels appear in none of the three channel lists.
                if (m_channelList[i].Hidden)
                    continue;
				var newItem = new ToolStripMenuItem(m_channelList[i].Name);
				newItem.Click += new EventHandler(CorrelationClick);
				newItem.Tag = m_channelList[i].id;
				tsmiCorrelation.DropDownItems.Add(newItem);
				newItem = new ToolStripMenuItem(m_channelList[i].Name);
				newItem.Click += new EventHandler(CrossSpectrumClick);
				newItem.Tag = m_channelList[i].id;
				tsmiCrossSpectrum.DropDownItems.Add(newItem);
				newItem = new ToolStripMenuItem(m_channelList[i].Name);
				newItem.Click += new EventHandler(PlotClick);
				newItem.Tag = m_channelList[i].id;
				tsmiPlots.DropDownItems.Add(newItem);
			}
			// A single empty placeholder gives the mask item a drop-down to open; the real list is
			// filled in tsmiMissingDataMasks_DropDownOpening.
			tsmiMissingDataMasks.DropDownItems.Clear();
			tsmiMissingDataMasks.DropDown = new ContextMenuStrip();
			
			ToolStripMenuItem placeholderItem;
			placeholderItem = new ToolStripMenuItem("");
			tsmiMissingDataMasks.DropDownItems.Add(placeholderItem);

			// Exactly one scaling entry is checked, the one matching the view's current mode.
			tsmiChannelScale.Checked = (v.ScalingType == ScalingTypes.ChannelScale);
			tsmiCustomScale.Checked = (v.ScalingType == ScalingTypes.CustomScale);
			tsmiFragmentScale.Checked = (v.ScalingType == ScalingTypes.FragmentScale);
			tsmiGlobalChannelScale.Checked = (v.ScalingType == ScalingTypes.GlobalChannelScale);
			tsmiGlobalFragmentScale.Checked = (v.ScalingType == ScalingTypes.GlobalFragmentScale);

			int count = v.MainViewCount;
			if (ContentTypeClassification.IsDoubleChannel(m_type))
			{
				tsmiPlots.Visible = false;
			}
			else
			{
				tsmiSource.DropDownItems.Clear();
				tsmiSpectrogram.DropDownItems.Clear();
				tsmiSpectrum.DropDownItems.Clear();
				tsmiWavelet.DropDownItems.Clear();
				// Channels already in the view are checked in the plots list, which PlotClick
				// reads to decide between removing and adding.
				for (int i = 0; i < count; ++i)
				{
					ChannelBuffer bv = v[i];
					foreach (ToolStripMenuItem item in tsmiPlots.DropDownItems)
					{
						if ((int)item.Tag == bv.m_channel.id)
						{
							item.Checked = true;
						}
					}
					// With several channels in the view, each analysis entry gets one sub-item per
					// channel. With one channel the entry keeps no sub-items and carries the id in
					// its own Tag, set below, which is why the click handlers return when
					// DropDownItems is not empty.
					if (count > 1)
					{
						var newItem = new ToolStripMenuItem(bv.m_channel.Name);
						newItem.Tag = bv.m_channel.id;
						newItem.Click += new EventHandler(this.осциллограммаToolStripMenuItem_Click);
						tsmiSource.DropDownItems.Add(newItem);

						newItem = new ToolStripMenuItem(bv.m_channel.Name);
						newItem.Tag = bv.m_channel.id;
						newItem.Click += new EventHandler(this.спектрФурьеToolStripMenuItem_Click);
						tsmiSpectrum.DropDownItems.Add(newItem);
						newItem = new ToolStripMenuItem(bv.m_channel.Name);
						newItem.Tag = bv.m_channel.id;
						newItem.Click += new EventHandler(this.вейвлетограммаToolStripMenuItem_Click);
						tsmiWavelet.DropDownItems.Add(newItem);

						newItem = new ToolStripMenuItem(bv.m_channel.Name);
						newItem.Tag = bv.m_channel.id;
						newItem.Click += new EventHandler(this.спектрограммаToolStripMenuItem_Click);
						tsmiSpectrogram.DropDownItems.Add(newItem);
					}
				}
			}
			if (count == 1)
			{
				int id = v[0].m_channel.id;
				tsmiWavelet.Tag = id;
				tsmiSpectrum.Tag = id;
				tsmiSpectrogram.Tag = id;
				tsmiSource.Tag = id;
			}
			// Cancelling reconstruction is offered only when the view reports a reconstructed
			// channel.
			tsmiCancelReconstruction.Visible = v.ReconstructedChannel != null;
		}

		void MissingDataMaskClick(object sender, EventArgs e)
		{
			// пока будем ограничивать установку этого масштаба только Осциллограммой
			if (m_type != ContentType.Source)
				return;
			var menuItem = (ToolStripMenuItem)sender;
			var v = (OscView)contextMenuStrip1.Tag;
			var id = (int)menuItem.Tag;
			var ch = m_channelList.GetById(id);

			v.SetMissingDataMask(ch);
		}

		void RemoveMask_Click(object sender, EventArgs e)
		{
			// пока будем ограничивать установку этого масштаба только Осциллограммой
			if (m_type != ContentType.Source)
				return;
			var v = (OscView)contextMenuStrip1.Tag;
			v.RemoveMissingDataMask();
		}

		void PlotClick(object sender, EventArgs e)
		{
			var menuItem = (ToolStripMenuItem)sender;
			var v = (SingleChannelView)contextMenuStrip1.Tag;
			var id = (int)menuItem.Tag;
			var ch = m_channelList.GetById(id);

			// A checked entry means the channel is in this view: it is removed and the view closes
			// if left empty.
			if (menuItem.Checked)
			{
				v.RemoveChannel(ch);
				ch.DecViewCount();
				if (v.MainViewCount == 0)
				{
					CloseView(v);
				}
			}
			else
			{
				// An unchecked channel shown in another view is moved here, closing that view if
				// it becomes empty; a channel not shown anywhere is simply added.
				foreach (ViewControl view in m_views)
				{
					if (!view.Equals(v))
					{
						for (int i = 0; i < view.MainViewCount; ++i)
						{
							if (view[i].m_channel.id == id)
							{
								((SingleChannelView)view).RemoveChannel(ch);
								if (view.MainViewCount == 0)
								{
									CloseView(view);
								}
								ch.DecViewCount();
								v.AddChannel(ch);
								return;
							}
						}
					}
				}
				v.AddChannel(ch);
			}
		}

		void newView_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;

			BuildMenu((ViewControl)sender);
			// The clicked view is kept in the menu's Tag, and every context-menu handler reads its
			// target view from there.
			contextMenuStrip1.Tag = sender;
			// The click point is relative to the view, so the view's position is added to place
			// the menu in form coordinates.
			contextMenuStrip1.Show(this, ((ViewControl)sender).Left + e.Location.X, ((ViewControl)sender).Top + e.Location.Y);
		}

		private void InitBuffer()
		{
			if (m_memoryBitmap != null)
				m_memoryBitmap.Dispose();
			if (m_memoryGraphics != null)
				m_memoryGraphics.Dispose();

			// Building stops while the legend has no area, since a bitmap needs positive
			// dimensions.
			if (panelLegend.Width == 0 || panelLegend.Height == 0)
			{
				return;
			}
 
			m_memoryBitmap = new Bitmap(this.ClientRectangle.Width, panelLegend.Height);
			m_memoryGraphics = Graphics.FromImage(m_memoryBitmap);
		}

		private void DrawLegend()
		{
			// Nothing is drawn while the form is hidden.
			if (!Visible)
				return;

			var nf = new System.Globalization.NumberFormatInfo();
			nf.NumberDecimalSeparator = ".";
			Graphics g = panelLegend.CreateGraphics();
			m_memoryGraphics.FillRectangle(Brushes.White, panelLegend.ClientRectangle);
			Rectangle pr = m_views[0].PlotRectangle;
			//горизонтальная разделительная линия
			m_memoryGraphics.DrawLine(Pens.Black, 0, panelLegend.ClientRectangle.Bottom - 1, panelLegend.ClientSize.Width, panelLegend.ClientRectangle.Bottom - 1);
			// Milliseconds per sample: a rate of 250 gives 4 ms.
			double sampleLength = 1000.0 / m_dfh.freq;
			if (ContentTypeClassification.IsTimeSelecting(m_type))
			{
				string leftText = "";
				string rightText = "";
				// With a file date and standard-time display, bounds are shown as times after
				// ChannelList.Beginning: at rate 250, sample 1000 is 4000 ms after it. The ru-RU
				// culture fixes the text format whatever the system culture.
				if (m_dfh.IsDateSet && m_gs.ArgumentType == MainSettings.ArgumentTypes.StandardTime)
				{
					var cultureInfo = System.Globalization.CultureInfo.CreateSpecificCulture("ru-RU");
								
					var begin = ChannelList.Beginning;

					var s = begin.AddMilliseconds(m_channelList.Left * sampleLength);
					var f = begin.AddMilliseconds(m_channelList.Right * sampleLength);

					string timeZoneText = "";
					var tz = m_gs.GetShowTimeZone(ChannelList.m_fileName);
					// A zone suffix is added only when the display zone differs from local time,
					// and only whole hours of BaseUtcOffset are shown: +3 gives " (UTC+3)" and -5
					// gives " (UTC-5)", the minus coming from ToString.
					if (tz != TimeZoneInfo.Local)
					{
						int hours = tz.BaseUtcOffset.Hours;
						if (hours == 0)
						{
							timeZoneText = " (UTC)";
						}
						else if (hours > 0)
						{
							timeZoneText = " (UTC+" + hours.ToString() + ")";
						}
						else
						{
							timeZoneText = " (UTC" + hours.ToString() + ")";
						}
					}					
					leftText = s.ToString(cultureInfo) + timeZoneText + " ";
					rightText = f.ToString(cultureInfo) + " ";
				}
				else
				{
					// Otherwise each bound is the sample index divided by m_dfh.freq, converted to
					// int and followed by the unit label from the settings.
					leftText = (Convert.ToInt32((m_channelList.Left / m_dfh.freq))).ToString() + " "+ m_gs.ArgumentString +" ";
					rightText = (Convert.ToInt32((m_channelList.Right / m_dfh.freq))).ToString() + " "+ m_gs.ArgumentString +" ";
				}
				string leftCount = "#" + m_channelList.Left.ToString();
				string rightCount = "#" + m_channelList.Right.ToString();
				leftText = leftText + " " + leftCount;
				rightText = rightText + " " + rightCount;
				// The middle text is the sample count, inclusive: left 100 and right 199 give 100.
				var middleText = (m_channelList.Right - m_channelList.Left + 1).ToString();
				SizeF leftSize = g.MeasureString(leftText, this.Font);
				SizeF rightSize = g.MeasureString(rightText, this.Font);
				SizeF middleSize = g.MeasureString(middleText, this.Font);
				int y = panelLegend.ClientSize.Height / 2 - (int)leftSize.Height / 2;
				// If the three texts do not fit the plot width, only the two sample numbers are
				// drawn.
				if (leftSize.Width + middleSize.Width + rightSize.Width < pr.Width)
				{
					m_memoryGraphics.DrawString(leftText, this.Font, Brushes.Black, pr.Left, y);
					m_memoryGraphics.DrawString(rightText, this.Font, Brushes.Black, pr.Right - rightSize.Width, y);
					m_memoryGraphics.DrawString(middleText, this.Font, Brushes.Black, pr.Width / 2f - middleSize.Width / 2 + pr.Left, y);
				}
				else
				{
					m_memoryGraphics.DrawString(leftCount, this.Font, Brushes.Black, pr.Left, y);
					rightSize = g.MeasureString(rightCount, this.Font);
					m_memoryGraphics.DrawString(rightCount, this.Font, Brushes.Black, pr.Right - rightSize.Width, y);
				}
			}
			else if (m_type == ContentType.Correlation)
			{
				int dataLength = m_views[0].DataLength;
				int leftPt = m_views[0].FragmentLeft;
				int rightPt = m_views[0].FragmentRight;
				// Zero lag sits at the middle sample, rounded up for odd lengths: 1000 gives 500
				// and 1001 gives 501.
				int middle = dataLength % 2 == 0 ? dataLength / 2 : dataLength / 2 + 1;
				var minLag = leftPt - middle;
				var maxLag = rightPt - middle;
				// Lags are shown in seconds: at rate 100 (10 ms per sample), left point 400 with
				// middle 500 is a lag of -100, or -1.0 s.
				string leftText = m_gs.FormatArgument(minLag * sampleLength / 1000.0);
				string rightText = m_gs.FormatArgument(maxLag * sampleLength / 1000.0);
				var leftSize = g.MeasureString(leftText, this.Font);
				int y = panelLegend.ClientSize.Height / 2 - (int)leftSize.Height / 2;
				m_memoryGraphics.DrawString(leftText, this.Font, Brushes.Black, pr.Left, y);
				leftSize = g.MeasureString(rightText, this.Font);
				m_memoryGraphics.DrawString(rightText, this.Font, Brushes.Black, pr.Right - leftSize.Width, y);
			}
			else if (m_type == ContentType.Spectrum)
			{
				// Spectrum and cross-spectrum legends take their text from the bottom view.
				string legendInfo = (m_views[0] as SpectrumView).LegendInfo;
				SizeF sizeLeftString = g.MeasureString(legendInfo, this.Font);
				int y = panelLegend.ClientSize.Height / 2 - (int)sizeLeftString.Height / 2;
				m_memoryGraphics.DrawString(legendInfo, this.Font, Brushes.Black, pr.Left, y);
			}
			else if (m_type == ContentType.CrossSpectrum)
			{
				string legendInfo = (m_views[0] as CrossSpectrumView).LegendInfo;
				SizeF sizeLeftString = g.MeasureString(legendInfo, this.Font);
				int y = panelLegend.ClientSize.Height / 2 - (int)sizeLeftString.Height / 2;
				m_memoryGraphics.DrawString(legendInfo, this.Font, Brushes.Black, pr.Left, y);
			}
			// The finished buffer is copied to the panel in one call.
			g.DrawImageUnscaled(m_memoryBitmap, new System.Drawing.Point(0, 0));

			g.Dispose();
		}

		private void ViewForm_Paint(object sender, PaintEventArgs e)
		{
			DrawLegend();
		}

		private void tsbGrid_Click(object sender, EventArgs e)
		{
			// The setting and the button follow the new state, while each view's grid flag is
			// inverted rather than copied from the button.
			m_settings.Grid = tsbGrid.Checked = !tsbGrid.Checked;
			foreach (ViewControl view in m_views)
			{
				view.DrawGrid = !view.DrawGrid;
			}
		}

		private void tsbLog_Click(object sender, EventArgs e)
		{
			tsbLog.Checked = !tsbLog.Checked;
			var param = m_settings as SpectrumViewSettings;
			// dB changes the plotted values, so the shared scales are recomputed after every view
			// takes the new parameters.
			param.displayParam.dB = tsbLog.Checked;
			foreach (ViewControl view in m_views)
			{
				((SpectrumView)view).SetSpectrumParam(param);
			}
			if (IsFragmentGlobal())
			{
				SetGlobalFragmentScale();
			}
			if (IsChannelGlobal())
			{
				SetGlobalChannelScale();
			}
		}

		private void tsbViewOptions_Click(object sender, EventArgs e)
		{
			if (m_type == ContentType.Spectrum)
			{
				// The dialog edits a clone, so cancelling leaves the current settings untouched;
				// on OK the returned settings replace m_settings and reach every view.
				using (SpectrumViewOptions speOptDlg = new SpectrumViewOptions(m_settings.Clone() as SpectrumViewSettings))
				{
					if (speOptDlg.ShowDialog() != DialogResult.OK)
						return;

					SpectrumViewSettings param = speOptDlg.Parameters;
					foreach (ViewControl view in m_views)
					{
						((SpectrumView)view).SetSpectrumParam(param);
					}
					m_settings = param;
					// A logarithmic frequency axis disables and unchecks band selection and
					// disables spline interpolation.
					tsbSelectFilterBand.Enabled = !param.displayParam.xlog;
					if (!tsbSelectFilterBand.Enabled)
					{
						tsbSelectFilterBand.Checked = false;
					}
					tsbLog.Checked = param.displayParam.dB;
					tsbSpline.Enabled = !param.displayParam.xlog;
				}
			}
			else if (m_type == ContentType.CrossSpectrum)
			{
				// Cross-spectrum and correlation dialogs start from the bottom view's parameters,
				// and the result goes to every view and into m_settings.
				using (var crossSpeOptDlg = new CrossSpectrumViewOptions(((CrossSpectrumView)m_views[0]).Parameters))
				{
					if (crossSpeOptDlg.ShowDialog() != DialogResult.OK)
						return;

					var param = crossSpeOptDlg.Parameters;
					foreach (ViewControl view in m_views)
					{
						((CrossSpectrumView)view).Parameters = param;
					}
					m_settings = param;
					tsbSpline.Enabled = !param.displayParam.xlog;
				}
			}
			else if (m_type == ContentType.Correlation)
			{
				using (var corrOptDlg = new CorrelationViewOptions(((CorrelationView)m_views[0]).Parameters))
				{
					if (corrOptDlg.ShowDialog() != DialogResult.OK)
						return;

					var param = corrOptDlg.Parameters;
					foreach (ViewControl view in m_views)
					{
						((CorrelationView)view).Parameters = param;
					}
					m_settings = param;
				}
			}
			// Reached only after OK, or for a type with no dialog; a cancelled dialog returns
			// before saving.
			m_settings.SaveSettings();
			DrawLegend();
		}

		public Rectangle ViewRectangle
		{
			get
			{
				// Everything between the toolbar and the scroll bar, legend included, in client
				// coordinates.
				return new Rectangle(0, toolStrip1.Height, ClientRectangle.Width, ClientRectangle.Height - toolStrip1.Height - hScrollBar1.Height);
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			//WM_KEYDOWN, WM_SYSKEYDOWN
			if (msg.Msg != 0x100 && msg.Msg != 0x0104)
			{
				return false;
			}

			// Returning true stops the key from going on to the focused control; every other key
			// or message is reported as not handled.
			switch (keyData)
			{
				case Keys.Control | Keys.Insert:
					CopyToClipboard();
					return true;
				case Keys.Back:
					UndoSelection();
					return true;
			}

			return false;
		}

		private void Navigate(int left, int right)
		{
			// Time-selecting types move the shared channel range; other types set their own
			// fragment, which also records undo and updates the scroll bar and legend.
			if (ContentTypeClassification.IsTimeSelecting(m_type))
			{
				m_channelList.ChangeRange(left, right);
				return;
			}

			SetFragmentRange(left, right);
		}

		void ZoomOut()
		{
			int left = m_views[0].FragmentLeft;
			int right = m_views[0].FragmentRight;

			// The range widens by half its width on each side, clamped to the data: 100..199
			// becomes 50..249, and a one-sample range still grows by 1 on each side.
			int halfDelta = (right - left + 1) / 2;

			if (0 == halfDelta)
			{
				halfDelta++;
			}

			left = Math.Max(0, left - halfDelta);
			right = Math.Min(right + halfDelta, m_views[0].DataLength - 1);

			Navigate(left, right);
			// Called after Navigate; it records the change only if Navigate has not (same width).
			MoveRangeStack();
		}

		void ZoomIn()
		{
			int left = m_views[0].FragmentLeft;
			int right = m_views[0].FragmentRight;

			// A quarter of the width comes off each side, halving it: 100..199 becomes 125..174.
			// Ranges narrower than 4 samples are left as they are.
			int delta = (right - left + 1) / 4;

			if (0 == delta)
			{
				return;
			}

			Navigate(left + delta, right - delta);
			MoveRangeStack();
		}


		void CopyToClipboard()
		{
			Rectangle plotRectangle = ViewRectangle;
			Point topLeft = this.PointToScreen(plotRectangle.Location);

			Bitmap bmp = new Bitmap(plotRectangle.Width, plotRectangle.Height);
			Graphics g = Graphics.FromImage(bmp);
			// The image is taken from the screen, so it shows whatever is displayed over that
			// area, including any window in front of the form.
			g.CopyFromScreen(topLeft, new Point(0, 0), plotRectangle.Size, CopyPixelOperation.SourceCopy);
			Clipboard.SetImage(bmp);
			g.Dispose();
			bmp.Dispose();
		}

		private void ViewForm_KeyDown(object sender, KeyEventArgs e)
		{
			e.Handled = false;
		}

		private void tsbCircles_Click(object sender, EventArgs e)
		{
			// The button's new state goes both into the settings and to every view.
			m_settings.Samples = tsbCircles.Checked = !tsbCircles.Checked;
			foreach (ViewControl view in m_views)
			{
				view.DrawCircles = tsbCircles.Checked;
			}
		}

		private void tsbSpline_Click(object sender, EventArgs e)
		{
			m_settings.Interpolation = tsbSpline.Checked = !tsbSpline.Checked;
			foreach (ViewControl view in m_views)
			{
				// Views take the negated flag, since their property means no interpolation.
				view.NoInterpolation = !tsbSpline.Checked;
			}
		}

		private void SetGlobalChannelScale()
		{
			// The largest and smallest whole-channel values over all views form one range, given
			// only to views in the global channel mode.
			float globalMax = float.MinValue;
			float globalMin = float.MaxValue;
			foreach (ViewControl view in m_views)
			{
				if (globalMax < view.ChannelMax)
					globalMax = view.ChannelMax;
				if (globalMin > view.ChannelMin)
					globalMin = view.ChannelMin;
			}
			foreach (ViewControl view in m_views)
			{
				if (view.ScalingType == ScalingTypes.GlobalChannelScale)
				{
					view.SetGlobalScaleRange(globalMax, globalMin);
				}
			}
		}

		private void SetGlobalFragmentScale()
		{
			// Same as SetGlobalChannelScale, but over the values of the fragment now in view.
			float globalMax = float.MinValue;
			float globalMin = float.MaxValue;
			foreach (ViewControl view in m_views)
			{
				float max = view.FragmentSignalMax;
				if (globalMax < max)
					globalMax = max;
				float min = view.FragmentSignalMin;
				if (globalMin > min)
					globalMin = min;
			}
			foreach (ViewControl view in m_views)
			{
				if (view.ScalingType == ScalingTypes.GlobalFragmentScale)
				{
					view.SetGlobalScaleRange(globalMax, globalMin);
				}
			}

			// A full rescale was just done, so counting of Rescaled events starts again.
			m_viewsRescaled = 0;
		}

		bool IsFragmentGlobal()
		{
			foreach (ViewControl view in m_views)
			{
				if (view.ScalingType == ScalingTypes.GlobalFragmentScale)
				{
					return true;
				}
			}
			return false;
		}

		bool IsChannelGlobal()
		{
			foreach (ViewControl view in m_views)
			{
				if (view.ScalingType == ScalingTypes.GlobalChannelScale)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Called after insertion, when m_views[0] is the new view and m_views[1] the previous
		/// bottom view. The old view's current range is widened by the new view's channel or
		/// fragment extremes. Old range -1..1 with a new channel spanning -2..0.5 gives -2..1;
		/// since it is wider, every view takes it, otherwise only the new view takes the old range.
		/// </summary>
		void SetScaleToJustInsertedView()
		{
			float max = m_views[1].CurrentMax, min = m_views[1].CurrentMin;
			//если новый график накладывается на глобальные
			if (m_views[0].ScalingType == ScalingTypes.GlobalChannelScale)
			{
				if (max < m_views[0].ChannelMax)
					max = m_views[0].ChannelMax;
				if (min > m_views[0].ChannelMin)
					min = m_views[0].ChannelMin;
			}

			if (m_views[0].ScalingType == ScalingTypes.GlobalFragmentScale)
			{
				float fmax = m_views[0].FragmentSignalMax;
				if (max < fmax)
					max = fmax;
				float fmin = m_views[0].FragmentSignalMin;
				if (min > fmin)
					min = fmin;
			}
			//если амплитуды нового графика больше, то рескейлим все графики, а не только новый
			if (max > m_views[1].CurrentMax || min < m_views[1].CurrentMin)
			{
				foreach (ViewControl view in m_views)
				{
					view.SetGlobalScaleRange(max, min);
				}
			}
			else
			{
				m_views[0].SetGlobalScaleRange(max, min);
			}
		}

		private void ViewForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			// The channel list outlives the form, so the form leaves its event.
			m_channelList.RangeChanged -= new ChannelList.RangeChangedEventHandler(list_RangeChanged);
			foreach (var view in m_views)
			{
				// Each view gets CloseView and is then disposed as the form closes.
				view.CloseView();
				view.Dispose();
			}
		}

		private void newView_Rescaled(object sender, EventArgs e)
		{
			// The shared fragment scale is recomputed once, after every view has reported a
			// rescale, rather than once per view.
			++m_viewsRescaled;
			if (m_viewsRescaled == m_views.Count)
			{
				m_viewsRescaled = 0;
				if (IsFragmentGlobal())
				{
					SetGlobalFragmentScale();
				}
			}
		}

		public void Redraw()
		{
			// Redraws the legend and views and recolors the splitters from the current settings.
			DrawLegend();
			foreach (var view in m_views)
			{
				view.Redraw();
			}
			foreach (Control c in Controls)
			{
				if (c.GetType() == typeof(Splitter))
				{					
					((Splitter)c).BackColor = m_gs.AuxColor2;
				}
			}
		}

		private void CorrelationClick(object sender, EventArgs e)
		{
			if (Command != null)
			{
				var args = new CommandArguments();
				// The source channel is the first channel of the clicked view, and the partner is
				// the channel id stored on the chosen item.
				args.ChannelId = ((ViewControl)contextMenuStrip1.Tag)[0].m_channel.id;
				args.CorrChannelId = (int)((ToolStripMenuItem)sender).Tag;
				args.Type = ContentType.Correlation;
				Command(this, args);
			}
		}

		private void CrossSpectrumClick(object sender, EventArgs e)
		{
			if (Command != null)
			{
				var args = new CommandArguments();
				args.ChannelId = ((ViewControl)contextMenuStrip1.Tag)[0].m_channel.id;
				args.CorrChannelId = (int)((ToolStripMenuItem)sender).Tag;
				args.Type = ContentType.CrossSpectrum;
				Command(this, args);
			}
		}

		private void FireCommand(int id, ContentType type)
		{
			// Raises Command with no partner channel when someone listens.
			if (Command == null)
				return;
			var args = new CommandArguments();
			args.ChannelId = id;
			args.Type = type;
			Command(this, args);
		}

		private void спектрФурьеToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var menuItem = (ToolStripMenuItem)sender;
			if (menuItem.DropDownItems.Count > 0)
				return;
			FireCommand((int)menuItem.Tag, ContentType.Spectrum);
		}

		private void осциллограммаToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var menuItem = (ToolStripMenuItem)sender;
			if (menuItem.DropDownItems.Count > 0)
				return;
			FireCommand((int)menuItem.Tag, ContentType.Source);
		}

		private void спектрограммаToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var menuItem = (ToolStripMenuItem)sender;
			if (menuItem.DropDownItems.Count > 0)
				return;
			FireCommand((int)menuItem.Tag, ContentType.Spectrogram);
		}

		private void вейвлетограммаToolStripMenuItem_Click(object sender, EventArgs e)
		{
			var menuItem = (ToolStripMenuItem)sender;
			if (menuItem.DropDownItems.Count > 0)
				return;
			FireCommand((int)menuItem.Tag, ContentType.Wavelet);
		}


		private void закрытьToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Unlike the other close paths, the view's own CloseView runs before it is removed
			// from the form.
			ViewControl v = (ViewControl)contextMenuStrip1.Tag;
			v.CloseView();
			CloseView(v);
		}

		private void tsmiFragmentScale_Click(object sender, EventArgs e)
		{
			var v = (ViewControl)contextMenuStrip1.Tag;

			// Sets the mode on the right-clicked view only.
			v.ScalingType = ScalingTypes.FragmentScale;
		}

		private void tsmiChannelScale_Click(object sender, EventArgs e)
		{
			var v = (ViewControl)contextMenuStrip1.Tag;
			v.ScalingType = ScalingTypes.ChannelScale;
		}

		private void tsmiGlobalChannelScale_Click(object sender, EventArgs e)
		{
			foreach (ViewControl view in m_views)
			{
				// Every view joins the shared mode before the shared range is computed, so all of
				// them take it.
				view.ScalingType = ScalingTypes.GlobalChannelScale;
			}
			SetGlobalChannelScale();
		}

		private void tsmiGlobalFragmentScale_Click(object sender, EventArgs e)
		{
			foreach (ViewControl view in m_views)
			{
				view.ScalingType = ScalingTypes.GlobalFragmentScale;
			}
			SetGlobalFragmentScale();
		}

		private void tsmiFragmentScaleForAll_Click(object sender, EventArgs e)
		{
			foreach (ViewControl view in m_views)
			{
				view.ScalingType = ScalingTypes.FragmentScale;
			}
		}

		private void tsmiChannelScaleForAll_Click(object sender, EventArgs e)
		{
			foreach (ViewControl view in m_views)
			{
				view.ScalingType = ScalingTypes.ChannelScale;
			}
		}

		private void panelLegend_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			// The legend menu applies its scaling choice to all views at once.
			this.contextMenuStrip2.Show(this, panelLegend.Left + e.Location.X, panelLegend.Top + e.Location.Y);
		}

		private void tsmiCustomScale_Click(object sender, EventArgs e)
		{
			var v = (ViewControl)contextMenuStrip1.Tag;
			// The dialog starts from the view's current range; on OK the custom range is set
			// before the mode switches to it.
			float max = v.CurrentMax;
			float min = v.CurrentMin;
            ScaleForm dlg = new ScaleForm(max, min, "");
			if (dlg.ShowDialog(this.MdiParent) == DialogResult.Cancel)
			{
				return;
			}
			v.SetCustomScaleRange(dlg.m_max, dlg.m_min);
			v.ScalingType = ScalingTypes.CustomScale;
		}

		private void tsmiCustomScaleForAll_Click(object sender, EventArgs e)
		{
			// The dialog starts from the bottom view's range, and the chosen range goes to every
			// view.
			float max = m_views[0].CurrentMax;
			float min = m_views[0].CurrentMin;
            ScaleForm dlg = new ScaleForm(max, min, "");
			if (dlg.ShowDialog(this.MdiParent) == DialogResult.Cancel)
			{
				return;
			}
			foreach (ViewControl view in m_views)
			{
				view.SetCustomScaleRange(dlg.m_max, dlg.m_min);
				view.ScalingType = ScalingTypes.CustomScale;
			}

		}

		private void tsmiCancelReconstruction_Click(object sender, EventArgs e)
		{
			// For a two-channel view, reconstruction is turned off on both of its channels;
			// otherwise only on the view's reconstructed channel. Each changed channel then raises
			// its change notification.
			if (contextMenuStrip1.Tag.GetType().IsSubclassOf(typeof(DoubleChannelView)))
			{
				DoubleChannelView view = (DoubleChannelView)contextMenuStrip1.Tag;
				Channel channel1 = this.m_channelList.GetById(view.ChannelID1);
				Channel channel2 = this.m_channelList.GetById(view.ChannelID2);
				channel1.rec.ReconstructionEnabled = false;
				channel2.rec.ReconstructionEnabled = false;
				channel1.InvokeReconstructionChanged();
				channel2.InvokeReconstructionChanged();
			}
			else
			{
				SingleChannelView view = (SingleChannelView)contextMenuStrip1.Tag;
				Channel channel = view.ReconstructedChannel;
				channel.rec.ReconstructionEnabled = false;
				channel.InvokeReconstructionChanged();
			}
		}

		private void tsbUndoSelection_Click(object sender, EventArgs e)
		{
			UndoSelection();
		}

		private void tsbZoomIn_Click(object sender, EventArgs e)
		{
			ZoomIn();
		}

		private void tsbZoomOut_Click(object sender, EventArgs e)
		{
			ZoomOut();
		}

		private void tsbCustomRange_Click(object sender, EventArgs e)
		{
			using (TimeRangeForm dlg = new TimeRangeForm())
			{
				// The dialog is told whether the bounds are frequencies or times, and starts from
				// the bottom view's fragment, limited to DataLength - 1.
				if (m_type == ContentType.Spectrum)
					dlg.Type = TimeRangeForm.Types.Frequency;
				else
					dlg.Type = TimeRangeForm.Types.Time;
				dlg.SelectedLeft = m_views[0].FragmentLeft;
				dlg.SelectedRight = m_views[0].FragmentRight;
				dlg.SelectableMax = m_views[0].DataLength - 1;

				if (dlg.ShowDialog(MdiParent) != DialogResult.OK)
					return;
				int left = (int)dlg.SelectedLeft;
				int right = (int)dlg.SelectedRight;

				Navigate(left, right);
				MoveRangeStack();
			}
		}
			
        private void ViewForm_ResizeBegin(object sender, EventArgs e)
		{
			m_userResize = true;
			// Layout stays suspended until the next Resize or ResizeEnd, which both call
			// ResumeLayout while m_userResize is set.
			this.SuspendLayout();
		}

		public ViewSettings Settings
		{
			get { return m_settings; }
		}

		private void ViewForm_ResizeEnd(object sender, EventArgs e)
		{
			if (m_userResize)
			{
				this.ResumeLayout();
			}
			m_userResize = false;
		}

		public int PlotWidth
		{
			get
			{
				// An unset width falls back to the bottom view's current plot width.
				if (m_plotWidth <= 0)
				{
					return m_views[0].PlotRectangle.Width;
				}
				return m_plotWidth;
			}
			set
			{
				m_plotWidth = value;

				if (m_views.Count > 0 && m_plotWidth > 0)
				{
					// d is everything on the form outside the plot area: form width 1065 with plot
					// width 1000 gives d = 65, and a value of 800 sets the form width to 865.
					int d = this.Width - m_views[0].PlotRectangle.Width;
					this.Width = m_plotWidth + d;
				}
			}
		}

        private void ViewForm_Load(object sender, EventArgs e)
        {
        }

		public bool IsInBandSelectionMode
		{
			get { return tsbSelectFilterBand.Checked; }
			set { tsbSelectFilterBand.Checked = value; }
		}

		public void SetSelectionModeTo(SpectrumView view)
		{
			// Only a Spectrum window in band selection mode changes anything: the given view gets
			// band editing and focus, and every other view leaves band editing.
			if (m_type != ContentType.Spectrum)
				return;
			if (!IsInBandSelectionMode)
				return;
			foreach (SpectrumView item in m_views)
			{
				if (view.Equals(item))
				{
					this.ActiveControl = view;
					item.BandEditMode(true);
				}
				else
				{
					item.BandEditMode(false);
				}
			}
		}

		private void tsbSelectFilterBand_Click(object sender, EventArgs e)
		{
			tsbSelectFilterBand.Checked = !tsbSelectFilterBand.Checked;
			// The toggled state goes to every view, each of which must be a SpectrumView.
			foreach (ViewControl view in m_views)
			{
				((SpectrumView)view).BandEditMode(tsbSelectFilterBand.Checked);
			}
		}

		public ChannelBuffer RemoveChannelView(Channel c)
		{
			// Removes the channel from the first view that holds it, closes that view if left
			// empty, and returns the first removed buffer; null if no view shows it.
			foreach (SingleChannelView view in m_views)
			{
				if (view.ContainsChannel(c.id))
				{
					ChannelBuffer[] bvd = view.RemoveChannel(c);
					if (view.MainViewCount == 0)
					{
						CloseView(view);
					}
					return bvd[0];
				}
			}
			return null;
		}

		public void CloseView(int channelId)
		{
			// Single-channel windows remove the channel from the first view that has it.
			// Two-channel windows close every view using the channel on either side, looping over
			// a copy because CloseView removes entries from m_views.
			if (!ContentTypeClassification.IsDoubleChannel(m_type))
			{
				foreach (SingleChannelView view in m_views)
				{
					for (int i = 0; i < view.MainViewCount; ++i)
					{
						ChannelBuffer bvd = view[i];
						if (bvd.m_channel.id == channelId)
						{
							view.RemoveChannel(bvd.m_channel);
							if (view.MainViewCount == 0)
							{
								CloseView(view);
							}
							return;
						}
					}
				}
			}
			else
			{
				foreach (DoubleChannelView view in m_views.ToArray())
				{
					if (view.ChannelID1 == channelId || view.ChannelID2 == channelId)
					{
						CloseView(view);
					}
				}
			}
		}

		/// <summary>
		/// Закрывает отображение.
		/// </summary>
		public void CloseView(ViewControl view)
		{
			// With one view left, the whole form closes instead, and its FormClosed handler
			// disposes the view.
			if (m_views.Count == 1)
			{
				Close();
				return;
			}

			SuspendLayout();

			if (view == null)
				return;
			// A view's splitter sits next to it in Controls. The newest view is at index 0 and its
			// own splitter at index 1; for an older view, index - 1 holds the splitter between it
			// and the next newer view.
			int index = Controls.IndexOf(view);
			int h = view.Height;
			Control sp;
			if (index == 0)
			{
				sp = Controls[1];
			}
			else
			{
				sp = Controls[index - 1];
			}
			h += sp.Height;
			Controls.Remove(view);
			Controls.Remove(sp);
			// Removing the bottom Fill view hands Fill to the next one, so the remaining space
			// stays covered.
			if (view.Equals(m_views[0]))
			{
				m_views[1].Dock = DockStyle.Fill;
			}
			m_views.Remove(view);
			SetMinimumHeight();
			// The client area shrinks by the view's height plus its splitter, so the other views
			// keep their sizes.
			SetClientSizeCore(ClientSize.Width, ClientSize.Height - h);
			ResumeLayout();

			// With a view gone, the shared ranges are recomputed from the views that are left.
			if (IsFragmentGlobal())
			{
				SetGlobalFragmentScale();
			}

			if (m_views[0].ScalingType == ScalingTypes.GlobalChannelScale)
			{
				SetGlobalChannelScale();
			}
			// The new bottom view draws the lower axis, and the topmost draws the upper one only
			// if more than one view remains.
			m_views[0].DrawBottomOx = true;
			m_views[m_views.Count - 1].DrawTopOx = m_views.Count > 1;
			view.Dispose();
		}

		private void tsmiUpsideDown_Click(object sender, EventArgs e)
		{

		}


		private void tscbDisplayOption_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The selection is copied into the bottom view's parameters, which then go to every
			// view. The combo index is cast straight to the enum value.
			if (m_views.Count == 0)
				return;
			if (m_type == ContentType.CrossSpectrum)
			{
				var param = (m_views[0] as CrossSpectrumView).Parameters;
				param.displayParam.displayMode = (CrossSpectrumDisplayParam.DisplayMode)tscbDisplayOption.SelectedIndex;
				foreach (var view in m_views)
				{
					(view as CrossSpectrumView).Parameters = param;
				}
			}
			else if (m_type == ContentType.Spectrum)
			{
				var param = (m_views[0] as SpectrumView).Parameters;
				param.displayParam.spectrumMethod = (SpectrumDisplayParam.SpectrumMethod)tscbDisplayOption.SelectedIndex;
				foreach (var view in m_views)
				{
					(view as SpectrumView).SetSpectrumParam(param);
				}
			}
		}

		private void tsbSelectRange_Click(object sender, EventArgs e)
		{
			// Only toggles the button; others read it through IsInSelectRangeMode.
			tsbSelectRange.Checked = !tsbSelectRange.Checked;
		}

		public bool IsInSelectRangeMode
		{
			get { return tsbSelectRange.Checked; }
		}

		/// <summary>
		/// One entry of the selection history, in the units DSelectionIndex gives: sample indices
		/// for time types, fractions for frequency types.
		/// </summary>
		private struct SelectionRange
		{
			public double left;
			public double right;
			public SelectionRange(double left, double right)
			{
				this.left = left;
				this.right = right;
			}

			public double Length
			{
				// Inclusive width: left 100 and right 199 give 100.
				get { return right - left + 1; }
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns the two context menus created with it in InitializeComponent, so
			// disposing it releases them with the form.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Windows.Forms.ToolStripMenuItem tsmiClose;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewForm));
			this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiSource = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSpectrum = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiWavelet = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSpectrogram = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiCorrelation = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiCrossSpectrum = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiFragmentScale = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiChannelScale = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiCustomScale = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiGlobalFragmentScale = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiGlobalChannelScale = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiCancelReconstruction = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiPlots = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiMissingDataMasks = new System.Windows.Forms.ToolStripMenuItem();
			this.panelLegend = new System.Windows.Forms.Panel();
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.tsbViewOptions = new System.Windows.Forms.ToolStripButton();
			this.tssTools = new System.Windows.Forms.ToolStripSeparator();
			this.tsbLog = new System.Windows.Forms.ToolStripButton();
			this.tssSpectrum = new System.Windows.Forms.ToolStripSeparator();
			this.tscbDisplayOption = new System.Windows.Forms.ToolStripComboBox();
			this.tssCrossSpectrum = new System.Windows.Forms.ToolStripSeparator();
			this.tsbGrid = new System.Windows.Forms.ToolStripButton();
			this.tsbCircles = new System.Windows.Forms.ToolStripButton();
			this.tsbSpline = new System.Windows.Forms.ToolStripButton();
			this.tssVisual = new System.Windows.Forms.ToolStripSeparator();
			this.tsbZoomIn = new System.Windows.Forms.ToolStripButton();
			this.tsbZoomOut = new System.Windows.Forms.ToolStripButton();
			this.tsbCustomRange = new System.Windows.Forms.ToolStripButton();
			this.tsbUndoSelection = new System.Windows.Forms.ToolStripButton();
			this.tssOscButtons = new System.Windows.Forms.ToolStripSeparator();
			this.tsbSelectFilterBand = new System.Windows.Forms.ToolStripButton();
			this.tssFilter = new System.Windows.Forms.ToolStripSeparator();
			this.tsbSelectRange = new System.Windows.Forms.ToolStripButton();
			this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.tsmiFragmentScaleForAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiChannelScaleForAll = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiCustomScaleForAll = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.tsmiGlobalFragmentScale2 = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiGlobalChannelScale2 = new System.Windows.Forms.ToolStripMenuItem();
			tsmiClose = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuStrip1.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.contextMenuStrip2.SuspendLayout();
			this.SuspendLayout();
			// 
			// tsmiClose
			// 
			tsmiClose.Name = "tsmiClose";
			tsmiClose.Size = new System.Drawing.Size(240, 22);
			tsmiClose.Text = "Закрыть";
			tsmiClose.Click += new System.EventHandler(this.закрытьToolStripMenuItem_Click);
			// 
			// hScrollBar1
			// 
			this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.hScrollBar1.Location = new System.Drawing.Point(0, 259);
			this.hScrollBar1.Name = "hScrollBar1";
			this.hScrollBar1.Size = new System.Drawing.Size(1065, 14);
			this.hScrollBar1.TabIndex = 1;
			this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiSource,
            this.tsmiSpectrum,
            this.tsmiWavelet,
            this.tsmiSpectrogram,
            this.tsmiCorrelation,
            this.tsmiCrossSpectrum,
            tsmiClose,
            this.toolStripSeparator1,
            this.tsmiFragmentScale,
            this.tsmiChannelScale,
            this.tsmiCustomScale,
            this.toolStripSeparator2,
            this.tsmiGlobalFragmentScale,
            this.tsmiGlobalChannelScale,
            this.toolStripSeparator3,
            this.tsmiCancelReconstruction,
            this.tsmiPlots,
            this.tsmiMissingDataMasks});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.ShowCheckMargin = true;
			this.contextMenuStrip1.ShowImageMargin = false;
			this.contextMenuStrip1.Size = new System.Drawing.Size(241, 352);
			// 
			// tsmiSource
			// 
			this.tsmiSource.Name = "tsmiSource";
			this.tsmiSource.Size = new System.Drawing.Size(240, 22);
			this.tsmiSource.Text = "осциллограмма";
			this.tsmiSource.Click += new System.EventHandler(this.осциллограммаToolStripMenuItem_Click);
			// 
			// tsmiSpectrum
			// 
			this.tsmiSpectrum.Name = "tsmiSpectrum";
			this.tsmiSpectrum.Size = new System.Drawing.Size(240, 22);
			this.tsmiSpectrum.Text = "Спектр Фурье";
			this.tsmiSpectrum.Click += new System.EventHandler(this.спектрФурьеToolStripMenuItem_Click);
			// 
			// tsmiWavelet
			// 
			this.tsmiWavelet.Name = "tsmiWavelet";
			this.tsmiWavelet.Size = new System.Drawing.Size(240, 22);
			this.tsmiWavelet.Text = "Вейвлетограмма";
			this.tsmiWavelet.Click += new System.EventHandler(this.вейвлетограммаToolStripMenuItem_Click);
			// 
			// tsmiSpectrogram
			// 
			this.tsmiSpectrogram.Name = "tsmiSpectrogram";
			this.tsmiSpectrogram.Size = new System.Drawing.Size(240, 22);
			this.tsmiSpectrogram.Text = "Спектрограмма";
			this.tsmiSpectrogram.Click += new System.EventHandler(this.спектрограммаToolStripMenuItem_Click);
			// 
			// tsmiCorrelation
			// 
			this.tsmiCorrelation.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.tsmiCorrelation.Name = "tsmiCorrelation";
			this.tsmiCorrelation.Size = new System.Drawing.Size(240, 22);
			this.tsmiCorrelation.Text = "Корреляция с ...";
			// 
			// tsmiCrossSpectrum
			// 
			this.tsmiCrossSpectrum.Name = "tsmiCrossSpectrum";
			this.tsmiCrossSpectrum.Size = new System.Drawing.Size(240, 22);
			this.tsmiCrossSpectrum.Text = "Кросс-спектр с...";
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(237, 6);
			// 
			// tsmiFragmentScale
			// 
			this.tsmiFragmentScale.Name = "tsmiFragmentScale";
			this.tsmiFragmentScale.Size = new System.Drawing.Size(240, 22);
			this.tsmiFragmentScale.Text = "Локальный масштаб";
			this.tsmiFragmentScale.Click += new System.EventHandler(this.tsmiFragmentScale_Click);
			// 
			// tsmiChannelScale
			// 
			this.tsmiChannelScale.Name = "tsmiChannelScale";
			this.tsmiChannelScale.Size = new System.Drawing.Size(240, 22);
			this.tsmiChannelScale.Text = "Глобальный масштаб";
			this.tsmiChannelScale.Click += new System.EventHandler(this.tsmiChannelScale_Click);
			// 
			// tsmiCustomScale
			// 
			this.tsmiCustomScale.Name = "tsmiCustomScale";
			this.tsmiCustomScale.Size = new System.Drawing.Size(240, 22);
			this.tsmiCustomScale.Text = "Задать масштаб";
			this.tsmiCustomScale.Click += new System.EventHandler(this.tsmiCustomScale_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			this.toolStripSeparator2.Size = new System.Drawing.Size(237, 6);
			// 
			// tsmiGlobalFragmentScale
			// 
			this.tsmiGlobalFragmentScale.Name = "tsmiGlobalFragmentScale";
			this.tsmiGlobalFragmentScale.Size = new System.Drawing.Size(240, 22);
			this.tsmiGlobalFragmentScale.Text = "Единый локальный масштаб";
			this.tsmiGlobalFragmentScale.Click += new System.EventHandler(this.tsmiGlobalFragmentScale_Click);
			// 
			// tsmiGlobalChannelScale
			// 
			this.tsmiGlobalChannelScale.Name = "tsmiGlobalChannelScale";
			this.tsmiGlobalChannelScale.Size = new System.Drawing.Size(240, 22);
			this.tsmiGlobalChannelScale.Text = "Единый глобальный масштаб";
			this.tsmiGlobalChannelScale.Click += new System.EventHandler(this.tsmiGlobalChannelScale_Click);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			this.toolStripSeparator3.Size = new System.Drawing.Size(237, 6);
			// 
			// tsmiCancelReconstruction
			// 
			this.tsmiCancelReconstruction.Name = "tsmiCancelReconstruction";
			this.tsmiCancelReconstruction.Size = new System.Drawing.Size(240, 22);
			this.tsmiCancelReconstruction.Text = "Отменить реконструкцию";
			this.tsmiCancelReconstruction.Click += new System.EventHandler(this.tsmiCancelReconstruction_Click);
			// 
			// tsmiPlots
			// 
			this.tsmiPlots.Name = "tsmiPlots";
			this.tsmiPlots.Size = new System.Drawing.Size(240, 22);
			this.tsmiPlots.Text = "Графики";
			// 
			// tsmiMissingDataMasks
			// 
			this.tsmiMissingDataMasks.Name = "tsmiMissingDataMasks";
			this.tsmiMissingDataMasks.Size = new System.Drawing.Size(240, 22);
			this.tsmiMissingDataMasks.Text = "Маска пустых значений";
			this.tsmiMissingDataMasks.DropDownOpening += new System.EventHandler(this.tsmiMissingDataMasks_DropDownOpening);
			// 
			// panelLegend
			// 
			this.panelLegend.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelLegend.Location = new System.Drawing.Point(0, 25);
			this.panelLegend.Name = "panelLegend";
			this.panelLegend.Size = new System.Drawing.Size(1065, 30);
			this.panelLegend.TabIndex = 2;
			this.panelLegend.Paint += new System.Windows.Forms.PaintEventHandler(this.ViewForm_Paint);
			this.panelLegend.MouseClick += new System.Windows.Forms.MouseEventHandler(this.panelLegend_MouseClick);
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbViewOptions,
            this.tssTools,
            this.tsbLog,
            this.tssSpectrum,
            this.tscbDisplayOption,
            this.tssCrossSpectrum,
            this.tsbGrid,
            this.tsbCircles,
            this.tsbSpline,
            this.tssVisual,
            this.tsbZoomIn,
            this.tsbZoomOut,
            this.tsbCustomRange,
            this.tsbUndoSelection,
            this.tssOscButtons,
            this.tsbSelectFilterBand,
            this.tssFilter,
            this.tsbSelectRange});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(1065, 25);
			this.toolStrip1.TabIndex = 3;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// tsbViewOptions
			// 
			this.tsbViewOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbViewOptions.Image = global::EvneNo.Properties.Resources.Image4;
			this.tsbViewOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbViewOptions.Name = "tsbViewOptions";
			this.tsbViewOptions.Size = new System.Drawing.Size(23, 22);
			this.tsbViewOptions.Text = "Параметры";
			this.tsbViewOptions.Visible = false;
			this.tsbViewOptions.Click += new System.EventHandler(this.tsbViewOptions_Click);
			// 
			// tssTools
			// 
			this.tssTools.Name = "tssTools";
			this.tssTools.Size = new System.Drawing.Size(6, 25);
			this.tssTools.Visible = false;
			// 
			// tsbLog
			// 
			this.tsbLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbLog.Image = global::EvneNo.Properties.Resources.image14;
			this.tsbLog.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbLog.Name = "tsbLog";
			this.tsbLog.Size = new System.Drawing.Size(23, 22);
			this.tsbLog.ToolTipText = "Логарифм";
			this.tsbLog.Visible = false;
			this.tsbLog.Click += new System.EventHandler(this.tsbLog_Click);
			// 
			// tssSpectrum
			// 
			this.tssSpectrum.Name = "tssSpectrum";
			this.tssSpectrum.Size = new System.Drawing.Size(6, 25);
			this.tssSpectrum.Visible = false;
			// 
			// tscbDisplayOption
			// 
			this.tscbDisplayOption.Name = "tscbDisplayOption";
			this.tscbDisplayOption.Size = new System.Drawing.Size(100, 25);
			this.tscbDisplayOption.Visible = false;
			this.tscbDisplayOption.SelectedIndexChanged += new System.EventHandler(this.tscbDisplayOption_SelectedIndexChanged);
			// 
			// tssCrossSpectrum
			// 
			this.tssCrossSpectrum.Name = "tssCrossSpectrum";
			this.tssCrossSpectrum.Size = new System.Drawing.Size(6, 25);
			this.tssCrossSpectrum.Visible = false;
			// 
			// tsbGrid
			// 
			this.tsbGrid.Checked = true;
			this.tsbGrid.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tsbGrid.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbGrid.Image = global::EvneNo.Properties.Resources.Image32;
			this.tsbGrid.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbGrid.Name = "tsbGrid";
			this.tsbGrid.Size = new System.Drawing.Size(23, 22);
			this.tsbGrid.Text = "Сетка";
			this.tsbGrid.ToolTipText = "Показать сетку";
			this.tsbGrid.Visible = false;
			this.tsbGrid.Click += new System.EventHandler(this.tsbGrid_Click);
			// 
			// tsbCircles
			// 
			this.tsbCircles.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbCircles.Image = global::EvneNo.Properties.Resources.samples;
			this.tsbCircles.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbCircles.Name = "tsbCircles";
			this.tsbCircles.Size = new System.Drawing.Size(23, 22);
			this.tsbCircles.Text = "Отображать отсчеты";
			this.tsbCircles.Visible = false;
			this.tsbCircles.Click += new System.EventHandler(this.tsbCircles_Click);
			// 
			// tsbSpline
			// 
			this.tsbSpline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSpline.Image = global::EvneNo.Properties.Resources.spline;
			this.tsbSpline.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSpline.Name = "tsbSpline";
			this.tsbSpline.Size = new System.Drawing.Size(23, 22);
			this.tsbSpline.Text = "Интерполяция";
			this.tsbSpline.Visible = false;
			this.tsbSpline.Click += new System.EventHandler(this.tsbSpline_Click);
			// 
			// tssVisual
			// 
			this.tssVisual.Name = "tssVisual";
			this.tssVisual.Size = new System.Drawing.Size(6, 25);
			this.tssVisual.Visible = false;
			// 
			// tsbZoomIn
			// 
			this.tsbZoomIn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbZoomIn.Image = global::EvneNo.Properties.Resources.Image30;
			this.tsbZoomIn.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbZoomIn.Name = "tsbZoomIn";
			this.tsbZoomIn.Size = new System.Drawing.Size(23, 22);
			this.tsbZoomIn.Text = "Увеличить";
			this.tsbZoomIn.Visible = false;
			this.tsbZoomIn.Click += new System.EventHandler(this.tsbZoomIn_Click);
			// 
			// tsbZoomOut
			// 
			this.tsbZoomOut.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbZoomOut.Image = global::EvneNo.Properties.Resources.Image31;
			this.tsbZoomOut.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbZoomOut.Name = "tsbZoomOut";
			this.tsbZoomOut.Size = new System.Drawing.Size(23, 22);
			this.tsbZoomOut.Text = "Уменьшить";
			this.tsbZoomOut.Visible = false;
			this.tsbZoomOut.Click += new System.EventHandler(this.tsbZoomOut_Click);
			// 
			// tsbCustomRange
			// 
			this.tsbCustomRange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbCustomRange.Image = global::EvneNo.Properties.Resources.range;
			this.tsbCustomRange.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbCustomRange.Name = "tsbCustomRange";
			this.tsbCustomRange.Size = new System.Drawing.Size(23, 22);
			this.tsbCustomRange.Text = "Задать диапазон";
			this.tsbCustomRange.Visible = false;
			this.tsbCustomRange.Click += new System.EventHandler(this.tsbCustomRange_Click);
			// 
			// tsbUndoSelection
			// 
			this.tsbUndoSelection.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbUndoSelection.Image = global::EvneNo.Properties.Resources.Image18;
			this.tsbUndoSelection.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbUndoSelection.Name = "tsbUndoSelection";
			this.tsbUndoSelection.Size = new System.Drawing.Size(23, 22);
			this.tsbUndoSelection.Text = "Отменить выделение фрагмента";
			this.tsbUndoSelection.Visible = false;
			this.tsbUndoSelection.Click += new System.EventHandler(this.tsbUndoSelection_Click);
			// 
			// tssOscButtons
			// 
			this.tssOscButtons.Name = "tssOscButtons";
			this.tssOscButtons.Size = new System.Drawing.Size(6, 25);
			this.tssOscButtons.Visible = false;
			// 
			// tsbSelectFilterBand
			// 
			this.tsbSelectFilterBand.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSelectFilterBand.Image = global::EvneNo.Properties.Resources.filter;
			this.tsbSelectFilterBand.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSelectFilterBand.Name = "tsbSelectFilterBand";
			this.tsbSelectFilterBand.Size = new System.Drawing.Size(23, 22);
			this.tsbSelectFilterBand.Text = "Выбрать полосу фильтрации";
			this.tsbSelectFilterBand.Visible = false;
			this.tsbSelectFilterBand.Click += new System.EventHandler(this.tsbSelectFilterBand_Click);
			// 
			// tssFilter
			// 
			this.tssFilter.Name = "tssFilter";
			this.tssFilter.Size = new System.Drawing.Size(6, 25);
			this.tssFilter.Visible = false;
			// 
			// tsbSelectRange
			// 
			this.tsbSelectRange.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.tsbSelectRange.Image = ((System.Drawing.Image)(resources.GetObject("tsbSelectRange.Image")));
			this.tsbSelectRange.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.tsbSelectRange.Name = "tsbSelectRange";
			this.tsbSelectRange.Size = new System.Drawing.Size(23, 22);
			this.tsbSelectRange.Text = "Удалить фрагмент";
			this.tsbSelectRange.Visible = false;
			this.tsbSelectRange.Click += new System.EventHandler(this.tsbSelectRange_Click);
			// 
			// contextMenuStrip2
			// 
			this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsmiFragmentScaleForAll,
            this.tsmiChannelScaleForAll,
            this.tsmiCustomScaleForAll,
            this.toolStripSeparator4,
            this.tsmiGlobalFragmentScale2,
            this.tsmiGlobalChannelScale2});
			this.contextMenuStrip2.Name = "contextMenuStrip1";
			this.contextMenuStrip2.ShowImageMargin = false;
			this.contextMenuStrip2.Size = new System.Drawing.Size(220, 120);
			// 
			// tsmiFragmentScaleForAll
			// 
			this.tsmiFragmentScaleForAll.Name = "tsmiFragmentScaleForAll";
			this.tsmiFragmentScaleForAll.Size = new System.Drawing.Size(219, 22);
			this.tsmiFragmentScaleForAll.Text = "Локальный масштаб для всех";
			this.tsmiFragmentScaleForAll.Click += new System.EventHandler(this.tsmiFragmentScaleForAll_Click);
			// 
			// tsmiChannelScaleForAll
			// 
			this.tsmiChannelScaleForAll.Name = "tsmiChannelScaleForAll";
			this.tsmiChannelScaleForAll.Size = new System.Drawing.Size(219, 22);
			this.tsmiChannelScaleForAll.Text = "Глобальный масштаб для всех";
			this.tsmiChannelScaleForAll.Click += new System.EventHandler(this.tsmiChannelScaleForAll_Click);
			// 
			// tsmiCustomScaleForAll
			// 
			this.tsmiCustomScaleForAll.Name = "tsmiCustomScaleForAll";
			this.tsmiCustomScaleForAll.Size = new System.Drawing.Size(219, 22);
			this.tsmiCustomScaleForAll.Text = "Задать масштаб для всех";
			this.tsmiCustomScaleForAll.Click += new System.EventHandler(this.tsmiCustomScaleForAll_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			this.toolStripSeparator4.Size = new System.Drawing.Size(216, 6);
			// 
			// tsmiGlobalFragmentScale2
			// 
			this.tsmiGlobalFragmentScale2.Name = "tsmiGlobalFragmentScale2";
			this.tsmiGlobalFragmentScale2.Size = new System.Drawing.Size(219, 22);
			this.tsmiGlobalFragmentScale2.Text = "Единый локальный масштаб";
			this.tsmiGlobalFragmentScale2.Click += new System.EventHandler(this.tsmiGlobalFragmentScale_Click);
			// 
			// tsmiGlobalChannelScale2
			// 
			this.tsmiGlobalChannelScale2.Name = "tsmiGlobalChannelScale2";
			this.tsmiGlobalChannelScale2.Size = new System.Drawing.Size(219, 22);
			this.tsmiGlobalChannelScale2.Text = "Единый глобальный масштаб";
			this.tsmiGlobalChannelScale2.Click += new System.EventHandler(this.tsmiGlobalChannelScale_Click);
			// 
			// ViewForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(1065, 273);
			this.Controls.Add(this.panelLegend);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.hScrollBar1);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(200, 96);
			this.Name = "ViewForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ViewForm_FormClosed);
			this.Load += new System.EventHandler(this.ViewForm_Load);
			this.ResizeBegin += new System.EventHandler(this.ViewForm_ResizeBegin);
			this.ResizeEnd += new System.EventHandler(this.ViewForm_ResizeEnd);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ViewForm_KeyDown);
			this.Resize += new System.EventHandler(this.ViewForm_Resize);
			this.contextMenuStrip1.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.contextMenuStrip2.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
