/*
 * Turns markers into small square handles drawn just outside the graph area, and into rectangles
 * used to test where the cursor is. ForAxis builds one handle per distinct displayed position on
 * an axis. HandleCentre maps the marker's displayed value into pixels, and HandleArea and HitArea
 * both build their rectangles from that centre. Every call takes the axis as a pair of value range
 * and unit.
 */
using MelnoZa.Common;
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public class MarkerHandle
    {
        public const float HandleSize = 6f;
        public const float HitAreaBreadth = 10f;

        public Marker Marker { get; set; }

        /// <summary>
        /// Inactive markers sort before active ones, then by how far Value lies from its Limit
        /// result in the axis unit. Grouping keeps the first marker for each display value, so
        /// markers drawn at the same spot yield a single handle, and an inactive one is preferred.
        /// </summary>
        public static IEnumerable<MarkerHandle> ForAxis(IEnumerable<Marker> axisMarkers, Tuple<RangeD, UnitBase> axis)
        {
            return axisMarkers
                .OrderBy(a => a.Active)
                .ThenBy(a => Math.Abs(a.Value - axis.Item1.Limit(a.ValueInUnits(axis.Item2))))
                .Select(a => new MarkerHandle() { Marker = a })
                .GroupBy(a => a.Marker.DisplayValueOnAxis(axis))
                .Select(a => a.First());
        }

        public PointF? HandleCentre(Tuple<RangeD, UnitBase> axis, RectangleF graphArea)
        {
            if (Marker is HarmonicMarker && !Marker.Active)
            {
                return null;
            }

            var value = (double)Marker.DisplayValueOnAxis(axis);

            if (Marker.Orientation == System.Windows.Forms.Orientation.Horizontal)
            {
                // The handle sits just below the graph: with Bottom at 200, y is 200 + 3 + 1 =
                // 204.
                return new PointF((float)Math.Round(axis.Item1.MappingToRange(graphArea.XAxisRange().ToRangeD()).Invoke(value)), graphArea.Bottom + HandleSize / 2f + 1);
            }
            else
            {
                return new PointF(graphArea.Left - HandleSize / 2f - 1, (float)Math.Round(axis.Item1.MappingToReverseRange(graphArea.YAxisRange().ToRangeD()).Invoke(value)));
            }
        }

        public RectangleF? HandleArea(Tuple<RangeD, UnitBase> axis, RectangleF graphArea)
        {
            var pt = HandleCentre(axis, graphArea);

            if (!pt.HasValue)
            {
                return null;
            }
            else
            {
                return new RectangleF((float)(pt.Value.X - HandleSize / 2), (float)(pt.Value.Y - HandleSize / 2), HandleSize, HandleSize);
            }
        }

        public RectangleF HitArea(Tuple<RangeD, UnitBase> axis, RectangleF graphArea)
        {
            if (Marker is HarmonicMarker)
            {
                return graphArea;
            }

            // Only inactive harmonic markers lack a centre, and harmonic markers have already
            // returned above, so Value is present here.
            var pt = HandleCentre(axis, graphArea).Value;

            if (!Marker.IsActiveOnAxis(axis))
            {
                return new RectangleF((float)(pt.X - HitAreaBreadth / 2), (float)(pt.Y - HitAreaBreadth / 2), HitAreaBreadth, HitAreaBreadth);
            }
            else if (Marker.Orientation == System.Windows.Forms.Orientation.Horizontal)
            {
                // An active horizontal marker can be grabbed along a 10-pixel strip that spans the
                // full graph height plus the handle below it.
                return new RectangleF((float)(pt.X - HitAreaBreadth / 2), graphArea.Top, HitAreaBreadth, graphArea.Height + HandleSize);
            }
            else
            {
                return new RectangleF((float)(pt.X - HandleSize / 2), (float)(pt.Y - HitAreaBreadth / 2), graphArea.Width + HandleSize, HitAreaBreadth);
            }
        }
    }
}
