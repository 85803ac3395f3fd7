using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms;
using System.ComponentModel;
using BrivaVik.Ranges;

namespace BrivaVik.Controls
{
    // IMarkerCanvas is declared once, in IMarkerCanvas.cs.

    /// <summary>
    /// A channel that contains a signal.
    /// </summary>
    public class SignalViewChannel: SimpleControls.SimpleControl, ISignalViewChannel, IMarkerCanvas, IChangeable
    {
        /// <summary>
        /// The parent diagram.
        /// </summary>
        private SignalView parentView = null;

        /// <summary>
        /// Text of the ylabel displayed in the title bar.
        /// </summary>
        internal string Label;

        /// <summary>
        /// Pen used for drawing the signal.
        /// </summary>
        internal Pen LinePen = null;

        /// <summary>
        /// Additional pen; it is set together with <see cref="SignalViewChannel.LinePen"/>.
        /// </summary>
        internal Pen MarkerPen = null;

        /// <summary>
        /// Additional pen; it is set together with <see cref="SignalViewChannel.LinePen"/>.
        /// </summary>
        internal Pen BasePen = null;


        /// <summary>
        /// Autoscale according to initial version.
        /// </summary>
        internal bool AutoScaleYActive;

        /// <summary>
        /// Autoscaling mode
        /// </summary>
        internal AutoScaleYModes YScaleMode;

        /// <summary>
        /// Autoscale basis for this signal.
        /// 
        /// <para>
        /// The autoscale mode determines which signals to collect statistics
        /// from. <see cref="AutoScaleYRanges.Visible"/> means only the visible
        /// range is used for determining scale and offset parameters.
        /// </para>
        /// </summary>
        internal AutoScaleYRanges YRangeMode = AutoScaleYRanges.Visible;

        /// <summary>
        /// Y-range.
        /// </summary>
        internal RangeD YRange = new RangeD();

        /// <summary>
        /// Axis used for this signal's vertical scale.
        /// </summary>
        internal SignalViewAxis YAxis = null;


        /// <summary>
        /// The signal object the SignalViewChannel should display.
        /// </summary>
        internal BrivaVik.Signals.Signal BoundSignal = null;

        /// <summary>
        /// List of all markers of this channel.
        /// </summary>
        internal ChangeableList<Marker> MarkerList = null;

        /// <summary>
        /// Collection of all markers of this channel.
        /// </summary>
        private readonly MarkerCollection markerCollection;

        /// <summary>
        /// How to draw.
        /// 
        /// <para>
        /// <see cref="SignalViewChannel.DrawingMethod"/> determines how signals are drawn.
        /// Depending on the setting, a signal sample may be converted into one or more points,
        /// or into an average aggregation of signal points.
        /// </para>
        /// 
        /// <para>
        /// If <see cref="Signals.Signal.Length"/> is much smaller than the client area, GDI+ may struggle to
        /// correctly approximate lines between signal sample points. It is therefore recommended to
        /// enable fill mode if <see cref="Signals.Signal.Length"/> is far smaller than <see cref="Control.ClientSize"/>.
        /// </para>
        /// </summary>
        internal BrivaVik.Signals.DrawingMethods DrawStyle;

        /// <summary>
        /// Tells whether the offset and scale has yet been determined with
        /// respect to the Control's actual dimensions. If this is false,
        /// OnInvalidate will cause painting methods to recalculate
        /// the offset and scale if needed.
        /// </summary>
        private bool offsetScaleValid = false;

        /// <summary>
        /// Offset used for conversion from Y-coordinates
        /// to screen coordinates.
        /// </summary>
        private double screenOffsetY = 0;
        /// <summary>
        /// Screen pixels per signal unit on the y-axis, as set by CalcDrawingOffsetScale. It is
        /// negative because screen y grows downward. Example: with client Top 0, Bottom 200 and
        /// YRange 0..10, the scale is (0 - 200) / 10 = -20.
        /// </summary>
        private double screenScaleY = 0;
        /// <summary>
        /// Pixel y of a raw sample value of zero. It is built from the channel's YRange and the
        /// bound signal's own OffsetY, so the paint routines can map raw sample data without first
        /// converting it to units.
        /// </summary>
        private double signalOffsetY = 0;
        /// <summary>
        /// Combined scale, the signal's ScaleY times screenScaleY. A raw sample v is drawn at
        /// signalOffsetY + v * signalScaleY. Example: ScaleY 0.5 and screenScaleY -20 give -10
        /// pixels per raw count.
        /// </summary>
        private double signalScaleY = 0;
        /// <summary>
        /// Holds the last path built for the bound signal. Paint redraws it as long as IsPathValid
        /// is true. OnInvalidate and a change of Signal clear the flag, so any change in range,
        /// size or data forces a rebuild.
        /// </summary>
        private struct PathCache
        {
            public bool IsPathValid;
            public System.Drawing.Drawing2D.GraphicsPath Path;
        }
        private PathCache pathCache = new PathCache();
        /// <summary>
        /// Stored as fields so the same delegate instances can later be unsubscribed from the old
        /// signal or range.
        /// </summary>
        private readonly EventHandler signalChangedHandler;
        private readonly EventHandler rangeYChangedHandler;

        /// <summary>
        /// Backing delegates for the events below. The event accessors change them through
        /// CompareExchange loops.
        /// </summary>
        private EventHandler changed = null;
        private EventHandler signalChanged = null;
        private EventHandler rangeXChanged = null;
        private EventHandler rangeYChanged = null;
        private EventHandler axisYChanged = null;

        /// <summary>
        /// The signal view's ylabel.
        /// </summary>
        public string Text { get { return Label; } set { Label = value; } }

        /// <summary>
        /// The pen used by OnPaint to draw the signal.
        /// </summary>
        public Pen Pen { get { return LinePen; } set { MarkerPen = LinePen = BasePen = value; } }

        /// <summary>
        /// How to draw.
        /// 
        /// <para>
        /// <see cref="SignalViewChannel.DrawingMethod"/> determines how signals are drawn.
        /// Depending on the setting, a signal sample may be converted into one or more points,
        /// or into an average aggregation of signal points.
        /// </para>
        /// 
        /// <para>
        /// If <see cref="Signals.Signal.Length"/> is much smaller than the client area, GDI+ may struggle to
        /// correctly approximate lines between signal sample points. It is therefore recommended to
        /// enable fill mode if <see cref="Signals.Signal.Length"/> is far smaller than <see cref="Control.ClientSize"/>.
        /// </para>
        /// </summary>
        public BrivaVik.Signals.DrawingMethods DrawingMethod { get { return DrawStyle; } set { DrawStyle = value; } }

        /// <summary>
        /// This value is deprecated.
        ///
        /// <para>
        /// Use <see cref="SignalViewChannel.AutoScaleXNow"/> or
        /// <see cref="SignalViewChannel.AutoScaleYNow"/> to autoscale.
        /// </para>
        /// </summary>
        /// 
        /// <remarks>
        /// For X range see <see cref="SignalViewChannel.AutoScaleX"/> instead.
        /// For Y range see <see cref="SignalViewChannel.AutoScaleY"/> instead.
        ///
        /// <para>
        /// The setter has no effect. The getter returns <see cref="SignalViewChannel.AutoScaleY"/> if
        /// <see cref="SignalView.autoScaleX"/> is true, otherwise false.
        /// </para>
        /// </remarks>
        [Obsolete]
        public bool AutoScale { get { return parentView.autoScaleX ? AutoScaleYActive : false; } set { } }

        /// <summary>
        /// Always false. Setting this property is not supported.
        /// </summary>
        public bool SeparateRangeX { get { return false; } set { throw new System.NotSupportedException(); } }

        /// <summary>
        /// Gets or sets whether the channel automatically scales the x-axis.
        /// </summary>
        /// <remarks>
        /// This setting applies to the parent diagram!
        /// </remarks>
        public bool AutoScaleX { get { return parentView.autoScaleX; } set { parentView.AutoScaleX = value; } }

        /// <summary>
        /// The signal view's x-scale.
        /// </summary>
        /// <remarks>
        /// This property is shared among all channels of the SignalView.
        /// </remarks>
        public RangeD RangeX { get { return parentView.rangeX; } set { parentView.RangeX = value; } }



        /// <summary>
        /// Gets whether this channel uses its own y-range instead of a shared y-axis.
        /// Setting this value has no effect.
        /// </summary>
        /// 
        /// <remarks>
        /// This value is deprecated.
        /// Use <see cref="SignalViewChannel.AxisY"/> instead.
        /// </remarks>
        [Obsolete]
        public bool SeparateRangeY { get { return YAxis == null; } set { } }

        /// <summary>
        /// This value gets or sets whether <see cref="SignalViewChannel.AutoScaleYNow"/>
        /// is applied whenever <see cref="SignalViewChannel.Signal"/> is changed.
        /// </summary>
        public bool AutoScaleY
        {
            get
            {
                return this.AutoScaleYActive;
            }
            set
            {
                this.AutoScaleYActive = value;

                // Channels whose YAxis equals this one's get the same autoscale flag. When YAxis
                // is null, that is every channel without a shared axis.
                for (int i = 0; i < parentView.channel.Count; i++)
                    if (this.parentView.channel[i].YAxis == YAxis)
                        this.parentView.channel[i].AutoScaleYActive = this.AutoScaleYActive;


                // Turning autoscaling on applies it at once. Turning it off keeps the current
                // range.
                if (this.AutoScaleYActive)
                {
                    this.autoScaleYNow();
                }

            }
        }

        /// <summary>
        /// Autoscaling mode.
        /// </summary>
        [DefaultValue(AutoScaleYModes.Free)]
        public AutoScaleYModes AutoScaleYMode
        {
            get
            {
                return this.YScaleMode;
            }
            set
            {
                if (this.YScaleMode != value)
                {
                    this.YScaleMode = value;
                    // A mode change rescales immediately, even when AutoScaleYActive is false.
                    this.autoScaleYNow();
                }
            }
        }

        /// <summary>
        /// Which signal data to take into account when autoscaling.
        /// </summary>
        [DefaultValue(AutoScaleYRanges.Visible)]
        public AutoScaleYRanges AutoScaleYRange
        {
            get
            {
                return this.YRangeMode;
            }
            set
            {
                if (this.YRangeMode != value)
                {
                    this.YRangeMode = value;
                    this.autoScaleYNow();
                }
            }
        }

        /// <summary>
        /// Specifies the y-axis that this signal view channel should use.
        /// </summary>
        public SignalViewAxis AxisY {
            get {
                return YAxis;
            }
            set {
                if (YAxis != value) {
                    // A non-null axis must belong to this channel's own view and be registered in its
                    // axis list. Otherwise an exception is thrown and YAxis stays unchanged.
                    if (value != null && value.signalView != this.parentView) throw new System.Exception(Lookup.Strings.a(8122) + parentView.GetType().Name);
                    if (value != null && !parentView.yAxis.Contains(value)) throw new System.Exception(Lookup.Strings.a(8020) + parentView.GetType().Name);
                    YAxis = value;
                    // Only YAxis is swapped here. YRange is not rebound, unlike in AxisYIndex.
                    OnAxisYChanged(null);
                }
            }
        }

        /// <summary>
        /// Index of the y-axis that this signal view channel should use.
        /// </summary>
        /// <remarks>
        /// Use -1 to have an individual scale for this signal view channel.
        /// </remarks>
        [Obsolete]
        public int AxisYIndex {
            get {
                if (YAxis == null) return -1; else return parentView.yAxis.IndexOf(YAxis);
            }
            set {
                if (value < -1) throw new ArgumentOutOfRangeException(Lookup.Strings.a(8053));
                if (value >= parentView.yAxis.Count) throw new ArgumentOutOfRangeException(Lookup.Strings.a(8053));
                if (parentView.yAxis.IndexOf(YAxis) != value) {
                    // The handler is detached from the old range first, so the old range's changes
                    // no longer trigger redraws after this channel leaves it.
                    if (this.YRange != null) this.YRange.Changed -= this.rangeYChangedHandler;

                    if (value == -1) {
                        YAxis = null;
                        // With -1 the channel gets a private copy of the current range, so it
                        // keeps its scale but no longer shares updates.
                        YRange = new RangeD(YRange);
                        YRange.Changed += rangeYChangedHandler;
                        if (AutoScaleYActive) this.autoScaleYNow();
                    } else {
                        YAxis = parentView.yAxis[value];
                        // With an axis, the channel holds the axis range object itself, so changes
                        // to the axis range invalidate this channel.
                        YRange = YAxis.axis.Range;
                        YRange.Changed += rangeYChangedHandler;
                    }
                }
            }
        }

        /// <summary>
        /// The signal view's y-scale.
        /// </summary>
        public RangeD RangeY {
            get {
                return this.YRange;
            }
            set {
                // Set updates the range object in place, so every holder of the same instance sees
                // the new values. A manual range always switches autoscaling off.
                this.YRange.Set(value);
                this.AutoScaleYActive = false;

                // if the axis we're using is non-default,
                // set the value for all other channels using that axis
                if (YAxis != null) {
                    for (int i = 0; i < this.parentView.channel.Count; i++) {
                        if (this.parentView.channel[i] == null) continue;
                        if (this.parentView.channel[i].YAxis == YAxis) {
                            this.parentView.channel[i].YRange = YRange;
                            this.parentView.channel[i].AutoScaleYActive = false;
                        }
                    }
                    YAxis.axis.Range = value;
                }
            }
        }

        /// <summary>
        /// The signal object the SignalViewChannel should display.
        /// </summary>
        public BrivaVik.Signals.Signal Signal {
            get {
                return BoundSignal;
            }
            set {
                if (this.BoundSignal != value) {
                    // Unsubscribes from the old signal before the swap, so its later changes stop
                    // reaching this channel.
                    if (this.BoundSignal != null) this.BoundSignal.Changed -= this.signalChangedHandler;
                    this.BoundSignal = value;
                    // The cached path belongs to the old signal and must not be redrawn.
                    this.pathCache.IsPathValid = false;
                    if (this.BoundSignal != null)
                        this.BoundSignal.Changed += this.signalChangedHandler;
                    this.OnSignalChanged(null);
                    // X is autoscaled before Y because GetSignalRangeY measures only the part
                    // inside the current rangeX.
                    if (parentView.autoScaleX) parentView.autoScaleXNow();
                    if (this.AutoScaleYActive) {
                        this.autoScaleYNow();
                    }
                    // The unit of a shared axis follows the signal that was set last.
                    if (YAxis != null) {
                        if (this.BoundSignal == null)
                            YAxis.axis.Unit = null;
                        else
                            YAxis.axis.Unit = this.BoundSignal.UnitY;
                    }
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// The SignalViewChannel's marker collection.
        /// It contains all <see cref="Marker"/> on this channel.
        /// </summary>
        public MarkerCollection Marker {
            get {
                return markerCollection;
            }
        }
        IList<Marker> ISignalViewChannel.Marker {
            get {
                return markerCollection;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalViewChannel"/> class
        /// and associates it with a container.
        /// </summary>
        /// <param name="signalView">The container with which to associate this control.</param>
        public SignalViewChannel(SignalView signalView) : base(signalView)
        {
            // parentView must be set first: later property accessors read rangeX and the channel
            // list from it.
            parentView = signalView;
            Margin = new Padding(0);
            Padding = new Padding(0);
            this.MarkerList = new ChangeableList<Marker>();
            this.MarkerList.Changed += this.onMarkerListChanged;
            this.markerCollection = new MarkerCollection(this);
            this.signalChangedHandler = new EventHandler(this.signal_Changed);
            // The handler is stored so AxisYIndex can detach it when YRange is replaced.
            this.YRange.Changed += rangeYChangedHandler = new EventHandler(this.OnRangeYChanged);
            // Pen assignment sets LinePen, MarkerPen and BasePen together.
            Pen = new Pen(Color.Black);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SignalViewChannel"/> class
        /// and associates it with a container.
        /// </summary>
        /// <param name="signalView">The container with which to associate this control.</param>
        /// <param name="color">Color of the pen used for drawing the signal.</param>
        public SignalViewChannel(SignalView signalView, Color color) : this(signalView)
        {
            // Replaces the black pens created by the base constructor.
            Pen = new Pen(color);
        }

        /// <summary>
        /// Clears all markers of the channel.
        /// </summary>
        public void ClearMarkers()
        {
            this.MarkerList.Clear();
            this.Invalidate();
        }

        /// <summary>
        /// Converts a point from screen coordinates to signal coordinates.
        /// </summary>
        public PointD ScreenToSignal(Point p) { return ScreenToSignal(p.X, p.Y); }

        /// <summary>
        /// Converts a point from screen coordinates to signal coordinates.
        /// </summary>
        public PointD ScreenToSignal(int x, int y)
        {
            // Only points inside the channel rectangle are accepted. Anything else throws
            // ArgumentOutOfRangeException. The y term divides by Top - Bottom, so the bottom edge
            // maps to YRange.Low and the top edge to YRange.High.
            Rectangle diagramRect = parentView.channelRectangle;
            RangeD rangeX = parentView.rangeX;
            if (x < diagramRect.Left || diagramRect.Right < x) throw new ArgumentOutOfRangeException("x");
            if (y < diagramRect.Top || diagramRect.Bottom < y) throw new ArgumentOutOfRangeException("y");

            return new PointD(
                rangeX.Low + (x - diagramRect.Left) * rangeX.Length / diagramRect.Width,
                this.YRange.Low + (y - diagramRect.Bottom) * this.YRange.Length / (diagramRect.Top - diagramRect.Bottom)
                );
        }

        /// <summary>
        /// Paints the actual Signal onto the Drawing surface.
        /// </summary>
        public void paintSignal(System.Windows.Forms.PaintEventArgs args)
        {
            if (this.BoundSignal == null) return;
            if (this.BoundSignal.Data == null) return;
            // A cached path is reused as is. If drawing it throws, the cache is dropped and the
            // path is rebuilt below in the same paint.
            if (pathCache.IsPathValid) {
                try {
                    args.Graphics.DrawPath(this.Pen, pathCache.Path);
                    return;
                } catch (System.Exception) {
                    pathCache.IsPathValid = false;
                }
            }

            // A zero-length YRange makes the scales infinite in CalcDrawingOffsetScale. Painting
            // is skipped then, instead of feeding non-finite coordinates to GDI+.
            if (double.IsNaN(signalOffsetY) || double.IsInfinity(signalOffsetY)) {
                return;
            }
            if (double.IsNaN(signalScaleY) || double.IsInfinity(signalScaleY)) {
                return;
            }
            // Only Signal1 subtypes with a known sample type get the fast path builders below, and
            // only those results are cached. Other Signal1 types and all non-Signal1 signals draw
            // themselves through Signal.Draw every time.
            if (this.BoundSignal is BrivaVik.Signals.Signal1) {
                if (this.BoundSignal.Length > 0) {
                    if (this.BoundSignal is BrivaVik.Signals.SignalUS) {
                        pathCache.Path = this.paintSignal((BrivaVik.Signals.SignalUS)this.BoundSignal, args, this.signalOffsetY, this.signalScaleY);
                        // A null path means nothing visible (no overlap with rangeX, or zero pixel
                        // width). The cache stays invalid, so the next paint tries again.
                        pathCache.IsPathValid = this.pathCache.Path != null;
                        if (pathCache.IsPathValid) args.Graphics.DrawPath(this.LinePen, pathCache.Path);
                    } else if (this.BoundSignal is BrivaVik.Signals.SignalS) {
                        pathCache.Path = this.paintSignal((BrivaVik.Signals.SignalS)this.BoundSignal, args, this.signalOffsetY, this.signalScaleY);
                        pathCache.IsPathValid = this.pathCache.Path != null;
                        if (pathCache.IsPathValid) args.Graphics.DrawPath(this.LinePen, pathCache.Path);
                    } else if (this.BoundSignal is BrivaVik.Signals.SignalSB) {
                        pathCache.Path = this.paintSignal((BrivaVik.Signals.SignalSB)this.BoundSignal, args, this.signalOffsetY, this.signalScaleY);
                        pathCache.IsPathValid = this.pathCache.Path != null;
                        if (pathCache.IsPathValid) args.Graphics.DrawPath(this.LinePen, pathCache.Path);
                    } else if (this.BoundSignal is BrivaVik.Signals.SignalI) {
                        pathCache.Path = this.paintSignal((BrivaVik.Signals.SignalI)this.BoundSignal, args, this.signalOffsetY, this.signalScaleY);
                        if (this.pathCache.Path != null) {
                            pathCache.IsPathValid = this.pathCache.Path != null;
                            args.Graphics.DrawPath(this.LinePen, this.pathCache.Path);
                        } else {
                            pathCache.IsPathValid = false;
                        }
                    } else if (this.BoundSignal is BrivaVik.Signals.SignalF) {
                        pathCache.Path = this.paintSignal((BrivaVik.Signals.SignalF)this.BoundSignal, args, this.signalOffsetY, this.signalScaleY);
                        if (this.pathCache.Path != null) {
                            pathCache.IsPathValid = true;
                            args.Graphics.DrawPath(this.LinePen, this.pathCache.Path);
                        } else {
                            pathCache.IsPathValid = false;
                        }
                    } else if (this.BoundSignal is BrivaVik.Signals.SignalD) {
                        pathCache.Path = this.paintSignal((BrivaVik.Signals.SignalD)this.BoundSignal, args, this.signalOffsetY, this.signalScaleY);
                        if (this.pathCache.Path != null) {
                            pathCache.IsPathValid = true;
                            args.Graphics.DrawPath(this.LinePen, this.pathCache.Path);
                        } else {
                            pathCache.IsPathValid = false;
                        }
                    } else {
                        // Exceptions from a signal's own Draw are swallowed so that one failing
                        // channel does not abort painting of the whole view.
                        try {
                            this.BoundSignal.Draw(args.Graphics, this.ClientRectangle
                            , parentView.rangeX
                            , this.YRange
                            , args.ClipRectangle
                            , this.LinePen
                            , this.DrawStyle
                            );
                        } catch (System.Exception) { }
                    }
                }
            } else {
                try {
                    this.BoundSignal.Draw(args.Graphics, this.ClientRectangle
                    , parentView.rangeX
                    , this.YRange
                    , args.ClipRectangle
                    , this.LinePen
                    , this.DrawStyle
                    );
                } catch (System.Exception) { }
            }
        }

        /// <summary>
        /// Paints all the markers of the channel.
        /// </summary>
        public void PaintMarkers(System.Windows.Forms.PaintEventArgs args)
        {
            this.paintMarkers(args);
        }

        /// <summary>
        /// Forces the auto-scaling of the x-axis to be calculated immediatly
        /// if the parent diagram autoscales the x-axis.
        /// </summary>
        /// 
        /// <remarks>
        /// This method is deprecated.
        /// Use <see cref="SignalView.autoScaleXNow"/> instead.
        /// </remarks>
        [Obsolete]
        public void AutoScaleXNow()
        {
            if (this.parentView.autoScaleX) this.parentView.autoScaleXNow();
        }

        /// <summary>
        /// Recalculates the y-scale if autoscaling of the y-axis is active.
        /// </summary>
        public void AutoScaleYNow()
        {
            if (this.AutoScaleYActive) {
                this.autoScaleYNow();
            }
        }

        /// <summary>
        /// Returns a string describing the SignalViewChannel
        /// </summary>
        public override string ToString()
        {
            return
                GetType().Name + "{"
                + "Name=" + Name
                + ",DrawPen=" + LinePen.Color
                + ",Signal=" + (this.BoundSignal == null ? String.Empty : this.BoundSignal.ToString())
                + "}"
                ;
        }

        /// <summary>
        /// Raises the <see cref="AxisYChanged"/> event.
        /// </summary>
        /// <param name="args">Event arguments</param>
        protected void OnAxisYChanged(System.EventArgs args)
        {
            try {
                if (axisYChanged != null) this.axisYChanged.Invoke(this, args);
            } catch (System.Exception) { }
        }

        /// <summary>
        /// Raises the <see cref="RangeXChanged"/> event.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="args">Event arguments</param>
        protected void OnRangeXChanged(object sender, System.EventArgs args)
        {
            this.OnResize(null);
            try {
                if (rangeXChanged != null) this.rangeXChanged.Invoke(this, args);
            } catch (System.Exception) { }
        }

        /// <summary>
        /// Raises the <see cref="RangeYChanged"/> event.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="args">Event arguments</param>
        protected void OnRangeYChanged(object sender, System.EventArgs args)
        {
            this.OnResize(null);
            try {
                if (rangeYChanged != null) this.rangeYChanged.Invoke(this, args);
            } catch (System.Exception) { }
        }

        /// <summary>
        /// Provides means to determine the correct scaling.
        /// </summary>
        internal RangeD GetSignalRangeY()
        {
            // The y-range is measured only over the part of the signal inside the visible x-range.
            // When there is no signal, no sample or no overlap, a fixed fallback range from the
            // constant table is returned.
            RangeD rd = parentView.rangeX;
            if (this.BoundSignal != null) {
                if (this.BoundSignal.Length > 0) {
                    if (rd.Intersects(this.BoundSignal.RangeX)) {
                        RangeD ri = rd.Intersection(this.BoundSignal.RangeX);
                        // Signal1 and XYSignal compute a range for the sub-interval. Other types
                        // report their whole RangeY.
                        return (this.BoundSignal is BrivaVik.Signals.Signal1) ? ((BrivaVik.Signals.Signal1)this.BoundSignal).GetRangeY(ri) : (this.BoundSignal is BrivaVik.Signals.XYSignal) ? ((BrivaVik.Signals.XYSignal)this.BoundSignal).GetRangeY(ri) : this.BoundSignal.RangeY;
                    }
                }
            }
            return new RangeD(Lookup.IntConstants.h(3), Lookup.IntConstants.h(3));
        }

        /// <summary>
        /// Force the (auto-) scaling of the y-axis is calculated immediatly.
        /// </summary>
        protected void autoScaleYNow()
        {
            // Without a shared axis, only this channel's data decides its range.
            if (this.YAxis == null) {
                RangeD r = this.GetSignalRangeY();
                // A range with NaN bounds is replaced by a fixed default.
                if (double.IsNaN(r.Low) || double.IsNaN(r.High)) {
                    this.YRange.Set(Lookup.IntConstants.h(0), Lookup.IntConstants.h(2));
                    return;
                }
                // The margin on each side is signal1RangeYMargin times a fraction of the data
                // span.
                double dv = r.Length / Lookup.IntConstants.h(1);
                // Flat data has no span, so a fixed padding is used instead. This keeps
                // YRange.Length from being zero.
                if (dv == Lookup.IntConstants.h(0)) this.YRange.Set(r.Low - Lookup.IntConstants.h(5), r.Low + Lookup.IntConstants.h(5));
                else this.YRange.Set(r.Low - parentView.signal1RangeYMargin * dv, r.High + parentView.signal1RangeYMargin * dv);
            } else {
                RangeD r = null;
                // With a shared axis, the ranges of all channels on that axis are combined.
                // Channels whose range has NaN bounds are left out.
                for (int i = 0; i < parentView.channel.Count; i++)
                    if (parentView.channel[i].YAxis == YAxis) {
                        RangeD rr = parentView.channel[i].GetSignalRangeY();
                        if (!double.IsNaN(rr.Low) && !double.IsNaN(rr.High)) {
                            // Cloned so the union does not change the range returned by the first
                            // channel.
                            if (r == null) r = rr.Clone();
                            else r = r.Union(rr, false);
                        }
                    }

                if (r == null || double.IsNaN(r.Low) || double.IsNaN(r.High)) {
                    r = new RangeD(Lookup.IntConstants.h(0), Lookup.IntConstants.h(2));
                } else {
                    double t = r.Length / Lookup.IntConstants.h(1);
                    if (t == Lookup.IntConstants.h(0)) r.Set(r.Low - Lookup.IntConstants.h(5), r.Low + Lookup.IntConstants.h(5));
                    else r.Set(r.Low - parentView.signal1RangeYMargin * t, r.High + parentView.signal1RangeYMargin * t);
                }
                // The axis is updated first, then every channel on it gets the same bounds through
                // Set, which raises their change handlers.
                this.YAxis.axis.Range = r;
                for (int i = 0; i < parentView.channel.Count; i++)
                    if (parentView.channel[i].YAxis == YAxis) parentView.channel[i].YRange.Set(r);
            }
        }

        /// <summary>
        /// Called by <see cref="Control.Invalidate()"/> of the whole parent when childs need to be redrawn.
        /// </summary>
        /// 
        /// <param name="args">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        protected override void OnInvalidate(System.EventArgs args)
        {
            // Any invalidation drops the cached path and the scale factors. Both are rebuilt on
            // the next paint or coordinate conversion.
            this.pathCache.IsPathValid = false; // discard cached signal path
            this.offsetScaleValid = false;
        }

        /// <summary>
        /// Prepares all variables for specialized paint routines.
        /// </summary>
        protected void CalcDrawingOffsetScale()
        {
            Rectangle client = this.ClientRectangle;
            // Divides by YRange.Length. A zero length gives infinite scales, and paintSignal
            // checks for that.
            this.screenScaleY = (client.Top - client.Bottom) / this.YRange.Length;
            // The offsets are truncated to whole pixels. Example: Bottom 200, Low 0 and scale -20
            // give 200, so y = 5 gives 100.
            this.screenOffsetY = (int)((double)client.Bottom - (double)this.YRange.Low * this.screenScaleY);
            if (this.BoundSignal != null) {
                this.signalScaleY = this.BoundSignal.ScaleY * this.screenScaleY;
                // Subtracting the signal's OffsetY here lets raw samples be scaled by signalScaleY
                // alone.
                this.signalOffsetY = (int)((double)client.Bottom - (this.YRange.Low - this.BoundSignal.OffsetY) * this.screenScaleY);
            } else {
                this.signalScaleY = Lookup.IntConstants.h(3);
                this.signalOffsetY = Lookup.IntConstants.h(3);
            }
            this.offsetScaleValid = true;
        }

        /// <summary>
        /// Raised by methods <see cref="Control.Resize"/> or <see cref="Control.ResizeRedraw"/> when sizes change.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void OnResize(EventArgs e)
        {
            // Resize and range changes only invalidate. Recalculation waits until it is needed.
            this.Invalidate();
        }

        /// <summary>
        /// Raises the <see cref="Changed"/> event.
        /// </summary>
        protected virtual void OnChanged(EventArgs args)
        {
            try {
                if (changed != null) this.changed.Invoke(this, args);
            } catch (Exception) { }
        }


        /// <summary>
        /// Raised by Events from <see cref="BoundSignal"/> when the signal has been changed.
        /// </summary>
        protected void signal_Changed(object sender, EventArgs args)
        {
            this.OnSignalChanged(null);
        }

        /// <summary>
        /// Raised by methods <see cref="Signal"/> or <see cref="signal_Changed(object, EventArgs)"/> when <see cref="Signal"/> has changed.
        /// </summary>
        protected virtual void OnSignalChanged(EventArgs args)
        {
            if (this.BoundSignal != null && YAxis != null) {
                YAxis.axis.Unit = this.BoundSignal.UnitY;
            }
            // Goes through OnResize so that the cached path and scales are discarded for the new
            // data.
            this.OnResize(null);
            try {
                if (signalChanged != null) this.signalChanged.Invoke(this, args);
            } catch (Exception) { }
        }

        /// <summary>
        /// Called by <see cref="Control.Paint"/> of the whole parent SignalView.
        /// </summary>
        /// 
        /// <remarks>
        /// <see cref="SignalViewChannel.OnPaint"/> recalculates offset and scaling
        /// parameters if neccessairy.
        /// <see cref="SignalViewChannel.OnPaint"/> then calls <see cref="SignalViewChannel.paintSignal(System.Windows.Forms.PaintEventArgs)"/>
        /// before it returns.
        /// </remarks>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs args)
        {
            try {
                // Scales are recalculated lazily, at most once per invalidation.
                if (!this.offsetScaleValid) this.CalcDrawingOffsetScale();
                this.paintSignal(args);
            } catch (System.Exception) { }
        }

        /// <summary>
        /// Draws background of this Control.
        /// </summary>
        /// <param name="args">Events args transporting Graphics to draw on.</param>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs args)
            => args.Graphics.FillRectangle(new SolidBrush(BackColor), args.ClipRectangle);

        /// <summary>
        /// Paints a SignalS.
        /// </summary>
        protected System.Drawing.Drawing2D.GraphicsPath paintSignal(BrivaVik.Signals.SignalS s, System.Windows.Forms.PaintEventArgs args, double offset, double scale)
        {
            Graphics g = args.Graphics;
            Rectangle clip = args.ClipRectangle;
            Rectangle client = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            System.Drawing.Drawing2D.GraphicsPath r = new System.Drawing.Drawing2D.GraphicsPath();
            RangeD rd = parentView.rangeX;
            if (!s.RangeX.Intersects(rd)) return null;
            RangeD rz = s.RangeX.Intersection(rd);
            // Sample indices of the visible part of the signal, truncated from ConvertX.
            RangeI dataRange = new RangeI(
                s.ConvertX(rz.Low),
                s.ConvertX(rz.High));
            // Pixel columns covered by the visible part. Example: rangeX 0..10, signal 2..10,
            // client Left 0 and width 500 give pixels 100..500.
            RangeI pixelRange = new RangeI(
                (int)(client.Left + (rz.Low - rd.Low) / rd.Length * (client.Right - client.Left)),
                (int)(client.Left + (rz.High - rd.Low) / rd.Length * (client.Right - client.Left)));
            // Less than one pixel wide: nothing is drawn and null is returned, so the result is
            // not cached.
            if (0 == pixelRange.Length) return null;
            RangeI pixelRange2 = pixelRange;
            // More samples than pixel columns: each column gets one aggregated bucket of samples.
            // Otherwise every sample is drawn as a line vertex.
            if (dataRange.Length > pixelRange.Length) {

                // Samples per pixel bucket. Example: 1000 samples over 100 pixels give 1000 / 101
                // ≈ 9.9.
                float sizeOfPart2 = dataRange.Length / (float)(pixelRange.Length + 1);
                switch (this.DrawStyle) {
                    case BrivaVik.Signals.DrawingMethods.MinMax:
                        int end1;
                        // pixelRange2 equals pixelRange here, so this starts at dataRange.Low. The
                        // long casts keep the product from overflowing int for long signals.
                        int end2 = (int)((long)dataRange.Low + (long)(pixelRange2.Low - pixelRange.Low) * (long)dataRange.Length / (long)pixelRange2.Length);
                        int point2Y;
                        int point3Y;
                        int point4Y;
                        for (int xx = pixelRange2.Low; xx <= pixelRange2.High; ++xx) {
                            end1 = end2;
                            // Right edge of this column's bucket. Buckets split dataRange.Length
                            // evenly over Length + 1 columns. Example: Low 0, Length 1000, Length2
                            // 100, xx - Low = 4 gives end2 = 5 * 1000 / 101 = 49.
                            end2 = (int)(dataRange.Low + (double)(xx + 1 - pixelRange.Low) * dataRange.Length / (double)(pixelRange2.Length + 1));
                            // Min and max of the bucket, mapped straight to pixel y through offset
                            // and scale.
                            RangeD i2 = offset + ArrayTools.Range(s.Data, end1, end2) * scale;
                            point3Y = (int)(i2.Low);
                            point4Y = (int)(i2.High);
                            // (a) avoid overdraw by rounding when minmax within one pixel vertical
                            // (b) reduce memory consumption for StartFigure segment
                            // condition (1) is required even if condition (2) is already met, as integers may overflow!
                            if (point4Y - point3Y < 2 && point4Y - point3Y > -1) {
                                // Each column is its own figure, so GDI+ does not join the
                                // vertical bars with diagonal lines.
                                r.StartFigure();
                                r.AddLine(xx, point3Y, xx + 1, point3Y);
                            } else {
                                r.StartFigure();

                                r.AddLine(xx, point3Y, xx, point4Y);
                            }
                        }
                        break;
                    case BrivaVik.Signals.DrawingMethods.LineSegments:
                        // The first average covers only half a bucket, so each later average is
                        // roughly centred on its pixel column.
                        end2 = dataRange.Low + (int)(sizeOfPart2 / 2.0f);
                        point4Y = (int)(offset + ArrayTools.Average(s.Data, dataRange.Low, end2) * scale);
                        for (int xx = pixelRange.Low + 1; xx <= pixelRange.High; ++xx) {
                            // Both window ends are clamped to the last sample index, because the
                            // 1.5-bucket look-ahead can pass the end of Data.
                            end1 = Math.Min(end2, s.Data.Length - 1);
                            end2 = Math.Min(dataRange.Low + (int)(((float)(xx - pixelRange.Low) + 1.5f) * sizeOfPart2), s.Data.Length - 1);
                            point2Y = point4Y;
                            point4Y = (int)(offset + ArrayTools.Average(s.Data, end1, end2) * scale);
                            r.AddLine(xx - 1, point2Y, xx, point4Y);
                        }
                        break;
                    default:
                        throw new BrivaVikException(Lookup.Strings.a(7691));
                } // switch((int)method)
            } else {
                // Case 1: when the signal 
                //    is not exactly aligned with the pixel grid,
                //    we have to extend beyond the current range
                //    so connecting lines do not end up one pixel
                //    short.
                double pixelsPerSample1 = (double)(client.Width) / (double)rd.Length;
                // Pixel step from one sample to the next. Example: width 500 over rangeX length 10
                // with ScaleX 0.01 gives 0.5 pixel per sample.
                float pixelsPerSample = (float)((double)pixelsPerSample1 * (double)s.ScaleX);
                int point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                int point2X;
                int point2Y;
                int point3X;
                int point4Y;
                // If the first visible sample does not sit on the left edge and an earlier sample
                // exists, one sample more is taken on the left. The line then enters the plot from
                // the edge instead of starting inside it.
                if (point1X > client.Left && dataRange.Low > 0) {
                    --dataRange.Low; // draw a sample left to current range (down to a sample)
                    point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                }
                // draw a sample right to the right (up to a sample)
                // dataRange is ok according to the method start.
                dataRange.High = Math.Min(s.Data.Length - 1, dataRange.High + 1);
                point2X = point1X;
                point4Y = (int)(offset + s.Data[dataRange.Low] * scale);
                // dataRange.Length segments, each joining sample Low + xx - 1 to sample Low + xx.
                // X positions are taken from point1X so the float step does not accumulate.
                for (int xx = 1; xx < dataRange.Length + 1; ++xx) {
                    point3X = point2X;
                    point2X = point1X + (int)(xx * pixelsPerSample);
                    point2Y = point4Y;
                    point4Y = (int)(offset + s.Data[dataRange.Low + xx] * scale);
                    r.AddLine(point3X, point2Y, point2X, point4Y);
                }
            }
            return r;
        }

        /// <summary>
        /// Paints a SignalSB.
        /// </summary>
        protected GraphicsPath paintSignal(BrivaVik.Signals.SignalSB s, System.Windows.Forms.PaintEventArgs args, double offset, double scale)
        {
            Graphics g = args.Graphics;
            Rectangle clip = args.ClipRectangle;
            Rectangle client = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            System.Drawing.Drawing2D.GraphicsPath r = new System.Drawing.Drawing2D.GraphicsPath();
            RangeD rd = parentView.rangeX;
            if (!s.RangeX.Intersects(rd)) return null;
            RangeD rz = s.RangeX.Intersection(rd);
            RangeI dataRange = new RangeI(
                s.ConvertX(rz.Low),
                s.ConvertX(rz.High));
            RangeI pixelRange = new RangeI(
                (int)(client.Left + (rz.Low - rd.Low) / rd.Length * (client.Right - client.Left)),
                (int)(client.Left + (rz.High - rd.Low) / rd.Length * (client.Right - client.Left)));
            if (0 == pixelRange.Length) return null;
            RangeI pixelRange2 = pixelRange;
            if (dataRange.Length > pixelRange.Length) {

                float sizeOfPart2 = dataRange.Length / (float)(pixelRange.Length + 1);

                switch (this.DrawStyle) {
                    case BrivaVik.Signals.DrawingMethods.MinMax:
                        int end1;
                        int end2 = (int)((long)dataRange.Low + (long)(pixelRange2.Low - pixelRange.Low) * (long)dataRange.Length / (long)pixelRange2.Length);
                        int point2Y;
                        int point3Y;
                        int point4Y;
                        for (int xx = pixelRange2.Low; xx <= pixelRange2.High; ++xx) {
                            end1 = end2;
                            end2 = (int)(dataRange.Low + (double)(xx + 1 - pixelRange.Low) * dataRange.Length / (double)(pixelRange2.Length + 1));
                            RangeD i2 = offset + ArrayTools.Range(s.Data, end1, end2) * scale;
                            point3Y = (int)(i2.Low);
                            point4Y = (int)(i2.High);
                            // (a) avoid overdraw by rounding when minmax within one pixel vertical
                            // (b) reduce memory consumption for StartFigure segment
                            // condition (1) is required even if condition (2) is already met, as integers may overflow!
                            if (point4Y - point3Y < 2 && point4Y - point3Y > -1) {
                                r.StartFigure();
                                r.AddLine(xx, point3Y, xx + 1, point3Y);
                            } else {
                                r.StartFigure();

                                r.AddLine(xx, point3Y, xx, point4Y);
                            }
                        }
                        break;
                    case BrivaVik.Signals.DrawingMethods.LineSegments:
                        end2 = dataRange.Low + (int)(sizeOfPart2 / 2.0f);
                        point4Y = (int)(offset + ArrayTools.Average(s.Data, dataRange.Low, end2) * scale);
                        for (int xx = pixelRange.Low + 1; xx <= pixelRange.High; ++xx) {
                            end1 = Math.Min(end2, s.Data.Length - 1);
                            end2 = Math.Min(dataRange.Low + (int)(((float)(xx - pixelRange.Low) + 1.5f) * sizeOfPart2), s.Data.Length - 1);
                            point2Y = point4Y;
                            point4Y = (int)(offset + ArrayTools.Average(s.Data, end1, end2) * scale);
                            r.AddLine(xx - 1, point2Y, xx, point4Y);
                        }
                        break;
                    default:
                        throw new BrivaVikException(Lookup.Strings.a(7321));
                } // switch((int)method)
            } else {
                // Case 1: when the signal 
                //    is not exactly aligned with the pixel grid,
                //    we have to extend beyond the current range
                //    so connecting lines do not end up one pixel
                //    short.
                double pixelsPerSample1 = (double)(client.Width) / (double)rd.Length;
                float pixelsPerSample = (float)((double)pixelsPerSample1 * (double)s.ScaleX);
                int point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                int point2X;
                int point2Y;
                int point3X;
                int point4Y;
                if (point1X > client.Left && dataRange.Low > 0) {
                    --dataRange.Low; // draw a sample left to current range (down to a sample)
                    point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                }
                // draw a sample right to the right (up to a sample)
                // dataRange is ok according to the method start.
                dataRange.High = Math.Min(s.Data.Length - 1, dataRange.High + 1);
                point2X = point1X;
                point4Y = (int)(offset + s.Data[dataRange.Low] * scale);
                for (int xx = 1; xx < dataRange.Length + 1; ++xx) {
                    point3X = point2X;
                    point2X = point1X + (int)(xx * pixelsPerSample);
                    point2Y = point4Y;
                    point4Y = (int)(offset + s.Data[dataRange.Low + xx] * scale);
                    r.AddLine(point3X, point2Y, point2X, point4Y);
                }
            }
            return r;
        }

        /// <summary>
        /// Paints a SignalUS.
        /// </summary>
        protected System.Drawing.Drawing2D.GraphicsPath paintSignal(BrivaVik.Signals.SignalUS s, System.Windows.Forms.PaintEventArgs args, double offset, double scale)
        {
            Graphics g = args.Graphics;
            Rectangle clip = args.ClipRectangle;
            Rectangle client = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            System.Drawing.Drawing2D.GraphicsPath r = new System.Drawing.Drawing2D.GraphicsPath();
            RangeD rd = parentView.rangeX;
            if (!s.RangeX.Intersects(rd)) return null;
            RangeD rz = s.RangeX.Intersection(rd);
            RangeI dataRange = new RangeI(
                s.ConvertX(rz.Low),
                s.ConvertX(rz.High));
            RangeI pixelRange = new RangeI(
                (int)(client.Left + (rz.Low - rd.Low) / rd.Length * (client.Right - client.Left)),
                (int)(client.Left + (rz.High - rd.Low) / rd.Length * (client.Right - client.Left)));
            if (0 == pixelRange.Length) return null;
            RangeI pixelRange2 = pixelRange;
            if (dataRange.Length > pixelRange.Length) {

                float sizeOfPart2 = dataRange.Length / (float)(pixelRange.Length + 1);
                switch (this.DrawStyle) {
                    case BrivaVik.Signals.DrawingMethods.MinMax:
                        int end1;
                        int end2 = (int)((long)dataRange.Low + (long)(pixelRange2.Low - pixelRange.Low) * (long)dataRange.Length / (long)pixelRange2.Length);
                        int point2Y;
                        int point3Y;
                        int point4Y;
                        for (int xx = pixelRange2.Low; xx <= pixelRange2.High; ++xx) {
                            end1 = end2;
                            end2 = (int)(dataRange.Low + (double)(xx + 1 - pixelRange.Low) * dataRange.Length / (double)(pixelRange2.Length + 1));
                            RangeD i2 = offset + ArrayTools.Range(s.Data, end1, end2) * scale;
                            point3Y = (int)(i2.Low);
                            point4Y = (int)(i2.High);
                            // (a) avoid overdraw by rounding when minmax within one pixel vertical
                            // (b) reduce memory consumption for StartFigure segment
                            // condition (1) is required even if condition (2) is already met, as integers may overflow!
                            if (point4Y - point3Y < 2 && point4Y - point3Y > -1) {
                                r.StartFigure();
                                r.AddLine(xx, point3Y, xx + 1, point3Y);
                            } else {
                                r.StartFigure();

                                r.AddLine(xx, point3Y, xx, point4Y);
                            }
                        }
                        break;
                    case BrivaVik.Signals.DrawingMethods.LineSegments:
                        end2 = dataRange.Low + (int)(sizeOfPart2 / 2.0f);
                        point4Y = (int)(offset + ArrayTools.Average(s.Data, dataRange.Low, end2) * scale);
                        for (int xx = pixelRange.Low + 1; xx <= pixelRange.High; ++xx) {
                            end1 = Math.Min(end2, s.Data.Length - 1);
                            end2 = Math.Min(dataRange.Low + (int)(((float)(xx - pixelRange.Low) + 1.5f) * sizeOfPart2), s.Data.Length - 1);
                            point2Y = point4Y;
                            point4Y = (int)(offset + ArrayTools.Average(s.Data, end1, end2) * scale);
                            r.AddLine(xx - 1, point2Y, xx, point4Y);
                        }
                        break;
                    default:
                        throw new BrivaVikException(Lookup.Strings.a(6789));
                } // switch((int)method)
            } else {
                // Case 1: when the signal 
                //    is not exactly aligned with the pixel grid,
                //    we have to extend beyond the current range
                //    so connecting lines do not end up one pixel
                //    short.
                double pixelsPerSample1 = (double)(client.Width) / (double)rd.Length;
                float pixelsPerSample = (float)((double)pixelsPerSample1 * (double)s.ScaleX);
                int point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                int point2X;
                int point2Y;
                int point3X;
                int point4Y;
                if (point1X > client.Left && dataRange.Low > 0) {
                    --dataRange.Low; // draw a sample left to current range (down to a sample)
                    point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                }
                // draw a sample right to the right (up to a sample)
                // dataRange is ok according to the method start.
                dataRange.High = Math.Min(s.Data.Length - 1, dataRange.High + 1);
                point2X = point1X;
                point4Y = (int)(offset + s.Data[dataRange.Low] * scale);
                for (int xx = 1; xx < dataRange.Length + 1; ++xx) {
                    point3X = point2X;
                    point2X = point1X + (int)(xx * pixelsPerSample);
                    point2Y = point4Y;
                    point4Y = (int)(offset + s.Data[dataRange.Low + xx] * scale);
                    r.AddLine(point3X, point2Y, point2X, point4Y);
                }
            }
            return r;
        }

        /// <summary>
        /// Paints a SignalI.
        /// </summary>
        protected System.Drawing.Drawing2D.GraphicsPath paintSignal(BrivaVik.Signals.SignalI s, System.Windows.Forms.PaintEventArgs args, double offset, double scale)
        {
            Graphics g = args.Graphics;
            Rectangle clip = args.ClipRectangle;
            Rectangle client = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);
            System.Drawing.Drawing2D.GraphicsPath r = new System.Drawing.Drawing2D.GraphicsPath();
            RangeD rd = parentView.rangeX;
            if (!s.RangeX.Intersects(rd)) return null;
            RangeD rz = s.RangeX.Intersection(rd);
            RangeI dataRange = new RangeI(
                s.ConvertX(rz.Low),
                s.ConvertX(rz.High));
            RangeI pixelRange = new RangeI(
                (int)(client.Left + (rz.Low - rd.Low) / rd.Length * (client.Right - client.Left)),
                (int)(client.Left + (rz.High - rd.Low) / rd.Length * (client.Right - client.Left)));
            if (0 == pixelRange.Length) return null;
            RangeI pixelRange2 = pixelRange;
            if (dataRange.Length > pixelRange.Length) {

                float sizeOfPart2 = dataRange.Length / (float)(pixelRange.Length + 1);
                switch (this.DrawStyle) {
                    case BrivaVik.Signals.DrawingMethods.MinMax:
                        int end1;
                        int end2 = (int)((long)dataRange.Low + (long)(pixelRange2.Low - pixelRange.Low) * (long)dataRange.Length / (long)pixelRange2.Length);
                        int point2Y;
                        int point3Y;
                        int point4Y;
                        for (int xx = pixelRange2.Low; xx <= pixelRange2.High; ++xx) {
                            end1 = end2;
                            end2 = (int)(dataRange.Low + (double)(xx + 1 - pixelRange.Low) * dataRange.Length / (double)(pixelRange2.Length + 1));
                            RangeD i2 = offset + ArrayTools.Range(s.Data, end1, end2) * scale;
                            point3Y = (int)(i2.Low);
                            point4Y = (int)(i2.High);
                            // (a) avoid overdraw by rounding when minmax within one pixel vertical
                            // (b) reduce memory consumption for StartFigure segment
                            // condition (1) is required even if condition (2) is already met, as integers may overflow!
                            if (point4Y - point3Y < 2 && point4Y - point3Y > -1) {
                                r.StartFigure();
                                r.AddLine(xx, point3Y, xx + 1, point3Y);
                            } else {
                                r.StartFigure();

                                r.AddLine(xx, point3Y, xx, point4Y);
                            }
                        }

                        break;
                    case BrivaVik.Signals.DrawingMethods.LineSegments:
                        end2 = dataRange.Low + (int)(sizeOfPart2 / 2.0f);
                        point4Y = (int)(offset + ArrayTools.Average(s.Data, dataRange.Low, end2) * scale);
                        for (int xx = pixelRange.Low + 1; xx <= pixelRange.High; ++xx) {
                            end1 = Math.Min(end2, s.Data.Length - 1);
                            end2 = Math.Min(dataRange.Low + (int)(((float)(xx - pixelRange.Low) + 1.5f) * sizeOfPart2), s.Data.Length - 1);
                            point2Y = point4Y;
                            point4Y = (int)(offset + ArrayTools.Average(s.Data, end1, end2) * scale);
                            r.AddLine(xx - 1, point2Y, xx, point4Y);
                        }

                        break;
                    default:
                        throw new BrivaVikException(Lookup.Strings.a(6685));
                } // switch((int)method)
            } else {
                // Case 1: when the signal 
                //    is not exactly aligned with the pixel grid,
                //    we have to extend beyond the current range
                //    so connecting lines do not end up one pixel
                //    short.
                double pixelsPerSample1 = (double)(client.Width) / (double)rd.Length;
                float pixelsPerSample = (float)((double)pixelsPerSample1 * (double)s.ScaleX);
                int point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                int point2X;
                int point2Y;
                int point3X;
                int point4Y;
                if (point1X > client.Left && dataRange.Low > 0) {
                    --dataRange.Low; // draw a sample left to current range (down to a sample)
                    point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                }
                // draw a sample right to the right (up to a sample)
                // dataRange is ok according to the method start.
                dataRange.High = Math.Min(s.Data.Length - 1, dataRange.High + 1);
                point2X = point1X;
                point4Y = (int)(offset + s.Data[dataRange.Low] * scale);
                for (int xx = 1; xx < dataRange.Length + 1; ++xx) {
                    point3X = point2X;
                    point2X = point1X + (int)(xx * pixelsPerSample);
                    point2Y = point4Y;
                    point4Y = (int)(offset + s.Data[dataRange.Low + xx] * scale);
                    r.AddLine(point3X, point2Y, point2X, point4Y);
                }
            }

            return r;
        }

        /// <summary>
        /// Paints a Signal of floats.
        /// </summary>
        protected System.Drawing.Drawing2D.GraphicsPath paintSignal(BrivaVik.Signals.SignalF s, System.Windows.Forms.PaintEventArgs args, double offset, double scale)
        {
            // Holds the signal object for the whole time its Data is read and the path is built.
            // Writers that lock the same object cannot change the samples halfway through a draw.
            lock (s) {
                Graphics g = args.Graphics;
                Rectangle clip = args.ClipRectangle;
                Rectangle client = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);

                RangeI visibleVertRange = new RangeI(client.Top, client.Bottom);
                RangeI visibleHorizRange = new RangeI(client.Left, client.Right);

                System.Drawing.Drawing2D.GraphicsPath r = new System.Drawing.Drawing2D.GraphicsPath();
                RangeD rangeX = parentView.rangeX;
                if (!s.RangeX.Intersects(rangeX)) return null;
                RangeD intersectRange = s.RangeX.Intersection(rangeX);
                RangeI dataRange = new RangeI(
                    s.ConvertX(intersectRange.Low),
                    s.ConvertX(intersectRange.High));
                RangeI pixelRange = new RangeI(
                    (int)(client.Left + (intersectRange.Low - rangeX.Low) * client.Width / rangeX.Length),
                    (int)(client.Left + (intersectRange.High - rangeX.Low) * client.Width / rangeX.Length));
                if (0 == pixelRange.Length) return null;
                RangeI pixelRange2 = pixelRange;
                if (dataRange.Length > pixelRange.Length) {
                    float sizeOfPart2 = dataRange.Length / (float)(pixelRange.Length + 1);
                    switch (this.DrawStyle) {
                        case BrivaVik.Signals.DrawingMethods.MinMax:
                            int end1;
                            int end2 = (int)((long)dataRange.Low + (long)(pixelRange2.Low - pixelRange.Low) * (long)dataRange.Length / (long)pixelRange2.Length);
                            int point2Y;
                            int point3Y;
                            int point4Y;
                            for (int xx = pixelRange2.Low; xx < pixelRange2.High; ++xx) {
                                end1 = end2;
                                end2 = (int)(dataRange.Low + (double)(xx + 1 - pixelRange.Low) * dataRange.Length / (double)(pixelRange2.Length + 1));

                                RangeD i2 = offset + ArrayTools.Range(s.Data, end1, end2) * scale;
                                point3Y = (int)(i2.Low);
                                point4Y = (int)(i2.High);
                                // (a) avoid overdraw by rounding when minmax within one pixel vertical
                                // (b) reduce memory consumption for StartFigure segment
                                // condition (1) is required even if condition (2) is already met, as integers may overflow!

                                point3Y = visibleVertRange.Limit(point3Y);
                                point4Y = visibleVertRange.Limit(point4Y);
                                if (point4Y - point3Y < 2 && point4Y - point3Y > -1) {
                                    r.StartFigure();
                                    r.AddLine(xx, point3Y, xx + 1, point3Y);
                                } else {
                                    r.StartFigure();

                                    r.AddLine(xx, point3Y, xx, point4Y);
                                }
                            }
                            break;
                        case BrivaVik.Signals.DrawingMethods.LineSegments:
                            end2 = dataRange.Low + (int)(sizeOfPart2 / 2f);
                            point4Y = (int)(offset + ArrayTools.Average(s.Data, dataRange.Low, end2) * scale);
                            for (int xx = pixelRange.Low + 1; xx <= pixelRange.High; ++xx) {
                                end1 = Math.Min(end2, s.Data.Length - 1);
                                end2 = Math.Min(dataRange.Low + (int)(((float)(xx - pixelRange.Low) + 1.5f) * sizeOfPart2), s.Data.Length - 1);
                                point2Y = point4Y;
                                point4Y = (int)(offset + ArrayTools.Average(s.Data, end1, end2) * scale);
                                r.AddLine(xx - 1, point2Y, xx, point4Y);
                            }
                            break;
                        default:
                            throw new BrivaVikException(Lookup.Strings.a(6499));
                    } // switch((int)method)
                } else {
                    // Case 1: when the signal 
                    //    is not exactly aligned with the pixel grid,
                    //    we have to extend beyond the current range
                    //    so connecting lines do not end up one pixel
                    //    short.
                    double pixelsPerSample1 = (double)(client.Width) / (double)rangeX.Length;
                    float pixelsPerSample = (float)((double)pixelsPerSample1 * (double)s.ScaleX);
                    int point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rangeX.Low) * pixelsPerSample1);
                    int point2X;
                    int point2Y;
                    int point3X;
                    int point4Y;
                    if (point1X > client.Left && dataRange.Low > 0) {
                        --dataRange.Low; // draw a sample left to current range (down to a sample)
                        point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rangeX.Low) * pixelsPerSample1);
                    }
                    // draw a sample right to the right (up to a sample)
                    // dataRange is ok according to the method start.
                    dataRange.High = Math.Min(s.Data.Length - 1, dataRange.High + 1);
                    // The float variant also clamps x to the client width.
                    point2X = visibleHorizRange.Limit(point1X);
                    point4Y = visibleVertRange.Limit((int)(offset + s.Data[dataRange.Low] * scale));
                    for (int xx = 1; xx < dataRange.Length + 1; ++xx) {
                        point3X = point2X;
                        point2X = visibleHorizRange.Limit(point1X + (int)(xx * pixelsPerSample));
                        point2Y = point4Y;
                        point4Y = visibleVertRange.Limit((int)(offset + s.Data[dataRange.Low + xx] * scale));

                        r.AddLine(point3X, point2Y, point2X, point4Y);
                    }
                }
                return r;
            }
        }

        /// <summary>
        /// Paints a Signal of doubles.
        /// </summary>
        protected System.Drawing.Drawing2D.GraphicsPath paintSignal(BrivaVik.Signals.SignalD s, System.Windows.Forms.PaintEventArgs args, double offset, double scale)
        {
            // Same locking as the float variant: Data is read only while the signal object is
            // locked.
            lock (s) {
                Graphics g = args.Graphics;
                Rectangle clip = args.ClipRectangle;
                Rectangle client = new Rectangle(this.ClientRectangle.Location, this.ClientRectangle.Size);

                System.Drawing.Drawing2D.GraphicsPath r = new System.Drawing.Drawing2D.GraphicsPath();
                RangeD rd = parentView.rangeX;
                if (!s.RangeX.Intersects(rd)) return null;
                RangeD rz = s.RangeX.Intersection(rd);
                RangeI dataRange = new RangeI(
                    s.ConvertX(rz.Low),
                    s.ConvertX(rz.High));
                RangeI pixelRange = new RangeI(
                    (int)(client.Left + (rz.Low - rd.Low) / rd.Length * (client.Right - client.Left)),
                    (int)(client.Left + (rz.High - rd.Low) / rd.Length * (client.Right - client.Left)));
                if (0 == pixelRange.Length) return null;
                RangeI pixelRange2 = pixelRange;
                if (dataRange.Length > pixelRange.Length) {
                    float sizeOfPart2 = dataRange.Length / (float)(pixelRange.Length + 1);
                    switch (this.DrawStyle) {
                        case BrivaVik.Signals.DrawingMethods.MinMax:
                            int end1;
                            int end2 = (int)((long)dataRange.Low + (long)(pixelRange2.Low - pixelRange.Low) * (long)dataRange.Length / (long)pixelRange2.Length);
                            int point2Y;
                            int point3Y;
                            int point4Y;
                            for (int xx = pixelRange2.Low; xx <= pixelRange2.High; ++xx) {
                                end1 = end2;
                                end2 = (int)(dataRange.Low + (double)(xx + 1 - pixelRange.Low) * dataRange.Length / (double)(pixelRange2.Length + 1));
                                RangeD i2 = offset + ArrayTools.Range(s.Data, end1, end2) * scale;
                                point3Y = (int)(i2.Low);
                                point4Y = (int)(i2.High);
                                // (a) avoid overdraw by rounding when minmax within one pixel vertical
                                // (b) reduce memory consumption for StartFigure segment
                                // condition (1) is required even if condition (2) is already met, as integers may overflow!
                                if (point4Y - point3Y < 2 && point4Y - point3Y > -1) {
                                    r.StartFigure();
                                    r.AddLine(xx, point3Y, xx + 1, point3Y);
                                } else {
                                    r.StartFigure();

                                    r.AddLine(xx, point3Y, xx, point4Y);
                                }
                            }
                            break;
                        case BrivaVik.Signals.DrawingMethods.LineSegments:
                            end2 = dataRange.Low + (int)(sizeOfPart2 / 2f);
                            point4Y = (int)(offset + ArrayTools.Average(s.Data, dataRange.Low, end2) * scale);
                            for (int xx = pixelRange.Low + 1; xx <= pixelRange.High; ++xx) {
                                end1 = Math.Min(end2, s.Data.Length - 1);
                                end2 = Math.Min(dataRange.Low + (int)(((float)(xx - pixelRange.Low) + 1.5f) * sizeOfPart2), s.Data.Length - 1);
                                point2Y = point4Y;
                                point4Y = (int)(offset + ArrayTools.Average(s.Data, end1, end2) * scale);
                                r.AddLine(xx - 1, point2Y, xx, point4Y);
                            }
                            break;
                        default:
                            throw new BrivaVikException(Lookup.Strings.a(6180));
                    } // switch((int)method)
                } else {
                    // Case 1: when the signal 
                    //    is not exactly aligned with the pixel grid,
                    //    we have to extend beyond the current range
                    //    so connecting lines do not end up one pixel
                    //    short.
                    double pixelsPerSample1 = (double)(client.Width) / (double)rd.Length;
                    float pixelsPerSample = (float)((double)pixelsPerSample1 * (double)s.ScaleX);
                    int point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                    int point2X;
                    int point2Y;
                    int point3X;
                    int point4Y;
                    if (point1X > client.Left && dataRange.Low > 0) {
                        --dataRange.Low; // draw a sample left to current range (down to a sample)
                        point1X = client.Left + (int)Math.Round((s.ConvertX(dataRange.Low) - rd.Low) * pixelsPerSample1);
                    }
                    // draw a sample right to the right (up to a sample)
                    // dataRange is ok according to the method start.
                    dataRange.High = Math.Min(s.Data.Length - 1, dataRange.High + 1);
                    point2X = point1X;
                    point4Y = (int)(offset + s.Data[dataRange.Low] * scale);
                    for (int xx = 1; xx < dataRange.Length + 1; ++xx) {
                        point3X = point2X;
                        point2X = point1X + (int)(xx * pixelsPerSample);
                        point2Y = point4Y;
                        point4Y = (int)(offset + s.Data[dataRange.Low + xx] * scale);
                        r.AddLine(point3X, point2Y, point2X, point4Y);
                    }
                }

                return r;
            }
        }

        /// <summary>
        /// Paints all the markers of the channel.
        /// </summary>
        /// <param name="args">Events args transporting Graphics to draw on.</param>
        protected void paintMarkers(System.Windows.Forms.PaintEventArgs args)
        {
            // Markers share one screen-args object built from the current client area and ranges.
            MarkerScreenArgs sa = new MarkerScreenArgs(ClientRectangle, parentView.rangeX, YRange);

            foreach (var marker in MarkerList) {
                // Null markers and markers outside both visible ranges are skipped.
                if (marker != null
                    && parentView.rangeX.Intersects(marker.RangeX)
                    && YRange.Intersects(marker.RangeY)) {
                    marker.Paint(args, sa);
                }
            }
        }

        private void onRedrawRequested(object sender, EventArgs args) { this.Invalidate(); }

        private void onRepaintRequested(object sender, EventArgs args) { this.Invalidate(); }

        private void onMarkerListChanged(object sender, EventArgs args) { this.Invalidate(); }

        /// <summary>
        /// Raised by <see cref="OnChanged(EventArgs)"/>.
        /// </summary>
        public event EventHandler Changed {
            add {
                // Lock-free add. It retries until no other thread has replaced the delegate
                // between the read and the CompareExchange.
                EventHandler current = this.changed;
                EventHandler expected;
                do {
                    expected = current;
                    EventHandler updated = expected + value;
                    current = System.Threading.Interlocked.CompareExchange(ref this.changed, updated, expected);
                }
                while (current != expected);
            }
            remove {
                EventHandler current = this.changed;
                EventHandler expected;
                do {
                    expected = current;
                    EventHandler updated = expected - value;
                    current = System.Threading.Interlocked.CompareExchange(ref this.changed, updated, expected);
                }
                while (current != expected);
            }
        }

        /// <summary>
        /// Raised by methods <see cref="OnSignalChanged(EventArgs)"/>.
        /// </summary>
        public event EventHandler SignalChanged {
            add {
                for (; ; ) {
                    EventHandler current = signalChanged;
                    EventHandler updated = (EventHandler)System.Delegate.Combine(current, value);
                    // Reference comparison: the swap succeeded only if the field still held the
                    // delegate read at the start of this attempt.
                    if ((object)System.Threading.Interlocked.CompareExchange(ref signalChanged, updated, current) == (object)current)
                        break;
                }
            }
            remove {
                for (; ; ) {
                    EventHandler current = signalChanged;
                    EventHandler updated = (EventHandler)System.Delegate.Remove(current, value);
                    if ((object)System.Threading.Interlocked.CompareExchange(ref signalChanged, updated, current) == (object)current)
                        break;
                }
            }
        }

        /// <summary>
        /// Raised if <see cref="RangeX"/> has changed.
        /// </summary>
        public event EventHandler RangeXChanged {
            add {
                for (; ; ) {
                    EventHandler current = rangeXChanged;
                    EventHandler updated = (EventHandler)System.Delegate.Combine(current, value);
                    if ((object)System.Threading.Interlocked.CompareExchange(ref rangeXChanged, updated, current) == (object)current)
                        break;
                }
            }
            remove {
                for (; ; ) {
                    EventHandler current = rangeXChanged;
                    EventHandler updated = (EventHandler)System.Delegate.Remove(current, value);
                    if ((object)System.Threading.Interlocked.CompareExchange(ref rangeXChanged, updated, current) == (object)current)
                        break;
                }
            }
        }

        /// <summary>
        /// Raised if <see cref="RangeY"/> has changed.
        /// </summary>
        public event EventHandler RangeYChanged {
            add {
                for (; ; ) {
                    EventHandler current = rangeYChanged;
                    EventHandler updated = (EventHandler)System.Delegate.Combine(current, value);
                    if ((object)System.Threading.Interlocked.CompareExchange(ref rangeYChanged, updated, current) == (object)current)
                        break;
                }
            }
            remove {
                for (; ; ) {
                    EventHandler current = rangeYChanged;
                    EventHandler updated = (EventHandler)System.Delegate.Remove(current, value);
                    if ((object)System.Threading.Interlocked.CompareExchange(ref rangeYChanged, updated, current) == (object)current)
                        break;
                }
            }
        }

        /// <summary>
        /// Raised if <see cref="AxisY"/> has changed.
        /// </summary>
        public event EventHandler AxisYChanged {
            add {
                for (; ; ) {
                    EventHandler current = axisYChanged;
                    EventHandler updated = (EventHandler)System.Delegate.Combine(current, value);
                    if ((object)System.Threading.Interlocked.CompareExchange(ref axisYChanged, updated, current) == (object)current)
                        break;
                }
            }
            remove {
                for (; ; ) {
                    EventHandler current = axisYChanged;
                    EventHandler updated = (EventHandler)System.Delegate.Remove(current, value);
                    if ((object)System.Threading.Interlocked.CompareExchange(ref axisYChanged, updated, current) == (object)current)
                        break;
                }
            }
        }

        Rectangle IMarkerCanvas.DisplayRectangle { get { return this.ClientRectangle; } }

        /// <summary>
        /// Converts a point from signal coordinates to screen coordinates.
        /// </summary>
        public Point SignalToScreen(PointD p) { return new Point(SignalToScreenX(p.X), SignalToScreenY(p.Y)); }

        /// <summary>
        /// Converts a rectangle from signal coordinates to screen coordinates.
        /// </summary>
        public Rectangle SignalToScreen(RangeD rangeX, RangeD rangeY)
        {
            Point p1 = SignalToScreen(new PointD(rangeX.Low, rangeY.Low));
            Point p2 = SignalToScreen(new PointD(rangeX.High, rangeY.High));
            // The corners are normalized with Min and Abs, because y is inverted and the rectangle
            // must have a positive size.
            return new Rectangle(
                Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y),
                Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
        }

        /// <summary>
        /// Converts an x-coordinate from signal to screen coordinate system.
        /// </summary>
        public int SignalToScreenX(double x)
        {
            Rectangle diagramRect = parentView.channelRectangle;
            RangeD rangeX = this.RangeX;
            // Values outside rangeX are clamped, so off-screen positions sit on the channel edge.
            x = RangeX.Limit(x);
            return (int)Math.Round((x - rangeX.Low) * diagramRect.Width / rangeX.Length + diagramRect.Left);
        }

        /// <summary>
        /// Converts a range on the x-axis from signal to screen coordinate system.
        /// </summary>
        public RangeI SignalToScreenX(RangeD rangeX)
        {
            return new RangeI(
                SignalToScreenX(rangeX.Low),
                SignalToScreenX(rangeX.High));
        }

        /// <summary>
        /// Converts an y-coordinate from signal to screen coordinate system.
        /// </summary>
        public int SignalToScreenY(double y)
        {
            // Ensures the y scales exist, because this can be called before the first paint.
            if (!this.offsetScaleValid) this.CalcDrawingOffsetScale();
            // y is clamped to RangeY like x, so results stay inside the channel.
            y = RangeY.Limit(y);
            return (int)Math.Round(this.screenOffsetY + y * this.screenScaleY);
        }

        /// <summary>
        /// Converts a range on the y-axis from signal to screen coordinate system.
        /// </summary>
        public RangeI SignalToScreenY(RangeD rangeY)
        {
            return new RangeI(
                SignalToScreenY(rangeY.Low),
                SignalToScreenY(rangeY.High));
        }



        /// <summary>
        /// Converts an x-coordinate from screen to signal coordinate system.
        /// </summary>
        public double ScreenToSignalX(int x)
        {
            Rectangle diagramRect = parentView.channelRectangle;
            RangeD rangeX = this.RangeX;
            // Inverse of SignalToScreenX without clamping. Pixels outside the rectangle map beyond
            // rangeX.
            return rangeX.Low + (double)(x - diagramRect.Left) / diagramRect.Width * rangeX.Length;
        }

        /// <summary>
        /// Converts a range on the x-axis from screen to signal coordinate system.
        /// </summary>
        public RangeD ScreenToSignalX(RangeI rangeX)
        {
            return new RangeD(ScreenToSignalX(rangeX.Low), ScreenToSignalX(rangeX.High));
        }

        /// <summary>
        /// Converts an y-coordinate from screen to signal coordinate system.
        /// </summary>
        public double ScreenToSignalY(int y)
        {
            if (!this.offsetScaleValid) this.CalcDrawingOffsetScale();
            // Inverse of SignalToScreenY. Note the scale is negative, so larger pixel y gives
            // smaller values.
            return (y - this.screenOffsetY) / this.screenScaleY;
        }

        /// <summary>
        /// Converts a range on the y-axis from screen to signal coordinate system.
        /// </summary>
        public RangeD ScreenToSignalY(RangeI rangeY)
        {
            return new RangeD(ScreenToSignalY(rangeY.Low), ScreenToSignalY(rangeY.High));
        }
    }
}
