using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.Reactive.Awg;
using Velbebex.GarraRio.Reactive.Awg.Enumerated;
using Velbebex.GarraRio.Reactive.SignalGenerator;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;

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
                Image = WaveformImage.Draw(_owner.Waveform.Samples, _owner.VisibleStart, _owner.VisibleCount, _size.Width, _size.Height, -1, 0);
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
    /// A waveform drawn on the graph's image: a dark ground, the 0 V line, and the samples as a line of each
    /// column's lowest to highest; a part of it can be marked lighter.
    /// </summary>
    internal static class WaveformImage
    {
        private static readonly Color Ground = Color.FromArgb(0xFF, 0x20, 0x20, 0x20);
        private static readonly Color MarkedGround = Color.FromArgb(0xFF, 0x40, 0x40, 0x40);
        private static readonly Color ZeroLine = Color.FromArgb(0xFF, 0x60, 0x60, 0x60);
        private static readonly Color Line = Color.FromArgb(0xFF, 0x20, 0xC0, 0xFF);

        /// <summary>
        /// Draws <paramref name="count"/> samples from <paramref name="start"/> across the image; the samples
        /// from <paramref name="markStart"/> (none when -1) for <paramref name="markCount"/> are on a lighter ground.
        /// </summary>
        public static GraphImage Draw(double[] samples, int start, int count, int width, int height, int markStart, int markCount)
        {
            var image = new GraphImage(width, height, Ground);
            for (var x = 0; x < width; x++)
            {
                var first = start + (int)((long)x * count / width);
                var last = Math.Max(first, start + (int)((long)(x + 1) * count / width) - 1);
                if (markStart >= 0 && first < markStart + markCount && last >= markStart)
                    image.FillRectangle(x, 0, 1, height, MarkedGround);
                image.SetPixel(x, Row(0, height), ZeroLine);

                double low = double.MaxValue, high = double.MinValue;
                for (var i = first; i <= last && i < samples.Length; i++)
                {
                    low = Math.Min(low, samples[i]);
                    high = Math.Max(high, samples[i]);
                }

                if (low > high)
                    continue;
                for (var y = Row(high, height); y <= Row(low, height); y++)
                    image.SetPixel(x, y, Line);
            }

            return image;
        }

        private static int Row(double volts, int height) =>
            (int)Math.Round((1 - (volts + SignalGeneratorSettings.MaximumVolts) / (2 * SignalGeneratorSettings.MaximumVolts)) * (height - 1));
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
                Image = WaveformImage.Draw(_owner.Waveform.Samples, 0, _owner.Waveform.Count, _size.Width, _size.Height, _owner.VisibleStart, _owner.VisibleCount);
        }
    }
}
