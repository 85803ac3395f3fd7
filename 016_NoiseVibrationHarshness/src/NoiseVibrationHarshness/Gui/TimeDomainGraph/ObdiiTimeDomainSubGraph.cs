using System;
using System.Windows.Forms;
using Velbebex.Automotive.OBD.Commands;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui.TimeDomainGraph {


    /// <summary>
    /// Separate sub-graphels for parameters with different dimensions.
    /// </summary>
    public class ObdiiTimeDomainSubGraph : SignalViewGearChange, IChannelAxisView {
        private ObdiiCustom customPid;
        private int index;

        private System.Nullable<System.Drawing.Point> lastYmclick = null;
        private RangeD preClickChannelRange;
        private RangeD maxRange;
        private RangeD minRange;


        /// <summary>
        /// Constructs this object from the supplied ObdiiCustom. The object is then used as an OBDII parameter
        /// in a graph.
        /// </summary>
        /// <param name="pid">The ObdiiCustom to be displayed in this graph.</param>
        public ObdiiTimeDomainSubGraph(ObdiiCustom pid) : base() {
            ObdiiCustomPid = pid;
            // The index is the parameter ID plus 4. For example, PID 12 gives index 16.
            Index = 4 + pid.Pid;
            DetermineMaximumAndMinimumRanges();
        }


        /// <summary>
        /// Occurs when the user changes the Y axis values for this control.
        /// </summary>
        public event EventHandler UserAdjustedYScale;


        /// <summary>
        /// The ObdiiCustom that describes the data shown in this SignalViewBase.
        /// </summary>
        public ObdiiCustom ObdiiCustomPid { get => customPid; private set => customPid = value; }


        /// <summary>
        /// This object's index in the ObdiiTimeDomainHControl's collection of IChannelAxisViews. It's the
        /// OBDII parameter's parameter ID offset by 4.
        /// </summary>
        public int Index { get => index; private set => index = value; }


        /// <summary>
        /// Gets a Rectangle covering the part of the SignalViewBase that displays Y-axis data.
        /// </summary>
        public System.Drawing.Rectangle YAxisRectangle {
            get
            {
                // The rectangle runs from the left edge to the start of the channel area, which is
                // the Y-axis label strip. The height argument is Bottom, not Bottom minus Top.
                return new System.Drawing.Rectangle(0, channelRectangle.Top, channelRectangle.Left, channelRectangle.Bottom);
            }
        }


        /// <summary>
        /// The RangeD of possible values that this SignalViewBase can display. These are the one SignalViewBase's
        /// absolute boundaries.
        /// </summary>
        public RangeD MaximumRange { get => maxRange; private set => maxRange = value; }


        /// <summary>
        /// The RangeD of possible values that this SignalViewBase can display. These are the one SignalViewBase's
        /// second-hardest boundaries. Second-hardest because they are generally inside the outer limits of the MaximumRange.
        /// </summary>
        public RangeD MinimumRange { get => minRange; private set => minRange = value; }


        /// <summary>
        /// Determines the minimum and maximum range-Y limits for the sub-graph.
        /// </summary>
        public void DetermineMaximumAndMinimumRanges() {
            var range = new RangeD(customPid.MinValue, customPid.MaxValue);
            // The value range is widened by 10% of its length on each side, rounded. For 0..200
            // the expansion is 20, so the maximum range is -20..220.
            var ySigExpand = Math.Round(range.Length * 0.1);
            MaximumRange = new RangeD(range.Low - ySigExpand, range.High + ySigExpand);
            // When the parameter starts at zero, the smallest allowed view runs from -expand to
            // +expand. For 0..200 that is -20..20.
            if (range.Low == 0.0)
            {
                MinimumRange = new RangeD(range.Low - ySigExpand, ySigExpand);
            }
            else
            {
                // Otherwise both ends are scaled to 90% and rounded. For 100..300 that gives
                // 90..270.
                MinimumRange = new RangeD(Math.Round(range.Low * 0.9), Math.Round(range.High * 0.9));
            }
        }


        /// <summary>
        /// Gets the first channel's range-Y property (current page's limits for this signal).
        /// </summary>
        /// <returns>The first channel's range-Y property, or NULL if there are no channels for this
        /// ObdiiTimeDomainSubGraph.
        /// </returns>
        public RangeD GetFirstChannelRange() {
            if (Channel.Count > 0)
            {
                // A copy is returned, so the caller cannot change the channel's range through it.
                return new RangeD(Channel[0].RangeY);
            }

            return null;
        }


        /// <summary>
        /// Sets the first channel's range-Y property (current page's limits for this signal). Since this
        /// ObdiiTimeDomainSubGraph only contains one channel, adjusting the range-Y of the first channel amounts
        /// to adjusting the range of this SignalViewBase.
        /// </summary>
        /// <param name="range">RangeD to set as the new range-Y of the first channel.</param>
        /// <returns>The specified RangeD, unless the new range settings are invalid, in which case it returns the
        /// new range settings. If there are no channels on this ObdiiTimeDomainSubGraph, returns null.
        /// </returns>
        public RangeD SetFirstChannelRange(RangeD range) {
            if (Channel.Count > 0)
            {
                // A range that spills past either outer limit is replaced by the whole maximum
                // range.
                if (range.Low < MaximumRange.Low || range.High > MaximumRange.High)
                {
                    range = new RangeD(MaximumRange);
                }

                // A range that is narrower than the minimum on either side is replaced by the
                // minimum range. This check runs second, so it wins when both apply.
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
        /// React to mouse click events.
        /// </summary>
        /// <param name="e">Event parameters describing mouse button press or release and lcoation of the event.</param>
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e) {
            base.OnMouseDown(e);
            System.Drawing.Point loc = e.Location;
            bool yAxis = YAxisRectangle.Contains(loc);
            // A drag starts only on the Y axis and only when a channel exists. The range is cloned
            // so that every move is measured from the range before the drag.
            if (yAxis && GetPrimaryChannelRange(out RangeD channelRange))
            {
                preClickChannelRange = channelRange.Clone();
                lastYmclick = loc;
                // Capture keeps mouse events coming to this control while the pointer is dragged
                // outside it.
                Capture = true;
            }

            MouseCursor(lastYmclick.HasValue, yAxis);
        }


        /// <summary>
        /// React to mouse button up events.
        /// </summary>
        /// <param name="e">Event parameters describing mouse button press or release and lcoation of the event.</param>
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (lastYmclick.HasValue)
            {
                Capture = false;
                // A final adjustment is made at the release point before the drag state is
                // cleared.
                AdjustRange(lastYmclick.Value, e.Location);
                lastYmclick = null;
            }

            MouseCursor(false, YAxisRectangle.Contains(e.Location));
        }


        /// <summary>
        /// React to mouse move events.
        /// </summary>
        /// <param name="e">Event parameters describing mouse button press or release and lcoation of the event.</param>
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            var draggin = lastYmclick.HasValue;
            if (draggin)
            {
                AdjustRange(lastYmclick.Value, e.Location);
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
        /// Converts a vertical screen position into a signal Y value.
        /// </summary>
        /// <param name="length">Vertical position on the screen.</param>
        /// <returns>Signal Y value at the specified screen position.
        /// </returns>
        private double CalculateScreenToYsignalRatio(int length)
        {
            RangeD yRange = preClickChannelRange;
            // Signal units per pixel come from the range before the drag, not the live one. Later
            // moves therefore do not compound the scaling.
            double ratio = yRange.Length / channelRectangle.Height;
            // Screen Y grows downward, so the offset is measured up from the bottom of the
            // channel.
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
                    Cursor = Velbebex.Common.Controls.VelbebexCursors.HandOpen;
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
        private void AdjustRange(System.Drawing.Point click, System.Drawing.Point dragPos) {

            // We need this condition because we should be able to do this only when lastYmclick has a value.
            if (Channel.Count <= 0 || !lastYmclick.HasValue)
            {
                return;
            }

            double ylowerClick = CalculateScreenToYsignalRatio(lastYmclick.Value.Y);
            double yUpperClick = CalculateScreenToYsignalRatio(dragPos.Y);

            double deltaClick;
            // The sign of the delta is flipped when the press point lies below zero, so dragging
            // grows or shrinks the range in a consistent direction.
            if (ylowerClick < 0)
            {
                deltaClick = yUpperClick - ylowerClick;
            }
            else
            {
                deltaClick = ylowerClick - yUpperClick;
            }

            // Zero-based parameters keep the lower bound fixed at the minimum range's low value.
            // Otherwise the low end is moved by the delta.
            var low = customPid.MinValue == 0.0 ? MinimumRange.Low : preClickChannelRange.Low - deltaClick;
            // The high end is kept at or above zero.
            var high = Math.Max(0, preClickChannelRange.High + deltaClick);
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


        /// <summary>
        /// Returns the range-Y of the first channel.
        /// </summary>
        /// <param name="range">Passed out of this function. Contains the range-Y of the first channel.</param>
        /// <returns>True if it works, false otherwise, if for example there are no channels.</returns>
        private bool GetPrimaryChannelRange(out RangeD range) {
            // An empty range is assigned first because an out parameter must be set on every path.
            range = new RangeD();
            if (Channel.Count <= 0)
            {
                return false;
            }

            ISignalViewChannel chan = Channel[0];
            range = chan.RangeY;
            return true;

        }

    }


}
