using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Reactive.Awg;
using Velbebex.GarraRio.Reactive.Awg.Enumerated;
using Velbebex.GarraRio.Reactive.SignalGenerator;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>
    /// The AWG editor's graph: it draws the part of the waveform shown into an image of its size, and turns
    /// the mouse (or a stylus) into strokes on the waveform, moves of the part shown, and zoom.
    /// </summary>
    public sealed partial class AwgGraphViewModel : ViewModelBase
    {
        private readonly AwgViewModel _owner;
        private Size _size;
        private Point _mousePosition;
        private bool _mouseOverGraph;
        private bool _buttonDown;
        private int _lastIndex;
        private double _lastVolts;
        private IImage _image;

        internal AwgGraphViewModel(AwgViewModel owner)
        {
            _owner = owner;
            MouseLeftButtonDown = new RelayCommand(() => Press());
            MouseLeftButtonUp = new RelayCommand(() => _buttonDown = false);
            TouchDown = new RelayCommand<object>(parameter =>
            {
                MousePosition = (Point)parameter;
                Press();
            });
            TouchUp = new RelayCommand(() => _buttonDown = false);
            MouseWheelUp = new RelayCommand(() => Zoom(0.5));
            MouseWheelDown = new RelayCommand(() => Zoom(2));
        }

        /// <summary>Device pixels a unit of the view's width (the view's DPI over 96).</summary>
        public double ScaleFactorX { get; set; } = 1;

        public double ScaleFactorY { get; set; } = 1;

        /// <summary>The graph's size in device pixels; the image is drawn at it.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                _size = value;
                Render();
            }
        }

        /// <summary>The waveform as drawn, for the view.</summary>
        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        /// <summary>The mouse in device pixels; with the button down it draws, or moves the part shown.</summary>
        public Point MousePosition
        {
            get => _mousePosition;
            set
            {
                var before = _mousePosition;
                _mousePosition = value;
                if (!_buttonDown || _size.Width < 2 || _size.Height < 2)
                    return;
                if (_owner.InteractionMode == AwgInteractionMode.Draw)
                {
                    var index = IndexAt(value.X);
                    var volts = VoltsAt(value.Y);
                    _owner.Waveform.Draw(_lastIndex, _lastVolts, index, volts);
                    _lastIndex = index;
                    _lastVolts = volts;
                }
                else
                {
                    _owner.Pan((int)Math.Round((double)(before.X - value.X) * _owner.VisibleCount / (_size.Width - 1)));
                }
            }
        }

        /// <summary>A stylus's position, as <see cref="MousePosition"/>.</summary>
        public Point TouchPosition
        {
            get => _mousePosition;
            set => MousePosition = value;
        }

        public bool MouseOverGraph
        {
            get => _mouseOverGraph;
            set
            {
                if (SetProperty(ref _mouseOverGraph, value))
                    RaiseCursors();
            }
        }

        public bool ShowCrossCursor => _mouseOverGraph && _owner.InteractionMode == AwgInteractionMode.Draw;

        public bool ShowHandCursor => _mouseOverGraph && _owner.InteractionMode == AwgInteractionMode.Pan;

        public ICommand MouseLeftButtonDown { get; }

        public ICommand MouseLeftButtonUp { get; }

        /// <summary>A stylus down at the point its parameter gives.</summary>
        public ICommand TouchDown { get; }

        public ICommand TouchUp { get; }

        /// <summary>Zooms in on the mouse.</summary>
        public ICommand MouseWheelUp { get; }

        public ICommand MouseWheelDown { get; }

        /// <summary>The sample under a horizontal position.</summary>
        internal int IndexAt(double x) => _owner.VisibleStart + (int)Math.Round(Math.Max(0, Math.Min(1, x / (_size.Width - 1))) * (_owner.VisibleCount - 1));

        /// <summary>The volts at a vertical position: +2 V at the top, -2 V at the bottom.</summary>
        internal double VoltsAt(double y) => SignalGeneratorSettings.MaximumVolts * (1 - 2 * Math.Max(0, Math.Min(1, y / (_size.Height - 1))));

        internal void RaiseCursors()
        {
            RaisePropertyChanged(nameof(ShowCrossCursor));
            RaisePropertyChanged(nameof(ShowHandCursor));
        }

        internal void Render()
        {
            if (_size.Width >= 1 && _size.Height >= 1)
                Image = WaveformImage.Draw(_owner.Waveform.Samples, _owner.VisibleStart, _owner.VisibleCount, (int)_size.Width, (int)_size.Height, -1, 0);
        }

        private void Press()
        {
            _buttonDown = true;
            if (_owner.InteractionMode != AwgInteractionMode.Draw || _size.Width < 2 || _size.Height < 2)
                return;
            _lastIndex = IndexAt(_mousePosition.X);
            _lastVolts = VoltsAt(_mousePosition.Y);
            _owner.Waveform.RecordUndo();
            _owner.Waveform.Draw(_lastIndex, _lastVolts, _lastIndex, _lastVolts);
        }

        private void Zoom(double factor)
        {
            if (_size.Width >= 2)
                _owner.Zoom(factor, IndexAt(_mousePosition.X));
        }
    }

    /// <summary>
    /// A waveform drawn as pixels (blue, green, red, alpha): a dark ground, the 0 V line, and the samples as a
    /// line of each column's lowest to highest; a part of it can be marked lighter.
    /// </summary>
    internal sealed class WaveformImage : IImage, IDisposable
    {
        private byte[] _pixels;

        private WaveformImage(int width, int height)
        {
            Width = width;
            Height = height;
            _pixels = new byte[width * height * 4];
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] GetPixelData() => _pixels;

        public void Dispose() => _pixels = Array.Empty<byte>();

        /// <summary>
        /// Draws <paramref name="count"/> samples from <paramref name="start"/> across the image; the samples
        /// from <paramref name="markStart"/> (none when -1) for <paramref name="markCount"/> are on a lighter ground.
        /// </summary>
        public static WaveformImage Draw(double[] samples, int start, int count, int width, int height, int markStart, int markCount)
        {
            var image = new WaveformImage(width, height);
            for (var x = 0; x < width; x++)
            {
                var first = start + (int)((long)x * count / width);
                var last = Math.Max(first, start + (int)((long)(x + 1) * count / width) - 1);
                var marked = markStart >= 0 && first < markStart + markCount && last >= markStart;
                for (var y = 0; y < height; y++)
                    image.Set(x, y, marked ? (byte)0x40 : (byte)0x20, marked ? (byte)0x40 : (byte)0x20, marked ? (byte)0x40 : (byte)0x20);
                image.Set(x, Row(0, height), 0x60, 0x60, 0x60);

                double low = double.MaxValue, high = double.MinValue;
                for (var i = first; i <= last && i < samples.Length; i++)
                {
                    low = Math.Min(low, samples[i]);
                    high = Math.Max(high, samples[i]);
                }

                if (low > high)
                    continue;
                for (var y = Row(high, height); y <= Row(low, height); y++)
                    image.Set(x, y, 0xFF, 0xC0, 0x20);
            }

            return image;
        }

        private static int Row(double volts, int height) =>
            (int)Math.Round((1 - (volts + SignalGeneratorSettings.MaximumVolts) / (2 * SignalGeneratorSettings.MaximumVolts)) * (height - 1));

        private void Set(int x, int y, byte blue, byte green, byte red)
        {
            var at = (y * Width + x) * 4;
            _pixels[at] = blue;
            _pixels[at + 1] = green;
            _pixels[at + 2] = red;
            _pixels[at + 3] = 0xFF;
        }
    }
}

namespace Velbebex.ViewModels.Awg.ZoomOverview
{
    /// <summary>The AWG's zoom overview: the whole waveform, with the part the graph shows marked.</summary>
    public sealed partial class AwgZoomOverviewGraphViewModel : ViewModelBase
    {
        private readonly AwgViewModel _owner;
        private Size _size;
        private IImage _image;

        internal AwgZoomOverviewGraphViewModel(AwgViewModel owner)
        {
            _owner = owner;
        }

        public Size Size
        {
            get => _size;
            set
            {
                _size = value;
                Render();
            }
        }

        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        internal void Render()
        {
            if (_size.Width >= 1 && _size.Height >= 1)
                Image = WaveformImage.Draw(_owner.Waveform.Samples, 0, _owner.Waveform.Count, (int)_size.Width, (int)_size.Height, _owner.VisibleStart, _owner.VisibleCount);
        }
    }
}
