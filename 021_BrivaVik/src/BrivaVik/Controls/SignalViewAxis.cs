using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Ranges;

namespace BrivaVik.Controls
{
	/// <summary>
	/// SignalViewAxis class is used to draw X or Y axis for SignalView.
	/// </summary>
   public class SignalViewAxis : IMarkerCanvas
	{
      #region Fields
		internal SignalView signalView;
		internal bool isPrimary;
		internal Axis axis;
		internal LeftRightAlignment position;
		internal AxisMouseModes mouseMode;
      internal ContextMenuStrip contextMenu;
      internal List<Marker> markerList = null;
      private MarkerCollection markerCollection;
      private IScrollable scrollable;
		#endregion

		#region Public methods

      /// <summary>
      /// Context menu, associated with the axis
      /// </summary>
      public ContextMenuStrip ContextMenu
      {
         get { return contextMenu;}
         set { contextMenu = value;}
      }

      /// <summary>
      /// Collection of markers in the <see cref="SignalView"/>
      /// </summary>
      public IList<Marker> Marker
      {
         // This returns the same list the axis paints from, so changes through it show on the next
         // paint.
         get { return this.markerList; }
      }

		/// <summary>
		/// Axis visibility
		/// </summary>
		public bool Visible
		{
			get { return axis.Visible; }
			set { axis.Visible = value; }
		}
		
		/// <summary>
		/// Axis location in the screen
		/// </summary>
		public LeftRightAlignment Position
		{
			get { return position; }
			set 
			{
				// Values not defined in the enum are rejected before any change is made.
				if ( ! Enum.IsDefined(typeof(LeftRightAlignment), value) )
					throw new ArgumentException("Incorrect axis position ", "Position");
			
				// The change handler runs only when the value actually changes.
				if ( position != value )
				{
					position = value;
               positionChange();
				}
			}
		}
		
		/// <summary>
		/// AxisMouseMode property
		/// </summary>
		public AxisMouseModes MouseMode
		{
			get { return mouseMode; }
			set 
			{ 
				if ( ! Enum.IsDefined(typeof(AxisMouseModes), value) )
					throw new ArgumentException("Incorrect axis mouse mode", "MouseMode");
			
				if ( mouseMode != value )
				{
					mouseMode = value;
					mouseModeChange();
				}
			}
		}
		
		/// <summary>
		/// Axis unit-text font
		/// </summary>
		public Font Font
		{
			get { return axis.Font; }
			set { axis.Font = value; }
		}

		/// <summary>
		/// Axis unit-text color
		/// </summary>
		public Color Color
		{
			get { return axis.ForeColor; }
			set { axis.ForeColor = value; }
		}
		
		/// <summary>
		/// Unit-text alignment
		/// </summary>
		public ContentAlignment TextAlign
		{
			get { return axis.TextAlign; }
			set { axis.TextAlign = value; }
		}
      
      /// <summary>
      /// Channel collection
      /// </summary>
		public ISignalViewChannel[] Channels
		{
			get
			{
               List<ISignalViewChannel> l = new List<ISignalViewChannel>();

               // A channel is listed only if its Y axis is this exact instance; a new array is
               // built on every read.
               foreach (SignalViewChannel channel in signalView.channel)
                  if (channel.YAxis == this)
                     l.Add(channel);

               return l.ToArray();
         }
      }

      #endregion

		#region Constructors
		internal SignalViewAxis(SignalView signalView, Axis axis)
			:this(signalView, false, axis,  LeftRightAlignment.Left, AxisMouseModes.Translate)
		{}

      internal ChangeableList<double> values = new ChangeableList<double>();

		internal SignalViewAxis(SignalView signalView, bool isPrimary, Axis axis, LeftRightAlignment position, AxisMouseModes mode)
		{
         // An axis starts as not scrollable and only this class can replace that.
         this.Scrollable = new NotScrollable();
			
			this.signalView = signalView;
			this.isPrimary = isPrimary;
			this.axis = axis;
			this.position = position;
			this.mouseMode = mode;
			
			this.markerList = new List<Marker>();
			// The marker collection wraps markerList, so markerList must be created first.
			this.markerCollection = new MarkerCollection(this);

         // Any change to the values list makes the axis repaint.
         values.Changed += new EventHandler(values_Changed);
		}

      void values_Changed(object sender, EventArgs e)
      {
         axis.Invalidate();
      }
		#endregion

      #region IMarkerCanvas Members
      /// <summary>
      /// </summary>
      /// <param name="args"></param>
      public void PaintMarkers(PaintEventArgs args)
      {
         paintMarkers(args);
      }

      public BrivaVik.Ranges.RangeD RangeX
      {
         get
         {
            // An axis maps only its own direction; the other direction is fixed at [-1, 1].
            if (axis.Orientation != Axis.AxisOrientation.Horizontal)// for X axis return range of channels, for Y return constant [-1, 1]
               return new RangeD(-1, 1);
            else
               return axis.Range;
         }
      }

      public BrivaVik.Ranges.RangeD RangeY
      {
         get
         {
            if (axis.Orientation != Axis.AxisOrientation.Vertical) // for Y axis return range of channels, for X return constant [-1, 1]
               return new RangeD(-1, 1);
            else
               return axis.Range;
         }
      }


      public System.Drawing.Rectangle DisplayRectangle
      {
         get
         {
            return axis.ClientRectangle;
         }
      }

      public IScrollable Scrollable
      {
          get { return scrollable; }
          private set { scrollable = value; }
      }

      public bool DisplayValuesWithoutUnitPrefix
      {
         get
         {
            return axis.DisplayValuesWithoutUnitPrefix;
         }
         set
         {
            axis.DisplayValuesWithoutUnitPrefix = value;
         }
      }

      /// <summary>
      /// </summary>
      /// <param name="p"></param>
      /// <returns></returns>
      public Point SignalToScreen(PointD p)
      {
         return new Point(SignalToScreenX(p.X), SignalToScreenY(p.Y));
      }

      /// <summary>
      /// Transforms range of data from signalobject coordinates to screen coordinates.<br/>
      /// Y-direction is down as usual in Windows GDI. But X-direction is 
      /// also down not right as in original coordinate system 
      /// when returning RangeI object.
      /// </summary>
      /// <param name="rangeX">range in the signal domain</param>
      /// <param name="rangeY">range in the signal domain</param>
      /// <returns></returns>
      public System.Drawing.Rectangle SignalToScreen(BrivaVik.Ranges.RangeD rangeX, BrivaVik.Ranges.RangeD rangeY)
      {
         // Only the axis direction comes from the given ranges; the other side spans the whole
         // channel rectangle.
         Rectangle r = signalView.ChannelRectangle;

         Point p1 = SignalToScreen(new PointD(rangeX.Low, rangeY.Low));
         Point p2 = SignalToScreen(new PointD(rangeX.High, rangeY.High));
         if (axis.Orientation == Axis.AxisOrientation.Horizontal)
            return new Rectangle(
               Math.Min(p1.X, p2.X),
                  r.Top,
               Math.Abs(p1.X - p2.X),
                  r.Height);
         else
            return new Rectangle(
               r.Left,
               Math.Min(p1.Y, p2.Y),
               r.Width,
               Math.Abs(p1.Y - p2.Y));
      }
      /// <summary>
      /// Transforms point from screen coordinates to data coordinates
      /// </summary>
      /// <param name="p"></param>
      /// <returns></returns>
      public PointD ScreenToSignal(Point p)
      {
         return ScreenToSignal(p.X, p.Y);
      }
      
      /// <summary>
      /// Transforms point data from screen coordinates to signal object 
      /// coordinates.
      /// </summary>
      /// <param name="x"></param>
      /// <param name="y"></param>
      /// <returns></returns>
      public PointD ScreenToSignal(int x, int y)
      {
         Rectangle r = signalView.ChannelRectangle;
         // Points on the edges are accepted; anything outside the channel rectangle throws.
         if (x < r.Left || r.Right < x)
         {
            throw new ArgumentOutOfRangeException("screenX parameter is outside drawable area");
         }
         if (y < r.Top || r.Bottom < y)
         {
            throw new ArgumentOutOfRangeException("screenY parameter is outside drawable area");
         }
         // Screen Y grows downward, so Y is measured from the bottom over a negative height. For
         // example, with Top 0, Bottom 100 and a range of 0 to 10, y = 25 gives 7.5.
         return new PointD(
            RangeX.Low + (x - r.Left) * RangeX.Length / r.Width,
            RangeY.Low + (y - r.Bottom) * RangeY.Length / (r.Top - r.Bottom)
            );
      }

      /// <summary>
      /// Transform X-coordinate from signal to screen
      /// </summary>
      /// <param name="x"></param>
      /// <returns></returns>
      public int SignalToScreenX(double x)
      {
         Rectangle r = signalView.ChannelRectangle;
         // Values outside the range are clamped to its ends, so the result stays within the
         // rectangle.
         x = RangeX.Limit(x);
         // For example, with a range of 0 to 10, Left 20 and Width 200, x = 5 maps to 120.
         return (int)Math.Round((x - RangeX.Low) * r.Width / RangeX.Length + r.Left);
      }

      /// <summary>
      /// Transform signal range to screen range
      /// </summary>
      /// <param name="rangeX"></param>
      /// <returns></returns>
      public RangeI SignalToScreenX(RangeD rangeX)
      {
         return new RangeI(SignalToScreenX(rangeX.Low), SignalToScreenX(rangeX.High));
      }

      /// <summary>
      /// Transform Y-coordinate from signal to screen
      /// </summary>
      /// <param name="y"></param>
      /// <returns></returns>
      public int SignalToScreenY(double y)
      {
         Rectangle r = signalView.ChannelRectangle;
         y = RangeY.Limit(y);
         // Measuring from High makes larger values appear higher; with a range of 0 to 10, Top 0
         // and Height 100, y = 7.5 maps to 25.
         return (int)Math.Round((RangeY.High - y) * r.Height / RangeY.Length + r.Top);
      }

      /// <summary>
      /// Convert range from signal to screen
      /// </summary>
      /// <param name="rangeY"></param>
      /// <returns></returns>
      public RangeI SignalToScreenY(RangeD rangeY)
      {
         return new RangeI(SignalToScreenY(rangeY.Low), SignalToScreenY(rangeY.High));
      }

      /// <summary>
      /// </summary>
      /// <param name="x"></param>
      /// <returns></returns>
      public double ScreenToSignalX(int x)
      {
         Rectangle r = signalView.ChannelRectangle;
         // Unlike ScreenToSignal, this does not check bounds, so points outside the rectangle give
         // values outside the range.
         return RangeX.Low + (double)(x - r.Left) / r.Width * RangeX.Length;
      }

      /// <summary>
      /// </summary>
      /// <param name="rangeX"></param>
      /// <returns></returns>
      public RangeD ScreenToSignalX(RangeI rangeX)
      {
         return new RangeD(ScreenToSignalX(rangeX.Low), ScreenToSignalX(rangeX.High));
      }

      /// <summary>
      /// </summary>
      /// <param name="y"></param>
      /// <returns></returns>
      public double ScreenToSignalY(int y)
      {
         Rectangle r = signalView.ChannelRectangle;
         // This is the inverse of SignalToScreenY, apart from the clamping done there.
         return RangeY.High + (double)(r.Top - y) / r.Height * RangeY.Length;
      }

      /// <summary>
      /// </summary>
      /// <param name="rangeY"></param>
      /// <returns></returns>
      public RangeD ScreenToSignalY(RangeI rangeY)
      {
         return new RangeD(ScreenToSignalY(rangeY.Low), ScreenToSignalY(rangeY.High));
      }

      #endregion
		
		#region Protected methods
		/// <summary>
		/// Paint all the SignalViewAxis markers
		/// </summary>
		/// <param name="args">PaintEventsArgs</param>
		protected void paintMarkers(PaintEventArgs args)
		{
			// The screen arguments are built once and shared by every marker.
			MarkerScreenArgs markerScreenArgs = new MarkerScreenArgs(signalView.ChannelRectangle, RangeX, RangeY);
		
			foreach(Marker marker in this.markerList)
			{
            // Null entries in the list are skipped, and markers lying wholly outside the visible
            // ranges are not painted.
            if (marker != null)
            {
               if (RangeX.Intersects(marker.RangeX) && RangeY.Intersects(marker.RangeY))
						marker.Paint(args, markerScreenArgs);
				}
			}
		}
		#endregion
		
		#region Private methods
		private void positionChange()
		{}

		private void mouseModeChange()
		{}
		#endregion
	}
}
