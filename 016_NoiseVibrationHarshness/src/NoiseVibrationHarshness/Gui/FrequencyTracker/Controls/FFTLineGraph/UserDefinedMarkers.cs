/*
 * Collects the user's horizontal, vertical and harmonic markers, pairs each handle with the axis
 * it is measured on, and finds which marker the cursor is over.
 */
using NoiseVibrationHarshness.Vibrations;
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    public class UserDefinedMarkers
    {
        public Marker[] HorizontalMarkers { get; set; }
        public Marker[] VerticalMarkers { get; set; }
        public HarmonicMarker HarmonicMarker { get; set; }

        public IEnumerable<Tuple<MarkerHandle, Tuple<RangeD, UnitBase>>> MarkerHandles(RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, Tuple<RangeD, UnitBase> yAxis)
        {
            // Horizontal markers are measured on the x axis and vertical ones on the y axis.
            var horizontalMarkerHandles = MarkerHandle.ForAxis(HorizontalMarkers, xAxis).Select(mh => Tuple.Create(mh, xAxis));
            var verticalMarkerHandles = MarkerHandle.ForAxis(VerticalMarkers, yAxis).Select(mh => Tuple.Create(mh, yAxis));

            foreach (var mh in horizontalMarkerHandles)
            {
                yield return mh;
            }

            foreach (var mh in verticalMarkerHandles)
            {
                yield return mh;
            }

            // The harmonic handle is yielded only when a HarmonicMarker is set.
            if (HarmonicMarker != null)
            {
                yield return Tuple.Create(new MarkerHandle() { Marker = HarmonicMarker }, xAxis);
            }
        }

        public Marker MarkerToHandle(PointF cursor, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, Tuple<RangeD, UnitBase> yAxis)
        {
            // Handles are tested in yield order. The harmonic handle, whose hit area is the whole
            // graph, therefore only wins when no other handle contains the cursor. Null is
            // returned when nothing matches.
            var axisAndMarker = MarkerHandles(graphArea, xAxis, yAxis).FirstOrDefault(mh => mh.Item1.HitArea(mh.Item2, graphArea).Contains(cursor));
            
            return axisAndMarker?.Item1.Marker;
        }
    }
}
