using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.ViewModels.Graph;

namespace Velbebex.GarraRio.Tests.ScopeDisplay
{
    /// <summary>
    /// Captures the scope display's tests make: 101 samples a millisecond apart, the trigger in the middle
    /// (-50 ms to 50 ms); A a ramp from -1 V to 1 V, B a level of -1 V; both channels on at ±2 V.
    /// </summary>
    internal static class MadeCaptures
    {
        public const double Interval = 1e-3;

        public static ScopeModel Model(int buffers = 1) => Load(new DeviceController().ScopeModel, buffers);

        /// <summary>Gives <paramref name="model"/> (the main window's, say) the made capture.</summary>
        public static ScopeModel Load(ScopeModel model, int buffers = 1)
        {
            model.Channels[0].Enabled = model.Channels[1].Enabled = true;
            model.Channels[0].Range = model.Channels[1].Range = 2;
            var waveform = new WaveformItem(model.GetSettings(), 8);
            for (var b = 0; b < buffers; b++)
                waveform.Buffers.Add(Buffer(b));
            model.Waveform = waveform;
            return model;
        }

        /// <summary>A buffer; <paramref name="shift"/> volts added to B tell the buffers apart.</summary>
        public static WaveformBuffer Buffer(double shift = 0) => new WaveformBuffer(Interval, 50, new[]
        {
            new ChannelSamples("A", "V", Enumerable.Range(0, 101).Select(i => (i - 50) / 50.0).ToArray()),
            new ChannelSamples("B", "V", Enumerable.Repeat(-1.0 + shift / 10, 101).ToArray()),
        });

        /// <summary>How many pixels of an image drawn by the view models have a channel's colour.</summary>
        public static int PixelsOf(object image, string channel)
        {
            var graphImage = (GraphImage)image;
            var colour = GraphRenderer.ChannelColour(channel);
            var count = 0;
            for (var y = 0; y < graphImage.Height; y++)
                for (var x = 0; x < graphImage.Width; x++)
                    if (graphImage.GetPixel(x, y) == colour)
                        count++;
            return count;
        }

        public static Point At(int x, int y) => new Point(x, y);
    }
}
