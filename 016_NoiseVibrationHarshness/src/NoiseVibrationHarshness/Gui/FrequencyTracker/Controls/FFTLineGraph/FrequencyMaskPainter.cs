/*
 * Draws the area between a frequency mask's limit line and the top of the plot as a light grey
 * filled shape on the FFT graph. Paint fetches the mask points in the X axis units and maps each
 * visible point from axis values to pixels. The mapping uses the fixed X range given at
 * construction and the Y range of the first active channel whose Y units match the mask's limit
 * units. The visible points, plus two extra corners just above the plot, form a closed
 * GraphicsPath that is filled inside a clip set to the drawing bounds. The matching channel and
 * the visible index range are each looked up once and then reused by this instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Immutable;
using NoiseVibrationHarshness.FrequencyMasks;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public class FrequencyMaskPainter
    {
        public FrequencyMaskPainter(FrequencyMask mask, List<FftLineGraphChannel> lineGraphChannels, UnitBase xAxisUnits, double leftmostXAxisValue, double rightmostXAxisValue)
        {
            this.mask = mask;
            this.lineGraphChannels = lineGraphChannels;
            this.xAxisUnits = xAxisUnits;
            
            this.leftmostXAxisValue = leftmostXAxisValue;
            this.rightmostXAxisValue = rightmostXAxisValue;
        }

        public ImmutableArray<MaskPoint> MaskPoints
        {
            get => maskPoints;
            private set => maskPoints = value;
        }

        public RectangleF DrawingBounds
        {
            get => lastPaintRectangleF;
            private set => lastPaintRectangleF = value;
        }

        public List<FftLineGraphChannel> LineGraphChannels => lineGraphChannels;

        /// <summary>
        /// The flag records that the lookup ran, so a null result is cached too and the search is
        /// not repeated.
        /// </summary>
        private FftLineGraphChannel cachedChannel = null;
        private bool cachedChannel80Hz = false;

        private readonly UnitBase xAxisUnits;
        private readonly FrequencyMask mask;
        private readonly double leftmostXAxisValue;
        private readonly double rightmostXAxisValue;

        private readonly List<FftLineGraphChannel> lineGraphChannels;

        private double xAxisRange => rightmostXAxisValue - leftmostXAxisValue;

        private double yAxisRange => yAxisMax - yAxisMin;

        private bool rangesAreValid => xAxisRange > 0 && yAxisRange > 0;

        private FftLineGraphChannel channel80Hz
        {
            get
            {
                if (!cachedChannel80Hz)
                {
                    cachedChannel = LineGraphChannels.FirstOrDefaultActiveChannelUsingYUnits(mask.YLimitValueUnits);
                    cachedChannel80Hz = true;
                }

                return cachedChannel;
            }
        }

        private double yAxisMax
        {
            get
            {
                // With no matching channel both limits are 0, which makes yAxisRange 0 and
                // rangesAreValid false, so Paint draws nothing.
                return channel80Hz?.RangeY.High ?? 0;
            }
        }

        private double yAxisMin
        {
            get
            {
                return channel80Hz?.RangeY.Low ?? 0;
            }
        }

        private int LastVisibleMaskPoint
        {
            get
            {
                CalculateFirstAndLast();
                return this.indexOfLastVisibleMaskPoint;
            }
        }

        private int FirstIndexVisibleMaskPoint
        {
            get
            {
                CalculateFirstAndLast();
                return this.indexOfFirstMaskPoint;
            }
        }

        private bool freqIndicesValid => FirstIndexVisibleMaskPoint >= 0 && LastVisibleMaskPoint >= 0;
        /// <summary>
        /// Requires the first index to be strictly below the last, so at least two mask points form
        /// the outline.
        /// </summary>
        private bool at_least_one_visible_mask_point => freqIndicesValid && FirstIndexVisibleMaskPoint < LastVisibleMaskPoint;

        public void Paint(System.Drawing.Graphics graphics, RectangleF drawingBounds)
        {
            if (!mask.Visible)
                return;

            var maskPoints = mask.GetMaskPointsInPreferredFrequencyUnits(xAxisUnits);

            if (maskPoints is null)
                return;

            // Both are stored before the checks below, because the pixel mapping and the
            // visible-index helpers read them through these properties.
            DrawingBounds = drawingBounds;
            MaskPoints = maskPoints.Value;

            // The visible-index check triggers the one-time index calculation against the
            // MaskPoints just stored.
            if (rangesAreValid && channel80Hz is not null && at_least_one_visible_mask_point)
            {
                var originalSmoothing = graphics.SmoothingMode;

                try
                {
                    graphics.SmoothingMode = SmoothingMode.AntiAlias;

                    // The outline may include one point beyond each side of the axis, so the clip
                    // keeps the fill inside the plot.
                    graphics.SetClip(DrawingBounds);
                    using (var visible_mask = CreateVisibleMask())
                    {
                        graphics.FillPath(new SolidBrush(Color.FromArgb(255, 210, 210,
                            210)), visible_mask);
                    }

                    graphics.ResetClip();
                    graphics.SmoothingMode = originalSmoothing;
                }
                catch (OverflowException) { }
            }
        }
        private double GetPixelXValueFromAxisValue(double axisValue)
        {
            // Maps the axis linearly onto pixels. With an axis of 0..200, bounds Left 10 and Width
            // 400, a value of 50 scales to 0.25 and lands on pixel 110.
            double axis_scale_val = (axisValue - leftmostXAxisValue) / xAxisRange;
            return DrawingBounds.Width * axis_scale_val + DrawingBounds.Left;
        }

        private double GetPixelYValueFromAxisValue(double axisValue)
        {
            double axis_scale_val = (axisValue - yAxisMin) / yAxisRange;
            // Pixel Y grows downward, so the scaled value is subtracted from the bottom row. With
            // a Y range of 0..0.001, Top 0 and Height 100, a limit of 0.0005 maps to 99 - 50 = 49.
            return DrawingBounds.Bottom - 1 - (DrawingBounds.Height) * axis_scale_val;
        }

        private int GetFirstVisibleMaskPointIndex()
        {
            int first_visible = -1;
            var all_points = MaskPoints;

            for (int idx = 0; idx < all_points.Length; idx++)
            {
                var current = all_points[idx];
                // Stepping back one index keeps the segment that crosses the left edge. For
                // frequencies 10, 20, 30 and a left edge of 25, the loop stops at index 2 and
                // returns 1. It returns -1 when every point lies left of the axis.
                if (current.FrequencyValue >= leftmostXAxisValue)
                {
                    first_visible = Math.Max(idx - 1, 0);
                    break;
                }
            }

            return first_visible;
        }

        private int GetLastVisibleMaskPointIndex()
        {
            int last_visible = -1;
            var all_points = MaskPoints;
            int max_idx = all_points.Length - 1;

            for (int idx = max_idx; idx >= 0; idx--)
            {
                var current = all_points[idx];
                // Mirrors the first-index search: it steps forward one index to keep the segment
                // crossing the right edge, clamped to the last index. It returns -1 when every
                // point lies right of the axis.
                if (current.FrequencyValue <= rightmostXAxisValue)
                {
                    last_visible = Math.Min(idx + 1, max_idx);
                    break;
                }
            }

            return last_visible;
        }

        private void CalculateFirstAndLast()
        {

            // The indices are computed on first use and reused for the rest of this instance's
            // life.
            if (cachedVisibleMaskPointIndices)
                return;

            indexOfFirstMaskPoint = GetFirstVisibleMaskPointIndex();
            indexOfLastVisibleMaskPoint = GetLastVisibleMaskPointIndex();

            cachedVisibleMaskPointIndices = true;
        }

        private PointF[] GetVisibleMaskPoints()
        {
            int last_visible = LastVisibleMaskPoint;
            int first_visible = FirstIndexVisibleMaskPoint;

            // Two extra slots hold the top corners. For visible indices 1 to 3 the array has 5
            // entries, with mask points in slots 1 to 3 and corners in slots 0 and 4.
            var visiblePointCount = (last_visible - first_visible + 1) + 2;
            var visiblePoints = new PointF[visiblePointCount];

            var points = MaskPoints;
            int next_available_idx = 1;

            for (int i = first_visible; i <= last_visible; i++)
            {
                var current = points[i];

                var xvalue = GetPixelXValueFromAxisValue(current.FrequencyValue);
                var yvalue = GetPixelYValueFromAxisValue(current.LimitYValue);

                var actual = new PointF((float)xvalue, (float)yvalue);

                visiblePoints[next_available_idx] = actual;
                next_available_idx++;
            }

            var firstVisibleMaskPoint = visiblePoints[1];
            var lastVisibleMaskPoint = visiblePoints[next_available_idx - 1];
            // One pixel above the bounds, so the shape closes outside the plot and the clip trims
            // it to the top edge.
            float controlPointYAxis = DrawingBounds.Top - 1;

            var firstPathControlPoint = new PointF(firstVisibleMaskPoint.X, controlPointYAxis);
            var lastPathControlPoint = new PointF(lastVisibleMaskPoint.X, controlPointYAxis);

            visiblePoints[0] = firstPathControlPoint;
            visiblePoints[next_available_idx] = lastPathControlPoint;
            next_available_idx++;

            return visiblePoints;
        }

        private GraphicsPath CreateVisibleMask()
        {
            var graphicsPoints = GetVisibleMaskPoints();
            int pointCount = graphicsPoints.Length;

            byte[] pathTypes = new byte[pointCount];
            int lastPointIdx = pointCount - 1;

            for (int i = 0; i < pathTypes.Length; i++)
                pathTypes[i] = (byte)PathPointType.Line;

            // The first point starts the figure, and the closing flag on the last point draws the
            // final edge back to it. The outline runs from the top-left corner, along the limit
            // line, up to the top-right corner and back along the top.
            pathTypes[0] = (byte)PathPointType.Start;
            pathTypes[lastPointIdx] = (byte)(PathPointType.Line | PathPointType.CloseSubpath);

            return new GraphicsPath(graphicsPoints, pathTypes);
        }

        private System.Drawing.RectangleF lastPaintRectangleF;
        private ImmutableArray<MaskPoint> maskPoints;
        private int indexOfLastVisibleMaskPoint;

        private int indexOfFirstMaskPoint;
        private bool cachedVisibleMaskPointIndices;
    }
}
