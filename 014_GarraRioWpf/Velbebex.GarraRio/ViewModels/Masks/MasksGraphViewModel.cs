using System;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Masks;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// The mask editor's graph: the selected mask, its region outside the boundaries shaded, with its channel's
    /// waveform in the capture's latest buffer, drawn at the size the view asks for.
    /// </summary>
    public sealed partial class MasksGraphViewModel : ViewModelBase
    {
        private static readonly Color MaskColour = Color.FromArgb(96, 220, 40, 40);
        private static readonly Color WaveformColour = Color.FromArgb(255, 40, 120, 230);

        private readonly MasksViewModel _owner;
        private Size _size;
        private IImage _image;

        internal MasksGraphViewModel(MasksViewModel owner)
        {
            _owner = owner;
        }

        /// <summary>Device pixels a unit across, from the display's scaling.</summary>
        public double ScaleFactorX { get; set; } = 1;

        /// <summary>Device pixels a unit down.</summary>
        public double ScaleFactorY { get; set; } = 1;

        /// <summary>The graph's size in pixels; setting it draws the graph again.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                _size = value;
                Redraw();
            }
        }

        /// <summary>The graph last drawn; the view takes it and disposes of it.</summary>
        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        internal void Redraw()
        {
            int width = Size.Width, height = Size.Height;
            if (width < 2 || height < 2)
                return;
            var image = new GraphImage(width, height, Color.FromArgb(0, 0, 0, 0));
            var mask = _owner.Selected?.Mask;
            if (mask != null)
            {
                double start = mask.Upper[0].Time, end = mask.Upper[mask.Upper.Count - 1].Time;
                double top = mask.Upper.Max(point => point.Value), bottom = mask.Lower.Min(point => point.Value);
                var pad = (top - bottom) * 0.1 + 1e-12;
                top += pad;
                bottom -= pad;
                for (var x = 0; x < width; x++)
                {
                    var time = start + (end - start) * x / (width - 1);
                    double upper = Mask.ValueAt(mask.Upper, time), lower = Mask.ValueAt(mask.Lower, time);
                    for (var y = 0; y < height; y++)
                    {
                        var value = top - (top - bottom) * y / (height - 1);
                        if (value > upper || value < lower)
                            image.SetPixel(x, y, MaskColour);
                    }
                }

                var buffer = _owner.Waveform?.LatestBuffer;
                var samples = buffer?.Channels.FirstOrDefault(channel => channel.Name == mask.Channel)?.Samples ?? new double[0];
                double X(int i) => (buffer.TimeAt(i) - start) / (end - start) * (width - 1);
                double Y(int i) => (top - samples[i]) / (top - bottom) * (height - 1);
                image.DrawLines(samples.Length, X, Y, WaveformColour);
            }

            Image = image;
        }
    }
}
