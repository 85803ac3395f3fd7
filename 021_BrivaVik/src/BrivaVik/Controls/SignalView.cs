using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;

using SimpleControls;

namespace BrivaVik.Controls
{
	/// <summary>
	/// Custom control for displaying one or more signals
	/// </summary>
	public class SignalView : Control, ISimpleContainer
	{
		#region boring fields
		#region constructors
		/// <summary>
		/// Build a new SignalView.
		/// </summary>
		public SignalView()
		{
			SetStyle(ControlStyles.Selectable, true);
			
			this.MouseInteractable = false;
			
			channel = new List<SignalViewChannel>();
			dyChannel = new ReadonlyList<ISignalViewChannel>();

			autoScaleX = true;
			signal1RangeYMargin = 0.058;
			
			markerLock = new object();
			
			// controls, default style
			signalViewChannelSignalChangedHandler = new EventHandler(channel_SignalChanged);
			signalViewChannelRangeXChangedHandler = new EventHandler(channel_RangeXChanged);
			
			// labels, default style
			simpleControls = new List<SimpleControl>();
			titleLabel = new SimpleLabel(this);
			titleLabel.Name = "titleLabel";
			titleLabel.Font = new Font(this.Font.FontFamily, 12);
			titleLabel.TextAlign = ContentAlignment.MiddleCenter;
			titleLabel.AutoSize = true;
			titleLabel.VisibleChange += new EventHandler(titleLabel_VisibleChange);
			xLabel = new SimpleLabel(this);
			xLabel.Name = "xLabel";
			xLabel.Font = new Font(this.Font.FontFamily, 8);
			xLabel.TextAlign = ContentAlignment.MiddleCenter;
			xLabel.AutoSize = true;
			xLabel.VisibleChange += new EventHandler(xLabel_VisibleChange);
			yLabel = new SimpleLabel(this);
			yLabel.Name = "yLabel";
			yLabel.Font = new Font(this.Font.FontFamily, 8);
			yLabel.TextAlign = ContentAlignment.MiddleCenter;
			yLabel.AutoSize = true;
			yLabel.VisibleChange += new EventHandler(yLabel_VisibleChange);
			
			// axes, default style
			this.xAxis = new SignalViewAxis(this, new Axis(this));
			this.xAxis.axis.Name = "newXAxis";
			this.xAxis.Font = new Font(this.Font.FontFamily, 8);
			this.xAxis.TextAlign = ContentAlignment.TopCenter;
			this.xAxis.axis.Orientation = Axis.AxisOrientation.Horizontal;
			this.xAxis.axis.ValuesChanged += new EventHandler(xAxis_ControlValuesChanged);
			this.xAxis.axis.VisibleChange += this.xAxis_ControlVisibleChanged;
			
			yAxis = new List<SignalViewAxis>();
			
			grid = new Grid();
			grid.Color = Color.LightGray;
				
			marker = new List<Marker>();
			dyMarker = new MarkerCollection(this);
			
			ChannelCount = 1;
			
			// backgrounds and pens
			this.BackColor = System.Drawing.SystemColors.Window;
			penForeground = new Pen(this.ForeColor);
			brushForeground = new SolidBrush(this.ForeColor);
			penBackground = new Pen(this.BackColor);
			brushBackground = new SolidBrush(this.BackColor);
			brushChannelBackground = new SolidBrush(channelBackColor);
			
			rangeX = new RangeD();
			rangeX.Changed += new EventHandler(this.OnRangeXChanged);
			
			this.Padding = new Padding(5);
		}
		#endregion
		
		#region fields
		#region fields variables
		private readonly ReadonlyList<ISignalViewChannel> dyChannel;
		
		#region graphics stuff (basic)
		/// <summary>Style of the SignalView</summary>
		protected BorderStyle borderStyle = BorderStyle.FixedSingle;
		/// <summary>Background color of the channel channelRectangle.</summary>
		protected System.Drawing.Color channelBackColor = Color.White;
		/// <summary>Brush for the channel background.</summary>
		protected Brush brushChannelBackground;
		/// <summary>Pen for drawing the foreground elements.</summary>
		protected Pen penForeground;
		/// <summary>Brush for drawing the foreground elements.</summary>
		protected Brush brushForeground;
		/// <summary>Pen for drawing the background elements.</summary>
		protected Pen penBackground;
		/// <summary>Brush for drawing the background elements.</summary>
		protected Brush brushBackground;
		#endregion
		
		#region graphics stuff (assembled)
		/// <summary>Handler attached to the SignalChanged event of every channel.</summary>
		private readonly EventHandler signalViewChannelSignalChangedHandler;
		/// <summary>Handler attached to the RangeXChanged event of every channel.</summary>
		private readonly EventHandler signalViewChannelRangeXChangedHandler;
		
		/// <summary>Simple controls placed on the view.</summary>
		internal readonly List<SimpleControl> simpleControls;
		/// <summary>Label for the diagram.</summary>
		protected SimpleLabel titleLabel;
		/// <summary>Label for the x-axis.</summary>
		protected SimpleLabel xLabel;
		/// <summary>Label for the y-axis.</summary>
		protected SimpleLabel yLabel;
		/// <summary>Scale of the x-axis.</summary>
		protected SignalViewAxis xAxis;
		
		/// <summary>Area generally available for drawing.</summary>
		protected internal Rectangle channelRectangle;
		#endregion
		
		#region configuration stuff
		/// <summary>ChannelLayout of the control.</summary>
		protected ChannelLayouts channelLayout;
		
		/// <summary>X/Y coordinates displayed</summary>
		protected bool coordsVisible = false;
		
		/// <summary>Area available for drawing.</summary>
		protected Rectangle contentRectangle;
		#endregion
		
		#region data fields
		/// <summary>Channel of the SignalView.</summary>
		protected internal List<SignalViewChannel> channel;
		
		/// <summary>Y-axes of the SignalView.</summary>
		protected internal List<SignalViewAxis> yAxis;
		#endregion
		
		/// <summary>Handler when a signal range changes.</summary>
		protected EventHandler OnRangeYChangedHandler;
		#endregion
		
		#region fields with public properties to access them
		#region??
		/// <summary>Range of the x-axis.</summary>
		protected internal RangeD rangeX;
		
		/// <summary>Is the x-axis automatically scaled?</summary>
		protected internal bool autoScaleX;
		
		/// <summary>Range of the y axis for the currently active signal if automatically scaled.</summary>
		protected RangeD autoScaleYRange;
		#endregion
		
		/// <summary>Drawing method used for data displayed on the x-axis.
		/// <para>Value DrawingMethod.Cull does not work at the moment!</para></summary>
		protected DrawingMethods drawingMethod;
		
		#region margins
		/// <summary>Vertical space used for a signal.</summary>
		protected internal double signal1RangeYMargin;
		
		/// <summary>Index of currently active y-axis.</summary>
		protected int masterYAxis = 0;
		#endregion
		#endregion
		
		#region custom mouse stuff
		
		#region start/end points of mouse operations
		/// <summary>Mouse position where left/right button was first pressed.</summary>
		private Point mouseDown = new Point();
		/// <summary>Last mouse position.</summary>
		private Point mouseMove = new Point();
		/// <summary>Mouse position where left/right button was last released.</summary>
		private Point mouseUp = new Point();
		#endregion
		
		/// <summary>Offset added to decimated data when it is painted.</summary>
		private double dByte2Y;
		
		/// <summary>Scale applied to decimated data when it is painted.</summary>
		private double rangeByte2Y;
		
		/// <summary>Set to true when the left mouse button is pressed over channelRectangle.</summary>
		protected bool mouseDownInChannelRect = false;
		
		/// <summary>Set to true when the mouse button has been moved after pressing the button.</summary>
		protected bool inMouseOperation = false;
		
		/// <summary>Set to true when no mouse click event should be generated.</summary>
		protected bool cancelMouseClickEvent = false;
		
		/// <summary>Mouse mode to be used once the current mouse operation has finished.</summary>
		protected MouseModes nextMouseMode;
		
		/// <summary>Standard mode for mouse interaction over channelRectangle.</summary>
		protected MouseModes mouseMode;
		
		/// <summary>In which direction the control will zoom when an area is selected with the mouse.
		/// <para>No =&gt; no zoom; only the scrollbars are shown as an indicator for the selected area.</para>
		/// <para>Horizontal resp. Vertical =&gt; zoom on x-axis resp. y-axes.</para>
		/// <para>Both =&gt; like Horizontal, but also shifts the axes.</para></summary>
		protected ScrollBars mouseZooming = ScrollBars.None;
		#endregion
		
		#region grid fields
		/// <summary>Grid</summary>
		protected Grid grid;
		#endregion
		
		#region marker fields
		/// <summary>Location of markers on the control.</summary>
		protected internal List<Marker> marker;
		/// <summary>Synchronizes access to the list of markers.</summary>
		internal readonly object markerLock;
		/// <summary>Generic property to fetch markers and all types of derived classes without casting everytime.</summary>
		private readonly MarkerCollection dyMarker;
		#endregion
		#endregion
		
		#region misc
		internal Marker hoveredMarker;
		#endregion
		
		#region private mouseMode fields
		/// <summary>SignalViewAxis where the mouse button was pressed.</summary>
		internal SignalViewAxis hoveredAxis;
			
		/// <summary>
		/// In horizontal mode: bitmap of the screen state before a drag operation with the mouse starts.
		/// In user mode: oldScreenBitmap.
		/// </summary>
		private Bitmap bmpBeforeDrag = null;
		#endregion
		#region events
		/// <summary>
		/// Called when range of x-axis is changed.
		/// </summary>
		private EventHandler onRangeXChanged;
		
		/// <summary>
		/// Called when signal is changed.
		/// </summary>
		private EventHandler onSignalChanged;

		/// <summary>
		/// Called when range of mouse has zoomed.
		/// </summary>
		private EventHandler onMouseZoomed;
		
		/// <summary>
		/// Called when mouse cursor is moved.
		/// </summary>
		private EventHandler onCursorMoved;
		/// <summary>
		/// Called when the current mouse interaction mode should decide what to do.
		/// </summary>
		private EventHandler onMouseModeUserPaint;
		#endregion
		
		private const int zeroThreshold = 5;
		
		private bool mouseInteractable;
		private int? fixedWidthForAllYAxes = null;

		#endregion
		#region properties
		#region access to other fields
		/// <summary>Returns the SignalViewAxis control for the x-axis.</summary>
		/// <remarks>This is the axis which is configured with the XArea property.
		/// See ISignalViewControl for more details on axis handling.</remarks>
		public SignalViewAxis XAxis
		{
			get
			{
				return xAxis;
			}
		}
		
		/// <summary>Access the title label and configure it.</summary>
		public SimpleLabelConfig Title
		{
			get
			{
				return new SimpleLabelConfig(this.titleLabel);
			}
		}
		
		/// <summary>Access the x axis label and configure it.</summary>
		public SimpleLabelConfig LabelX
		{
			get
			{
				return new SimpleLabelConfig(this.xLabel);
			}
		}
		
		/// <summary>Access the y axis label and configure it.</summary>
		public SimpleLabelConfig LabelY
		{
			get
			{
				return new SimpleLabelConfig(this.yLabel);
			}
		}
		/// <summary>Access the hoveredAxis field.</summary>
		public SignalViewAxis ActiveAxis
		{
			get
			{
				return hoveredAxis;
			}
		}
		/// <summary>Access the hoveredMarker field.</summary>
		public Marker ActiveMarker
		{
			get
			{
				return hoveredMarker;
			}
		}
		
		/// <summary>Mouse position where left/right button was first pressed.</summary>
		public Point MouseDownPos
		{
			get
			{
				return mouseDown;
			}
			set
			{
				mouseDown = value;
			}
		}
		
		/// <summary>Mouse position where left/right button is currently residing.</summary>
		public Point MouseMovePos
		{
			get
			{
				return mouseMove;
			}
			private set
			{
				mouseMove = value;
			}
		}
		
		/// <summary>Mouse position where left/right button was last released.</summary>
		public Point MouseUpPos
		{
			get
			{
				return mouseUp;
			}
			set
			{
				mouseUp = value;
			}
		}
		/// <summary>Standard mode for mouse interaction over channelRectangle.</summary>
		public MouseModes MouseMode
		{
			get
			{
				return mouseMode;
			}
			set
			{
				// During a drag the new mode is only stored in nextMouseMode, so the running
				// operation keeps its current mode.
				if (inMouseOperation)
					nextMouseMode = value;
				else
					mouseMode = value;
			}
		}
		
		/// <summary>In which direction the control will zoom when an area is selected with the mouse.
		/// <para>No =&gt; no zoom; only the scrollbars are shown as an indicator for the selected area.</para>
		/// <para>Horizontal resp. Vertical =&gt; zoom on x-axis resp. y-axes.</para>
		/// <para>Both =&gt; like Horizontal, but also shifts the axes.</para></summary>
		public ScrollBars MouseZooming
		{
			get
			{
				return mouseZooming;
			}
			set
			{
				mouseZooming = value;
			}
		}
		
		public double XRangeOffset
		{
			get
			{
				return xRangeOffset;
			}
			set
			{
				xRangeOffset = value;
			}
		}
		private double xRangeOffset = 0;
		
		#endregion
		#region visual
		/// <summary>Style of the SignalView</summary>
		public BorderStyle BorderStyle
		{
			get
			{
				return this.borderStyle;
			}
			set
			{
				this.borderStyle = value;
				this.RecreateHandle();
				this.Invalidate();
			}
		}

		/// <summary>Grid</summary>
		[DefaultValue(null)]
		public Grid Grid
		{
			get
			{
				return this.grid;
			}
			set
			{
				if (this.grid != value)
				{	this.grid = value;
					this.Invalidate();
				}
			}
		}
		#endregion
		
		#region marker operations

		/// <summary>
		/// Access methods to get and set all markers of the given control.
		/// </summary>
		public MarkerCollection Marker
		{
			get
			{
				return this.dyMarker;
			}
		}
		#endregion
		#region channel management
		/// <summary>The number of channel channel shown.</summary>
		public int ChannelCount
		{
			get
			{
				return this.channel.Count;
			}
			set
			{
				// At least one channel is always kept, because Signal and the coordinate mapping
				// use channel 0.
				if (value < 1)
					throw new ArgumentOutOfRangeException("ChannelCount", "must be positive");
				
				if (this.channel.Count != value)
				{
					while (this.channel.Count < value)
					{
						SignalViewChannel signalViewChannel = new SignalViewChannel(this);
						signalViewChannel.SignalChanged += new EventHandler(signalViewChannelSignalChangedHandler);
						signalViewChannel.RangeXChanged += new EventHandler(signalViewChannelRangeXChangedHandler);
						this.channel.Add(signalViewChannel);
					}
					// Channels are removed from the end. Their event handlers are not detached
					// here.
					while (this.channel.Count > value)
						this.channel.RemoveAt(this.channel.Count - 1);
					
					// The read-only view is rebuilt from scratch, so it matches the channel list
					// in order and count.
					this.dyChannel.Clear();
					for (int i = 0; i < channel.Count; i++)
						this.dyChannel.Add(this.channel[i]);
					
					Invalidate();
				}
			}
		}
		#endregion
		#region axes

		///<summary>New added y-axes</summary>
		public YAxisCollection AxesY
		{
			get
			{
				return new YAxisCollection(this);
			}
		}
		
		///<summary>The number of y-axes.</summary>
		[Obsolete]
		public int YAxisCount
		{
			get
			{
				return this.yAxis.Count;
			}
		}

		#endregion
		#region channels
		/// <summary>New added channels</summary>
		public ChannelCollection newChannel
		{
			get
			{
				return new ChannelCollection(this);
			}
		}
		#endregion
		#region channels
		/// <summary>ChannelLayout of the channels.</summary>
		public ChannelLayouts ChannelLayout
		{
			get
			{
				return channelLayout;
			}
			set
			{
				if (this.channelLayout != value)
				{
					channelLayout = value;
					DoLayout();
				}
			}
		}

		/// <summary>Generic property to fetch channel and all types of derived classes without casting everytime.</summary>
		public IReadonlyList<ISignalViewChannel> Channel
		{
			get
			{
				return this.dyChannel;
			}
		}

		/// <summary>Color for the background of the channel signal display.</summary>
		public System.Drawing.Color ChannelBackColor
		{
			get
			{
				return channelBackColor;
			}
			set
			{
				if (channelBackColor != value)
				{
					channelBackColor = value;
					brushChannelBackground = new SolidBrush(channelBackColor);
				}
			}
		}
		#endregion
		#region x-axis labels
		
		/// <summary>Color for drawing the x-axis of the channel signal display.</summary>
		public System.Drawing.Color XAxisColor
		{
			get
			{
				return this.xAxis.axis.ForeColor;
			}
			set
			{
				if (this.xAxis.axis.ForeColor != value)
				{
					this.xAxis.axis.ForeColor = value;
				}
			}
		}
		#endregion
		
		#region Signal management
		/// <summary>Channel with index 0 is used for the only signal of the old (pre 1.0) version. This property accesses this signal.</summary>
		public Signal Signal
		{
			get
			{
				return channel[0].Signal;
			}
			set
			{
				channel[0].Signal = value;
			}
		}
		#endregion
		#region Range management
		/// <summary>Range of the x-axis.</summary>
		[Browsable(true)]
		public RangeD RangeX
		{
			get
			{
				return this.rangeX;
			}
			set
			{
				if (value == null)
					throw new ArgumentNullException("RangeX");
				
				// This is a reference comparison, so setting the same RangeD object does nothing.
				// Any other value is copied into the existing rangeX, which keeps its Changed
				// subscription.
				if (rangeX != value)
				{
					this.autoScaleX = false;
					this.rangeX.Set(value.Low, value.High);
				}
			}
		}
		
		/// <summary>Total range of the x signal.</summary>
		[Browsable(true)]
		public RangeD TotalRangeX
		{
			get
			{
				RangeD totalRangeX = null;
				for (int i = 0; i < channel.Count; i++)
					if (channel[i].Signal != null)
					{
						RangeD srx = channel[i].Signal.RangeX;
						if (totalRangeX == null)
							totalRangeX = new RangeD(srx);
						else
							totalRangeX = totalRangeX.Union(srx, false);
					}
				// Without any signal the total range defaults to 0..1, so zooming and autoscaling
				// still have a nonzero length.
				if (totalRangeX == null)
					return new RangeD(0, 1);
				return totalRangeX;
			}
		}

		
		/// <summary>Range of the y axis for the first signal.</summary>
		[Browsable(true)]
		[Obsolete]
		public RangeD RangeY
		{
			get
			{
				return MasterYAxis < channel.Count ? channel[MasterYAxis].RangeY : channel[0].RangeY;
			}
		}
		#region auto scale
		/// <summary>Is the signal and x-axis automatically scaled?</summary>
		[DefaultValue(true)]
		public bool AutoScale
		{
			get
			{
				return this.AutoScaleX && this.AutoScaleY;
			}
			set
			{
				this.AutoScaleX = value;
				this.AutoScaleY = value;
			}
		}
		
		/// <summary>Is the x-axis automatically scaled?</summary>
		[DefaultValue(true)]
		public bool AutoScaleX
		{
			get
			{
				return this.autoScaleX;
			}
			set
			{
				if (this.autoScaleX != value)
				{
					this.autoScaleX = value;
					for (int i = 0; i < channel.Count; i++)
						channel[i].AutoScaleX = value;
					if (this.autoScaleX)
						this.autoScaleXNow();
				}
			}
		}
		
		/// <summary>Is the signal and y-axes automatically scaled?</summary>
		[DefaultValue(true)]
		public bool AutoScaleY
		{
			get
			{
				return false;
			}
			set
			{
				for (int i = 0; i < channel.Count; i++)
					channel[i].AutoScaleYActive = value;
				if (value)
					this.autoScaleYNow();
			}
		}
		#endregion
		#endregion
		#region drawing methods
		/// <summary>Drawing method used for signals displayed on the x-axis.
		/// <para>Value DrawingMethod.Cull does not work at the moment!</para></summary>
		[DefaultValue(DrawingMethods.MinMax)]
		public DrawingMethods DrawingMethod
        {
            get
            {
                return this.drawingMethod;
            }
            set
            {
                this.drawingMethod = value;
            }
        }
		#endregion
		#region visual
		/// <summary>Show coordinates X/Y.</summary>
		[DefaultValue(false)]
        public bool ShowCoordinates
		{
			get
            {
                return this.coordsVisible;
			}

            set
            {
                if (this.coordsVisible != value)
				{
                    this.coordsVisible = value;
                    this.Invalidate();
                }
            }
		}
		
		#region drawing of axes and grid
		/// <summary>Draw the y axis?</summary>
		public bool ShowYAxis
		{
			get
			{
				if (yAxis.Count == 0)
					return false;
				return yAxis[MasterYAxis].Visible;
			}
			set
			{
				if (yAxis.Count != 0)
					yAxis[MasterYAxis].Visible = value;
			}
		}
		
		/// <summary>Index of the y-axis whose values are used for the grid.</summary>
		public int MasterYAxis
		{
			get 
			{ 
				ValidateMasterYAxis(); 
				return masterYAxis; 
			} 
			set 
			{ 
				masterYAxis = value; 
				ValidateMasterYAxis(); 
			} 
		}
		
		/// <summary>Draw the x axis?</summary>
		public bool ShowXAxis
		{
			get
			{
				return xAxis.Visible;
			}
			set
			{
				xAxis.Visible = value;
			}
		}
		
		/// <summary>Visibility of the grid.</summary>
		public bool GridVisible
		{
			get
			{
				if (grid != null)
					return grid.Visible;
				return false;
			}
			set
			{
				if (grid != null)
					grid.Visible = value;
			}
		}
		#endregion
		#endregion
		#region mouse operation
		/// <summary>Specifies the scrollbars that are shown on the control.</summary>
		/// <remarks>Even the visibility of the scrollbars is read-only, they change
		/// their behaviour depending on the MouseZooming property.</remarks>
		[Browsable(true)]
		[DefaultValue(ScrollBars.None)]
		public ScrollBars ScrollBars
		{
			get
			{
				return ScrollBars.None;
			}
		}
		
		/// <summary>If this property is set to false, it's impossible to draw into the channel by mouse
		/// getting a SL_MOUSEINTERACTION event.</summary>
		public bool MouseInteractable
		{
			get
			{
				return mouseInteractable;
			}
			set
			{
				mouseInteractable = value;
			}
		}
		#endregion
		#region Window creation settings
		/// <summary>
		/// Used when a new window is created by this SignalView.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;

				switch (borderStyle)
				{
					case BorderStyle.Fixed3D:
						// This extended style gives a sunken 3D border.
						cp.ExStyle |= 0x200;
						break;
					case BorderStyle.FixedSingle:
						// This window style gives a single-line border. BorderStyle's setter
						// recreates the handle so that the change takes effect.
						cp.Style |= 0x800000;
						break;
				}
				
				return cp;
			}
		}
		#endregion
		/// <summary>
		///channelRectangle
		/// </summary>
		/// <value>the rectangle in which all channels come to rest</value>
		protected internal Rectangle ChannelRectangle
		{
			get { return this.channelRectangle; }
		}
		#endregion
		private bool pleaseSelfPaint;
		
		#region layout and grid handlers
		private void xAxis_ControlVisibleChanged(object sender, EventArgs args)
		{
			DoLayout();
		}
		
		/// <summary>Called when the layout of a part of the view changed.</summary>
		internal void onLayoutChanged(object sender, EventArgs args)
		{
			DoLayout();
		}
		
		private void yLabel_VisibleChange(object sender, EventArgs args)
		{
			DoLayout();
		}
		
		private void xLabel_VisibleChange(object sender, EventArgs args)
		{
			DoLayout();
		}
		
		private void titleLabel_VisibleChange(object sender, EventArgs args)
		{
			DoLayout();
		}
		
		/// <summary>Called when the values of a y-axis changed; updates the horizontal grid lines.</summary>
		internal void onGridYValuesChanged(object sender, EventArgs args)
		{
			if (grid != null)
			{
				grid.Horizontal.Clear();
				ValidateMasterYAxis();
				grid.Horizontal.AddRange(yAxis[masterYAxis].axis.Values);
			}
		}
		
		/// <summary>Makes sure that masterYAxis points to a visible y-axis.</summary>
		private void ValidateMasterYAxis()
		{
			if (yAxis.Count == 0)
				return;
			
			// An index past the end falls back to 0. If that axis is hidden, the first visible
			// axis is taken, or 0 when none is visible.
			if (masterYAxis >= yAxis.Count)
				masterYAxis = 0;
			
			if (!yAxis[masterYAxis].Visible)
			{
				masterYAxis = 0;
				for (int i = 0; i < yAxis.Count; i++)
				{
					if (yAxis[i].Visible)
					{
						masterYAxis = i;
						return;
					}
				}
			}
		}
		
		/// <summary>Called when the values of the x-axis changed; updates the vertical grid lines.</summary>
		private void xAxis_ControlValuesChanged(object sender, EventArgs args)
		{
			if (grid != null)
			{
				grid.Vertical.Clear();
				grid.Vertical.AddRange(xAxis.axis.Values);
			}
		}
		#endregion
		
		#region clearing and coordinates
		/// <summary>Removes all markers and signals.</summary>
		public void Clear()
		{
			ClearMarkers();
			ClearSignals();
		}
		
		/// <summary>Removes the signals from all channels.</summary>
		public void ClearSignals()
		{
			for (int i = 0; i < channel.Count; i++)
				channel[i].Signal = null;
		}
		
		/// <summary>Removes all markers of the view and its channels.</summary>
		public void ClearMarkers()
		{
			lock (markerLock)
			{
				marker.Clear();
			}
			foreach (SignalViewChannel svc in channel)
				svc.ClearMarkers();
		}
		
		/// <summary>Moves the given controls to the top, in the given order.</summary>
		public void SetZOrder(IEnumerable<SimpleControl> order)
		{
			foreach (SimpleControl control in order)
			{
				if (simpleControls.Contains(control))
				{
					simpleControls.Remove(control);
					simpleControls.Add(control);
				}
			}
		}
		
		/// <summary>Zooms the x-axis around its center by the given factor.</summary>
		public void ZoomX(double factor, bool limitZoomOut)
		{
			double length = rangeX.Length / factor;
			// The window keeps its center and shrinks by the factor. For example, range 0..100
			// with factor 2 gives length 50, and low 0 + 1*50/2 = 25, high 100 - 25 = 75.
			double low = rangeX.Low + (factor - 1) * length / 2;
			double high = rangeX.High - (factor - 1) * length / 2;
			RangeD totalRangeX = TotalRangeX;
			
			if (limitZoomOut)
			{
				// When zooming out would exceed the total data range, the view snaps to the whole
				// range. A window that sticks out on one side is shifted back inside while keeping
				// its length.
				if (high - low > totalRangeX.Length)
					rangeX.Set(totalRangeX);
				else if (totalRangeX.Includes(low) && totalRangeX.Includes(high))
					rangeX.Set(low, high);
				else if (totalRangeX.Includes(low))
					rangeX.Set(totalRangeX.High - length, totalRangeX.High);
				else
					rangeX.Set(totalRangeX.Low, totalRangeX.Low + length);
			}
			else
				rangeX.Set(low, high);
		}
		
		/// <summary>Transforms a client point into signal coordinates of the given channel.</summary>
		public PointD ClientToSignal(int channelIndex, Point p)
		{
			return ClientToSignal(channelIndex, p.X, p.Y);
		}
		
		/// <summary>Limits a point to the channel rectangle.</summary>
		public Point LimitToScreen(Point p)
		{
			int x = p.X;
			int y = p.Y;
			if (x < channelRectangle.Left)
				x = channelRectangle.Left;
			if (channelRectangle.Right < x)
				x = channelRectangle.Right;
			if (y < channelRectangle.Top)
				y = channelRectangle.Top;
			if (channelRectangle.Bottom < y)
				y = channelRectangle.Bottom;
			return new Point(x, y);
		}
		
		/// <summary>Transforms client coordinates into signal coordinates of the given channel.</summary>
		public PointD ClientToSignal(int channelIndex, int x, int y)
		{
			// Points outside the channel rectangle throw instead of being clamped. Use
			// LimitToScreen first when clamping is wanted.
			if (x < channelRectangle.Left || channelRectangle.Right < x)
				throw new ArgumentOutOfRangeException(nameof(x));
			if (y < channelRectangle.Top || channelRectangle.Bottom < y)
				throw new ArgumentOutOfRangeException(nameof(y));
			
			Rectangle rect = channelRectangle;
			RangeD rangeY = channel[channelIndex].RangeY;
			// Screen y grows downward while signal y grows upward, so the y term divides by (Top -
			// Bottom), which is negative. The bottom pixel maps to rangeY.Low.
			return new PointD(
				rangeX.Low + (x - rect.Left) * rangeX.Length / rect.Width,
				rangeY.Low + (y - rect.Bottom) * rangeY.Length / (rect.Top - rect.Bottom));
		}
		
		/// <summary>Transforms signal coordinates of the given channel into client coordinates.</summary>
		public Point SignalToScreen(int channelIndex, double x, double y)
		{
			if (rangeX.Excludes(x))
				throw new ArgumentOutOfRangeException(nameof(x));
			if (channel[channelIndex].RangeY.Excludes(y))
				throw new ArgumentOutOfRangeException(nameof(y));
			
			Rectangle rect = channelRectangle;
			RangeD rangeY = channel[channelIndex].RangeY;
			return new Point(
				rect.Left + (int)((x - rangeX.Low) * rect.Width / rangeX.Length),
				rect.Bottom + (int)((y - rangeY.Low) * (rect.Top - rect.Bottom) / rangeY.Length));
		}
		#endregion
		
		/// <summary>Sets a fixed width that is used for all y-axes on the left side.</summary>
		public void SetFixedWidthForAllYAxes(int fixedWidthForAllYAxes)
		{
			this.fixedWidthForAllYAxes = fixedWidthForAllYAxes;
		}
		
		#region Layout
		/// <summary>Lay out controls.</summary>
		protected virtual void DoLayout()
		{
			bool hasTitleLabel = titleLabel != null;
			bool hasXLabel = xLabel != null;
			bool hasXAxis = xAxis != null;
			bool hasYLabel = yLabel != null;
			bool hasYAxis = yAxis != null;
			// Layout runs only when every label and axis exists, because base-class events such as
			// OnLayout or OnResize can fire before the constructor has created them.
			if (!( !hasTitleLabel || !hasXLabel || !hasXAxis || !hasYLabel || !hasYAxis)) //if one is null, then do nothing
			{
				Rectangle titleLabelBounds = new Rectangle(
					this.contentRectangle.X, 
					this.contentRectangle.Y, 
					this.contentRectangle.Width, 
					this.titleLabel.PreferredHeight);
				if (!this.titleLabel.Visible) titleLabelBounds.Height = 0;
	
				Rectangle xLabelBounds, xAxisBounds;
				if (this.xLabel.Visible)
				{
					xLabelBounds = new Rectangle(
						this.contentRectangle.X, 
						this.contentRectangle.Bottom - this.xLabel.PreferredHeight, 
						this.contentRectangle.Width, 
						this.xLabel.PreferredHeight);
				}
				else
				{
					xLabelBounds = new Rectangle(
						this.contentRectangle.X, 
						this.contentRectangle.Bottom, 
						this.contentRectangle.Width, 
						0);
				}
				if (this.xAxis.Visible)
				{
					Size s = this.xAxis.axis.GetPreferredSize(new Size(this.contentRectangle.Width, 0));
					int h = s.Height;
					xAxisBounds = new Rectangle(
						this.contentRectangle.X,
						xLabelBounds.Top - h,
						this.contentRectangle.Width,
						h);
				}
				else
				{
					xAxisBounds = new Rectangle(
						this.contentRectangle.X,
						xLabelBounds.Top,
						this.contentRectangle.Width,
						0);
				}
				
				// The channel height runs from under the title to the top of the x-axis. The
				// x-axis and x-label are stacked upward from the content bottom.
				this.channelRectangle = new Rectangle(
					this.contentRectangle.X,
					titleLabelBounds.Bottom,
					this.contentRectangle.Width,
					xAxisBounds.Top - titleLabelBounds.Bottom);
	
				Rectangle yLabelBounds;
				if (this.yLabel.Visible)
				{
					yLabelBounds = new Rectangle(
						this.contentRectangle.Left,
						this.channelRectangle.Top,
						this.yLabel.PreferredWidth,
						this.channelRectangle.Height);
				}
				else
				{
					yLabelBounds = new Rectangle(
						this.contentRectangle.Left,
						this.channelRectangle.Top,
						0,
						this.channelRectangle.Height);
				}

				Rectangle[] yAxesBounds = new Rectangle[yAxis.Count];
				
				Rectangle yAxesLeftBounds = new Rectangle(yLabelBounds.Right, this.channelRectangle.Top, 0, this.channelRectangle.Height);
				Rectangle yAxesRightBounds = new Rectangle(this.contentRectangle.Right, this.channelRectangle.Top, 0, this.channelRectangle.Height);
				
				for (int i = 0; i < yAxis.Count; i++)
				{
					if (this.yAxis[i].position == LeftRightAlignment.Left)
					{
						if (yAxis[i].axis.Visible)
						{
							// A fixed width, when set, overrides the preferred size for left axes
							// only. Right axes always use their preferred width.
							Size s = this.fixedWidthForAllYAxes.HasValue ? new Size(this.fixedWidthForAllYAxes.Value,yAxesLeftBounds.Height) : yAxis[i].axis.GetPreferredSize(new Size(0, yAxesLeftBounds.Height));
							int w = s.Width;
							yAxesBounds[i] = new Rectangle(yAxesLeftBounds.Right, yAxesLeftBounds.Top, w, yAxesLeftBounds.Height);
							// Each visible left axis is placed at the right edge of the axes
							// already stacked, so axes earlier in the list end up closer to the
							// y-label.
							yAxesLeftBounds = new Rectangle(yAxesLeftBounds.Left, yAxesLeftBounds.Top, yAxesLeftBounds.Width + yAxesBounds[i].Width, yAxesLeftBounds.Height);
						}
						else
						{
							yAxesBounds[i] = new Rectangle(yAxesLeftBounds.Right, yAxesLeftBounds.Top, 0, yAxesLeftBounds.Height);
						}
					}
					else
					{
						if (yAxis[i].axis.Visible)
						{
							Size s = yAxis[i].axis.GetPreferredSize(new Size(0, yAxesRightBounds.Height));
							int w = s.Width;
							// Right-hand axes grow leftwards from the content's right edge, so the
							// first right axis in the list is the outermost one.
							yAxesBounds[i] = new Rectangle(yAxesRightBounds.Left - w, yAxesRightBounds.Top, w, yAxesRightBounds.Height);
							yAxesRightBounds = new Rectangle(yAxesBounds[i].Left, yAxesRightBounds.Top, yAxesRightBounds.Width + yAxesBounds[i].Width, yAxesRightBounds.Height);
						}
						else
						{
							yAxesBounds[i] = new Rectangle(yAxesRightBounds.Left, yAxesRightBounds.Top, 0, yAxesRightBounds.Height);
						}
					}
				}

				//set bounds
				this.channelRectangle.X = yAxesLeftBounds.Right;
				// The channel width is what is left of the content width after the y-label and the
				// stacked left and right y-axes. For example, 400 - 20 - 60 - 40 gives 280 pixels.
				this.channelRectangle.Width = this.contentRectangle.Width - yLabelBounds.Width - yAxesLeftBounds.Width - yAxesRightBounds.Width;
				// The x-label and x-axis are narrowed to the channel so that tick positions line
				// up with the plotted data and not with the full content width.
				xLabelBounds.X = xAxisBounds.X = this.channelRectangle.X;
				xLabelBounds.Width = xAxisBounds.Width = this.channelRectangle.Width;

				titleLabel.Location = titleLabelBounds.Location;
				titleLabel.Size = titleLabelBounds.Size;
				xLabel.Location = xLabelBounds.Location;
				xLabel.Size = xLabelBounds.Size;
				xAxis.axis.Location = xAxisBounds.Location;
				xAxis.axis.Size = xAxisBounds.Size;
				for (int i = 0; i < yAxis.Count; i++)
				{
					yAxis[i].axis.Location = yAxesBounds[i].Location;
					yAxis[i].axis.Size = yAxesBounds[i].Size;
				}

				for (int i = 0; i < channel.Count; i++)
				{
					channel[i].Location = channelRectangle.Location;
					channel[i].Size = channelRectangle.Size;
				}	
			}
		}
		#endregion
		#region auto scale
		/// <summary>Scale x axis and first signal to fit</summary>
		protected void autoScaleNow()
		{
			this.autoScaleXNow();
			this.autoScaleYNow();
		}
		
		/// <summary>Scale x axis to signal.</summary>
		protected internal void autoScaleXNow()
		{
			RangeD totalRangeX = null;
			for (int i = 0; i < channel.Count; i++)
			{
				if (channel[i].Signal != null)
				{
					if (totalRangeX == null)
						totalRangeX = new RangeD(channel[i].Signal.RangeX);
					else
						totalRangeX = totalRangeX.Union(channel[i].Signal.RangeX, false);
				}
			}
			
			if (totalRangeX == null)
				rangeX.Set(0, 1);
			else
				rangeX.Set(totalRangeX.Low + XRangeOffset, totalRangeX.High);
			
			// autoScaleX is set to true after rangeX.Set, because the Changed handler clears it.
			this.autoScaleX = true;
		}
		
		/// <summary>Scale the signal to fit.</summary>
		protected void autoScaleYNow()
		{
			RangeD[] autoScaleYRanges = new RangeD[yAxis.Count];
			bool[] active = new bool[channel.Count];
			
			for (int i = 0; i < channel.Count; i++)
				if (channel[i].AutoScaleYActive)
				{
					active[i] = true;
					#region get yRange
					RangeD yRange = channel[i].GetSignalRangeY();
					
					if (channel[i].YAxis == null)
					{
						if (double.IsNaN(yRange.Low) || double.IsNaN(yRange.High))
							channel[i].YRange.Set(0, 1);
						else
						{
							double len = yRange.Length / 2;
							// A flat signal has zero length, so a fixed band of plus and minus
							// zeroThreshold around it is used. This keeps the range from being
							// empty.
							if (len == 0)
								channel[i].YRange.Set(yRange.Low - zeroThreshold, yRange.Low + zeroThreshold);
							else
								channel[i].YRange.Set(yRange.Low - signal1RangeYMargin * len, yRange.High + signal1RangeYMargin * len);
						}
					}
					else
					{
						//get the base y axis for the signal
						if (!(double.IsNaN(yRange.Low) || double.IsNaN(yRange.High)))
						{
							int axisIndex = yAxis.IndexOf(channel[i].YAxis);
							if (axisIndex >= 0)
							{
								// Channels that share a y-axis are merged into one union range, so
								// they are all scaled alike.
								if (autoScaleYRanges[axisIndex] == null)
									autoScaleYRanges[axisIndex] = yRange.Clone();
								else
									autoScaleYRanges[axisIndex] = autoScaleYRanges[axisIndex].Union(yRange, false);
							}
							else
								Trace.TraceError("GarraRio / SignalView / SamplingRanges: autoScale: Signal has an axis not registered with its base SignalView");
						}
					}
					
					// The flag is cleared here; the second loop below uses the copy kept in
					// active.
					channel[i].AutoScaleYActive = false;
					#endregion
				}
			
			for (int i = 0; i < channel.Count; i++)
			{
				int axisIndex = yAxis.IndexOf(channel[i].YAxis);
				// Channels without a registered axis give an index of -1 and are skipped, which
				// keeps the array access in range.
				if (active[i] && axisIndex != -1)
				{
					if (autoScaleYRanges[axisIndex] == null)
						channel[i].YRange.Set(0, 1);
					else
					{
						double len = autoScaleYRanges[axisIndex].Length / 2;
						if (len == 0)
							channel[i].YRange.Set(autoScaleYRanges[axisIndex].Low - zeroThreshold, autoScaleYRanges[axisIndex].Low + zeroThreshold);
						else
							channel[i].YRange.Set(autoScaleYRanges[axisIndex].Low - signal1RangeYMargin * len, autoScaleYRanges[axisIndex].High + signal1RangeYMargin * len);
					}
					// The axis range is copied from the channel so that the axis ticks match the
					// scaled data.
					yAxis[axisIndex].axis.Range.Set(channel[i].YRange);
				}
			}
		}
		
		/// <summary>Returns one of the axes; does not add the control to the layeredComponent.
		/// <para>Hint: To change the offset of the ruler, call after GetYAxisControl setAxisXPos and setAxisYPos
		///		of the returned value.</para></summary>
		protected Axis GetYAxisControl(int index)
		{
			return yAxis[index].axis;
		}
		#endregion
		#region events
		/// <summary>
		/// Is called when the control loses the focus.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			cancelMouseClickEvent = false;
			inMouseOperation = false;
			mouseDownInChannelRect = false;

			base.OnLostFocus(e);
		}

		/// <summary>
		/// Called when text has changed.
		/// </summary>
		protected override void OnTextChanged(EventArgs args)
		{
			titleLabel.Text = Text;

			base.OnTextChanged(args);
		}
		
		/// <summary>Is called when a signal changed.
		/// <para>NOT the same as SL_SIGNALCHANGED!!!</para></summary>
		protected void channel_SignalChanged(object sender, EventArgs args)
		{
			try
			{
				if (channel.Count > 0)
				{
					// Only channel 0 sets the unit of the x-axis.
					if (sender == channel[0] && channel[0].Signal != null)
						xAxis.axis.Unit = channel[0].Signal.UnitX;
					if (autoScaleX)
						autoScaleXNow();
					else
						autoScaleYNow();
				}
				Invalidate();
			}
			catch (Exception)
			{}
		}
		
		/// <summary>Is called when range of a signal in a channel channelRectangle changed.</summary>
		protected void channel_RangeXChanged(object sender, EventArgs args)
		{}
		#endregion
		#region control events
		private Marker getMarker(Point position)
		{
			// The hit box is 5 by 5 pixels centred on the cursor. Lookups are checked in order:
			// view markers, then x-axis markers, then y-axis markers, then channel markers.
			Rectangle rect = new Rectangle(position.X - 2, position.Y - 2, 5, 5);
			
			for (int i = 0; i < Marker.Count; i++)
				if (Marker[i].DisplayRectangle.IntersectsWith(rect))
					return Marker[i];
			
			//message can be handled by axis?
			for (int i = 0; i < XAxis.Marker.Count; i++)
				if (XAxis.Marker[i].DisplayRectangle.IntersectsWith(rect))
					return XAxis.Marker[i];
			
			for (int i = 0; i < AxesY.Count; i++)
				for (int j = 0; j < AxesY[i].Marker.Count; j++)
					if (AxesY[i].Marker[j].DisplayRectangle.IntersectsWith(rect))
						return AxesY[i].Marker[j];
			
			for (int i = 0; i < channel.Count; i++)
				for (int j = 0; j < channel[i].Marker.Count; j++)
					if (channel[i].Marker[j].DisplayRectangle.IntersectsWith(rect))
						return channel[i].Marker[j];
			
			return null;
		}
		
		private SignalViewAxis getAxis(Point position)
		{
			if (xAxis.DisplayRectangle.Contains(position))
				return xAxis;
			
			for (int i = 0; i < AxesY.Count; i++)
				if (AxesY[i].DisplayRectangle.Contains(position))
					return AxesY[i];
			
			return null;
		}
		
		/// <summary>Is called when signals change.</summary>
		private void onSignalChange(Object sender, ItemEventArgs<Signal> e)
		{
			if (e.Index == 0)
			{
				OnSignalChanged(e);
			}

			autoScaleNow();
			Invalidate();
		}
		
		/// <summary>Creates a bitmap containing the given area of this control.</summary>
		private Bitmap grabRectangle(Rectangle rect)
		{
			using (Bitmap bmp = new Bitmap(Size.Width, Size.Height))
			{
				DrawToBitmap(bmp, ClientRectangle);
					
				Bitmap bmpClip = new Bitmap(rect.Width, rect.Height);
				using (Graphics g = Graphics.FromImage(bmpClip))
				{
					// The offset of minus one is applied in addition to the rectangle origin when
					// the clip is copied out of the full-control bitmap.
					g.DrawImageUnscaled(bmp, -rect.X - 1, -rect.Y - 1);
				}
				
				return bmpClip;
			}
		}
		#endregion
		#region signal events
		/// <summary>
		/// Called when range of x-axis has changed.
		/// </summary>
		protected virtual void OnRangeXChanged(object sender, EventArgs args)
		{
			// Any change to rangeX switches off x autoscaling, including changes made by
			// autoScaleXNow, which sets it back to true afterwards.
			autoScaleX = false;
			xAxis.axis.Range.Set(rangeX);
			for (int i = 0; i < channel.Count; i++)
				channel[i].Invalidate();
			// Y is rescaled after every x change, so channels with the autoscale flag still set
			// are refitted.
			autoScaleYNow();
			
			try
			{
				if (onRangeXChanged != null)
					onRangeXChanged(this, args);
			}
			catch (Exception)
			{}
		}
		
		/// <summary>
		/// Called when a signal has changed.
		/// </summary>
		protected void OnSignalChanged(EventArgs args)
		{
			Invalidate();
			
			try
			{
				if (onSignalChanged != null)
					onSignalChanged(this, args);
			}
			catch (Exception)
			{}
		}
		
		/// <summary>
		/// Called when range of x-axis has changed.
		/// </summary>
		public event EventHandler RangeXChanged
		{
			add
			{
				onRangeXChanged += value;
			}
			remove
			{
				onRangeXChanged -= value;
			}
		}
		
		/// <summary> Called when any signal has changed.</summary>
		public event EventHandler SignalChanged
		{
			add
			{
				onSignalChanged += value;
			}
			remove
			{
				onSignalChanged -= value;
			}
		}
		
		/// <summary> Called when range of mouse has zoomed.</summary>
		public event EventHandler MouseZoomed
		{
			add
			{
				onMouseZoomed += value;
			}
			remove
			{
				onMouseZoomed -= value;
			}
		}
		
		/// <summary> Called when cursor has moved.
		/// <para>If you need the status of the mouse buttons use Control.MouseButtons.
		/// If a mouse button was not already pressed when the mouse was moved and if it is
		/// still not pressed when this event <strong>is handled</strong>, then you are not guaranteed
		/// to receive a SL_MOUSEINTERACTION event.</para></summary>
		public event EventHandler CursorMoved
		{
			add
			{
				onCursorMoved += value;
			}
			remove
			{
				onCursorMoved -= value;
			}
		}
		
		/// <summary>When this control's MouseMode property is MouseModes.User, this
		/// event is called after each mouse move.
		/// <para>If you need the status of the mouse buttons use Control.MouseButtons.
		/// If a mouse button was not already pressed when the mouse was moved and if it is
		/// still not pressed when this event <strong>is handled</strong>, then you are not guaranteed
		/// to receive a SL_MOUSEINTERACTION event.</para></summary>
		public event EventHandler MouseModeUserPaint
		{
			add
			{
				onMouseModeUserPaint += value;
			}
			remove
			{
				onMouseModeUserPaint -= value;
			}
		}
		
		#endregion
		#region events to be overridden
		#region mouse
		/// <summary>
		/// Called when mouse button is pressed.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs args)
		{
			MouseDownPos = args.Location;
			
			if (MouseInteractable)
			{
				if (channelRectangle.Contains(MouseDownPos) && args.Button == MouseButtons.Left)
				{
					
					if (mouseMode != MouseModes.None)
						bmpBeforeDrag = grabRectangle(channelRectangle);
					mouseDownInChannelRect = true;
				}
				else
				{
					mouseDownInChannelRect = false;
				}
			}

			base.OnMouseDown(args);
		}

		/// <summary>
		/// Called when mouse is moved.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs args)
		{
			MouseMovePos = args.Location;
			bool informOnCursorMove = false;
			
			if (this.MouseInteractable)
			{
				if (!mouseDownInChannelRect)
				{
					if (channelRectangle.Contains(args.Location))
					{
						this.hoveredMarker = this.getMarker(args.Location);

						if (this.hoveredMarker != null)
						{
							Cursor.Current = this.hoveredMarker.Cursor;
							mouseMode = MouseModes.Marker;
						}
						else
						{
							Cursor.Current = this.Cursor;
							mouseMode = MouseModes.Zoom;
						}

						this.hoveredAxis = null;
					}
					else
					{
						this.hoveredAxis = this.getAxis(args.Location);

						IScrollable sc = new NotScrollable();
						if (this.hoveredAxis != null)
							sc = this.hoveredAxis.Scrollable;
						if (sc != null)
							Cursor.Current = sc.Cursor;
						else
							Cursor.Current = this.Cursor;

						this.hoveredMarker = null;
					}
				}
				else
				{
					if (mouseMode != MouseModes.None)
					{
						if (!inMouseOperation)
						{
							//start the operation once the mouse has been moved far enough
							if (mouseMode == MouseModes.Marker || Math.Abs(args.X - MouseDownPos.X) > 5 || Math.Abs(args.Y - MouseDownPos.Y) > 5)
							{
								inMouseOperation = true;
								// Once a drag has begun, the click and double-click that follow
								// the button release are suppressed.
								cancelMouseClickEvent = true;
							}
						}
						else
						{
							//mouse zoom
							if (mouseMode == MouseModes.Zoom && mouseZooming != ScrollBars.None)
							{
								using (Graphics g = CreateGraphics())
								using (Bitmap bmp = new Bitmap(this.bmpBeforeDrag))
								{
									using (Graphics bmpGraphics = Graphics.FromImage(bmp))
									{	
										Pen penSelectArea = new Pen(SystemColors.Highlight);
										Point mouseDownPosInChannel = new Point(mouseDown.X - channelRectangle.X, mouseDown.Y - channelRectangle.Y);
										Point mouseMovePosInChannel = new Point(args.X - channelRectangle.X, args.Y - channelRectangle.Y);
										switch (mouseZooming)
										{
											case ScrollBars.Horizontal:
												Point lineStart = new Point(mouseDownPosInChannel.X, mouseMovePosInChannel.Y);
												Point lineEnd = new Point(mouseMovePosInChannel.X, mouseMovePosInChannel.Y);
												bmpGraphics.DrawLine(penSelectArea, lineStart.X, lineStart.Y - 3, lineStart.X, lineStart.Y + 3);
												bmpGraphics.DrawLine(penSelectArea, lineEnd.X, lineEnd.Y - 3, lineEnd.X, lineEnd.Y + 3);
												bmpGraphics.DrawLine(penSelectArea, lineStart, lineEnd);
												break;
											case ScrollBars.Vertical:
												Point lineStart2 = new Point(mouseMovePosInChannel.X, mouseDownPosInChannel.Y);
												Point lineEnd2 = new Point(mouseMovePosInChannel.X, mouseMovePosInChannel.Y);
												bmpGraphics.DrawLine(penSelectArea, lineStart2.X - 3, lineStart2.Y, lineStart2.X + 3, lineStart2.Y);
												bmpGraphics.DrawLine(penSelectArea, lineEnd2.X - 3, lineEnd2.Y, lineEnd2.X + 3, lineEnd2.Y);
												bmpGraphics.DrawLine(penSelectArea, lineStart2, lineEnd2);
												break;
											case ScrollBars.Both:
												Point topLeft = new Point(Math.Min(mouseDownPosInChannel.X, mouseMovePosInChannel.X), Math.Min(mouseDownPosInChannel.Y, mouseMovePosInChannel.Y));
												Size size = new Size(Math.Abs(mouseDownPosInChannel.X - mouseMovePosInChannel.X), Math.Abs(mouseDownPosInChannel.Y - mouseMovePosInChannel.Y));
												Rectangle rect = new Rectangle(topLeft, size);
												Brush selectionbrush = new SolidBrush(Color.FromArgb(96, SystemColors.Highlight));
												bmpGraphics.FillRectangle(selectionbrush, rect);
												bmpGraphics.DrawRectangle(penSelectArea, rect);
												break;
											case ScrollBars.None:
												break;
										}
									}
									g.DrawImageUnscaledAndClipped(bmp, channelRectangle);
								}
							}
							else if (mouseMode == MouseModes.Marker && hoveredMarker is HorizontalLine)
							{
								//shift horizontal lines
								foreach (SignalViewAxis sva in AxesY)
								{
									// The line is removed from each y-axis and replaced at the new
									// signal value. Only the axis that owned the marker gives
									// Remove a true result.
									if (sva.Marker.Remove(hoveredMarker))
									{
										HorizontalLine wl = new HorizontalLine(sva.ScreenToSignalY(MouseMovePos.Y));
										wl.Pen = ((HorizontalLine)hoveredMarker).Pen;
										wl.ContextMenu = hoveredMarker.ContextMenu;
										wl.Canvas = sva;
										sva.Marker.Add(wl);
										// hoveredMarker is moved to the replacement so that later
										// moves in the same drag still find the line.
										hoveredMarker = wl;
										informOnCursorMove = true;
									}
								}
							}
							else if (mouseMode == MouseModes.Marker && hoveredMarker is VerticalLine)
							{
								//shift vertical lines
								if (xAxis.Marker.Remove(hoveredMarker))
								{
									VerticalLine wl = new VerticalLine(xAxis.ScreenToSignalX(MouseMovePos.X));
									wl.Pen = ((VerticalLine)hoveredMarker).Pen;
									wl.ContextMenu = hoveredMarker.ContextMenu;
									wl.Canvas = xAxis;
									xAxis.Marker.Add(wl);
									hoveredMarker = wl;
									informOnCursorMove = true;
								}
							}
							else if (mouseMode == MouseModes.User)
							{
								//user interaction
								using (Graphics g = CreateGraphics())
								using (Bitmap bmp = new Bitmap(this.bmpBeforeDrag))
								{
									using (Graphics bmpGraphics = Graphics.FromImage(bmp))
									{	
										Point mouseDownPosInChannel = new Point(mouseDown.X - channelRectangle.X, mouseDown.Y - channelRectangle.Y);
										Point mouseMovePosInChannel = new Point(args.X - channelRectangle.X, args.Y - channelRectangle.Y);
										// Positions relative to the channel are passed for drawing
										// on the bitmap, and channel-0 signal coordinates are
										// passed alongside.
										OnMouseModeUserPaint(new MouseModeUserPaintEventArgs(bmpGraphics, new Rectangle(0, 0, bmp.Width, bmp.Height),
											mouseDownPosInChannel, mouseMovePosInChannel,
											ClientToSignal(0, MouseDownPos), ClientToSignal(0, args.Location)));
									}
									g.DrawImageUnscaledAndClipped(bmp, channelRectangle);
								}
							}
						}
					}
				}
			}
			
			base.OnMouseMove(args);
			
			// A repaint and CursorMoved are raised only when a reference line was actually moved.
			if (this.MouseInteractable && informOnCursorMove)
			{
				this.Refresh();
				if (onCursorMoved != null)
					onCursorMoved(this, null);
			}
		}
		
		/// <summary>
		/// Called when <strong>mouse button is clicked</strong>, not just the button is pressed.
		/// The <strong>button</strong> makes no difference.
		/// </summary>
		protected override void OnMouseClick(MouseEventArgs args)
		{
			if (!cancelMouseClickEvent)
				base.OnMouseClick(args);
		}
		
		/// <summary>
		/// Called when mouse double clicked.
		/// </summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			if (!cancelMouseClickEvent)
				base.OnMouseDoubleClick(e);
		}

		/// <summary>
		/// Called when mouse button is released.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs args)
		{
			bool rangeChanged = false;
			
			//show context menu for axis or marker
			if (args.Button == MouseButtons.Right)
			{
				MouseUpPos = args.Location;
				
				if (hoveredAxis != null && hoveredAxis.contextMenu != null)
					hoveredAxis.ContextMenu.Show(this, args.Location);
				else if (hoveredMarker != null && hoveredMarker.ContextMenu != null)
					hoveredMarker.ContextMenu.Show(this, args.Location);
			}
			
			if (inMouseOperation && mouseDownInChannelRect)
			{
				if (mouseMode == MouseModes.Zoom)
				{
					using (Graphics g = CreateGraphics())
						g.DrawImageUnscaled(bmpBeforeDrag, channelRectangle.Location);
					bmpBeforeDrag.Dispose();
					bmpBeforeDrag = null;
					
					MouseUpPos = args.Location;
					// The release point is clamped to the channel, because ClientToSignal throws
					// for points outside it.
					if (MouseUpPos.X < channelRectangle.Left) MouseUpPos = new Point(channelRectangle.Left, MouseUpPos.Y);
					if (MouseUpPos.X > channelRectangle.Right) MouseUpPos = new Point(channelRectangle.Right, MouseUpPos.Y);
					if (MouseUpPos.Y < channelRectangle.Top) MouseUpPos = new Point(MouseUpPos.X, channelRectangle.Top);
					if (MouseUpPos.Y > channelRectangle.Bottom) MouseUpPos = new Point(MouseUpPos.X, channelRectangle.Bottom);
	
					PointD msDown = ClientToSignal(0, MouseDownPos);
					PointD msUp = ClientToSignal(0, MouseUpPos);
					RangeD signalXRange = new RangeD(msDown.X, msUp.X);
					
					RangeD[] ranges = new RangeD[channel.Count];
					// Each channel converts the drag to its own y range, because the channels can
					// have different y scales.
					for (int i = 0; i < channel.Count; i++)
						ranges[i] = new RangeD(channel[i].ScreenToSignal(MouseDownPos).Y, channel[i].ScreenToSignal(MouseUpPos).Y);
						
					if (mouseZooming == ScrollBars.Horizontal || mouseZooming == ScrollBars.Both)
						rangeX.Set(signalXRange);
					if (mouseZooming == ScrollBars.Vertical || mouseZooming == ScrollBars.Both)
					{
						for (int i = 0; i < channel.Count; i++)
							channel[i].YRange.Set(ranges[i]);
					}
					
					rangeChanged = true;
				}
				
				this.cancelMouseClickEvent = false;
			}
				
			
			// The drag state is reset on every release, including right clicks and releases
			// outside the channel.
			inMouseOperation = false;
			this.mouseDownInChannelRect = false;
			base.OnMouseUp(args);

			//event after base call so inner events are called first
			if (rangeChanged && MouseInteractable)
				if (onMouseZoomed != null)
					onMouseZoomed(this, null);
		}

		#endregion
		#region appearance
		/// <summary>
		/// Called when back color changed.
		/// </summary>
		protected override void OnBackColorChanged(EventArgs e)
		{
			penBackground = new Pen(this.BackColor);
			brushBackground = new SolidBrush(this.BackColor);

			base.OnBackColorChanged(e);
		}

		/// <summary>
		/// Called when fore color changed.
		/// </summary>
		protected override void OnForeColorChanged(EventArgs e)
		{
			penForeground = new Pen(this.ForeColor);
			brushForeground = new SolidBrush(this.ForeColor);
            
			base.OnForeColorChanged(e);
		}
		#endregion
		#region default actions: layout, paint
		/// <summary>
		/// Called when control is resized.
		/// </summary>
		protected override void OnResize(EventArgs args)
		{
			contentRectangle = new Rectangle(
				ClientRectangle.X + Padding.Left,
				ClientRectangle.Y + Padding.Top,
				ClientRectangle.Width - Padding.Horizontal,
				ClientRectangle.Height - Padding.Vertical);

			Invalidate();
			base.OnResize(args);
		}
		
		/// <summary>
		/// Called when padding changed.
		/// </summary>
		protected override void OnPaddingChanged(EventArgs args)
		{
			contentRectangle = new Rectangle(
				ClientRectangle.X + Padding.Left,
				ClientRectangle.Y + Padding.Top,
				ClientRectangle.Width - Padding.Horizontal,
				ClientRectangle.Height - Padding.Vertical);

			Invalidate();
			base.OnPaddingChanged(args);
		}

		/// <summary>
		/// Called when layout is triggered.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs args)
		{
			DoLayout();
		}

		/// <summary>
		/// Called when client redraw occurs.
		/// </summary>
		protected override void OnPaint(PaintEventArgs args)
		{
			base.OnPaint(args);
			try
			{
				PaintSignalView(args.Graphics, args.ClipRectangle);
			}
			catch (Exception)
			{ 
			}
		}
		
		/// <summary>Go further to the <strong>visual heart</strong> of the control with the given graphics and the selected paint area.
		///	Usefull when the Paint event is already used up.</summary>
		protected void PaintSignalView(Graphics g, Rectangle area)
		{
			// Paint background
			this.paintBackground(g, area, area);

			// Control elements (titleLabel, yLabel, xLabel, xAxis, yAxis)
			foreach (SimpleControl control in this.simpleControls)
			{
				if (control.Visible)
				{
					control.Paint(new PaintEventArgs(g, area));
				}
			}

			// Channel (painting the markers)
			if (channelRectangle.Width > 0 && channelRectangle.Height > 0)
			{
				System.Drawing.Drawing2D.GraphicsState g_state = g.Save();
				g.SetClip(new Rectangle(
					channelRectangle.Location,
					new Size(channelRectangle.Width, channelRectangle.Height)));

				paintMarkers(new PaintEventArgs(g, area));
				g.DrawRectangle(new System.Drawing.Pen(this.ForeColor),
					channelRectangle.X, channelRectangle.Y, 
					channelRectangle.Width-1, channelRectangle.Height-1);

				g.Restore(g_state);
			}
			g.DrawRectangle(new System.Drawing.Pen(this.ForeColor),
				channelRectangle.X, channelRectangle.Y, 
				channelRectangle.Width-1, channelRectangle.Height-1);

			//If control is somehow resized, then the existing bitmap does not fit anymore,
			//therefore we take this time to create a new one.
			if (mouseDownInChannelRect && !pleaseSelfPaint)
			{
				pleaseSelfPaint = true;
				try
				{
					bmpBeforeDrag = grabRectangle(channelRectangle);
					OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, MouseMovePos.X, MouseMovePos.Y, 0));
				}
				finally
				{
					pleaseSelfPaint = false;
				}
			}
		}

		/// <summary>Paint the markers.</summary>
		protected void paintMarkers(PaintEventArgs args)
		{
			MarkerScreenArgs marScreenArgs = new MarkerScreenArgs(channelRectangle, rangeX, RangeD.NaN);
			
			foreach (SignalViewChannel svc in channel)
				svc.PaintMarkers(args);
			
			foreach (SignalViewAxis sva in AxesY)
				sva.PaintMarkers(args);
			
			XAxis.PaintMarkers(args);
			
			lock (markerLock)
			{
				foreach (Marker m in marker)
					if (m != null && rangeX.Intersects(m.RangeX))
						if (Double.IsNegativeInfinity(m.RangeY.Low) && Double.IsPositiveInfinity(m.RangeY.High))
							m.Paint(args, marScreenArgs);
			}
		}


		/// <summary>
		/// Called when redrawing of the background of client area occurs.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs args)
		{
			this.paintBackground(args.Graphics, args.ClipRectangle, this.ClientRectangle);
		}

		/// <summary>Paint the background and the grid.</summary>
		private void paintBackground(Graphics dc, Rectangle paintRect, Rectangle controlRect)
		{
			// Background and channel area
			dc.FillRectangle(brushBackground, controlRect);
			dc.FillRectangle(brushChannelBackground, channelRectangle);

			// Restrictions - no channelRectangle -> nothing to do
			if (channelRectangle.Width > 0 && channelRectangle.Height > 0)
			{
				if (this.grid != null)
				{
					// The horizontal grid follows the y range of the channel whose index is
					// MasterYAxis, which is an axis index used here as a channel index; channel 0
					// is used when no such channel exists.
					this.grid.Draw(dc, channelRectangle, rangeX, MasterYAxis < channel.Count ? channel[MasterYAxis].RangeY : channel[0].RangeY, paintRect);
				}
			}
		}
		#endregion
		#region default actions: events
		/// <summary>Called when moving with mouse in mouse mode User.</summary>
		protected virtual void OnMouseModeUserPaint(MouseModeUserPaintEventArgs args)
		{
			if (onMouseModeUserPaint != null)
				onMouseModeUserPaint(this, args);
		}
		#endregion
		#endregion

		/// <summary>Decimates the data of the signal. Data will appear on the screen like
		/// the original, but you don't loose information because of scrolling and zooming.</summary>
		protected RangeD[] decimateData(Signal s, int numPoints)
		{
			if (s is Signals.SignalS)
				return decimateData((Signals.SignalS)s, numPoints);
			else if (s is Signals.SignalD)
				return decimateData((Signals.SignalD)s, numPoints);
			return null;
		}
		
		/// <summary>Decimates the data of the signal. Data will appear on the screen like
		/// the original, but you don't loose information because of scrolling and zooming.</summary>
		protected RangeD[] decimateData(Signals.SignalS s, int numPoints)
		{
			RangeD[] rd = new RangeD[numPoints];
			
			double increment = (double)s.Data.Length / (double)numPoints;
			switch (drawingMethod)
			{
				case DrawingMethods.MinMax:
					int l, u = 0;
					for (int i = 0; i < numPoints; i++)
					{
						l = u;
						// Bucket i covers the samples from the previous upper bound to
						// (i+1)*increment, capped at the last index. For example, 1000 samples
						// into 100 points gives buckets 0..10, 10..20 and so on, with neighbouring
						// buckets sharing one edge sample.
						u = (int)System.Math.Min((i+1)*increment, (double)s.Data.Length-1);
						rd[i] = (RangeD)ArrayTools.Range(s.Data, l, u);
					}
					break;
			}

			return rd;
		}
		
		/// <summary>Decimates the data of the signal. Data will appear on the screen like
		/// the original, but you don't loose information because of scrolling and zooming.</summary>
		protected RangeD[] decimateData(Signals.SignalD s, int numPoints)
		{
			RangeD[] rd = new RangeD[numPoints];
			
			double increment = (double)s.Data.Length / (double)numPoints;
			switch (drawingMethod)
			{
				case DrawingMethods.MinMax:
					int l, u = 0;
					for (int i = 0; i < numPoints; i++)
					{
						l = u;
						u = (int)System.Math.Min((i+1)*increment, (double)s.Data.Length-1);
						rd[i] = ArrayTools.Range(s.Data, l, u);
					}
					break;
			}

			return rd;
		}
		
		/// <summary>Plot data which has been decimated first to adapt on your screen or printer.</summary>
		protected GraphicsPath paintDecimatedData(RangeD[] data, PaintEventArgs args)
		{
			// At least one decimated point per pixel column of the client area is required.
			if (data.Length < ClientRectangle.Width)
				throw(new Exception("paintDecimatedData on SignalDisplay: there are too few points in RangeD[] data!"));

			// Paint signal
			Graphics dc = args.Graphics;
			GraphicsPath gp = new GraphicsPath();
			Rectangle rect = new Rectangle(ClientRectangle.Location, ClientRectangle.Size);
			double increment = (double)data.Length / (double)rect.Width;
			int l = 0, u = 0, il = 0, iu = 0;
			switch (drawingMethod)
			{
				case DrawingMethods.MinMax:
					u = 0;
					for (int i = 0; i < rect.Width; i++)
					{
						l = u;
						u = (int)System.Math.Min((i+1)*increment, (double)data.Length-1);

						RangeD i2 = dByte2Y + ArrayTools.Range(data, l, u) * rangeByte2Y;

						il = (int)i2.Low;
						iu = (int)i2.High;
						// Spans under 2 pixels are drawn as a short horizontal stroke, so flat
						// stretches still stay visible.
						if (iu - il < 2 && iu - il > -1)
						{
							gp.StartFigure();
							gp.AddLine(rect.Left + i, il, rect.Left + i + 1, il);
						}
						else
						{
							gp.StartFigure();
							gp.AddLine(rect.Left + i, il, rect.Left + i, iu);
						}
					}
					break;
			}
			return gp;
		}

		#region interface ISignalViewBase
		/// <summary>
		/// Transform a point from local coordinates to the 
		/// coordinates of the root container for this view.
		/// </summary>
		/// <param name="point">Point in local coordinates.</param>
		/// <returns>Point in root coordinate system.</returns>
		Point ISimpleContainer.PointToRoot(Point point)
		{
			return point;
		}

		/// <summary>
		/// Force layout of this view.
		/// </summary>
		void ISimpleContainer.InvalidateLayout()
		{
			this.DoLayout();
		}

		/// <summary>
		/// Force layout of this view.
		/// </summary>
		/// <param name="control">Visual element that changed layout.</param>
		void ISimpleContainer.InvalidateLayout(SimpleControl control)
		{
			this.DoLayout();
		}

		/// <summary>
		/// All controls belonging to this view.
		/// </summary>
		System.Collections.Generic.ICollection<SimpleControl> ISimpleContainer.Controls
		{
			get
			{
				return this.simpleControls;
			}
		}

		/// <summary>
		/// Invalidate view (trigger repainting).
		/// </summary>
		void ISimpleContainer.Invalidate()
		{
			Invalidate();
		}

		/// <summary>
		/// Invalidate view (trigger repainting).
		/// </summary>
		/// <param name="rect">Area that needs paint.</param>
		void ISimpleContainer.Invalidate(Rectangle rect)
		{
			Invalidate(rect);
		}

		/// <summary>
		/// Obtain a GDI+ graphics object for drawing on this view.
		/// </summary>
		/// <returns>Graphics object.</returns>
		Graphics ISimpleContainer.CreateGraphics()
		{
			return CreateGraphics();
		}
		#endregion

	}
}
