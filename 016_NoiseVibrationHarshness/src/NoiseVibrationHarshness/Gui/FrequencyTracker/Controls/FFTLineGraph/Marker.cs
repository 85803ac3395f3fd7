using System;
using System.Drawing;

using MelnoZa.Common;

using BrivaVik.Ranges;
using BrivaVik.Units;

using Velbebex.Automotive.DSP;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    /// Encapsulates a mouse-interactable marker.
    /// </summary>
    public class Marker
    {
        #region Properties

        /// <summary>
        /// Returns the value of the marker.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Returns whether the marker should be displayed.
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Returns the <see cref="System.Windows.Forms.Orientation"/> of the marker.
        /// </summary>
        public System.Windows.Forms.Orientation Orientation { get; set; }
        /// <summary>
        /// Returns or sets which end of the axis the inactive marker should be shown at.
        /// </summary>
        public InactivePosition InactivePosition { get; set; }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the marker value in the specified units.
        /// </summary>
        public double ValueInUnits(UnitBase unit)
        {
            if (unit.IsFrequency())
                return unit.ConvertFromHz(Value);
            if (unit.IsSoundPressure())
                return unit.ConvertFromDecibelSplAt1KHz(Value);
            if (unit.IsAcceleration())
                return unit.ConvertFromAccelerationInG(Value);

            // Order values are stored without conversion.
            if (unit.IsOrder()) {
                return Value;
            }

            throw new Exception($"Markers do not currently support values in units of {unit.Symbol}.");
        }

        /// <summary>
        /// Returns whether the marker is ON the specified axis.
        /// </summary>
        public bool IsOnAxis(Tuple<RangeD, UnitBase> axis)
        {
            return axis.Item1.Includes(ValueInUnits(axis.Item2));
        }

        /// <summary>
        /// Returns whether the marker is TO BE RENDERED on the given axis.
        /// </summary>
        public bool IsActiveOnAxis(Tuple<RangeD, UnitBase> axis)
        {
            return Active && IsOnAxis(axis);
        }

        /// <summary>
        /// Returns the value that the marker should be drawn at along the given axis.
        /// This is the ValueInUnits(units) unless the marker is set to Inactive, in which case
        /// the axis's limit on the side it is closer to is returned.
        /// </summary>
        public double DisplayValueOnAxis(Tuple<RangeD, UnitBase> axis)
        {
            // Inactive markers are drawn pinned to one end of the axis rather than at their value.
            if (!Active)
            {
                return InactivePosition switch
                {
                    InactivePosition.UpperLimit => axis.Item1.High,
                    _ => axis.Item1.Low,
                };
            }
            // Active values outside the axis are clamped to its edge.
            return axis.Item1.Limit(ValueInUnits(axis.Item2));
        }

        /// <summary>
        /// Moves the marker to the graph point.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="graphArea"></param>
        /// <param name="xAxis"></param>
        /// <param name="yAxis"></param>
        public void MoveTo(PointF p, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, Tuple<RangeD, UnitBase> yAxis)
        {
            if (Orientation == System.Windows.Forms.Orientation.Horizontal)
            {
                RangeD xRange = xAxis.Item1;
                UnitBase xUnits = xAxis.Item2;
                // Pixel X is mapped linearly from the graph width to the axis and clamped to the
                // axis range.
                double value = xRange.Limit(graphArea.XAxisRange().ToRangeD().MappingToRange(xRange).Invoke(p.X));
                SetValueInUnits(xUnits, value);
                // Dropping a marker exactly on either end of the axis turns it off and remembers
                // which end.
                Active = !value.Equals(xRange.Low) && !value.Equals(xRange.High);
                InactivePosition = value.Equals(xRange.High) ? InactivePosition.UpperLimit : InactivePosition.LowerLimit;
                return;
            }

            // Vertical markers need a Y axis; a null one throws here.
            RangeD yRange = yAxis.Item1;
            UnitBase yUnits = yAxis.Item2;
            // Reverse mapping because screen Y grows downward while values grow upward.
            double yValue = yRange.Limit(graphArea.YAxisRange().ToRangeD().MappingToReverseRange(yRange).Invoke(p.Y));
            SetValueInUnits(yUnits, yValue);
            Active = !yValue.Equals(yRange.Low) && !yValue.Equals(yRange.High);
            InactivePosition = yValue.Equals(yRange.Low) ? InactivePosition.LowerLimit : InactivePosition.UpperLimit;
        }

        /// <summary>
        /// Value is held in base units (Hz, dB SPL at 1 kHz, g or order) so it survives changes of
        /// display unit.
        /// </summary>
        private void SetValueInUnits(UnitBase units, double value)
        {
            if (units.IsFrequency())
            {
                Value = units.ConvertToHz(value);
                return;
            }

            if (units.IsSoundPressure())
            {
                Value = units.ConvertToDecibelSplAt1KHz(value);
                return;
            }

            if (units.IsAcceleration())
            {
                Value = units.ConvertToAccelerationInG(value);
                return;
            }

            if (units.IsOrder()) {
                Value = value;
                return;
            }

            throw new Exception($"Markers do not currently support values in units of {units.Symbol}.");
        }

        #endregion
    }
}
