using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;
using Velbebex.Services.Converters;
using Velbebex.Services.Engineering;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// The zoom overview of a zoomed graph: the whole buffer in small with the part the graph shows outlined.
    /// Dragging the outline moves the part shown; its sliders and wheel zoom the graph in 1-2-5 steps.
    /// </summary>
    public sealed partial class ZoomOverviewViewModel : ViewModelBase
    {
        private static readonly Velbebex.Common.EngineeringUnit Times = new Velbebex.Common.EngineeringUnit("x", "Times", false);

        private readonly GraphViewModel _graph;
        private Size _size;
        private IImage _image;
        private GraphPointer _pointer;
        private Point? _dragFrom;

        internal ZoomOverviewViewModel(GraphViewModel graph)
        {
            _graph = graph;
            CreateInputCommands();
            ZoomInX = new RelayCommand(() => Step(true, 1));
            ZoomOutX = new RelayCommand(() => Step(true, -1));
            ZoomInY = new RelayCommand(() => Step(false, 1));
            ZoomOutY = new RelayCommand(() => Step(false, -1));
        }

        /// <summary>The overview's size in device pixels; setting it draws it again at that size.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                _size = value;
                Redraw();
            }
        }

        /// <summary>The overview last drawn; the view copies it and disposes of it.</summary>
        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        /// <summary>What a press where the pointer is would do; the view shows it as the cursor.</summary>
        internal GraphPointer Pointer
        {
            get => _pointer;
            private set
            {
                _pointer = value;
                PointerChanged();
            }
        }

        /// <summary>True while the graph is zoomed: the overview shows only then.</summary>
        public bool IsVisible => _graph.IsZoomed;

        /// <summary>The graph's time zoom (e.g. x20), as the horizontal slider sets it.</summary>
        public EngineeringNumber ZoomX
        {
            get => new EngineeringNumber((float)_graph.ZoomX, Times);
            set => ZoomAboutCentre(value?.Value ?? 1, _graph.ZoomY);
        }

        /// <summary>The graph's value zoom, as the vertical slider sets it.</summary>
        public EngineeringNumber ZoomY
        {
            get => new EngineeringNumber((float)_graph.ZoomY, Times);
            set => ZoomAboutCentre(_graph.ZoomX, value?.Value ?? 1);
        }

        /// <summary>The greatest time zoom, the slider's end.</summary>
        public double MaxZoomX => _graph.MaxZoomX;

        /// <summary>The greatest value zoom, the vertical slider's end.</summary>
        public double MaxZoomY => GraphViewModel.MaxZoomY;

        public ICommand ZoomInX { get; }

        public ICommand ZoomOutX { get; }

        public ICommand ZoomInY { get; }

        public ICommand ZoomOutY { get; }

        internal void Redraw()
        {
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(ZoomX));
            RaisePropertyChanged(nameof(ZoomY));
            int width = Size.Width, height = Size.Height;
            if (IsDisposed || width < 2 || height < 2)
                return;
            var image = GraphRenderer.RenderWhole(_graph.Buffer, _graph.ShownChannels, _graph.RangeOf, width, height);
            var outline = Outline();
            image.DrawRectangle(outline.X, outline.Y, outline.Width, outline.Height, GraphRenderer.ZoomColour);
            Image = image;
        }

        /// <summary>The pointer's shape changed (ZoomOverviewViewModel.Pointer.cs).</summary>
        partial void PointerChanged();

        /// <summary>Makes the command the view hands its mouse to (ZoomOverviewViewModel.Pointer.cs).</summary>
        partial void CreateInputCommands();

        /// <summary>The part the graph shows, in the overview's pixels (x, y, width, height).</summary>
        internal (int X, int Y, int Width, int Height) Outline()
        {
            double width = Size.Width - 1, height = Size.Height - 1;
            var x = (int)Math.Round(_graph.OffsetX * width);
            var y = (int)Math.Round((1 - _graph.OffsetY - 1 / _graph.ZoomY) * height);
            return (x, y, Math.Max(2, (int)Math.Round(width / _graph.ZoomX) + 1), Math.Max(2, (int)Math.Round(height / _graph.ZoomY) + 1));
        }

        /// <summary>
        /// The pointer over the overview (ZoomOverviewViewModel.Pointer.cs hands the view's mouse on): a press
        /// takes hold of the outline (centring it on the press when outside it); moving while held drags it, and
        /// the graph shows the part it outlines; anything else lets go.
        /// </summary>
        internal void PointerAt(Point point, bool pressed, bool held)
        {
            var outline = Outline();
            var inside = point.X >= outline.X && point.X < outline.X + outline.Width && point.Y >= outline.Y && point.Y < outline.Y + outline.Height;
            if (pressed)
            {
                if (!inside)
                    CentreOn(point);
                _dragFrom = point;
            }
            else if (_dragFrom.HasValue && held)
            {
                _graph.SetZoom(_graph.ZoomX, _graph.ZoomY,
                    _graph.OffsetX + (point.X - _dragFrom.Value.X) / Math.Max(1.0, Size.Width - 1),
                    _graph.OffsetY - (point.Y - _dragFrom.Value.Y) / Math.Max(1.0, Size.Height - 1));
                _dragFrom = point;
            }
            else
            {
                _dragFrom = null;
            }

            Pointer = _dragFrom.HasValue ? GraphPointer.ClosedHand : inside ? GraphPointer.Hand : GraphPointer.Default;
        }

        private void CentreOn(Point point)
        {
            _graph.SetZoom(_graph.ZoomX, _graph.ZoomY,
                point.X / Math.Max(1.0, Size.Width - 1) - 0.5 / _graph.ZoomX,
                1 - point.Y / Math.Max(1.0, Size.Height - 1) - 0.5 / _graph.ZoomY);
        }

        /// <summary>The zoom one 1-2-5 step in (or out) about the centre of the part shown.</summary>
        private void Step(bool across, int steps)
        {
            // The step at or below the zoom, then the step above it, or below it unless the zoom is between steps.
            var zoom = across ? _graph.ZoomX : _graph.ZoomY;
            var index = (int)OneTwoFiveScaler.ScaleValueToIndex(zoom);
            var next = steps > 0 ? StepValue(index + 1) : StepValue(zoom > StepValue(index) ? index : index - 1);
            if (across)
                ZoomAboutCentre(next, _graph.ZoomY);
            else
                ZoomAboutCentre(_graph.ZoomX, next);
        }

        /// <summary>The zoom of a step of the 1-2-5 series (the zoom slider's): 0 gives 1, 1 gives 2, 2 gives 5, 3 gives 10.</summary>
        private static double StepValue(int index) => (double)ZoomSliderConverter.ConvertBack(index);

        private void ZoomAboutCentre(double zoomX, double zoomY)
        {
            var centreX = _graph.OffsetX + 0.5 / _graph.ZoomX;
            var centreY = _graph.OffsetY + 0.5 / _graph.ZoomY;
            zoomX = Math.Max(1, Math.Min(_graph.MaxZoomX, zoomX));
            zoomY = Math.Max(1, Math.Min(GraphViewModel.MaxZoomY, zoomY));
            _graph.SetZoom(zoomX, zoomY, centreX - 0.5 / zoomX, centreY - 0.5 / zoomY);
        }
    }
}
