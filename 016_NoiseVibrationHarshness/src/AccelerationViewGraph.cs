using NoiseVibrationHarshness.Gui;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Common;
using Velbebex.Common.Controls;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System;
using System.Windows.Forms;

internal class AccelerationViewGraph : SignalViewGearChange, IChannelAxisView {
    /// <summary>
    /// Non-acceleration units are limited to ±20. Values in G are limited to ±40 and values in m/s²
    /// to ±400.
    /// </summary>
    private const double max_other = 20.0;          // The plus-minus maximum of values in other units.
    private const double max_for_g = 40.0;          // The plus-minus maximum of G values.
    private const double max_for_a = 400.0;         // The plus-minus maximum of Si m/s acceleration values.
    private System.Nullable<System.Drawing.Point> mLastDragPoint = null;    // Continuously updated drag point. Halted when the button is released.
    private RangeD mPreDragRange;                   // Y range before the drag began.
    private RangeD maxRy;
    private RangeD minRy;

    private bool mStartsAtZero;             // True if the Y axis starts at zero.
    private int mIndex;                     // This class' gear index.


    /// <summary>
    /// Constructs this object.
    /// </summary>
    /// <param name="index">Gear index for this class.</param>
    /// <param name="startsAtZero">True if the Y axis starts at zero.</param>
    public AccelerationViewGraph(int index, bool startsAtZero) : base() {

        // Until unit ranges are applied, the maximum range allows any value and the minimum range
        // is the single point 0.
        maxRy = new RangeD(double.MinValue, double.MaxValue);
        minRy = new RangeD(0, 0);
        Index = index;
        StartsAtZero = startsAtZero;
    }


    /// <summary>
    /// Occurs when the user changes the Y axis scale for this control.
    /// </summary>
    public event EventHandler UserAdjustedYScale;


    /// <summary>
    /// True if the Y axis starts at zero, false if it extends below zero as well.
    /// </summary>
    public bool StartsAtZero { get => mStartsAtZero; private set => mStartsAtZero = value; }


    /// <summary>
    /// Returns the area of the SignalView that the user can change the Y axis scale. This is the area containing
    /// the Y-axis tics and characters.
    /// </summary>
    public System.Drawing.Rectangle YAxisRectangle {
        get {
            return new System.Drawing.Rectangle(0, channelRectangle.Top, channelRectangle.Left, channelRectangle.Bottom);
        }
    }


    /// <summary>
    /// The maximum range to which this SignalView can make the signal fit.
    /// </summary>
    public RangeD MaximumRange { get => maxRy; private set { maxRy = value; CheckRanges(); } }


    /// <summary>
    /// This object's gear index.
    /// </summary>
    public int Index { get => mIndex; private set => mIndex = value; }


    /// <summary>
    /// The minimum range to which this SignalView will allow the signal to shrink
    /// </summary>
    public RangeD MinimumRange { get => minRy; private set { minRy = value; CheckRanges(); } }


    /// <summary>
    /// True if there is a channel and it has a signal. False otherwise.
    /// </summary>
    public bool ChannelHasSignal {
        get {
            return Channel.Count > 0 && Channel[0].Signal != null;
        }
    }


    /// <summary>
    /// Sets the maximum and minimum y ranges for this graph. These function as limit of how far the user
    /// can adjust the Y axis scale by dragging it, as well as the default range.
    /// </summary>
    public void ApplyUnitRanges() {
        if (Channel.Count > 0)
        {
            if (Channel[0].Signal is SignalS sig)
            {
                // The unit is compared by identity with the shared unit instances.
                bool isG = sig.UnitY == GForceBase.Instance;
                bool isA = sig.UnitY == SiAccelerationBase.Instance;
                bool isGorA = isG | isA;
                double maxGa = isA ? max_for_a : max_for_g;
                // The smallest allowed span is ±0.05 in m/s² and ±0.005 in G.
                double minGa = isA ? 0.05 : 0.005;

                // A zero-based axis keeps both limits starting at 0. For example, G gives 0..40 as
                // the maximum and 0..0.005 as the minimum.
                double lowerMax = StartsAtZero ? 0 : -maxGa;
                MaximumRange = isGorA ? new RangeD(lowerMax, maxGa) : new RangeD(StartsAtZero ? 0 : -max_other, max_other);
                double lowerMin = StartsAtZero ? 0 : -minGa;
                // Other units may shrink to ±0.0001, or 0..0.0001 on a zero-based axis.
                MinimumRange = isGorA ? new RangeD(lowerMin, minGa) : new RangeD(StartsAtZero ? 0 : -0.0001, 0.0001);
            }
        }
    }


    /// <summary>
    /// Adjusts the range-Y of this SignalViewBase. Since this object only has one channel, this effectively
    /// adjusts the range of the whole object.
    /// </summary>
    /// <param name="range">New range to which to adjust the range Y.</param>
    /// <returns>The value of the specified RangeD, unless the new range settings are invalid, in which
    /// case, the function will adjust the value and return the new RangeD. If there are no channels, returns null.
    /// </returns>
    public RangeD SetFirstChannelRange(RangeD range) {
        if (Channel.Count > 0)
        {
            if (range.Low < MaximumRange.Low || range.High > MaximumRange.High)
            {
                range = new RangeD(MaximumRange);
            }
            // The minimum check runs after the maximum check, so it takes priority when both
            // apply.
            if (range.Low > MinimumRange.Low || range.High < MinimumRange.High)
            {
                range = new RangeD(MinimumRange);
            }
            Channel[0].RangeY = range;
            return range;
        }

        return null;
    }


    /// <summary>
    /// Gets the range-Y of this SignalViewBase's only channel.
    /// </summary>
    /// <returns>The current value of the range-Y property of this SignalViewBase's only, or
    /// first, channel. Returns null if there isn't a channel.
    /// </returns>
    public RangeD GetFirstChannelRange() {
        if (Channel.Count > 0)
        {
            return new RangeD(Channel[0].RangeY);
        }

        return null;
    }


    /// <summary>
    /// React to mouse click events.
    /// </summary>
    /// <param name="e">Event parameters describing mouse button press or release and lcoation of the event.</param>
    protected override void OnMouseDown(MouseEventArgs e) {
        base.OnMouseDown(e);
        System.Drawing.Point drgLoc = e.Location;
        bool yAxis = YAxisRectangle.Contains(drgLoc);
        if (yAxis)
        {
            // Limits are refreshed on each press, so they follow the signal's current unit before
            // the drag starts.
            ApplyUnitRanges();
            if (GetPrimaryChannelRange(out RangeD channelRange))
            {
                mPreDragRange = channelRange.Clone();
                mLastDragPoint = drgLoc;
                Capture = true;
            }
        }

        MouseCursor(mLastDragPoint.HasValue, yAxis);
    }


    /// <summary>
    /// React to mouse button up events.
    /// </summary>
    /// <param name="e">Event parameters describing mouse button press or release and lcoation of the event.</param>
    protected override void OnMouseUp(MouseEventArgs e)
    {
        base.OnMouseUp(e);
        if (mLastDragPoint.HasValue)
        {
            Capture = false;
            DragRange(mLastDragPoint.Value, e.Location);
            mLastDragPoint = null;
        }

        MouseCursor(false, YAxisRectangle.Contains(e.Location));
    }


    /// <summary>
    /// React to mouse move events.
    /// </summary>
    /// <param name="e">Event parameters describing mouse button press or release and lcoation of the event.</param>
    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        var draggin = mLastDragPoint.HasValue;
        if (draggin)
        {
            DragRange(mLastDragPoint.Value, e.Location);
        }

        MouseCursor(draggin, YAxisRectangle.Contains(e.Location));
    }


    /// <summary>
    /// Raises the UserAdjustedYScale event.
    /// </summary>
    protected virtual void OnUserAdjustedYScale() {
        UserAdjustedYScale?.Invoke(this, EventArgs.Empty);
    }


    /// <summary>
    /// Re-applies the first channel's current range so that it fits within the maximum and minimum ranges.
    /// </summary>
    private void CheckRanges() {
        // This runs from the limit setters, including in the constructor. With no channel, rng is
        // null and the set call returns null without reading it.
        var rng = GetFirstChannelRange();
        SetFirstChannelRange(rng);
    }


    /// <summary>
    /// Returns the range-Y of the first channel.
    /// </summary>
    /// <param name="range">Passed out of this function. Contains the range-Y of the first channel.</param>
    /// <returns>True if it works, false otherwise, if for example there are no channels.</returns>
    private bool GetPrimaryChannelRange(out RangeD range) {
        range = new RangeD();
        if (Channel.Count <= 0)
        {
            return false;
        }

        ISignalViewChannel chan = Channel[0];
        range = chan.RangeY;
        return true;

    }


    /// <summary>
    /// Converts a vertical screen position into a signal Y value.
    /// </summary>
    /// <param name="length">Vertical position on the screen.</param>
    /// <returns>Signal Y value at the specified screen position.
    /// </returns>
    private double CalculateScreenToYsignalRatio(int length)
    {
        RangeD yRange = mPreDragRange;
        // For a pre-drag range of -40..40 over 400 pixels, one pixel is 0.2 units.
        double ratio = yRange.Length / channelRectangle.Height;
        int offset = channelRectangle.Bottom - length;
        return (ratio * offset) + yRange.Low;
    }


    /// <summary>
    /// Sets the mouse cursor to match the state of the object (being dragged or about to be dragged) and the
    /// mouse's located in relation to another object (y axis).
    /// </summary>
    /// <param name="dragging">True to show the user is currently dragging an object, false otherwise.</param>
    /// <param name="onYaxis">True if the cursor is on, or inside, another object, false otherwise.</param>
    private void MouseCursor(bool dragging, bool onYaxis)
    {
        if (onYaxis)
        {
            if (dragging)
            {
                Cursor = VelbebexCursors.HandOpen;
            }
            else
            {
                Cursor = Cursors.SizeNS;
            }
        }
        else
        {
            Cursor = Cursors.Default;
        }
    }


    /// <summary>
    /// Adjusts the y scale while dragging the mouse.
    /// </summary>
    /// <param name="click">Location where the button was originally clicked.</param>
    /// <param name="dragPos">Location where the cursor is during the drag operation.</param>
    private void DragRange(System.Drawing.Point click, System.Drawing.Point dragPos) {

        // We need this condition because we should be able to do this only when mLastDragPoint has a value.
        if (Channel.Count <= 0 || !mLastDragPoint.HasValue)
        {
            return;
        }

        double ylowerClick = CalculateScreenToYsignalRatio(mLastDragPoint.Value.Y);
        double yUpperClick = CalculateScreenToYsignalRatio(dragPos.Y);

        double deltaClick;
        if (ylowerClick < 0)
        {
            deltaClick = yUpperClick - ylowerClick;
        }
        else
        {
            deltaClick = ylowerClick - yUpperClick;
        }

        // A zero-based axis always keeps its low end at 0.
        var low = StartsAtZero ? 0 : Math.Min(0, mPreDragRange.Low - deltaClick);
        // The high end never drops below zero.
        var high = Math.Max(0, mPreDragRange.High + deltaClick);
        var newRangeY = new RangeD(low, high);

        // Find out if the range parameters changed.
        RangeD currentYRange = GetFirstChannelRange();
        RangeD setYRange = SetFirstChannelRange(newRangeY);

        if (setYRange != null)
        {
            if (currentYRange == null || currentYRange.Low != setYRange.Low || currentYRange.High != setYRange.High)
            {
                OnUserAdjustedYScale();
            }
        }
    }
}
