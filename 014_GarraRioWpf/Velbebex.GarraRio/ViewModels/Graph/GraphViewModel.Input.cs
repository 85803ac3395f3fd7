using System;
using System.Linq;
using System.Text;
using Velbebex.Common.Types.Drawing;
using Velbebex.ViewModels.Rulers;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>What a press over the graph would do, which the cursor shows.</summary>
    internal enum GraphPointer
    {
        Default,
        Cross,
        Hand,
        OpenHand,
        ClosedHand,
        SizeWE,
        SizeNS,
    }

    /// <summary>
    /// The mouse, touch and stylus over the graph (GraphViewModel.Pointer.cs turns the view's inputs into these
    /// presses, moves and releases). A press on a ruler drags it; elsewhere a drag pans a zoomed
    /// graph, or on a graph not zoomed marks out a rectangle to zoom to. A click without a drag shows the time
    /// and each channel's value there; the wheel zooms the time axis about the mouse; a double click shows the
    /// whole buffer again.
    /// </summary>
    public sealed partial class GraphViewModel
    {
        /// <summary>Pixels the mouse moves with the button down before a press becomes a drag.</summary>
        private const int DragThreshold = 3;

        private enum Drag
        {
            None,
            Pressed,
            Pan,
            Zoom,
            Ruler,
        }

        private Drag _drag;
        private Point _pressPoint;
        private Point _lastPoint;
        private RulerHandle _dragged;
        private GraphPointer _pointer;
        private bool _clickInfoVisibility;
        private Point _tooltipLocation;
        private string _clickInfo;

        /// <summary>True from a press until its release: the view keeps the mouse and the release to itself.</summary>
        public bool IsToolInProgress => _drag != Drag.None;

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

        /// <summary>True while the values at the last click are shown.</summary>
        public bool ClickInfoVisibility
        {
            get => _clickInfoVisibility;
            private set => SetProperty(ref _clickInfoVisibility, value);
        }

        /// <summary>Where the values at the last click are shown (device pixels).</summary>
        public Point TooltipLocation
        {
            get => _tooltipLocation;
            private set => SetProperty(ref _tooltipLocation, value);
        }

        /// <summary>The time of the last click and each channel's value there, a line each.</summary>
        public string ClickInfo
        {
            get => _clickInfo;
            private set => SetProperty(ref _clickInfo, value);
        }

        /// <summary>The two corners of the zoom rectangle being marked out; null while there is none.</summary>
        internal (Point First, Point Second)? ZoomRectangle { get; private set; }

        /// <summary>The pointer has come over the graph.</summary>
        internal void Enter() => UpdateCursor(_lastPoint);

        /// <summary>The pointer has left the graph: the values at the last click go.</summary>
        internal void Leave()
        {
            ClickInfoVisibility = false;
            if (_drag == Drag.None)
                Pointer = GraphPointer.Default;
        }

        internal void Press(Point point)
        {
            _pressPoint = _lastPoint = point;
            ClickInfoVisibility = false;
            _dragged = Rulers.HitTest(point);
            SetDrag(_dragged != null ? Drag.Ruler : Drag.Pressed);
        }

        internal void Move(Point point)
        {
            switch (_drag)
            {
                case Drag.None:
                    UpdateCursor(point);
                    break;
                case Drag.Pressed:
                    if (Math.Abs(point.X - _pressPoint.X) > DragThreshold || Math.Abs(point.Y - _pressPoint.Y) > DragThreshold)
                    {
                        SetDrag(IsZoomed ? Drag.Pan : Drag.Zoom);
                        Move(point);
                        return;
                    }

                    break;
                case Drag.Pan:
                    Pan(point.X - _lastPoint.X, point.Y - _lastPoint.Y);
                    break;
                case Drag.Zoom:
                    ZoomRectangle = (_pressPoint, point);
                    Redraw();
                    break;
                case Drag.Ruler:
                    Rulers.Move(_dragged, point);
                    break;
            }

            _lastPoint = point;
        }

        internal void Release(Point point)
        {
            switch (_drag)
            {
                case Drag.Pressed:
                    ShowClickInfo(point);
                    break;
                case Drag.Zoom:
                    ZoomRectangle = null;
                    ZoomTo(_pressPoint, point);
                    Redraw();
                    break;
                case Drag.Ruler:
                    Rulers.Move(_dragged, point);
                    break;
            }

            _dragged = null;
            SetDrag(Drag.None);
            _lastPoint = point;
            UpdateCursor(point);
        }

        private void SetDrag(Drag drag)
        {
            _drag = drag;
            RaisePropertyChanged(nameof(IsToolInProgress));
            if (drag == Drag.Pan)
                Pointer = GraphPointer.ClosedHand;
            else if (drag == Drag.Zoom)
                Pointer = GraphPointer.Cross;
        }

        private void UpdateCursor(Point point)
        {
            var ruler = Rulers.HitTest(point);
            Pointer = ruler != null ? (ruler.IsVertical ? GraphPointer.SizeWE : GraphPointer.SizeNS)
                : IsZoomed ? GraphPointer.OpenHand : GraphPointer.Cross;
        }

        /// <summary>The pointer's shape changed (the view's cursor follows it, in GraphViewModel.Pointer.cs).</summary>
        partial void PointerChanged();

        /// <summary>Makes the commands the view hands its pointer input to (GraphViewModel.Pointer.cs).</summary>
        partial void CreateInputCommands();

        /// <summary>The time at a point and the value of each channel shown at that time, beside the point.</summary>
        private void ShowClickInfo(Point point)
        {
            var buffer = Buffer;
            if (buffer == null || buffer.SampleCount == 0)
                return;
            var time = PixelToTime(point.X);
            var index = buffer.IndexAt(time);
            index = Math.Max(0, Math.Min(buffer.SampleCount - 1, index));
            var text = new StringBuilder(Format(buffer.TimeAt(index), "s"));
            foreach (var channel in ShownChannels)
                text.Append('\n').Append(channel.Name).Append(": ").Append(Format(channel.Samples[index], channel.Unit));
            ClickInfo = text.ToString();
            TooltipLocation = point;
            ClickInfoVisibility = true;
        }

        /// <summary>A value with its unit's prefix, to four significant figures (e.g. 12.50 µs).</summary>
        internal static string Format(double value, string unit)
        {
            var prefixes = new[] { "p", "n", "\u00B5", "m", "", "k", "M", "G" };
            var index = 4;
            if (value != 0 && !double.IsNaN(value) && !double.IsInfinity(value))
            {
                index = Math.Max(0, Math.Min(prefixes.Length - 1, 4 + (int)Math.Floor(Math.Log10(Math.Abs(value)) / 3)));
                value *= Math.Pow(1000, 4 - index);
            }

            var digits = value == 0 || double.IsNaN(value) || double.IsInfinity(value) ? 1 : Math.Max(1, (int)Math.Floor(Math.Log10(Math.Abs(value)) + 1e-9) + 1);
            return value.ToString("F" + Math.Max(0, 4 - digits), System.Globalization.CultureInfo.CurrentCulture) + " " + prefixes[index] + unit;
        }
    }
}
