using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra.Double;

using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace EvneNo
{
	public abstract class ViewControl : UserControl
	{
		#region constants

		protected const int MARGIN = 5;
		protected const int STROKE = 3;

		#endregion


		#region fields
		
		//fields for sleek redrawing
		protected Bitmap m_memoryBitmap;
		protected Bitmap m_controlBitmap;
		protected Graphics m_memoryGraphics;
		protected Graphics m_controlGraphics;


		//identificators
		protected ContentType m_viewContent;//may be used for recognition what view is embeded inside  if we have a list of views
		protected List<ChannelBuffer> m_viewList;//this list contains all channels with scales that are to ber drawn. there may be any channel in this list, for example we can add channels whith types either Double.Ampl or Double.Phase or m_viewign only one channel with different types




		protected List<OneDBuffer> m_confIntViewList;//this list contains all confintervals buffers
		protected List<OneDBuffer> m_otherViewsList; //this list contains all views displayed by this ViewControl. that do not belong to m_viewList or m_confIntViewList (e.g. pvalues, models, profiles - anything)
		protected ChannelBuffer m_recView;//this stores recreated channel

	
		protected bool m_autosize;
		protected float m_amp;//amplification for drawning (displayed value = value * m_amp)
		
		
		#region Options
		
		protected bool m_drawTopOx;
		protected bool m_drawBottomOx;
		protected bool m_drawGrid;
		protected bool m_drawCircles;
		protected bool m_drawSelectionLines;//for selection note
		/// <summary>
		/// XIndex also depends on this flag, so changing it re-inits the buffers before redrawing.
		/// </summary>
		protected bool m_noInterpolation;//default is false, i.e. when displaying BlockViewer (e.g. stft) y axis of every block is secured by its local size. NoInterpolation mode forces local blocks view be 4px elongated from current block. Also in such mode Xindex=round(plotIndex*range/plotWidth)+FragmentLeft instead of XIndex=plotIndex*range/plotWidth+FragmentLeft as it is in interpolating mode
		protected bool m_drawControlLines;
		// focus lines 
		protected Pen m_controlPen;//for drawning cursor lines 
		#endregion
		//scale
		protected ScalingTypes m_scalingType;
		protected float m_customMax;
		protected float m_customMin;
		protected float m_channelMax;
		protected float m_channelMin;//remember max and min scale (all channels combined) while updating View - so no need to call all channels for max and min every time
		protected double m_max;//current mxa and mxn - may be channel or frgament scale
		protected double m_min;//current max and min - may be channel or frgament scale
		
		protected bool m_initialized;
		private ToolTip m_tt;//for temporary erasing
		private PopupForm m_popup;//for somehow erasing
		private bool m_suspend;

		// selection
		protected bool m_inSelection;
		protected int m_s1;
		protected int m_s2;

		#endregion


		#region Rescaling event

		public event EventHandler Rescaled;
		protected virtual void OnRescaled()
		{
			if (Rescaled != null) Rescaled(this, new EventArgs());
		}

		#endregion


		#region Dependent properties

		//parent viewcontrol defines its own fragment limits; can override its parent range using already existing properties



		public int FragmentLength
		{
			// Inclusive length. For example, 10..19 gives 10.
			get { return FragmentRight - FragmentLeft + 1; }
		}
		public bool DrawCircles
		{
			get
			{
				return m_drawCircles;
			}
			set
			{
				if (m_drawCircles == value) return;
				m_drawCircles = value;
				Redraw();
			}
		}
		public bool DrawGrid
		{
			get
			{
				return m_drawGrid;
			}
			set
			{
				if (m_drawGrid == value) return;
				m_drawGrid = value;
				Redraw();
			}
		}
		public bool DrawTopOx
		{
			get
			{
				return m_drawTopOx;
			}
			set
			{
				if (m_drawTopOx == value) return;
				m_drawTopOx = value;
				Redraw();
			}
		}
		public bool DrawBottomOx
		{
			get
			{
				return m_drawBottomOx;
			}
			set
			{
				if (m_drawBottomOx == value) return;
				m_drawBottomOx = value;
				Redraw();
			}

		}

		public virtual NeatScale OYScale
		{
			get
			{
				NeatScale res = new NeatScale();
				// A flat range is widened by one on each side before building the scale. This
				// writes back into m_min/m_max, so reading this property changes the current
				// scale.
				if (m_min == m_max)
				{
					m_min--;
					m_max++;
				}
				res.Create(m_min, m_max, true);
				return res;
			}
		}

		public virtual NeatScale RightOYScale
		{
			get
			{
				return null;
			}
		}

		public virtual string RightOYText
		{
			get
			{
				return "";
			}
		}

		public ContentType CurrentContentType
		{
			get
			{
				return m_viewContent;
			}
		}
		#endregion


		#region constructor

		
		
			//constructor - every type of viewform - per AnalysisType - should call this constructor 
		public ViewControl(ContentType content,ViewSettings viewSettings)
		{
			m_viewContent = content;
			m_autosize=false;
			m_amp = 1.0f;

			// A semi-transparent red pen, so cursor and selection lines do not hide the curves.
			m_controlPen = new Pen(Color.FromArgb(125, Color.Red),1);
			//init arrays of c hannel views
			m_viewList= new List<ChannelBuffer>();
			m_confIntViewList = new List<OneDBuffer>();
			m_otherViewsList = new List<OneDBuffer>();
			
			//project options interraction

			m_drawCircles = viewSettings.Samples;
			m_noInterpolation = !viewSettings.Interpolation;
			m_drawGrid = viewSettings.Grid;
			m_scalingType = viewSettings.ScalingType;//default scaling

			//subscribe on MainSettings changes to redraw the viewcontrol
			MainSettings.Current.SettingsChanged+=new EventHandler(MainSettings_SettingsChanged);


			m_drawBottomOx = true;
			m_drawTopOx = false;

			m_tt = new ToolTip();
			m_popup = new PopupForm();
			m_popup.MouseMove += new MouseEventHandler(m_popup_MouseMove);
			//set default properties
			InitializeComponent();
			this.BackColor = MainSettings.Current.BackColor;
			// The minimum width keeps at least 200 px of plot beyond the fixed info columns.
			int minWidth=this.Width- PlotRectangle.Width+200;

			this.MinimumSize = new Size(minWidth, this.MinimumSize.Height);


			//double subscribe on scale changing (to perform a redrawing as this class is not modal - multiple views may be created
			ChannelList.Current.RangeChanged += new ChannelList.RangeChangedEventHandler(List_RangeChanged);


		}

		~ViewControl()
		{
			if (m_memoryGraphics != null)
				m_memoryGraphics.Dispose();
			if (m_memoryBitmap != null)
				m_memoryBitmap.Dispose();
			m_controlPen.Dispose();
			
		}

		private void MainSettings_SettingsChanged(object sender, EventArgs e)
		{
			Redraw();
		}





	

		
		
		protected virtual void List_RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
		{
			InitDataBuffers();
			Recalculate();
			
			// In global fragment scaling this view does not redraw itself here; it raises Rescaled
			// and leaves the redraw to subscribers.
			if (m_scalingType != ScalingTypes.GlobalFragmentScale)
			{
				Redraw();
			}
			else // m_scalingType == ScalingTypes.GlobalFragmentScale
				OnRescaled();
		}

		#endregion


		#region channel view management

		public virtual Channel ReconstructedChannel
		{
			get
			{
				if (m_recView != null) 
					return m_recView.m_channel;
				return null;
			}
		}
		public virtual bool NoInterpolation
		{
			get
			{
				return m_noInterpolation;
			}
			set
			{
				if (m_noInterpolation == value) return;
				m_noInterpolation = value;
				// Buffer sizes depend on the mode, so they are rebuilt before they are refilled.
				InitDataBuffers();
				UpdateBuffers();
				Redraw();
			}
		}

		protected int ChannelLeft
		{
			get
			{
				return ChannelList.Current.Left;
			}
		}
		protected int ChannelRight
		{
			get
			{
				return ChannelList.Current.Right;
			}
		}
		
	


		protected virtual ChannelBuffer NewChannelView(Channel c, OneDBuffer.Types type)
		{
			return new ChannelBuffer(c, type);
		}


		/// <summary>
		/// converts from index in plot rectangle to index in initial index range
		/// </summary>
		/// <param name="plotIndex"></param>
		/// <returns></returns>
		protected virtual float XIndex(int plotIndex)
		{
			// Maps a column of the plot to a signal index. For example, with a plot width of 296
			// and a fragment of 0..592, delta is 2, so column 10 gives index 20. With
			// NoInterpolation the result is rounded to a whole sample, so the float return value
			// always holds an integer. A zero plot width divides by zero here.
			float delta = (float)(FragmentRight - FragmentLeft) / (float)PlotRectangle.Width;
			if (NoInterpolation)
				return (int)Math.Round(plotIndex * delta) + FragmentLeft;
			else
				return plotIndex * delta + FragmentLeft;
		}
		protected virtual void UpdateBuffers()
		{
			foreach (ChannelBuffer cv in m_viewList)
				UpdateChannelView(cv);
			GetChannelScale();
			UpdateScale();
		}

		protected virtual void InitDataBuffers()
		{
			int indexLength = FragmentLength;
			int xLength = PlotRectangle.Width;
			if (NoInterpolation)//we will try to find best upsampling for every plotIndex in left..right range. such upsampling should be not more then plotwidth, otherway regular point should be downsampled to plotwidth window
			{
				// In NoInterpolation mode a buffer never has more points than samples in the
				// fragment. For example, 50 samples on a 296 px plot give 50 points, not 296.
				if (xLength >= indexLength)
					xLength = indexLength;
			}

			foreach (ChannelBuffer chv in m_viewList)
			{
				if (chv.m_type == OneDBuffer.Types.Main)
					chv.Init(xLength, indexLength);
			}



			//reconstructed channel
			Channel rec = ReconstructedChannel;
			if (rec != null)
			{
				if (m_recView == null)
				{
					m_recView = NewChannelView(rec, OneDBuffer.Types.WaveletReconstruction);
				}
				m_recView.Init(xLength, indexLength);

				// Init can run many times, so the reconstruction view is added to the list only
				// once.
				if (!m_viewList.Contains(m_recView))
					m_viewList.Add(m_recView);
			}


		}

		protected virtual void OnResize()
		{
			// An empty fragment span would make the column/index factors divide by zero, so
			// buffers are left as they are.
			if (this.FragmentLeft == FragmentRight) return;
			InitDataBuffers();

			UpdateBuffers();
		}
		#endregion

		#region helping methods

		protected virtual int ChannelToView(int channelI)
		{
			// Sample index to plot column. For example, with a width of 296 and a fragment of
			// 100..392, index 246 maps to column 148.
			double k = (double)PlotRectangle.Width / (FragmentRight - FragmentLeft);
			return (int)((channelI - FragmentLeft) * k);
		}
		
		protected float VtoY(float v, Rectangle r, float scaleMax, float scaleMin)
		{
			// Value-to-pixel mapping with the y axis inverted. scaleMin lands on r.Bottom and
			// scaleMax on r.Bottom - r.Height. For example, with r.Bottom 300, height 200 and
			// scale -1..1, the value 0 maps to 200. Results are clamped to 0..r.Bottom, so values
			// outside the range stick to the client edge or the plot bottom. scaleMax == scaleMin
			// gives an infinite factor.
			float k = r.Height/(scaleMax - scaleMin);
			float yy = r.Bottom - (v - scaleMin) * k;
			if (yy < 0) yy = 0;
			if (yy > r.Bottom) yy = r.Bottom;
			return yy;
		}
		protected float StoX(int s, Rectangle r)
		{
			float k = (float)r.Width / (float)(FragmentRight - FragmentLeft);
			return r.Left + s * k;
		}
		/// <summary>
		/// xcoordinate to signal index
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		protected int XtoS(float x, Rectangle r)
		{
			float k = (float)(FragmentRight - FragmentLeft) / (float)r.Width;
			// Inverse of StoX for a rectangle. The result is rounded to the nearest sample offset
			// from FragmentLeft, not an absolute index.
			return (int)Math.Round((x - r.Left) * k);
		}

		protected float Value(int i, OneDBuffer view)
		{
			Rectangle r = PlotRectangle;
			// Columns outside the plot yield NaN. DrawControlLines then passes that NaN to VtoY,
			// which does not clamp NaN.
			if (i < 0 || i >= r.Width)
				return float.NaN;

			if (view.m_v != null)
			{
				// In NoInterpolation mode the buffer can be shorter than the plot width, so the
				// column is first turned back into a sample offset.
				if (NoInterpolation && view.Length != r.Width)
					return view.m_v[XtoS(i + r.Left, r)];
				return view.m_v[i];
			}
			// Buffers without m_v hold per-column max/min pairs, and the readout uses their
			// midpoint.
			return (view.m_vmax[i] + view.m_vmin[i]) / 2.0f;
		}

		protected virtual int MinimalSelectableRange
		{
			get { return MainSettings.MinimalSelectableRange; }
		}
		public void SuspendRedraw()
		{
			m_suspend = true;
		}

		public void ResumeRedraw()
		{
			m_suspend = false;
			Redraw();
		}
		#endregion

		#region Paint plot

		
		
		#region appearance
		protected virtual int LeftInfoWidth
		{
			get
			{
				return 66;
			}
		}
		protected virtual int BottomInfoHeight
		{
			get
			{
				if (!m_drawBottomOx) return 0;
				return 26;
			}
		}
		protected virtual int RightInfoWidth
		{
			get
			{
				return 25;
			}
		}
		protected virtual int TopInfoHeight
		{
			get
			{
				if (!m_drawTopOx) return 0;
				return 26;
			}
		}
		 

		protected virtual Rectangle PlotRectangleEx
		{
			get 
			{
				return new Rectangle(MARGIN, MARGIN, this.ClientSize.Width - MARGIN * 2, this.ClientSize.Height - MARGIN * 2);
			}
		}

		public virtual Rectangle PlotRectangle
		{
			get
			{
				Rectangle res = PlotRectangleEx;
				//Trim down to lower 4-divisible multiplier
				int newWidth = res.Width - LeftInfoWidth - RightInfoWidth;
				// The width is trimmed down to a multiple of 4 by shifting right and then left.
				// For example, a client width of 400 gives 390 after margins, 299 after the info
				// columns, and 296 after trimming. Buffers are sized from this width, so every
				// width-based mapping depends on this rounding.
				newWidth = newWidth >> 2;
				newWidth <<= 2;


				// The plot is inset 5 px below the top axis band, and its height is reduced by 10
				// in total, which leaves a 5 px gap above the bottom axis band as well.
				return new Rectangle(res.Left + LeftInfoWidth, res.Top + TopInfoHeight + 5, newWidth, res.Height - TopInfoHeight- BottomInfoHeight - 10);
			}
		}

		protected Rectangle LegendRectangle
		{
			get
			{
				Rectangle r = PlotRectangleEx;
				
				return new Rectangle(PlotRectangle.Right + 5, r.Top, RightInfoWidth - 10, r.Height);
			}
		}
		#endregion
		
		#region bitmap operations
		private void InitBuffer()
		{
			if (m_memoryBitmap != null)
				m_memoryBitmap.Dispose();
			if (m_memoryGraphics != null)
				m_memoryGraphics.Dispose();

			m_memoryBitmap = new Bitmap(this.Width, this.Height);
			m_memoryGraphics = Graphics.FromImage(m_memoryBitmap);
		}
		#endregion
		#region drawning methods
		protected void DrawCirclePlot(OneDBuffer view, Pen pen, float scaleMax, float scaleMin)
		{
			//checking of validity - we draw only regular channels
			if (view.m_v == null)
				return;
			//size checking. some times fragment length(idx.length) is greater than plot width so circle count will be greater than 
			//plot width (which intersects with margin). Such circles are not drawn
			if (FragmentLength > view.m_v.Length)
				return;
			
			

			Rectangle plotRect = PlotRectangle;
			
			if (NoInterpolation)
			{
				for (int i = 0; i < view.Length; i++)
				{
					if (view.m_maskView == null)
					{
						float x = StoX(i, plotRect);
						float y = VtoY(view.m_v[i], plotRect, scaleMax, scaleMin);
						m_memoryGraphics.DrawEllipse(pen, x - 2, y - 2, 4, 4);
					}
					else
					{
						if (view.m_maskView.m_v[i]==0)
						{
							float x = StoX(i, plotRect);
							float y = VtoY(view.m_v[i], plotRect, scaleMax, scaleMin);
							m_memoryGraphics.DrawEllipse(pen, x - 2, y - 2, 4, 4);
						}
					}
				}
				return;
			}
			

			float x1;
			int plotIndex = 0;
			for (int i = 0; i < (FragmentRight - FragmentLeft); i++)
			{
				x1 = StoX(i, plotRect);
				// In interpolating mode each sample finds its buffer column from its x position.
				// The final sample is drawn separately below at plotRect.Right.
				plotIndex = (int)x1 - plotRect.Left;
				if (view.m_maskView == null)
				{
					float y1;
					y1 = VtoY(view.m_v[plotIndex], plotRect, scaleMax, scaleMin);
					m_memoryGraphics.DrawEllipse(pen, x1 - 2, y1 - 2, 4, 4);
				}
				else
				{
					//masked points are not drawn
					if (view.m_maskView.m_v[plotIndex] == 0)
					{
						float y1 = VtoY(view.m_v[plotIndex], plotRect, scaleMax, scaleMin);
						m_memoryGraphics.DrawEllipse(pen, x1 - 2, y1 - 2, 4, 4);
					}
				}
			}
			// The last circle is skipped when the last point is masked.
			if (view.m_maskView != null && view.m_maskView.m_v[view.Length-1] != 0)
				return;

			float yLast = VtoY(view.m_v[view.Length-1], plotRect, scaleMax, scaleMin);
			x1 = plotRect.Right;
			m_memoryGraphics.DrawEllipse(pen, x1 - 2, yLast - 2, 4, 4);

		}

		protected virtual void DrawPolylinePlot (OneDBuffer v, float dx, Pen p, float scaleMax, float scaleMin)
		{
			Rectangle plotRect = PlotRectangle; 
			float x1, y1, x2, y2;
			int i;

			//smoth plot with no virtual circles of virtual breaks. not a typical one for waveletchannels
			if (v.m_maskView == null)
			{
				x1 = plotRect.Left;
				y1 = VtoY(v.m_v[0], plotRect, scaleMax, scaleMin);
				for (i = 0; i < v.Length - 1; i++)
				{
					y2 = VtoY(v.m_v[i + 1], plotRect, scaleMax, scaleMin);
					x2 = plotRect.Left + (i + 1) * dx;
					if (!float.IsNaN(y1) && !float.IsNaN(y2))
						m_memoryGraphics.DrawLine(p, x1, y1, x2, y2);
					y1 = y2;
					x1 = x2;
				}
				return;
			}
			//smoth plot cut by masked values - there are some virtual breaks, no circles. typical for wavelet channels
			bool masked = true;
			if (v.m_maskView.m_v[0] == 0)
			{
				y1 = VtoY(v.m_v[0], plotRect, scaleMax, scaleMin);
				x1 = plotRect.Left;
				masked = false;
			}
			else
			{
				y1 = x1 = 0;
				masked = true;
			}
			// A segment is drawn only between two consecutive unmasked points, so each masked run
			// leaves a gap.
			for (i = 1; i < v.Length; i++)
			{
				if (v.m_maskView.m_v[i] == 0)
				{
					y2 = VtoY(v.m_v[i], plotRect, scaleMax, scaleMin);
					x2 = plotRect.Left + i * dx;
					if (!masked && !float.IsNaN(y1) && !float.IsNaN(y2))
						m_memoryGraphics.DrawLine(p, x1, y1, x2, y2);
					y1 = y2;
					x1 = x2;
					masked = false;
				}
				else
					masked = true;

				
			}

		}

		protected virtual void DrawMaxMinPlot(OneDBuffer v, Pen p, float scaleMax, float scaleMin)
		{
			Rectangle plotRect = PlotRectangle;

			float lastMaxY, lastMinY;
			int i;
			float ym2, yM2;
			int x3;
			if (v.m_maskView == null)
			{
				lastMaxY = VtoY(v.m_vmax[0], plotRect, scaleMax, scaleMin);
				lastMinY = VtoY(v.m_vmin[0], plotRect, scaleMax, scaleMin);

				for (i = 0; i < v.m_vmax.Length; i++)
				{
					yM2 = VtoY(v.m_vmax[i], plotRect, scaleMax, scaleMin);
					ym2 = VtoY(v.m_vmin[i], plotRect, scaleMax, scaleMin);
					x3 = i + plotRect.Left;

					// Joins this column to the previous one from whichever extreme the previous
					// column was exceeded, so stepped spans appear connected.
					if (ym2 > lastMaxY)
						m_memoryGraphics.DrawLine(p, x3 - 1, lastMaxY, x3, ym2);
					else if (yM2 < lastMinY)
						m_memoryGraphics.DrawLine(p, x3 - 1, lastMinY, x3, yM2);


					// A span shorter than one pixel is drawn as a single pixel because a
					// zero-length line may not render.
					if (Math.Abs(yM2 - ym2) < 1)
						m_memoryBitmap.SetPixel(x3, (int)yM2, p.Color);
					else m_memoryGraphics.DrawLine(p, i + plotRect.Left, yM2, i + plotRect.Left, ym2);
					lastMaxY = yM2;
					lastMinY = ym2;
				}
				return;
			}
			
			float prevMaxY = 0, prevMinY = 0;
			bool masked = true;

			for (i = 0; i < v.m_vmax.Length; i++)
			{
				// For max/min buffers the mask is read from m_maskView.m_vmin. After a masked gap,
				// the first visible column starts a new run and is not joined back.
				if (v.m_maskView.m_vmin[i] != 0)
				{
					masked = true;
					continue;
				}
				yM2 = VtoY(v.m_vmax[i], plotRect, scaleMax, scaleMin);
				ym2 = VtoY(v.m_vmin[i], plotRect, scaleMax, scaleMin);
				x3 = i + plotRect.Left;

				if (masked)
				{
					prevMinY = ym2;
					prevMaxY = yM2;
					masked = false;
				}

				if (ym2 > prevMaxY)
					m_memoryGraphics.DrawLine(p, x3 - 1, prevMaxY, x3, ym2);
				else if (yM2 < prevMinY)
					m_memoryGraphics.DrawLine(p, x3 - 1, prevMinY, x3, yM2);


				if (Math.Abs(yM2 - ym2) < 1)
					m_memoryBitmap.SetPixel(x3, (int)yM2, p.Color);
				else m_memoryGraphics.DrawLine(p, i + plotRect.Left, yM2, i + plotRect.Left, ym2);
				prevMaxY = yM2;
				prevMinY = ym2;
			}
		}


		
		protected virtual void DrawAnything()
		{
		}

		private void DrawView(OneDBuffer view)
		{
		}
		public virtual void Redraw()
		{

			// Redraw does nothing until a subclass sets m_initialized and a back buffer exists, or
			// while it is suspended with SuspendRedraw.
			if (!m_initialized) return;

			if (m_memoryGraphics == null) return;

			if (m_suspend)
				return;

			// The frame is composed off screen and then copied straight to the screen. Paint later
			// repeats that copy from m_memoryBitmap.
			Graphics g=this.CreateGraphics();
			Rectangle plotRect = PlotRectangle;
			MainSettings ds = MainSettings.Current;


			m_memoryGraphics.FillRectangle(ds.Back, this.ClientRectangle);
			NeatScale xScale = OXScale;
			NeatScale yScale = OYScale;
			
			if (m_drawGrid)
				Axis.DrawGrid(m_memoryGraphics, plotRect, xScale, yScale, ds.Aux1, ds.Aux2, false);
			

			//draw all channel views

			int penIndex = 0;
			bool drawRight = false;//to avoid unnecessary drawning of scales on right OxY
			Color rightColor = ds.AxisColor;
			List<OneDBuffer> list = new List<OneDBuffer>();
			foreach (ChannelBuffer chOneD in m_viewList)
			{
				list.Add(chOneD);
			}
			//for displaying top and bottom channels
			Rectangle indexRect = PlotRectangleEx;

			list.AddRange(m_confIntViewList);
			foreach (OneDBuffer view in list)
			{
				if (view == null)
					continue;

				Pen p;
				if (view.m_type == OneDBuffer.Types.WaveletReconstruction)
					p = ds.GetGraph(1);
				else if (view.m_type == OneDBuffer.Types.Main)
					p = ds.GetGraph(penIndex++);
				else p = view.pen;
				// GetGraph(1) is reserved for the reconstruction, so regular channels skip from
				// pen 0 straight to pen 2.
				if (penIndex == 1)//1 is top and bottom channel color
					penIndex += 1;
				float curY, curYMin;
				if (view.m_axisGroup == OneDBuffer.AxisGroup.Left)
				{
					curYMin = (float)yScale.Min;
					curY = (float)yScale.Max;
				}
				else
				{
					// RightOYScale is null in this base class, so a right-group buffer needs a
					// subclass that supplies a scale.
					curYMin = (float)RightOYScale.Min;
					curY = (float)RightOYScale.Max;
				}
				if (view.m_v != null)
				{

					float k;
					if (NoInterpolation)
						k = (float)(plotRect.Width) / (view.m_v.Length-1);
					else
						k = 1.0f;

					DrawPolylinePlot(view, k, p, curY, curYMin);
					if (view.m_type == OneDBuffer.Types.Main && m_drawCircles)
						DrawCirclePlot(view, p, curY, curYMin);
				}
				else if (view.m_vmax != null)
				{
					DrawMaxMinPlot(view, p, curY, curYMin);
				}

				//save change made cause of Bitmap param...
				view.pen = p;

				if (view.m_axisGroup == OneDBuffer.AxisGroup.Right)
				{
					drawRight = true;
					rightColor = view.pen.Color;
				}
			}

			foreach (OneDBuffer view in m_otherViewsList)
			{
				float curY, curYMin;
				if (view.m_axisGroup == OneDBuffer.AxisGroup.Left)
				{
					// Extra curves use a range that covers both the current scale and the outer
					// scale labels, so they can sit on a different span than the channels.
					curYMin = (float)Math.Min(m_min, yScale.labels[0]);
					curY = (float)Math.Max(m_max, yScale.labels[yScale.labels.Count-1]);
				}
				else
				{
					curYMin = (float)Math.Min(m_min, RightOYScale.labels[0]);
					curY = (float)Math.Max(m_max, RightOYScale.labels[RightOYScale.labels.Count-1]);
				}

				if (view.m_v != null)
				{
					
					float k;
					if (NoInterpolation)
						k = (float)(plotRect.Width) / (view.m_v.Length-1);
					else
						k = 1.0f;
					DrawPolylinePlot(view, k, view.pen, curY, curYMin);
					if (view.m_type == OneDBuffer.Types.Main && m_drawCircles)
						DrawCirclePlot(view, view.pen, curY, curYMin);
				}
				else
				{
					DrawMaxMinPlot(view, view.pen, curY, curYMin);
				}

				if (view.m_axisGroup == OneDBuffer.AxisGroup.Right)
				{
					drawRight = true;
					rightColor = view.pen.Color;
				}
			}



			
			
			//draw axises

			
			Axis.DrawOY(m_memoryGraphics, plotRect.Top, plotRect.Bottom, plotRect.Left, yScale, STROKE, this.Font, ds.AxisColor, OYText);

			//draw right oy if it is neccessary
			if (drawRight)
				Axis.DrawOY(m_memoryGraphics, plotRect.Top, plotRect.Bottom, plotRect.Right, RightOYScale, -STROKE, this.Font, rightColor, RightOYText);




			
			if (m_drawBottomOx)
				Axis.DrawOX(xScale, OXText, m_memoryGraphics, plotRect.Left, plotRect.Right, plotRect.Bottom, indexRect.Bottom, STROKE, this.Font, ds.AxisColor);


			if (m_drawTopOx)
				Axis.DrawOX(xScale, OXText, m_memoryGraphics, plotRect.Left, plotRect.Right, indexRect.Top, plotRect.Top, -STROKE, this.Font, ds.AxisColor);


			#region powerfull draw-some another things command
			//activativating this function is powerfull thing. 
			// it allows to draw any sample of things you want without modifying the source (you should only inherit the class)
			//all you can edit is valid inside the method, you should not lay on the behaviour of another parameters
			DrawAnything();
			#endregion




			g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
			g.Dispose();

		}

		protected void DrawControlLines(int x, Rectangle rect, Graphics g)
		{
			List<int> drawnHeights = new List<int>();

			foreach (OneDBuffer chView in m_viewList)
			{
				if (chView.m_type == OneDBuffer.Types.Other)
					continue;
				NeatScale nsLeft = OYScale;
				NeatScale nsRight = RightOYScale;
				float max;
				float min;
				if (chView.m_axisGroup == OneDBuffer.AxisGroup.Left)
				{
					max = (float)nsLeft.Max;
					min = (float)nsLeft.Min;
				}
				else
				{
					max = (float)nsRight.Max;
					min = (float)nsRight.Min;
				}

				int height= (int)VtoY(Value(x - rect.Left, chView), rect, max, min);
				if (!drawnHeights.Contains(height))
					drawnHeights.Add(height);
			}

			foreach (int s in drawnHeights)
			{
				g.DrawLine(m_controlPen, rect.Left, s, rect.Right, s);
			}
		}



		#endregion

		#endregion

		private void View_Paint(object sender, PaintEventArgs e)//Draw to the graphics
		{
			// The whole back buffer is copied and clipped to the invalid area. As in Redraw, nothing
			// is drawn before the first resize has made the buffer.
			if (m_memoryBitmap == null)
				return;
			e.Graphics.SetClip(e.ClipRectangle);
			e.Graphics.DrawImageUnscaled(m_memoryBitmap,0,0);
		}
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
				if (m_memoryGraphics!=null)
					m_memoryGraphics.Dispose();
				if (m_memoryBitmap != null)
					m_memoryBitmap.Dispose();
				m_memoryGraphics = null;
				m_memoryBitmap = null;
				// The settings and the channel list outlive the view, so it leaves their events.
				MainSettings.Current.SettingsChanged -= new EventHandler(MainSettings_SettingsChanged);
				ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(List_RangeChanged);
			}
			base.Dispose(disposing);
		}

		private void View_Resize(object sender, EventArgs e)
		{
			//minimazing bugfix version
			if (this.Parent!=null)//this is ViewForm 
				if (this.Parent.GetType()==typeof(ViewForm))
				{
					if (((Form)this.Parent).WindowState == FormWindowState.Minimized)
						return;
				}
				else if (!this.Parent.Visible)
					return; //this is panel of spsolver

	


			// The back buffer is recreated before the initialized check, so it always matches the
			// current size once Redraw is allowed.
			InitBuffer();
			if (!m_initialized) return;
			OnResize();
			Redraw();

			Rectangle indexRect = PlotRectangleEx;

			Graphics g = this.CreateGraphics();
			// Only the area outside PlotRectangleEx is painted with the background, covering the
			// margins that are left over after resizing.
			g.SetClip(indexRect, System.Drawing.Drawing2D.CombineMode.Exclude);
			Brush b = new SolidBrush(MainSettings.Current.BackColor);
			g.FillRectangle(b, this.ClientRectangle);
			b.Dispose();



			g.Dispose();
		}


		#region scaling event

		public ScalingTypes ScalingType//public adapter for global (ctlr+click) scale property
		{
			get
			{
				return m_scalingType;
			}
			set
			{
				if (m_scalingType == value)
					return;
				m_scalingType = value;
				switch (value)
				{
					case ScalingTypes.ChannelScale:
						m_max = m_channelMax;
						m_min = m_channelMin;
						break;
					case ScalingTypes.FragmentScale:
					case ScalingTypes.GlobalFragmentScale:
						m_max = FragmentSignalMax;
						m_min = FragmentSignalMin;
						break;
					case ScalingTypes.CustomScale:
						m_max = CustomMax;
						m_min = CustomMin;
						break;
					// Unhandled scaling types keep the old limits and are not redrawn.
					default:
						return;
				}
				
				Redraw();
			}
		}

		protected virtual void UpdateScale()
		{
			if (m_scalingType==ScalingTypes.ChannelScale)
			{
				m_max = m_channelMax;
				m_min= m_channelMin;
				return;
			}

			if (m_scalingType == ScalingTypes.FragmentScale || m_scalingType == ScalingTypes.GlobalFragmentScale)
			{
				float chmax = FragmentSignalMax;
				float chmin = FragmentSignalMin;
				// When no left-axis channel exists, the max stays at float.MinValue and the min at
				// float.MaxValue, so max < min and the scale falls back to -1..1.
				if (chmax > chmin)
				{
					m_max = chmax;
					m_min = chmin;
				
				}
				else if (chmax == chmin)
				{//max==min==0  - only for wavelet
					m_max = chmax + 1;
					m_min = chmax - 1;
				}
				else if (chmax < chmin)
				{
					m_max = 1;
					m_min = -1;
				}


			}
		
		}
		
		public virtual float FragmentSignalMax
		{
			get
			{
				// Right-axis channels are excluded. An empty list returns float.MinValue.
				float fragmSigMax = float.MinValue;
				foreach (ChannelBuffer cv in m_viewList)
				{
					if (cv.m_axisGroup != OneDBuffer.AxisGroup.Right)
					{
						float max = cv.Max;
						if (max > fragmSigMax)
							fragmSigMax = max;
					}
				}

				return fragmSigMax;
			}
		}
		public virtual float FragmentSignalMin
		{
			get
			{
				float fragmSigMin = float.MaxValue;
				foreach (ChannelBuffer cv in m_viewList)
				{
					if (cv.m_axisGroup != OneDBuffer.AxisGroup.Right)
					{
						float min = cv.Min;
						if (min < fragmSigMin)
							fragmSigMin = min;
					}
				}

				return fragmSigMin;
			}
		}

		/// <summary>
		/// Has an effect only when m_autosize is set. It takes the fragment extremes of the
		/// left-axis channels.
		/// </summary>
		protected void Autosize()
		{
			// Left unchanged when autosize is off.
			if (m_autosize == false)
				return;
			m_max = FragmentSignalMax;
			m_min = FragmentSignalMin;
		}
		
		public virtual float CustomMax
		{
			get
			{
				return m_customMax;
			}
		}

			 

		public virtual float CustomMin
		{
			get
			{
				return m_customMin;
			}
		}
		public virtual void SetCustomScaleRange(float max, float min)
		{
			m_customMax = max;
			m_customMin = min;
			// The custom range is always stored, but it takes effect only while CustomScale is
			// active.
			if (m_scalingType == ScalingTypes.CustomScale)
			{
				m_max = max;
				m_min = min;
				Redraw();
			}
		}
		
		public virtual float CurrentMax
		{
			get
			{
				return (float)m_max;
			}
		}
		public virtual float CurrentMin
		{
			get
			{
				return (float)m_min;
			}
		}//these properties fit for other derivered classes
		
		public virtual float ChannelMax
		{
			get
			{
				return m_channelMax;
			}
		}
		public virtual float ChannelMin
		{
			get
			{
				return m_channelMin;
			}
		}

		public float LeftScaleMax
		{
			get
			{
				return (float)m_max;
			}
		}

		public float LeftScaleMin
		{
			get
			{
				return (float)m_min;
			}
		}
		public void SetGlobalScaleRange(float max, float min)
		{
			m_max = max;
			m_min = min;

			// Stored limits are shown at once only in the global modes. Otherwise they appear at
			// the next redraw.
			if (ScalingType == ScalingTypes.GlobalChannelScale || ScalingType == ScalingTypes.GlobalFragmentScale)
				Redraw();


		}


		#endregion

		#region mouse events

		
		#region directly drawning - erasing of control lines
		private void CreateControlGraphics()
		{
			if (m_controlGraphics == null)
			{
				m_controlBitmap = new Bitmap(this.Width, this.Height);
				m_controlGraphics = Graphics.FromImage(m_controlBitmap);
			}
			FillControlGraphics();
		}
		private void FillControlGraphics()
		{
			m_controlGraphics.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
		}
		private void DrawControlGraphics()
		{
			using (Graphics g = this.CreateGraphics())
			{
				
				g.DrawImageUnscaled(m_controlBitmap, new Point(0,0));
			}
		}
		private void RemoveControlGraphics()
		{
			using (Graphics g = this.CreateGraphics())
			{
				g.DrawImageUnscaled(m_memoryBitmap, new Point(0, 0));
			}
		}
		private void DisposeControlGraphics()
		{
			if (m_controlGraphics != null)
			{
				m_controlGraphics.Dispose();
				m_controlBitmap.Dispose();
				m_controlGraphics = null;
				m_controlBitmap = null;
			}
		}
		#endregion

		protected virtual void DrawHighlightInLocation(Graphics g, Pen p, int x, Rectangle rect)
		{
			g.DrawLine(p, x, rect.Top, x, rect.Bottom - 1);
		}

		#region  Mouse operations  (directly draw crossing lines)
		protected override void OnMouseDown(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left) return;

			Rectangle plotRect= PlotRectangle;
			if (!plotRect.Contains(e.Location))
				return;
			
			m_inSelection = true;
			m_s1 = m_s2 = e.X;
			
			CreateControlGraphics();
			m_controlGraphics.DrawLine(m_controlPen, e.X, plotRect.Top, e.X, plotRect.Bottom - 1);


			DrawControlGraphics();
		}

		


		private void ViewControl_MouseLeave(object sender, EventArgs e)
		{
			// Moving onto the readout popup also raises MouseLeave, so the overlay is kept while
			// the cursor is over the popup.
			if (!m_popup.Bounds.Contains(Cursor.Position))
			{
				RemoveControlGraphics();
				DisposeControlGraphics();
				m_popup.Visible = false;
			}
		}



		protected override void OnMouseMove(MouseEventArgs e)
		{
			int x = e.X;
			int y = e.Y;

			Rectangle plotRect = this.PlotRectangle;

			if (plotRect.Contains(new Point(x, y)))
			{
				if (Control.ModifierKeys == Keys.Control)
				{
					string tip = GetToolTipInfo(x);

					m_popup.DrawText(tip);
					Point p = this.PointToScreen(new Point(x, y));
					m_popup.ShowOnTopWithoutActivation(p);


					// The overlay bitmap is created only when first needed, and it is released
					// when the cursor leaves or Ctrl is released.
					if (m_controlGraphics == null)
					{

						m_controlBitmap = new Bitmap(this.Width, this.Height);
						m_controlGraphics = Graphics.FromImage(m_controlBitmap);
						FillControlGraphics();
					}

					FillControlGraphics();
					DrawControlLines(x, plotRect, m_controlGraphics);
					// During a selection the readout is not pushed to the screen here; the
					// selection branch below repaints it together with both markers.
					if (!m_inSelection)
					{
						//rectangle of anything displayed = plotRect

						DrawHighlightInLocation(m_controlGraphics, m_controlPen, x, plotRect);


						DrawControlGraphics();
					}


				}
				else
				{
					m_popup.Hide();

					if (!m_inSelection && m_controlGraphics != null)
					{
						RemoveControlGraphics();
						DisposeControlGraphics();
					}

				}
			}
			else
			{
				m_popup.Hide();

				if (!m_inSelection && m_controlGraphics != null)
				{
					RemoveControlGraphics();
					DisposeControlGraphics();
				}
			}

			//breaks if we can't select more

			if (e.Button != MouseButtons.Left)//not pressed
				return;
			if (!m_inSelection)//no selection yet
				return;
			// While dragging outside the plot, the edge marker is set once and then left alone.
			if (plotRect.Left > x && m_s2 == plotRect.Left)//if we are currently selecting the area and cursor has left selection area, it is enough to stay near left field border
				return;
			if (plotRect.Right < x && m_s2 == plotRect.Right)
				return;

			int s;
			if (plotRect.Left > x)
				s = plotRect.Left;
			else if (plotRect.Right < x)
				s = plotRect.Right;
			else s = x;
			// A purely vertical drag changes nothing, so repainting is skipped.
			if (m_s2 == s)//if no horizontal movements, no reaction is needed
				return;

			using (Graphics g = this.CreateGraphics())
			{
				FillControlGraphics();
				m_controlGraphics.DrawLine(m_controlPen, m_s1, plotRect.Top, m_s1, plotRect.Bottom - 1);
				m_s2 = s;
				m_controlGraphics.DrawLine(m_controlPen, m_s2, plotRect.Top, m_s2, plotRect.Bottom - 1);
				DrawControlGraphics();
				g.Dispose();
			}

		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (e.Button != MouseButtons.Left)
				return;
			if (!m_inSelection)
				return;
			Rectangle plotRect = PlotRectangle;
			m_inSelection = false;

			int v1 = Math.Min(m_s1, m_s2) - plotRect.Left;
			int v2 = Math.Max(m_s1, m_s2) - plotRect.Left;
			// A release on the right border would be column Width, one past the last column, so it
			// is pulled back onto the plot.
			if (v2 == plotRect.Width) v2--;

			int l1 = (int)XIndex(v1);
			int l2 = (int)XIndex(v2);
			int range = MinimalSelectableRange;
			// Selections shorter than MinimalSelectableRange samples, counted inclusively, are
			// dropped without a callback.
			if ((l2 - l1 + 1) >= range)
				OnSelection(l1, l2);





			DisposeControlGraphics();



		}
		#endregion


		private void m_popup_MouseMove(object sender, MouseEventArgs e)
		{
			if (sender != m_popup) return;
			// Moves reported at the popup origin are ignored. Other popup moves are converted to
			// this control's coordinates and handled as local moves.
			if (e.Location.X == 0 && e.Location.Y == 0) return;
			Point p = this.PointToClient(m_popup.PointToScreen(e.Location));
			OnMouseMove(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta));
		}

		protected abstract string GetToolTipInfo(int x);

		#endregion





		#region event-bound routines

		protected abstract void UpdateChannelView(ChannelBuffer view);

		public abstract void SetFragmentRange(int left, int right);

		protected abstract void OnSelection(int newLeft, int newRight);
		

		
		protected abstract void Recalculate();//now is abstract

		/// <summary>
		/// implements destroying of all data structures. is also used in FFT view (in addition to the view closing) to destroy content
		/// added to clenup the garbage. should be highlithed as reimplementing assumed
		/// </summary>
		public abstract void CloseView();

		protected abstract void GetChannelScale();

		#endregion

		#region count properties

		public abstract int FragmentLeft { get; set; }

		public abstract int FragmentRight { get; set; }
		public abstract int DataLength { get; }

		public abstract string OXText { get; }

		public abstract string OYText { get; }
		
		public abstract NeatScale OXScale { get; }

		#endregion

		
		#region channel views add and remove

		public int MainViewCount
		{
			get
			{
				int n = 0;
				if (m_viewList != null)
					foreach (ChannelBuffer cv in m_viewList)
						if (cv.m_type == OneDBuffer.Types.Main)
							n++;

				return n;
			}
		}
		/// <summary>
		/// Counts Regular channels only. It returns null when i is out of range.
		/// </summary>
		public ChannelBuffer this[int i]
		{
			get
			{
				int n = 0;
				foreach (ChannelBuffer cv in m_viewList)
				{
					if (cv.m_type == OneDBuffer.Types.Main)
					{
						if (n == i)
							return cv;
						n += 1;
					}
				}
				return null;
			}
		}
		public virtual void AddChannelView(ChannelBuffer chView)
		{
			m_viewList.Add(chView);
			GetChannelScale();
			UpdateScale();
			Redraw();
		}

		

		public virtual void RemoveChannelView(ChannelBuffer c)
		{
			m_viewList.Remove(c);
			GetChannelScale();
			UpdateScale();
			if (c.m_type == OneDBuffer.Types.WaveletReconstruction)
				m_recView = null;
			// Nothing is redrawn once the last view is removed, so the old frame stays on screen.
			if (m_viewList.Count > 0)
				Redraw();
			
		}

		

		#endregion
		


		#region Designer stuff
		private System.ComponentModel.IContainer components = null;
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// View
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.MinimumSize = new System.Drawing.Size(100, 110);
			this.Name = "ViewControl";
			this.Size = new System.Drawing.Size(387, 323);
			this.MouseLeave += new System.EventHandler(this.ViewControl_MouseLeave);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.View_Paint);
			this.Resize += new System.EventHandler(this.View_Resize);
			this.ResumeLayout(false);

		}

		#endregion
	}
}
