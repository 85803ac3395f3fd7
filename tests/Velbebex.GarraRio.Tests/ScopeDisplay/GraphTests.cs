/*
 * Drives a graph view model with mouse input on the immediate scheduler, so each command takes
 * effect within the call. It checks the visible time span, zoom factors, offset and zoom overview
 * that result, and the click readout. Drag presses, moves and releases in turn, and checks that a
 * tool is in progress only between press and release. Rounded trims spans to nine decimals so
 * floating-point noise does not break equality.
 */
using System.Reactive.Concurrency;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Mouse;
using Velbebex.ViewModels.Graph;
using Xunit;
using static Velbebex.GarraRio.Tests.ScopeDisplay.MadeCaptures;

namespace Velbebex.GarraRio.Tests.ScopeDisplay
{
    /// <summary>
    /// The graph's zoom and pan with the mouse, and the zoom overview. The graph is 101 pixels across, a
    /// pixel a sample of the whole buffer (-50 ms to 50 ms), and 81 down.
    /// </summary>
    public class GraphTests
    {
        [Fact]
        public void TheWheelZooms_ADragPans_AndTheOverviewOutlinesAndMovesThePartShown()
        {
            using (var graph = new GraphViewModel(Model(), ImmediateScheduler.Instance) { Size = new Size(101, 81) })
            {
                // One wheel notch (delta 120) at the centre doubles the zoom about that point: 100
                // ms across becomes 50 ms, -25 to 25 ms.
                graph.WheelScrollEvent.Execute(new MouseInput(At(50, 40), MouseButtons.None, 120));
                Assert.Equal((-0.025, 0.025), Rounded(graph.VisibleTime));

                // Dragged 25 pixels left: the graph shows 12.5 ms later.
                Drag(graph, At(50, 40), At(25, 40));
                Assert.Equal((-0.0125, 0.0375), Rounded(graph.VisibleTime));

                // The overview spans the whole 100 ms over 101 pixels, 1 ms a pixel. -12.5 ms
                // falls at 37.5, so the outline begins at 38 and runs the full height.
                var overview = graph.ZoomOverview;
                overview.Size = new Size(101, 41);
                Assert.True(overview.IsVisible);
                Assert.Equal((38, 0, 51, 41), overview.Outline());
                overview.MouseEvent.Execute(new MouseInput(At(60, 20), MouseButtons.Down | MouseButtons.Primary, 1));
                // Dragging the outline 10 overview pixels left moves the view 10 ms earlier: -12.5
                // to 37.5 ms becomes -22.5 to 27.5 ms.
                overview.MouseEvent.Execute(new MouseInput(At(50, 20), MouseButtons.Primary, 1));
                overview.MouseEvent.Execute(new MouseInput(At(50, 20), MouseButtons.Up | MouseButtons.Primary, 1));
                Assert.Equal((-0.0225, 0.0275), Rounded(graph.VisibleTime));

                overview.ZoomInX.Execute(null);
                Assert.Equal(5, graph.ZoomX);
                overview.ZoomOutX.Execute(null);
                Assert.Equal(2, graph.ZoomX);

                // A double click ends the zoom, and the overview hides with it.
                graph.MouseDoubleClick.Execute(new MouseInput(At(10, 10), MouseButtons.None, 0));
                Assert.False(graph.IsZoomed);
                Assert.False(overview.IsVisible);

                // Not zoomed, a drag marks out a rectangle to zoom to.
                Drag(graph, At(20, 20), At(60, 60));
                // The rectangle from (20, 20) to (60, 60) covers 40 of the 100 pixel steps across
                // and 40 of the 80 down, so ZoomX is 100 / 40 = 2.5 and ZoomY is 80 / 40 = 2.
                // Pixels 20 and 60 fall at -30 ms and 10 ms.
                Assert.Equal(2.5, graph.ZoomX, 9);
                Assert.Equal(2.0, graph.ZoomY, 9);
                Assert.Equal((-0.03, 0.01), Rounded(graph.VisibleTime));
            }
        }

        [Fact]
        public void TheZoomStaysWithinTheBuffer_AndAClickShowsTheValuesThere()
        {
            var model = Model();
            using (var graph = new GraphViewModel(model, ImmediateScheduler.Instance) { Size = new Size(101, 81) })
            {
                // At most two samples across, and never past either end of the buffer.
                graph.ZoomAt(At(100, 40), 1000, 1);
                // The 100-sample buffer allows at most a 50 times zoom, two sample steps across.
                // Zoomed at the right edge, the offset is 1 - 1/50 = 0.98, and a pan far past the
                // end leaves it there.
                Assert.Equal(50, graph.ZoomX);
                Assert.Equal(0.98, graph.OffsetX, 9);
                graph.Pan(-1000, 0);
                Assert.Equal(0.98, graph.OffsetX, 9);

                // A shorter buffer brings the zoom within it.
                model.Waveform.Buffers.Add(new GarraRio.CircularDataBuffer.WaveformBuffer(1e-3, 0, new[]
                {
                    new GarraRio.CircularDataBuffer.ChannelSamples("A", "V", new[] { 0.0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }),
                }));
                // Assigning the waveform to itself makes the graph take up the added buffer; its
                // 11 samples allow at most 10 / 2 = 5.
                model.Waveform = model.Waveform;
                Assert.Equal(5, graph.ZoomX);

                // A press and a release one pixel apart still count as a click; the readout gives
                // the time and value of the last sample, 10 ms and 10 V.
                graph.MouseEvent.Execute(new MouseInput(At(100, 40), MouseButtons.Down | MouseButtons.Left, 0));
                graph.MouseEvent.Execute(new MouseInput(At(101, 41), MouseButtons.None, 0));
                graph.MouseEvent.Execute(new MouseInput(At(101, 41), MouseButtons.Up | MouseButtons.Left, 0));
                Assert.True(graph.ClickInfoVisibility);
                Assert.Equal("10.00 ms\nA: 10.00 V", graph.ClickInfo);
            }
        }

        internal static void Drag(GraphViewModel graph, Point from, Point to)
        {
            graph.MouseEvent.Execute(new MouseInput(from, MouseButtons.Down | MouseButtons.Left, 0));
            Assert.True(graph.IsToolInProgress);
            graph.MouseEvent.Execute(new MouseInput(to, MouseButtons.None, 0));
            graph.MouseEvent.Execute(new MouseInput(to, MouseButtons.Up | MouseButtons.Left, 0));
            Assert.False(graph.IsToolInProgress);
        }

        private static (double, double) Rounded((double Start, double End) span) =>
            (System.Math.Round(span.Start, 9), System.Math.Round(span.End, 9));
    }
}
