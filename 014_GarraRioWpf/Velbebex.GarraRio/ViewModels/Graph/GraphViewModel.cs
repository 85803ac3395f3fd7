using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.GarraRio.ReferenceWaveforms;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Annotations;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.Rulers;
using Velbebex.ViewModels.Spectrum;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// A scope graph: the buffer of the capture shown (the scope model's selected buffer), each channel it
    /// shows drawn against time with the maths channels computed on it and the capture's reference waveforms,
    /// zoomed and panned, with its rulers and text annotations, drawn into an image of the size its view asks for.
    /// </summary>
    /// <remarks>
    /// Times are seconds from the trigger. Across, the graph spans the buffer (with no capture, the timebase's
    /// samples); up, each channel spans its own range, -Range at the bottom to +Range at the top. Zoom and pan
    /// act on those spans as fractions: the part shown starts at <see cref="OffsetX"/> (<see cref="OffsetY"/>
    /// from the bottom) and is 1 / <see cref="ZoomX"/> (1 / <see cref="ZoomY"/>) of it.
    /// </remarks>
    public sealed partial class GraphViewModel : ViewModelBase
    {
        /// <summary>The greatest vertical zoom.</summary>
        public const double MaxZoomY = 1000;

        /// <summary>The spectrum's properties a graph showing it draws: its values and its frequency axis.</summary>
        private static readonly string[] SpectrumDrawn =
        {
            nameof(SpectrumViewModel.Values), nameof(SpectrumViewModel.XAxisScale), nameof(SpectrumViewModel.NumberOfDecades),
            nameof(SpectrumViewModel.ZoomStart), nameof(SpectrumViewModel.ZoomStop)
        };

        private readonly IScheduler _scheduler;
        private readonly SpectrumViewModel _spectrum;
        private readonly MathsChannelsViewModel _maths;
        private readonly HashSet<string> _hiddenChannels = new HashSet<string>();
        private Size _size;
        private IImage _image;
        private double _zoomX = 1;
        private double _zoomY = 1;
        private double _offsetX;
        private double _offsetY;
        private string _name;

        /// <summary>A graph of the scope model the program started, drawn on the main thread.</summary>
        public GraphViewModel(ScopeModel model)
            : this(model, VelbebexIoC.Default.Resolve<ISynchronizer>().MainScheduler)
        {
        }

        /// <param name="spectrum">The spectrum the graph shows in the spectrum mode (the program's).</param>
        /// <param name="maths">The maths channels the graph computes and draws; none when null.</param>
        /// <param name="references">The reference waveforms' panel, whose changes the graph draws; the references
        /// drawn are the capture's.</param>
        internal GraphViewModel(ScopeModel model, IScheduler scheduler, SpectrumViewModel spectrum = null,
            MathsChannelsViewModel maths = null, ReferenceWaveformAddSectionViewModel references = null)
        {
            Model = model;
            _scheduler = scheduler;
            _spectrum = spectrum;
            _maths = maths;
            Rulers = ShouldDispose(new RulersViewModel(this));
            ZoomOverview = ShouldDispose(new ZoomOverviewViewModel(this));
            RequestRedraw = new RelayCommand(Redraw);
            ResetZoom = new RelayCommand(() => SetZoom(1, 1, 0, 0));
            AddTextAnnotation = new RelayCommand<Point?>(point => AddAnnotation(point ?? new Point(Size.Width / 3, Size.Height / 3)));
            CreateInputCommands();

            EventHandler changed = (sender, e) => _scheduler.Schedule(OnBufferChanged);
            System.ComponentModel.PropertyChangedEventHandler spectrumChanged = (sender, e) =>
            {
                if (SpectrumDrawn.Contains(e.PropertyName) && ShowsSpectrum)
                    changed(sender, e);
            };
            model.WaveformChanged += changed;
            model.SelectedBufferChanged += changed;
            model.CaptureModeChanged += changed;
            if (spectrum != null)
                spectrum.PropertyChanged += spectrumChanged;
            EventHandler tracesChanged = (sender, e) => _scheduler.Schedule(Redraw);
            if (maths != null)
                maths.Changed += tracesChanged;
            if (references != null)
                references.Changed += tracesChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() =>
            {
                model.WaveformChanged -= changed;
                model.SelectedBufferChanged -= changed;
                model.CaptureModeChanged -= changed;
                if (spectrum != null)
                    spectrum.PropertyChanged -= spectrumChanged;
                if (maths != null)
                    maths.Changed -= tracesChanged;
                if (references != null)
                    references.Changed -= tracesChanged;
            }));
        }

        public ScopeModel Model { get; }

        /// <summary>The graph's name, as its viewport's header shows it.</summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        /// The buffer drawn: the one the scope shows, or in the spectrum mode the spectrum (frequency across); null
        /// without a capture.
        /// </summary>
        public WaveformBuffer Buffer => ShowsSpectrum ? _spectrum.Buffer : Model.SelectedBuffer;

        private bool ShowsSpectrum => _spectrum != null && Model.CaptureMode == CaptureMode.Spectrum;

        /// <summary>Whether the graph shows a spectrum on a logarithmic frequency axis.</summary>
        private bool IsLogarithmic => ShowsSpectrum && Buffer != null && _spectrum.XAxisScale == SpectrumAxisScale.Logarithmic;

        public RulersViewModel Rulers { get; }

        public ZoomOverviewViewModel ZoomOverview { get; }

        /// <summary>The text annotations over the graph.</summary>
        public ObservableCollection<TextAnnotationViewModel> TextAnnotations { get; } = new ObservableCollection<TextAnnotationViewModel>();

        /// <summary>Adds a text annotation at the point given (device pixels), else a third of the way in.</summary>
        public ICommand AddTextAnnotation { get; }

        /// <summary>Draws the graph again (the view asks after it is loaded or resized).</summary>
        public ICommand RequestRedraw { get; }

        /// <summary>Shows the whole buffer again, every channel over its whole range.</summary>
        public ICommand ResetZoom { get; }

        /// <summary>Device pixels a unit across (the view's DPI over 96).</summary>
        public double ScaleFactorX { get; set; } = 1;

        /// <summary>Device pixels a unit down.</summary>
        public double ScaleFactorY { get; set; } = 1;

        /// <summary>The graph's size in device pixels; setting it draws the graph again at that size.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                _size = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Bounds));
                Redraw();
            }
        }

        /// <summary>The graph's area in the view's units, where the annotations lie.</summary>
        public RectangleF Bounds => new RectangleF(0, 0, (float)(Size.Width / ScaleFactorX), (float)(Size.Height / ScaleFactorY));

        /// <summary>The graph last drawn; the view copies it and disposes of it.</summary>
        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        #region Channels shown

        /// <summary>Raised when a channel is shown or hidden.</summary>
        public event EventHandler ShownChannelsChanged;

        /// <summary>The channels of the buffer that the graph draws, in the buffer's order.</summary>
        public IReadOnlyList<ChannelSamples> ShownChannels =>
            Buffer?.Channels.Where(channel => IsChannelShown(channel.Name)).ToList() ?? new List<ChannelSamples>();

        /// <summary>True unless the channel has been hidden from this graph (each graph shows its own).</summary>
        public bool IsChannelShown(string channel) => !_hiddenChannels.Contains(channel);

        public void SetChannelShown(string channel, bool shown)
        {
            if (shown ? !_hiddenChannels.Remove(channel) : !_hiddenChannels.Add(channel))
                return;
            ShownChannelsChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged(nameof(ShownChannels));
            Rulers.Update();
            Redraw();
        }

        /// <summary>The maths channels that are on, computed on the buffer drawn.</summary>
        public IReadOnlyList<(MathLibraryChannelViewModel Channel, ChannelSamples Samples)> MathsChannels =>
            Buffer == null || _maths == null ? new List<(MathLibraryChannelViewModel, ChannelSamples)>() : _maths.Compute(Buffer);

        /// <summary>The capture's reference waveforms that are shown.</summary>
        public IReadOnlyList<ReferenceWaveform> ShownReferences =>
            Model.Waveform?.References.Where(reference => reference.Visible).ToList() ?? new List<ReferenceWaveform>();

        #endregion

        #region Zoom and pan

        /// <summary>Raised when the part of the buffer shown changes.</summary>
        public event EventHandler ViewChanged;

        /// <summary>How many times the time axis is magnified, from 1 (the whole buffer).</summary>
        public double ZoomX => _zoomX;

        /// <summary>How many times the value axis is magnified, from 1 (each channel's whole range).</summary>
        public double ZoomY => _zoomY;

        /// <summary>Where the part shown starts across: a fraction of the buffer, 0 to 1 - 1/<see cref="ZoomX"/>.</summary>
        public double OffsetX => _offsetX;

        /// <summary>Where the part shown starts up from the bottom: a fraction of the range, 0 to 1 - 1/<see cref="ZoomY"/>.</summary>
        public double OffsetY => _offsetY;

        /// <summary>The greatest time zoom: two samples across the graph.</summary>
        public double MaxZoomX => Math.Max(1, ((Buffer?.SampleCount ?? Model.Timebase.SampleCount) - 1) / 2.0);

        public bool IsZoomed => ZoomX > 1 || ZoomY > 1;

        /// <summary>
        /// The first and last time of the buffer (with no capture, of the timebase's samples); in the spectrum mode
        /// the frequencies its axis spans (<see cref="SpectrumViewModel.FrequencySpan"/>).
        /// </summary>
        public (double Start, double End) TimeSpan
        {
            get
            {
                var buffer = Buffer;
                if (ShowsSpectrum && buffer != null && buffer.SampleCount > 1)
                    return _spectrum.FrequencySpan(buffer.TimeAt(buffer.SampleCount - 1));
                if (buffer != null && buffer.SampleCount > 1)
                    return (buffer.TimeAt(0), buffer.TimeAt(buffer.SampleCount - 1));
                var timebase = Model.Timebase;
                return (0, Math.Max(1, timebase.SampleCount - 1) / timebase.SampleRate);
            }
        }

        /// <summary>The first and last time the graph shows.</summary>
        public (double Start, double End) VisibleTime => (FractionToTime(OffsetX), FractionToTime(OffsetX + 1 / ZoomX));

        /// <summary>
        /// Sets the zoom and the start of the part shown; each zoom is kept within 1 and its greatest, each
        /// start within the buffer (or range).
        /// </summary>
        public void SetZoom(double zoomX, double zoomY, double offsetX, double offsetY)
        {
            zoomX = Math.Max(1, Math.Min(MaxZoomX, zoomX));
            zoomY = Math.Max(1, Math.Min(MaxZoomY, zoomY));
            offsetX = Math.Max(0, Math.Min(1 - 1 / zoomX, offsetX));
            offsetY = Math.Max(0, Math.Min(1 - 1 / zoomY, offsetY));
            if (zoomX == _zoomX && zoomY == _zoomY && offsetX == _offsetX && offsetY == _offsetY)
                return;
            _zoomX = zoomX;
            _zoomY = zoomY;
            _offsetX = offsetX;
            _offsetY = offsetY;
            RaisePropertyChanged(nameof(ZoomX));
            RaisePropertyChanged(nameof(ZoomY));
            RaisePropertyChanged(nameof(OffsetX));
            RaisePropertyChanged(nameof(OffsetY));
            RaisePropertyChanged(nameof(IsZoomed));
            ViewChanged?.Invoke(this, EventArgs.Empty);
            Redraw();
        }

        /// <summary>
        /// Magnifies by the factors given (below 1 shrinks) and keeps the point of the graph under
        /// <paramref name="pixel"/> where it is.
        /// </summary>
        public void ZoomAt(Point pixel, double factorX, double factorY)
        {
            var fx = PixelToFractionX(pixel.X);
            var fy = PixelToFractionY(pixel.Y);
            var zoomX = Math.Max(1, Math.Min(MaxZoomX, ZoomX * factorX));
            var zoomY = Math.Max(1, Math.Min(MaxZoomY, ZoomY * factorY));
            SetZoom(zoomX, zoomY, fx - (fx - OffsetX) * ZoomX / zoomX, fy - (fy - OffsetY) * ZoomY / zoomY);
        }

        /// <summary>Shows the part of the graph within a rectangle of pixels (two corners, either way round).</summary>
        public void ZoomTo(Point corner1, Point corner2)
        {
            double x0 = PixelToFractionX(Math.Min(corner1.X, corner2.X)), x1 = PixelToFractionX(Math.Max(corner1.X, corner2.X));
            double y0 = PixelToFractionY(Math.Max(corner1.Y, corner2.Y)), y1 = PixelToFractionY(Math.Min(corner1.Y, corner2.Y));
            if (x1 <= x0 || y1 <= y0)
                return;
            SetZoom(1 / (x1 - x0), 1 / (y1 - y0), x0, y0);
        }

        /// <summary>Moves what the graph shows with the mouse: the graph follows a drag of so many pixels.</summary>
        public void Pan(double pixelsX, double pixelsY)
        {
            SetZoom(ZoomX, ZoomY,
                OffsetX - pixelsX / Math.Max(1, Size.Width - 1) / ZoomX,
                OffsetY + pixelsY / Math.Max(1, Size.Height - 1) / ZoomY);
        }

        #endregion

        #region Coordinates

        /// <summary>A time as a fraction of the buffer's span (on a logarithmic frequency axis, of its decades; 0 Hz has no place).</summary>
        public double TimeToFraction(double time)
        {
            var (start, end) = TimeSpan;
            if (IsLogarithmic)
                return time > 0 ? Math.Log10(time / start) / Math.Log10(end / start) : double.NaN;
            return (time - start) / (end - start);
        }

        public double FractionToTime(double fraction)
        {
            var (start, end) = TimeSpan;
            return IsLogarithmic ? start * Math.Pow(end / start, fraction) : start + fraction * (end - start);
        }

        /// <summary>The pixel column of a time.</summary>
        public double TimeToPixel(double time) => FractionToPixelX(TimeToFraction(time));

        public double PixelToTime(double x) => FractionToTime(PixelToFractionX(x));

        /// <summary>The pixel row of a value of a channel that spans ±<paramref name="range"/>.</summary>
        public double ValueToPixel(double value, double range) => FractionToPixelY((value / range + 1) / 2);

        public double PixelToValue(double y, double range) => (PixelToFractionY(y) * 2 - 1) * range;

        /// <summary>The range (±) of a channel by name: its settings in the scope model (the spectrum's own in the spectrum mode).</summary>
        public double RangeOf(string channel) => ShowsSpectrum ? _spectrum.Range :
            Model.Channels.FirstOrDefault(settings => settings.Name == channel)?.Range ?? 1;

        internal double PixelToFractionX(double x) => OffsetX + x / Math.Max(1, Size.Width - 1) / ZoomX;

        internal double FractionToPixelX(double fraction) => (fraction - OffsetX) * ZoomX * (Size.Width - 1);

        internal double PixelToFractionY(double y) => OffsetY + (1 - y / Math.Max(1, Size.Height - 1)) / ZoomY;

        internal double FractionToPixelY(double fraction) => (1 - (fraction - OffsetY) * ZoomY) * (Size.Height - 1);

        #endregion

        #region Annotations

        /// <summary>Adds a text annotation with its top left at a point of the graph (device pixels).</summary>
        public TextAnnotationViewModel AddAnnotation(Point pixel)
        {
            var bounds = Bounds;
            var annotation = new TextAnnotationViewModel(this)
            {
                ProportionalX = bounds.Width <= 0 ? 0 : pixel.X / ScaleFactorX / bounds.Width,
                ProportionalY = bounds.Height <= 0 ? 0 : pixel.Y / ScaleFactorY / bounds.Height,
            };
            TextAnnotations.Add(annotation);
            return annotation;
        }

        internal void RemoveAnnotation(TextAnnotationViewModel annotation)
        {
            if (TextAnnotations.Remove(annotation))
                annotation.Dispose();
        }

        #endregion

        /// <summary>Draws the graph again at its size; nothing is drawn before the view gives one.</summary>
        public void Redraw()
        {
            if (IsDisposed || Size.Width < 2 || Size.Height < 2)
                return;
            Image = GraphRenderer.Render(this);
            ZoomOverview.Redraw();
        }

        private void OnBufferChanged()
        {
            if (IsDisposed)
                return;
            // A zoom deeper than the new buffer allows is brought within it.
            SetZoom(ZoomX, ZoomY, OffsetX, OffsetY);
            RaisePropertyChanged(nameof(Buffer));
            RaisePropertyChanged(nameof(ShownChannels));
            Rulers.Update();
            Redraw();
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            foreach (var annotation in TextAnnotations)
                annotation.Dispose();
        }
    }
}
