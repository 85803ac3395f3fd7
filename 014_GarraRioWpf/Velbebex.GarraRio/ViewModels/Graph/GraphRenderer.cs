using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Reactive;
using Velbebex.Services.Helpers;
using Velbebex.ViewModels.Rulers;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// Draws a graph: the grid of ten divisions across and eight up, each channel, maths channel and reference
    /// waveform shown as a line through its samples, the rulers and the zoom rectangle being marked out.
    /// </summary>
    internal static class GraphRenderer
    {
        public static readonly Color Background = Color.FromArgb(255, 24, 24, 28);
        public static readonly Color GridColour = Color.FromArgb(255, 70, 70, 78);
        public static readonly Color AxisColour = Color.FromArgb(255, 120, 120, 130);
        public static readonly Color TimeRulerColour = Color.FromArgb(255, 230, 230, 230);
        public static readonly Color PhaseRulerColour = Color.FromArgb(255, 200, 120, 255);
        public static readonly Color ZoomColour = Color.FromArgb(255, 255, 255, 255);
        public static readonly Color MathsColour = Color.FromArgb(255, 255, 150, 40);
        public static readonly Color ReferenceColour = Color.FromArgb(255, 150, 200, 220);

        /// <summary>
        /// The colour of a channel's trace and rulers: channels A to H take the program's channel colours
        /// (<see cref="ColorsHelper.CreateChannelColorButtons"/>, which the colour choices offer too); others grey.
        /// </summary>
        public static Color ChannelColour(string channel)
        {
            var index = channel?.Length == 1 ? channel[0] - 'A' : -1;
            var colours = ColorsHelper.CreateChannelColorButtons().ToList();
            return index >= 0 && index < colours.Count ? colours[index] : Color.FromArgb(255, 170, 170, 170);
        }

        public static GraphImage Render(GraphViewModel graph)
        {
            int width = graph.Size.Width, height = graph.Size.Height;
            var image = new GraphImage(width, height, Background);
            DrawGrid(graph, image);

            var buffer = graph.Buffer;
            if (buffer != null)
            {
                foreach (var channel in graph.ShownChannels)
                    DrawTrace(graph, image, channel.Samples.Length, buffer.TimeAt, i => channel.Samples[i], graph.RangeOf(channel.Name), ChannelColour(channel.Name));
                // A maths channel spans its own range, its middle level where the channels' zero is.
                foreach (var (channel, samples) in graph.MathsChannels)
                {
                    var (minimum, maximum) = channel.RangeOver(samples.Samples);
                    DrawTrace(graph, image, samples.Samples.Length, buffer.TimeAt, i => samples.Samples[i] - (minimum + maximum) / 2, (maximum - minimum) / 2, MathsColour);
                }
            }

            foreach (var reference in graph.ShownReferences)
                DrawTrace(graph, image, reference.Samples.Length, reference.TimeAt, reference.ValueAt, graph.RangeOf(reference.Source), ReferenceColour);

            DrawRulers(graph, image);
            if (graph.ZoomRectangle.HasValue)
            {
                var (first, second) = graph.ZoomRectangle.Value;
                image.DrawRectangle(Math.Min(first.X, second.X), Math.Min(first.Y, second.Y),
                    Math.Abs(second.X - first.X) + 1, Math.Abs(second.Y - first.Y) + 1, ZoomColour);
            }

            return image;
        }

        /// <summary>
        /// A whole buffer in small, each channel over its whole range: a thumbnail or a zoom overview.
        /// </summary>
        public static GraphImage RenderWhole(WaveformBuffer buffer, IEnumerable<ChannelSamples> channels, Func<string, double> rangeOf, int width, int height)
        {
            var image = new GraphImage(width, height, Background);
            image.DrawHorizontalLine((height - 1) / 2, GridColour, 2);
            if (buffer == null || buffer.SampleCount < 2)
                return image;
            foreach (var channel in channels)
            {
                var range = rangeOf(channel.Name);
                image.DrawLines(channel.Samples.Length, i => (double)i / (buffer.SampleCount - 1) * (width - 1),
                    i => (1 - (channel.Samples[i] / range + 1) / 2) * (height - 1), ChannelColour(channel.Name));
            }

            return image;
        }

        /// <summary>
        /// The grid moves with zoom and pan: its lines are the divisions of the whole buffer and range, the
        /// zero line (the middle of every channel's range) and the trigger's time drawn brighter.
        /// </summary>
        private static void DrawGrid(GraphViewModel graph, GraphImage image)
        {
            for (var i = 0; i <= TimebaseSettings.Divisions; i++)
                image.DrawVerticalLine((int)Math.Round(graph.FractionToPixelX(i / (double)TimebaseSettings.Divisions)), GridColour, 2);
            for (var i = 0; i <= 8; i++)
                image.DrawHorizontalLine((int)Math.Round(graph.FractionToPixelY(i / 8.0)), i == 4 ? AxisColour : GridColour, 2);
            var (start, end) = graph.TimeSpan;
            if (start < 0 && end > 0)
                image.DrawVerticalLine((int)Math.Round(graph.TimeToPixel(0)), AxisColour, 2);
        }

        /// <summary>A line through <paramref name="count"/> samples, each at its time and its value within ±<paramref name="range"/>.</summary>
        private static void DrawTrace(GraphViewModel graph, GraphImage image, int count, Func<int, double> time, Func<int, double> value, double range, Color colour)
        {
            double X(int i) => graph.TimeToPixel(time(i));
            double Y(int i) => graph.ValueToPixel(value(i), range);
            if (count == 1)
                image.SetPixel((int)Math.Round(X(0)), (int)Math.Round(Y(0)), colour);
            image.DrawLines(count, X, Y, colour);
        }

        private static void DrawRulers(GraphViewModel graph, GraphImage image)
        {
            foreach (var ruler in graph.Rulers.Handles)
            {
                var position = (int)Math.Round(graph.Rulers.PixelOf(ruler));
                if (ruler.IsVertical)
                    image.DrawVerticalLine(position, ruler.Kind == RulerKind.Phase ? PhaseRulerColour : TimeRulerColour, 4);
                else
                    image.DrawHorizontalLine(position, ChannelColour(ruler.Channel), 4);
            }
        }
    }
}
