/*
 * Turns user-defined frequency-graph markers into drawable geometry and paints it with GDI+. The
 * constructor does all of the layout once: it maps each marker's value through the x-axis range or
 * the first channel's y range onto the graph rectangle, and stores the results as line segments,
 * handle rectangles and anchored text labels. Render then draws these in a fixed order: marker
 * lines, difference lines, handles and finally labels, so labels paint over everything else. The
 * harmonic label sequence is built lazily and uses the stored Graphics when enumerated, so the
 * Graphics must stay usable until rendering is done.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using QuavoRix;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using MelnoZa.Common;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
    /// <summary>
    /// Constructs the geometry that can be painted for the marker display for the FFT line graph control.
    /// </summary>
    public class MarkerGeometry
    {
        /// <summary>
        /// Height in pixels of one label row. The harmonic label levels are stacked in steps of
        /// this value below the handle band.
        /// </summary>
        private static readonly float              MarkerLabelHeight        = 18f;
        /// <summary>
        /// Fraction of the graph height that lies below the handle band. MarkerHandleHeight uses (1
        /// - 0.75), so the band takes the top 25% of the graph height.
        /// </summary>
        private static readonly float              HandleHeight             = 0.75f;
        /// <summary>
        /// Fraction of the graph height kept free at the bottom when counting how many label levels
        /// fit.
        /// </summary>
        private static readonly float              HandleGap                = 0.4f;
        /// <summary>
        /// Distance in pixels left of the graph's right edge where vertical difference lines and
        /// the y-value labels of vertical-orientation markers are placed.
        /// </summary>
        private static readonly float              DifferenceMarkerOffset   = 100f;
        /// <summary>
        /// Used as a y offset from the graph top, not as an x value. Horizontal difference lines
        /// and the labels of horizontal-orientation markers sit 50 px below graphArea.Top.
        /// </summary>
        private static readonly float              HarmonicMarkerLabelX     = 50f;
        /// <summary>
        /// Side length in pixels of the filled squares drawn at both ends of a difference line.
        /// </summary>
        private static readonly float              DifferenceMarkerBoxSize  = 5f;
        private static readonly Pen                HandleBorderPen          = Pens.Black;
        private static readonly Brush              VerticalHandleBrush      = Brushes.LightGray;
        private static readonly Brush              HarmonicHandleBrush      = Brushes.White;
        private static readonly Pen                DifferenceMarkerBorder   = Pens.Black;
        private static readonly Brush              DifferenceMarkerBrush    = Brushes.Black;
        /// <summary>
        /// Dash pattern of 5 px drawn, 5 px skipped. The vertical pen below uses the same pattern.
        /// </summary>
        private static readonly Pen                HorizontalMarkerPen      = new Pen(Color.Black, 1f) { DashPattern = new float[] { 5f, 5f } };
        private static readonly Pen                VerticalMarkerPen        = new Pen(Color.Black, 1f) { DashPattern = new float[] { 5f, 5f } };
        /// <summary>
        /// Dash pattern of 4 on, 2 off, 2 on, 2 off, which gives a dash-dot look that sets harmonic
        /// lines apart from plain marker lines.
        /// </summary>
        private static readonly Pen                HarmonicMarkerPen        = new Pen(Color.Black, 1f) { DashPattern = new float[] { 4f, 2f, 2, 2 } };
        /// <summary>
        /// The size is given in GraphicsUnit.Pixel, so label measurements stay in the same pixel
        /// space as graphArea.
        /// </summary>
        private static readonly Font               MarkerLabelFont          = new Font(new FontFamily("Arial"), 12f, FontStyle.Bold, GraphicsUnit.Pixel);
        private static readonly Brush              MarkerLabelTextBrush     = Brushes.Black;
        /// <summary>
        /// Graphics surface passed into the constructor. It is used both to measure label text
        /// during construction and to draw in Render.
        /// </summary>
        private Graphics                           g;

        /// <summary>
        /// Requires at least two horizontal markers, at least two vertical markers and at least one
        /// y channel, because it indexes [0] and [1] and calls First(). An empty yChannels throws
        /// InvalidOperationException. mousePosition and selectedMarker only decide which harmonic
        /// counts as active, which controls how far its line extends and whether an extra label
        /// appears for it.
        /// </summary>
        public MarkerGeometry(UserDefinedMarkers markers, Tuple<RangeD, UnitBase> xAxis, IEnumerable<FftLineGraphChannel> yChannels, RectangleF graphArea, Graphics graphics, Point mousePosition, Marker selectedMarker)
        {
            g = graphics;

            // This is a lazy projection, so every First() below re-runs the selector over
            // yChannels. The first channel's range and unit are the reference axis for all
            // vertical-orientation markers.
            var yUnits = yChannels.Select(c => Tuple.Create(c.RangeY, (UnitBase)c.YAxisUnits));

            // Only the first two markers of each orientation form the pair that gets difference
            // lines and paired labels. Any further markers still get lines and handles.
            var horHalfMarkers = Tuple.Create(markers.HorizontalMarkers[0], markers.HorizontalMarkers[1]);

            var verHalfMarkers = Tuple.Create(markers.VerticalMarkers[0], markers.VerticalMarkers[1]);

            //Marker lines
            HorizontalMarkerLines = markers.HorizontalMarkers.Select(m => MapMarkerToLine(m, graphArea, xAxis)).NotNull();
            // Vertical-orientation markers are mapped against the first channel's y range and
            // unit, not against any per-channel axis.
            VerticalMarkerLines   = markers.VerticalMarkers.Select(m => MapMarkerToLine(m, graphArea, yUnits.First())).NotNull();
            // Harmonic lines depend on the mouse position and the selected marker, because the
            // active harmonic gets a line that reaches its label level.
            HarmonicMarkerLines   = HarmonicLines(markers.HarmonicMarker, graphArea, xAxis, mousePosition, selectedMarker);
            // Each entry is null when either marker of its pair is inactive on the axis. Where
            // drops those, so the sequence has zero to two lines.
            DifferenceMarkerLines = new[]
            {
                MapDifferenceMarkerToLine(horHalfMarkers, graphArea, xAxis),
                MapDifferenceMarkerToLine(verHalfMarkers, graphArea, yUnits.First()),
            }.Where(l => l != null);

            //Handle boxes
            HorizontalMarkerHandles = MakeMarkerHandles(markers.HorizontalMarkers, xAxis, graphArea);
            // Both handle sets come from MarkerHandle. Areas for which HandleArea returns no value
            // are omitted.
            VerticalMarkerHandles   = MakeMarkerHandles(markers.VerticalMarkers, yUnits.First(), graphArea);
            HarmonicMarkerHandles   = MakeHarmonicMarkerHandles(markers.HarmonicMarker, xAxis, graphArea);

            //Marker labels
            var horLabels   = MakeHorizontalMarkerLabels(horHalfMarkers, graphArea, xAxis, yChannels);
            // The paired and difference labels are computed now, measuring text with g. Any of
            // them may be null when their markers are inactive.
            var verLabels   = MakeVerticalMarkerLabels(verHalfMarkers, graphArea, yUnits);
            var horDiffLabel = MakeHorizontalDifferenceLabel(horHalfMarkers, xAxis, graphArea);
            var verDiffLabel = MakeVerticalDifferenceLabel(verHalfMarkers, yUnits, graphArea);
            // HarmonicLabels is an iterator, so nothing is computed here. It runs, and calls
            // g.MeasureString, each time MarkerLabels is enumerated.
            var harmonicLabels = HarmonicLabels(markers.HarmonicMarker, graphArea, xAxis, mousePosition, selectedMarker);
            // Concat keeps the whole sequence deferred, so enumerating MarkerLabels again re-runs
            // the harmonic label layout with the captured mouse position.
            MarkerLabels = new[]
            {
                horLabels.Item1, horLabels.Item2,
                verLabels.Item1, verLabels.Item2,
                horDiffLabel,    verDiffLabel   ,
            }.Concat(harmonicLabels).NotNull();
        }

        /// <summary>
        /// Marker lines that should be rendered
        /// where the horizontal markers have been set (one per line).
        /// </summary>
        public IEnumerable<Tuple<PointF, PointF>> HorizontalMarkerLines
        {
            get;
            private set;
        }

        /// <summary>
        /// Marker lines that should be rendered
        /// where the vertical markers have been set (one per line).
        /// </summary>
        public IEnumerable<Tuple<PointF, PointF>> VerticalMarkerLines
        {
            get;
            private set;
        }

        /// <summary>
        /// Marker lines that should be rendered
        /// where the harmonics of any active harmonic marker line up (one per line).
        /// </summary>
        public IEnumerable<Tuple<PointF, PointF>> HarmonicMarkerLines
        {
            get;
            private set;
        }

        /// <summary>
        /// Marker lines that should be rendered
        /// between markers that have both been set.
        /// </summary>
        public IEnumerable<Tuple<PointF, PointF>> DifferenceMarkerLines
        {
            get;
            private set;
        }

        /// <summary>
        /// Handle areas that should be rendered
        /// where the horizontal markers can be moved (one per marker).
        /// </summary>
        public IEnumerable<RectangleF> HorizontalMarkerHandles
        {
            get;
            private set;
        }

        /// <summary>
        /// Handle areas that should be rendered
        /// where the vertical markers can be moved (one per marker).
        /// </summary>
        public IEnumerable<RectangleF> VerticalMarkerHandles
        {
            get;
            private set;
        }

        /// <summary>
        /// Handle areas that should be rendered
        /// where the harmonic markers can be moved (one per harmonic line).
        /// </summary>
        public IEnumerable<Tuple<int, RectangleF>> HarmonicMarkerHandles
        {
            get;
            private set;
        }

        /// <summary>
        /// Labels that should be rendered in each frame.
        /// </summary>
        public IEnumerable<MarkerLabel> MarkerLabels
        {
            get;
            private set;
        }

        /// <summary>
        /// Draws in painter's order. Lines come first, then handles over the line ends, then text
        /// last so labels stay readable over dashes and boxes. Horizontal and vertical handles
        /// share the light gray brush, and harmonic handles are white.
        /// </summary>
        public void Render()
        {
            //Marker lines
            foreach (var l in HorizontalMarkerLines) { DrawMarkerLine(l, HorizontalMarkerPen); }
            foreach (var l in VerticalMarkerLines) { DrawMarkerLine(l, VerticalMarkerPen); }
            foreach (var l in HarmonicMarkerLines) { DrawMarkerLine(l, HarmonicMarkerPen); }
            foreach (var l in DifferenceMarkerLines) { DrawDifferenceMarkerLine(l, DifferenceMarkerBorder, DifferenceMarkerBrush); }

            //Handle boxes
            foreach (var mh in HorizontalMarkerHandles) { DrawHandle(mh, HandleBorderPen, VerticalHandleBrush); }
            foreach (var mh in VerticalMarkerHandles) { DrawHandle(mh, HandleBorderPen, VerticalHandleBrush); }
            foreach (var mh in HarmonicMarkerHandles) { DrawHandle(mh.Item2, HandleBorderPen, HarmonicHandleBrush); }

            //Marker labels
            foreach (var l in MarkerLabels) { DrawLabel(l, MarkerLabelTextBrush); }
        }

        /// <summary>
        /// Text plus an anchor point. DrawLabel treats Left or Right as the side of the text that
        /// touches Position, with Left winning if both are set. Top or Bottom work the same way
        /// vertically, and when neither of a pair is set the text is centred on that axis.
        /// </summary>
        public class MarkerLabel
        {
            public MarkerLabel(AnchorStyles anchor, PointF position, string text)
            {
                Anchor   = anchor;
                Position = position;
                Text     = text;
            }

            public AnchorStyles Anchor
            {
                get;
                private set;
            }

            public PointF Position
            {
                get;
                private set;
            }

            public string Text
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Height of the handle band at the top of the graph: (1 - 0.75) × height. For a graph 360
        /// px high that is 90 px.
        /// </summary>
        private static float MarkerHandleHeight(RectangleF graphArea)
        {
            return (1f - HandleHeight) * graphArea.Height;
        }

        /// <summary>
        /// Bottom margin used when counting label levels: 0.4 × height, so 144 px for a 360 px
        /// graph.
        /// </summary>
        private static float MarkerHandleGap(RectangleF graphArea)
        {
            return HandleGap * graphArea.Height;
        }

        /// <summary>
        /// Number of whole 18 px label rows between the handle band and the bottom margin. For
        /// height 360: (360 - 144 - 90) / 18 = 7. The int cast truncates, and a very short graph
        /// gives 0.
        /// </summary>
        private static int FittingNumberOfVerticalLevels(RectangleF a)
        {
            return (int)((a.Bottom - MarkerHandleGap(a) - (a.Top + MarkerHandleHeight(a))) / MarkerLabelHeight);
        }

        /// <summary>
        /// Returns null when the marker is inactive on the given axis. A Horizontal-orientation
        /// marker becomes a full-height segment at its mapped x. The other orientation becomes a
        /// full-width segment at its mapped y.
        /// </summary>
        private static Tuple<PointF, PointF> MapMarkerToLine(Marker marker, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis)
        {
            if (!marker.IsActiveOnAxis(xAxis)) { return null; }

            if (marker.Orientation == Orientation.Horizontal)
            {
                // Linearly maps the marker value, in the axis unit, from the axis range onto the
                // pixel span of the graph's x extent.
                float x = (float)RangeExtensions.MappingToRange(xAxis.Item1, graphArea.XAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(xAxis.Item2));

                return Tuple.Create(new PointF(x, graphArea.Bottom), new PointF(x, graphArea.Top));
            }
            else
            {
                // Uses the reverse mapping because screen y grows downward. The range minimum
                // therefore lands at the bottom of the graph and the maximum at the top.
                float y = (float)RangeExtensions.MappingToReverseRange(xAxis.Item1, graphArea.YAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(xAxis.Item2));

                return Tuple.Create(new PointF(graphArea.Left, y), new PointF(graphArea.Right, y));
            }
        }

        /// <summary>
        /// Builds one segment per active harmonic, running from the graph bottom up to that
        /// harmonic's label level. Harmonic n stops at Top + band + min(n - 1, levelCount) × 18, so
        /// harmonic 1 reaches just under the handle band and higher harmonics stop lower down.
        /// </summary>
        private static IEnumerable<Tuple<PointF, PointF>> HarmonicLines(HarmonicMarker harmonicMarker, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, Point relativeToGlobalLocation, Marker hinted)
        {
            float   topMarker = MarkerHandleHeight(graphArea);
            int     levelCount      = FittingNumberOfVerticalLevels(graphArea);
            var     active    = MarkerFromRelativePosition(harmonicMarker, graphArea, xAxis, relativeToGlobalLocation, hinted);

            Tuple<PointF, PointF> lineLineup(Tuple<int, double> lv)
            {
                int   n                = lv.Item1;
                float xPos             = (float)RangeExtensions.MappingToRange(xAxis.Item1, graphArea.XAxisRange().ToRangeD()).Invoke(lv.Item2);
                // With 7 levels and a 90 px band, harmonic 3 ends at Top + 126. Harmonic 10 is
                // clamped to Top + 90 + 7 × 18 = Top + 216.
                float harmonicBaseline = graphArea.Top + topMarker + Math.Min(n - 1, levelCount) * MarkerLabelHeight;

                // Tuple equality compares both the harmonic number and the value. The active
                // harmonic is pulled up to at most the last level row, Top + 90 + 6 × 18 = Top +
                // 198 in the example, where HarmonicLabels draws its extra label.
                PointF harmonicTopExtent = lv.Equals(active)
                    ? new PointF(xPos, Math.Min(harmonicBaseline, graphArea.Top + topMarker + (levelCount - 1) * MarkerLabelHeight)) : new PointF(xPos, harmonicBaseline);

                return Tuple.Create(new PointF(xPos, graphArea.Bottom), harmonicTopExtent);
            }

            // Deferred Select, so the axis range, graph area and active harmonic are captured and
            // the segments are recomputed on every enumeration.
            return harmonicMarker.ActiveHarmonicsOnAxis(xAxis).Select(lineLineup);
        }

        /// <summary>
        /// Picks the harmonic to highlight. If the harmonic marker itself is selected, the first
        /// active harmonic wins, or null when there is none. If another marker is selected, nothing
        /// is highlighted. Otherwise the mouse is hit-tested against the band below the last label
        /// level.
        /// </summary>
        private static Tuple<int, double> MarkerFromRelativePosition(HarmonicMarker harmonicMarker, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, Point relativeToGlobalLocation, Marker hinted)
        {
            float topMarker    = MarkerHandleHeight(graphArea);
            float gap          = MarkerHandleGap(graphArea);

            // This check must come before the hinted-null test, so that selecting the harmonic
            // marker overrides mouse hit-testing.
            if (harmonicMarker.Equals(hinted))
            {
                return harmonicMarker.ActiveHarmonicsOnAxis(xAxis).FirstOrDefault();
            }
            else if (hinted != null)
            {
                return null;
            }

            // One level more than FittingNumberOfVerticalLevels, so the hit band starts right at
            // the last label row. For height 360 that gives 8 levels, and the band runs from Top +
            // 90 + 7 × 18 = Top + 216 down to Bottom.
            int levelCount = (int)((graphArea.Bottom - gap - (graphArea.Top + topMarker)) / MarkerLabelHeight) + 1;
            RangeD levelRange = new RangeD(graphArea.Top + topMarker + (levelCount - 1) * MarkerLabelHeight, graphArea.Bottom);

            // Converts the mouse x pixel back into an axis value, the inverse of the mapping used
            // to draw the lines.
            double value = RangeExtensions.MappingToRange(graphArea.XAxisRange().ToRangeD(), xAxis.Item1).Invoke(relativeToGlobalLocation.X);
            var harmonics = harmonicMarker.ActiveHarmonicsOnAxis(xAxis);
            bool inRange = harmonics.Any() && levelRange.Includes(relativeToGlobalLocation.Y);
            if (!inRange) { return null; }

            // Nearest harmonic measured in axis units. This is only reached when at least one
            // harmonic exists, because the Any() check above returned early otherwise.
            var active = harmonics.ElementAtMin(h => Math.Abs(h.Item2 - value));

            // The final test is done in pixels. The nearest harmonic counts only if its drawn x is
            // less than 6 px from the mouse, so a far cursor in a sparse spectrum selects nothing.
            bool closeEnough = Math.Abs(RangeExtensions.MappingToRange(xAxis.Item1, graphArea.XAxisRange().ToRangeD()).Invoke(active.Item2) - relativeToGlobalLocation.X) < 6;

            return closeEnough ? active : null;
        }

        /// <summary>
        /// Throws if the two markers differ in orientation, and returns null unless both are active
        /// on the axis. For the Horizontal orientation the segment joins the two mapped x positions
        /// at a fixed height. Otherwise it joins the two mapped y positions at a fixed x.
        /// </summary>
        private static Tuple<PointF, PointF> MapDifferenceMarkerToLine(Tuple<Marker, Marker> marker, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis)
        {
            if (marker.Item1.Orientation != marker.Item2.Orientation)
            {
                throw new Exception("Cannot draw a difference marker for two markers of different orientation.");
            }

            if (!marker.Item1.IsActiveOnAxis(xAxis) || !marker.Item2.IsActiveOnAxis(xAxis)) { return null; }

            if (marker.Item1.Orientation == Orientation.Horizontal)
            {
                float x1 = (float)RangeExtensions.MappingToRange(xAxis.Item1, graphArea.XAxisRange().ToRangeD()).Invoke(marker.Item1.ValueInUnits(xAxis.Item2));
                float x2 = (float)RangeExtensions.MappingToRange(xAxis.Item1, graphArea.XAxisRange().ToRangeD()).Invoke(marker.Item2.ValueInUnits(xAxis.Item2));

                // The height is 50 px below the graph top, the same as the horizontal marker
                // labels, so the Δ label sits on this line.
                return Tuple.Create(new PointF(x1, graphArea.Top + HarmonicMarkerLabelX), new PointF(x2, graphArea.Top + HarmonicMarkerLabelX));
            }
            else
            {
                float y1 = (float)RangeExtensions.MappingToReverseRange(xAxis.Item1, graphArea.YAxisRange().ToRangeD()).Invoke(marker.Item1.ValueInUnits(xAxis.Item2));
                float y2 = (float)RangeExtensions.MappingToReverseRange(xAxis.Item1, graphArea.YAxisRange().ToRangeD()).Invoke(marker.Item2.ValueInUnits(xAxis.Item2));

                // The x position is 100 px left of the right edge, shared with the vertical marker
                // labels.
                return Tuple.Create(new PointF(graphArea.Right - DifferenceMarkerOffset, y1),
                                    new PointF(graphArea.Right - DifferenceMarkerOffset, y2));
            }
        }

        /// <summary>
        /// The first line shows the marker position in the axis unit. Each following line is one y
        /// reading per unit type, taken at the marker's base value from every active channel whose
        /// data covers that value. When several channels share a unit type, only the largest sample
        /// is shown.
        /// </summary>
        private static string MapMarkerToYLabel(double valueInUnits, double baseUnitValue, Tuple<RangeD, UnitBase> xAxis, IEnumerable<FftLineGraphChannel> yChannels)
        {
            // OrderBy with a negated key sorts acceleration channels first, since false orders
            // before true. GroupBy keeps first-appearance order, so acceleration readings are
            // listed on top. The sample is looked up with the base-unit value, not the displayed
            // unit value.
            string textLabel = string.Join(Environment.NewLine, yChannels.Where(c => c != null && c.YAxisUnits != null && c.Data != null && c.Active)
                .OrderBy(c => !AccelerationUnitConverter.IsAcceleration(c.YAxisUnits))
                .Where(c => c.Data.RangeX.Includes(baseUnitValue))
                .Select(c => Tuple.Create(c, c.Data.Data[c.Data.ConvertX(baseUnitValue)]))
                .GroupBy(cv => cv.Item1.YAxisUnits.GetType())
                .Select(g => g.ElementAtMax(cv => cv.Item2))
                .Select(cv => NumericFormatter.FormatValue(cv.Item1.YAxisUnits.Create(cv.Item2))));

            // If no channel qualifies, textLabel is empty and the label is the x value followed by
            // an empty line.
            return NumericFormatter.FormatValue(xAxis.Item2.Create(valueInUnits)) + Environment.NewLine + textLabel;
        }

        /// <summary>
        /// Converts a value given in the first axis's unit into every y axis by linear range
        /// mapping. For example, 2.5 on a 0..10 first axis becomes 25 on a 0..100 axis. Distinct
        /// removes identical formatted strings, so axes with the same range and unit appear once.
        /// </summary>
        private static string MapMarkerToXLabel(double valueInUnits, IEnumerable<Tuple<RangeD, UnitBase>> yAxesOrdered)
        {
            // The reference range is taken before reordering, so it stays the first channel's axis
            // even though acceleration axes are listed first.
            RangeD xAxis = yAxesOrdered.First().Item1;

            return string.Join(Environment.NewLine, yAxesOrdered.OrderBy(y => !AccelerationUnitConverter.IsAcceleration(y.Item2))
                .Select(y => NumericFormatter.FormatValue(y.Item2.Create(RangeExtensions.MappingToRange(xAxis, y.Item1).Invoke(valueInUnits)))).Distinct());
        }

        private static string MapDifferenceMarkerValueToLabel(Tuple<double, double> inUnits, Tuple<RangeD, UnitBase> xAxis)
        {
            return "Δ" + NumericFormatter.DifferenceString(xAxis.Item2.Create(inUnits.Item1), xAxis.Item2.Create(inUnits.Item2));
        }

        /// <summary>
        /// Same per-axis mapping as MapMarkerToXLabel, but for both markers. Each line is a Δ
        /// difference in that axis's unit, and duplicate lines are dropped.
        /// </summary>
        private static string MapDifferenceMarkerValueToLabel(Tuple<double, double> inUnits, IEnumerable<Tuple<RangeD, UnitBase>> yAxesOrdered)
        {
            RangeD xAxis = yAxesOrdered.First().Item1;

            return string.Join(Environment.NewLine, yAxesOrdered.OrderBy(y => !AccelerationUnitConverter.IsAcceleration(y.Item2))
                    .Select(y =>
                    {
                        double first  = RangeExtensions.MappingToRange(xAxis, y.Item1).Invoke(inUnits.Item1);
                        double second = RangeExtensions.MappingToRange(xAxis, y.Item1).Invoke(inUnits.Item2);

                        return "Δ" + NumericFormatter.DifferenceString(y.Item2.Create(first), y.Item2.Create(second));
                    }).Distinct());
        }

        /// <summary>
        /// Each nullable handle area from MarkerHandle is kept only when it has a value, and is
        /// unwrapped to a plain RectangleF.
        /// </summary>
        private static IEnumerable<RectangleF> MakeMarkerHandles(IEnumerable<Marker> markers, Tuple<RangeD, UnitBase> xAxis, RectangleF graphArea)
        {
            return MarkerHandle.ForAxis(markers, xAxis).Select(h => h.HandleArea(xAxis, graphArea)).Where(a => a != null).Select(a => a.Value);
        }

        /// <summary>
        /// Each handle is paired with its harmonic number so the caller can tell which multiple was
        /// grabbed.
        /// </summary>
        private static IEnumerable<Tuple<int, RectangleF>> MakeHarmonicMarkerHandles(HarmonicMarker harmonicMarker, Tuple<RangeD, UnitBase> xAxis, RectangleF graphArea)
        {
            return harmonicMarker.ActiveHarmonicsOnAxis(xAxis).Select(lv =>
            {
                var (h, v) = lv;

                float x = (float)RangeExtensions.MappingToRange(xAxis.Item1, graphArea.XAxisRange().ToRangeD()).Invoke(v);

                // A 6 × 6 square centred on the harmonic's x and placed 1 px below the graph
                // bottom, so it sits outside the plot area.
                return Tuple.Create(h, new RectangleF(x - 3f, graphArea.Bottom + 1f, 6f, 6f));
            });
        }

        private void DrawMarkerLine(Tuple<PointF, PointF> line, Pen pen)
        {
            g.SafeDrawLine(pen, line.Item1, line.Item2);
        }

        /// <summary>
        /// Draws the outline first and then fills inside it.
        /// </summary>
        private void DrawHandle(RectangleF r, Pen pen, Brush brush)
        {
            g.SafeDrawRectangle(pen, r.ToRectangle());
            // The fill is inset 1 px on the top and left and shrunk by 1, so the border stays
            // visible. A 6 × 6 box at (10, 20) is outlined and then filled at (11, 21, 5, 5). The
            // int casts truncate fractional coordinates.
            g.SafeFillRectangle(brush, new Rectangle((int)r.X + 1, (int)r.Y + 1, (int)r.Width - 1, (int)r.Height - 1));
        }

        /// <summary>
        /// Draws the connecting segment plus a filled square centred on each endpoint. The outline
        /// pen is used only for the segment.
        /// </summary>
        private void DrawDifferenceMarkerLine(Tuple<PointF, PointF> line, Pen outline, Brush fill)
        {
            float boxSize = DifferenceMarkerBoxSize;
            // For an endpoint at (100, 50) with a 5 px box, the square is (97.5, 47.5, 5, 5).
            var r1 = new RectangleF(line.Item1.X - boxSize / 2f, line.Item1.Y - boxSize / 2f, boxSize, boxSize);
            var r2 = new RectangleF(line.Item2.X - boxSize / 2f, line.Item2.Y - boxSize / 2f, boxSize, boxSize);

            g.DrawLine(outline, line.Item1, line.Item2);
            g.FillRectangle(fill, r1);
            g.FillRectangle(fill, r2);
        }

        /// <summary>
        /// Measures the text and offsets its top-left corner according to the anchor, so Position
        /// can be the label's edge or its centre.
        /// </summary>
        private void DrawLabel(MarkerLabel l, Brush b)
        {
            SizeF textSize = g.MeasureString(l.Text, MarkerLabelFont);
            float textWidth = textSize.Width;
            float textHeight = textSize.Height;

            float textX;
            // Left is tested first, so a label with both Left and Right set is drawn starting at
            // Position.
            if ((l.Anchor & AnchorStyles.Left) != 0)
            {
                textX = l.Position.X;
            }
            else if ((l.Anchor & AnchorStyles.Right) != 0)
            {
                textX = l.Position.X - textWidth;
            }
            else
            {
                textX = l.Position.X - textWidth / 2;
            }

            float textY;
            // A Top anchor puts the text below Position, and a Bottom anchor puts it above.
            if ((l.Anchor & AnchorStyles.Top) != 0)
            {
                textY = l.Position.Y;
            }
            else if ((l.Anchor & AnchorStyles.Bottom) != 0)
            {
                textY = l.Position.Y - textHeight;
            }
            else
            {
                textY = l.Position.Y - textHeight / 2;
            }

            g.DrawString(l.Text, MarkerLabelFont, b, textX, textY);
        }

        /// <summary>
        /// Label for one horizontal-orientation marker when its pair is incomplete. It returns null
        /// if this marker is inactive. The text sits above the 50 px line, extending right from the
        /// marker, and flips to extend left when it would pass the right edge.
        /// </summary>
        private MarkerLabel MapOpposingMarkersToYLabel(Marker marker, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, IEnumerable<FftLineGraphChannel> yChannels)
        {
            if (!marker.IsActiveOnAxis(xAxis)) { return null; }

            string textLabel = MapMarkerToYLabel(marker.ValueInUnits(xAxis.Item2), marker.Value, xAxis, yChannels);

            float betweenHandles = (float)RangeExtensions.MappingToRange(xAxis.Item1, graphArea.XAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(xAxis.Item2));
            float textWidth = g.MeasureString(textLabel, MarkerLabelFont).Width;
            // For example, a marker at x = 700 with text 120 px wide and Right = 800 overflows
            // (820 > 800), so the label is anchored Right and ends at x = 700.
            return new MarkerLabel(AnchorStyles.Bottom | (betweenHandles + textWidth > graphArea.Right ? AnchorStyles.Right : AnchorStyles.Left),
                new PointF(betweenHandles, graphArea.Top + HarmonicMarkerLabelX), textLabel);
        }

        /// <summary>
        /// Single-marker label for a vertical-orientation marker, measured against the first y
        /// axis. The text starts 100 px left of the right edge and sits below the marker line, or
        /// above it when it would run past the bottom.
        /// </summary>
        private MarkerLabel MapOpposingMarkersToXLabel(Marker marker, RectangleF graphArea, IEnumerable<Tuple<RangeD, UnitBase>> yAxesOrdered)
        {
            Tuple<RangeD, UnitBase> y0Axis = yAxesOrdered.First();

            if (!marker.IsActiveOnAxis(y0Axis)) { return null; }

            string textLabel = MapMarkerToXLabel(marker.ValueInUnits(y0Axis.Item2), yAxesOrdered);

            float betweenHandles = (float)RangeExtensions.MappingToReverseRange(y0Axis.Item1, graphArea.YAxisRange().ToRangeD()).Invoke(marker.ValueInUnits(y0Axis.Item2));
            float textHeight = g.MeasureString(textLabel, MarkerLabelFont).Height;
            // The anchor is always Left, so the text starts at the offset x and never spans the
            // marker's difference line column.
            return new MarkerLabel(AnchorStyles.Left | (betweenHandles + textHeight > graphArea.Bottom ? AnchorStyles.Bottom : AnchorStyles.Top),
                new PointF(graphArea.Right - DifferenceMarkerOffset, betweenHandles), textLabel);
        }

        /// <summary>
        /// Builds the labels for the first horizontal marker pair. If either marker is inactive,
        /// each one gets an independent single label, or null. Otherwise the markers are sorted by
        /// value, so the labels face away from each other: the lower one extends left and the
        /// greater one extends right.
        /// </summary>
        private Tuple<MarkerLabel, MarkerLabel> MakeHorizontalMarkerLabels(Tuple<Marker, Marker> marker, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, IEnumerable<FftLineGraphChannel> yChannels)
        {
            if (marker.Item1.Orientation != marker.Item2.Orientation)
            {
                throw new Exception("Cannot draw marker labels for two markers of different orientation.");
            }

            RangeD xAx = xAxis.Item1;

            // Both single labels are produced independently, and each is null if its own marker is
            // inactive.
            if (!marker.Item1.IsActiveOnAxis(xAxis) || !marker.Item2.IsActiveOnAxis(xAxis))
            {
                MarkerLabel l11 = MapOpposingMarkersToYLabel(marker.Item1, graphArea, xAxis, yChannels);

                MarkerLabel l22 = MapOpposingMarkersToYLabel(marker.Item2, graphArea, xAxis, yChannels);

                return Tuple.Create(l11, l22);
            }

            double lowerUnitValue = Math.Min(marker.Item1.Value, marker.Item2.Value);
            double greaterUnitValue = Math.Max(marker.Item1.Value, marker.Item2.Value);
            double lowerInUnits = Math.Min(marker.Item1.ValueInUnits(xAxis.Item2), marker.Item2.ValueInUnits(xAxis.Item2));
            double greaterInUnits = Math.Max(marker.Item1.ValueInUnits(xAxis.Item2), marker.Item2.ValueInUnits(xAxis.Item2));
            string lowerLabel = MapMarkerToYLabel(lowerInUnits, lowerUnitValue, xAxis, yChannels);
            string greaterLabel = MapMarkerToYLabel(greaterInUnits, greaterUnitValue, xAxis, yChannels);
            float firstBetweenHandles = (float)RangeExtensions.MappingToRange(xAx, graphArea.XAxisRange().ToRangeD()).Invoke(lowerInUnits);
            float secondBetweenHandles = (float)RangeExtensions.MappingToRange(xAx, graphArea.XAxisRange().ToRangeD()).Invoke(greaterInUnits);
            float firstTextWidth = g.MeasureString(lowerLabel, MarkerLabelFont).Width;
            float secondTextWidth = g.MeasureString(greaterLabel, MarkerLabelFont).Width;

            // The lower label is anchored Right so it grows leftward from the lower marker, and
            // flips to Left only when it would cross graphArea.Left. The greater label mirrors
            // this at the right edge.
            return Tuple.Create(new MarkerLabel(AnchorStyles.Bottom | (firstBetweenHandles - firstTextWidth < graphArea.Left ? AnchorStyles.Left
                : AnchorStyles.Right), new PointF(firstBetweenHandles, graphArea.Top + HarmonicMarkerLabelX), lowerLabel),
                        new MarkerLabel(AnchorStyles.Bottom | (secondBetweenHandles + secondTextWidth > graphArea.Right ? AnchorStyles.Right
                : AnchorStyles.Left), new PointF(secondBetweenHandles, graphArea.Top + HarmonicMarkerLabelX), greaterLabel));
        }

        /// <summary>
        /// Builds the paired labels for the first vertical marker pair, against the first y axis.
        /// This mirrors MakeHorizontalMarkerLabels, with a fallback to single labels when either
        /// marker is inactive.
        /// </summary>
        private Tuple<MarkerLabel, MarkerLabel> MakeVerticalMarkerLabels(Tuple<Marker, Marker> marker, RectangleF graphArea, IEnumerable<Tuple<RangeD, UnitBase>> yAxesOrdered)
        {
            if (marker.Item1.Orientation != marker.Item2.Orientation)
            {
                throw new Exception("Cannot draw marker labels for two markers of different orientation.");
            }
            Tuple<RangeD, UnitBase> y0Axis = yAxesOrdered.First();
            RangeD y0 = y0Axis.Item1;
            if (!marker.Item1.IsActiveOnAxis(y0Axis) || !marker.Item2.IsActiveOnAxis(y0Axis))
            {
                return Tuple.Create(MapOpposingMarkersToXLabel(marker.Item1, graphArea, yAxesOrdered), MapOpposingMarkersToXLabel(marker.Item2, graphArea, yAxesOrdered));
            }

            // A lower value maps to a larger screen y through the reverse mapping, so the lower
            // marker is the one nearer the bottom.
            double lowerInUnits = Math.Min(marker.Item1.ValueInUnits(y0Axis.Item2), marker.Item2.ValueInUnits(y0Axis.Item2));
            double greaterInUnits = Math.Max(marker.Item1.ValueInUnits(y0Axis.Item2), marker.Item2.ValueInUnits(y0Axis.Item2));
            string lowerLabel = MapMarkerToXLabel(lowerInUnits, yAxesOrdered);
            string greaterLabel = MapMarkerToXLabel(greaterInUnits, yAxesOrdered);
            float firstBetweenHandles = (float)RangeExtensions.MappingToReverseRange(y0, graphArea.YAxisRange().ToRangeD()).Invoke(lowerInUnits);
            float secondBetweenHandles = (float)RangeExtensions.MappingToReverseRange(y0, graphArea.YAxisRange().ToRangeD()).Invoke(greaterInUnits);
            float firstTextHeight = g.MeasureString(lowerLabel, MarkerLabelFont).Width;
            float secondTextHeight = g.MeasureString(greaterLabel, MarkerLabelFont).Width;

            // The lower label goes below its line (Top anchor) unless it would pass the bottom.
            // The greater label goes above its line (Bottom anchor) unless it would pass the top.
            // This keeps the two labels apart.
            return Tuple.Create(new MarkerLabel(AnchorStyles.Left | (firstBetweenHandles + firstTextHeight > graphArea.Bottom ? AnchorStyles.Bottom : AnchorStyles.Top),
                new PointF(graphArea.Right - DifferenceMarkerOffset, firstBetweenHandles), lowerLabel),
                        new MarkerLabel(AnchorStyles.Left | (secondBetweenHandles - secondTextHeight < graphArea.Top ? AnchorStyles.Top : AnchorStyles.Bottom),
                new PointF(graphArea.Right - DifferenceMarkerOffset, secondBetweenHandles), greaterLabel));
        }

        /// <summary>
        /// Places the Δ label for the horizontal pair. It returns null whenever the difference line
        /// is null. The label is centred below the line's midpoint. If the text is wider than the
        /// gap between the markers, it moves outside the pair.
        /// </summary>
        private MarkerLabel MakeHorizontalDifferenceLabel(Tuple<Marker, Marker> marker, Tuple<RangeD, UnitBase> xAxis, RectangleF graphArea)
        {
            if (marker.Item1.Orientation != marker.Item2.Orientation)
            {
                throw new Exception("Cannot draw marker labels for two markers of different orientation.");
            }

            Tuple<PointF, PointF> line = MapDifferenceMarkerToLine(marker, graphArea, xAxis);

            if (line == null)
            {
                return null;
            }

            var inUnits = Tuple.Create(marker.Item1.ValueInUnits(xAxis.Item2), marker.Item2.ValueInUnits(xAxis.Item2));

            string textLabel = MapDifferenceMarkerValueToLabel(inUnits, xAxis);

            SizeF textSize = g.MeasureString(textLabel, MarkerLabelFont);

            var textPosition = new PointF((line.Item1.X + line.Item2.X) / 2f, (line.Item1.Y + line.Item2.Y) / 2f);

            // For markers at x = 100 and x = 140 with a 60 px label, 60 > 40, so the label starts
            // at x = 140 anchored Left. If 140 + 60 passed the right edge, it would instead end at
            // x = 100, anchored Right.
            if (textSize.Width > Math.Abs(line.Item1.X - line.Item2.X))
            {
                float leftBound = Math.Min(line.Item1.X, line.Item2.X);
                float rightBound = Math.Max(line.Item1.X, line.Item2.X);

                return new MarkerLabel(AnchorStyles.Top | (rightBound + textSize.Width > graphArea.Right
                          ? AnchorStyles.Right : AnchorStyles.Left),
                                                     rightBound + textSize.Width > graphArea.Right ? new PointF(leftBound, textPosition.Y) :
                                                            new PointF(rightBound, textPosition.Y),
                                                    textLabel);
            }
            else
            {
                return new MarkerLabel(AnchorStyles.Top, textPosition, textLabel);
            }
        }

        /// <summary>
        /// Vertical counterpart of MakeHorizontalDifferenceLabel. The label is anchored Right, so
        /// it ends at the difference line's x and is vertically centred between the markers unless
        /// it does not fit between them.
        /// </summary>
        private MarkerLabel MakeVerticalDifferenceLabel(Tuple<Marker, Marker> marker, IEnumerable<Tuple<RangeD, UnitBase>> yAxesOrdered, RectangleF graphArea)
        {
            if (marker.Item1.Orientation != marker.Item2.Orientation)
            {
                throw new Exception("Cannot draw marker labels for two markers of different orientation.");
            }

            Tuple<RangeD, UnitBase> y0Axis = yAxesOrdered.First();

            Tuple<PointF, PointF> line = MapDifferenceMarkerToLine(marker, graphArea, y0Axis);

            if (line == null)
            {
                return null;
            }

            var inUnits = Tuple.Create(marker.Item1.ValueInUnits(y0Axis.Item2), marker.Item2.ValueInUnits(y0Axis.Item2));

            string textLabel = MapDifferenceMarkerValueToLabel(inUnits, yAxesOrdered);

            SizeF textSize = g.MeasureString(textLabel, MarkerLabelFont);

            var textPosition = new PointF((line.Item1.X + line.Item2.X) / 2f, (line.Item1.Y + line.Item2.Y) / 2f);

            // If the text is taller than the vertical gap, it goes below the lower-on-screen
            // marker. If that would cross the bottom, it goes above the upper marker instead. Here
            // leftBound and rightBound hold y values.
            if (textSize.Height > Math.Abs(line.Item1.Y - line.Item2.Y))
            {
                float leftBound = Math.Min(line.Item1.Y, line.Item2.Y);
                float rightBound = Math.Max(line.Item1.Y, line.Item2.Y);

                return new MarkerLabel(AnchorStyles.Right | (rightBound + textSize.Height > graphArea.Bottom
                          ? AnchorStyles.Bottom : AnchorStyles.Top),
                                                     rightBound + textSize.Height > graphArea.Bottom ? new PointF(textPosition.X, leftBound) :
                                                            new PointF(textPosition.X, rightBound),
                                                    textLabel);
            }
            else
            {
                return new MarkerLabel(AnchorStyles.Right, textPosition, textLabel);
            }
        }

        /// <summary>
        /// Lazy iterator yielding one label per harmonic with a number below levelCount, stacked
        /// one 18 px row apart under the handle band. It may also yield one extra label for the
        /// active harmonic when its number is too high to have its own row.
        /// </summary>
        private IEnumerable<MarkerLabel> HarmonicLabels(HarmonicMarker harmonicMarker, RectangleF graphArea, Tuple<RangeD, UnitBase> xAxis, Point relativeToGlobalLocation, Marker hinted)
        {
            float topMarker    = MarkerHandleHeight(graphArea);
            var harmonic       = MarkerFromRelativePosition(harmonicMarker, graphArea, xAxis, relativeToGlobalLocation, hinted);
            int levelCount     = FittingNumberOfVerticalLevels(graphArea);

            // Recomputes the x position as n times the base harmonic value rather than reading it
            // from the harmonic tuple. The text shows the formatted multiple followed by n in
            // parentheses.
            MarkerLabel labelAtPosition(int n, float verticalOffset)
            {
                // Calculate the position for this marker based on its harmonic multiple.
                float position    = (float)RangeExtensions.MappingToRange(xAxis.Item1, graphArea.XAxisRange().ToRangeD()).Invoke(n * harmonicMarker.ValueInUnits(xAxis.Item2));

                // Create a label displaying the marker's harmonic multiples.
                string label       = string.Format("{0} ({1})", NumericFormatter.MultipleString(xAxis.Item2.Create(harmonicMarker.ValueInUnits(xAxis.Item2)), n), n);

                // Calculate the label width based on the given label.
                float labelWidth   = g.MeasureString(label, MarkerLabelFont).Width;

                // Create the marker label for this multiple.
                return new MarkerLabel(AnchorStyles.Top | (position + labelWidth > graphArea.Right ? AnchorStyles.Right : AnchorStyles.Left),
                    new PointF(position, graphArea.Top + topMarker + verticalOffset), label);
            }

            // Harmonic n goes in row n - 1, so harmonic 1 is directly under the handle band. With
            // levelCount 7, only harmonics 1 to 6 get permanent labels.
            foreach (var lv in harmonicMarker.ActiveHarmonicsOnAxis(xAxis).Where(lv => lv.Item1 < levelCount))
            {
                yield return labelAtPosition(lv.Item1, (lv.Item1 - 1) * MarkerLabelHeight);
            }

            // An active harmonic that has no row of its own is labelled in the last row,
            // (levelCount - 1) × 18, which matches where HarmonicLines stops its extended line.
            if (harmonic != null && harmonic.Item1 >= levelCount)
            {
                yield return labelAtPosition(harmonic.Item1, (levelCount - 1) * MarkerLabelHeight);
            }
        }
    }
}
