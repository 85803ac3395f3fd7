/*
 * Lets the user drag a grid splitter with the mouse or by touch and turns the drag into a ratio on
 * a ViewportGridSplitterViewModel. When the data context becomes that view model, the view reads
 * its limits and ratio and registers callbacks that keep local copies of them current. A press
 * records the start point. Each move turns the offset from that point into a ratio, clamps it
 * between the limits and writes it back to the view model. OnMouseDown and the end of a touch end
 * the drag. Every change is announced through the tunnelling SplitterMoved event, tagged Pressed,
 * Waiting, Moved or Loading.
 */
using ConverterSupport;
using Velbebex.Common.Types.Views;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Converters;
using Velbebex.ViewModels.Viewports;
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Size = Velbebex.Common.Types.Drawing.Size;

namespace GarraRio.Wpf.Viewports.Grid;

/// <summary>
///   Interaction logic for ViewportGridSplitterView.
/// </summary>
internal sealed partial class ViewportGridSplitterView
{
    /// <summary>
    /// Tunnel routing carries each notification from the root down to this splitter, so ancestors
    /// see it before the splitter does.
    /// </summary>
    public static readonly RoutedEvent SplitterMovedEvent = EventManager.RegisterRoutedEvent(
            nameof(SplitterMoved),
            RoutingStrategy.Tunnel,
            typeof(SplitterMovedEventHandler),
            typeof(ViewportGridSplitterView));

    /// <summary>
    /// Collects the WhenDisposing subscriptions that release the view-model callbacks.
    /// </summary>
    private readonly CompositeDisposable _disposables = new();
    /// <summary>
    /// Its MainScheduler is where the callback bindings get disposed.
    /// </summary>
    private readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("UI");

    /// <summary>
    /// Size last passed to UpdateLength; drags read it to map pixel offsets and the pixel minimums
    /// to ratios, so UpdateLength must run before a drag.
    /// </summary>
    private Size _containerSize;

    private ViewportGridSplitterViewModel? _viewModel;
    /// <summary>
    /// Start point of the active drag, null when none; mouse and touch handlers both treat a value
    /// here as "drag in progress".
    /// </summary>
    private Point? _previousPosition;
    private double _axisRatioValue;
    /// <summary>
    /// Clamp bounds for the ratio, mirrored from the view model's UpperValue and LowerValue.
    /// </summary>
    private double _upperLimit;
    private double _lowerLimit;
    /// <summary>
    /// True from the start of a drag until it is cancelled; while set, outside ratio changes raise
    /// no Loading event.
    /// </summary>
    private bool _isSplitterUpdating;
    private TouchDevice? _touchDevice;
    private Point? _previousTouchPosition; //only used when the slider is touched not dragged
    /// <summary>
    /// True during a drag, which makes the SplitterPosition setter raise Waiting instead of Moved.
    /// </summary>
    private bool _ticking;
    private double _minimumUpperValue;
    private double _maximumLowerValue;

    public ViewportGridSplitterView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    public delegate void SplitterMovedEventHandler(object sender, SplitterDragEventArgs e);

    public bool IsHorizontal { get; private set; }

    /// <summary>
    /// Each assignment raises SplitterMoved carrying the new ratio.
    /// </summary>
    public double SplitterPosition
    {
        get => _axisRatioValue;
        private set
        {
            _axisRatioValue = value;
            if (_ticking)
            {
                EnqueueSplitterMove(this, value, SplitterHandleState.Waiting);
            }
            else
            {
                EnqueueSplitterMove(this, value, SplitterHandleState.Moved);
            }
        }
    }

    /// <summary>
    /// Pixel gap kept below the upper bound; it is divided by the container width or height to get
    /// a ratio.
    /// </summary>
    public double MinUpperRatio
    {
        get => _minimumUpperValue;
        set => _minimumUpperValue = value;
    }
    public double MinLowerRatio
    {
        get => _maximumLowerValue;
        set => _maximumLowerValue = value;
    }

    public event SplitterMovedEventHandler SplitterMoved
    {
        add => AddHandler(SplitterMovedEvent, value);
        remove => RemoveHandler(SplitterMovedEvent, value);
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        IDisposable? axisRatioBinding = null;
        IDisposable? upperValueBinding = null;
        IDisposable? lowerValueBinding = null;

        // Any other data context is ignored and the previous view model stays in use.
        if (e.NewValue is not ViewportGridSplitterViewModel viewModel)
        {
            return;
        }

        _viewModel = viewModel;
        // The lambdas capture the local variables rather than their current values, so at disposal
        // they see the bindings assigned further down, even though those are still null here.
        _disposables.Add(viewModel.WhenDisposing
                                  .ObserveOn(_synchronizer.MainScheduler)
                                  .Subscribe(_ => axisRatioBinding?.Dispose()));
        _disposables.Add(viewModel.WhenDisposing
                                  .ObserveOn(_synchronizer.MainScheduler)
                                  .Subscribe(_ => upperValueBinding?.Dispose()));
        upperValueBinding = viewModel.AttachMethodUp(
                () => viewModel.UpperValue,
                ValueXLowerElementBindingValueChange);
        IsHorizontal = viewModel.IsHorizontal;
        lowerValueBinding = viewModel.AttachMethodUp(
                () => viewModel.LowerValue,
                ValueWidthElementBindingValueChange);
        _lowerLimit = viewModel.LowerValue;
        axisRatioBinding = viewModel.AttachMethodUp(
                () => viewModel.AxisRatioValue,
                UpperValueElementBindingValueChange);
        _disposables.Add(viewModel.WhenDisposing
                                  .ObserveOn(_synchronizer.MainScheduler)
                                  .Subscribe(_ => lowerValueBinding?.Dispose()));
        // Assigning through the property raises SplitterMoved for the initial ratio.
        SplitterPosition = viewModel.AxisRatioValue;
        _upperLimit = viewModel.UpperValue;
    }

    /// <summary>
    /// Callback for AxisRatioValue. Outside a drag it raises the setter's Moved event followed by
    /// Loading; during a drag only Waiting goes out.
    /// </summary>
    private void UpperValueElementBindingValueChange(double value)
    {
        SplitterPosition = value;
        if (!_isSplitterUpdating)
        {
            EnqueueSplitterMove(this, SplitterPosition, SplitterHandleState.Loading);
        }
    }

    /// <summary>
    /// Callback for UpperValue, moving the upper clamp bound.
    /// </summary>
    private void ValueXLowerElementBindingValueChange(double value)
    {
        _upperLimit = value;
    }

    private void ValueWidthElementBindingValueChange(double value)
    {
        _lowerLimit = value;
    }

    private void OnMouseDown(object? sender, MouseButtonEventArgs e)
    {
        // Set before the pen check, so presses that come from a pen are also marked handled.
        e.Handled = true;

        // On Window10, Pen events can be mistaken for Mouse events.
        // Pen events are handled separately, so we back out if we detect an event of this kind.
        if (e.StylusDevice is not null || sender is not UIElement uiElement)
        {
            return;
        }

        Mouse.Capture(null);
        SplitterMouseCancelManipulation();
    }

    private void OnMouseLeftButtonDown(object? sender, MouseButtonEventArgs e)
    {
        if (e.StylusDevice is not null || sender is not UIElement uiElement)
        {
            return;
        }

        // A second press while a drag is already running, for example from touch, is ignored.
        if (_previousPosition.HasValue)
        {
            return;
        }

        // Capturing keeps OnMouseMove receiving moves after the pointer leaves the splitter.
        Mouse.Capture(this);
        SplitterMouseStartManipulation(e.GetPosition(uiElement));
    }

    /// <summary>
    /// Example: horizontal, start (100,50), current (130,60) gives 30; vertical gives 10.
    /// </summary>
    private static double CalculateDragDelta(bool isHorizontal, Point _start, Point _current)
    {
        return isHorizontal
            ? _current.X - _start.X
            : _current.Y - _start.Y;
    }

    private void OnMouseMove(object? sender, MouseEventArgs e)
    {
        if (e.StylusDevice is not null || sender is not UIElement || e.LeftButton != MouseButtonState.Pressed)
        {
            return;
        }

        if (!_previousPosition.HasValue)
        {
            return;
        }

        // Positions are measured against the nearest Canvas ancestor; without one the move is
        // dropped.
        var canvas = VisualTreeSearch.FindAncestor<Canvas>(this);

        if (canvas is null)
        {
            return;
        }

        var currentPosition = e.GetPosition(canvas);
        SplitterMouseUpdateManipulation(currentPosition);
    }

    /// <summary>
    /// Requires the view model to be set. The length spans the cross axis: Height for a horizontal
    /// splitter, Width otherwise.
    /// </summary>
    public void UpdateLength(Size size)
    {
        _containerSize = size;
        Splitter.Length = _viewModel!.IsHorizontal
            ? size.Height
            : size.Width;
    }

    /// <summary>
    /// The first argument becomes the event source, and moveDelta carries the splitter ratio in
    /// every call here. The event is raised synchronously.
    /// </summary>
    private void EnqueueSplitterMove(ViewportGridSplitterView _, double moveDelta, SplitterHandleState state)
    {
        var splitterDragDeltaEventArgs = new SplitterDragEventArgs(
                SplitterMovedEvent,
                _,
                moveDelta,
                state);
        RaiseEvent(splitterDragDeltaEventArgs);
    }

    private void OnTouchDown(object? sender, TouchEventArgs e)
    {
        // The handlers on any earlier device are removed when no drag is active, so one device
        // never drives the splitter twice.
        if (_touchDevice is not null && !_previousPosition.HasValue)
        {
            _touchDevice.Deactivated -= OnTouchDeactivated;
            _touchDevice.Updated     -= OnTouchMoved;
        }

        if (sender is not UIElement uiElement || _previousPosition.HasValue)
        {
            return;
        }

        e.Handled = true;

        _touchDevice = e.TouchDevice;
        // The start point is taken relative to the touched element.
        var touchPosition = _touchDevice.GetTouchPoint(uiElement).Position;

        SplitterMouseStartManipulation(touchPosition);

        // Moves then arrive through the device itself rather than through element touch events.
        _touchDevice.Updated     += OnTouchMoved;
        _touchDevice.Deactivated += OnTouchDeactivated;
    }

    private void OnTouchMoved(object? sender, EventArgs e)
    {
        if (_touchDevice is null || !_previousPosition.HasValue)
        {
            return;
        }

        var canvas = VisualTreeSearch.FindAncestor<Canvas>(this);
        if (canvas is null)
        {
            return;
        }

        var currentPosition = _touchDevice.GetTouchPoint(canvas).Position;
        // The first move always passes because _previousTouchPosition starts null; repeated
        // identical points are skipped.
        if (currentPosition.Equals(_previousTouchPosition))
        {
            return;
        }

        _previousTouchPosition = currentPosition;
        SplitterMouseUpdateManipulation(currentPosition);
    }

    private void OnTouchDeactivated(object? sender, EventArgs e)
    {
        // _touchDevice is not cleared, so OnTouchDown detaches from this stale device before
        // taking a new one.
        if (_touchDevice is not null)
        {
            _touchDevice.Deactivated -= OnTouchDeactivated;
            _touchDevice.Updated     -= OnTouchMoved;
        }

        SplitterMouseCancelManipulation();
    }

    private void OnPreviewTouchMove(object? sender, TouchEventArgs e)
    {
        // Marking the preview handled keeps ordinary TouchMove handlers from running; movement is
        // tracked through the device's Updated event.
        e.Handled = true;
    }

    /// <summary>
    ///   Start manipulation.
    /// </summary>
    private void SplitterMouseStartManipulation(Point position)
    {
        // _ticking is set first, and Pressed is raised before _isSplitterUpdating turns true.
        _ticking = true;
        _previousPosition = position;
        EnqueueSplitterMove(this, SplitterPosition, SplitterHandleState.Pressed);
        _isSplitterUpdating = true;
    }

    /// <summary>
    ///   Update manipulation.
    /// </summary>
    private void SplitterMouseUpdateManipulation(Point position)
    {
        if (_viewModel is null)
            return;

        // The delta is measured from the drag start, not from the last move, so each update yields
        // an absolute offset.
        var delta = CalculateDragDelta(_viewModel.IsHorizontal, _previousPosition!.Value, position);

        var value = ViewportSizeConverter.Map(
                _viewModel.IsHorizontal ? _containerSize.Width : _containerSize.Height,
                (0.0, 1.0),
                delta);

        // Example: width 800, MinUpperRatio 40, MinLowerRatio 80, limits 1.0 and 0.0 give the
        // range [0.1, 0.95], so 0.97 becomes 0.95.
        var upperLimit = _viewModel.IsHorizontal
            ? MinUpperRatio / _containerSize.Width
            : MinUpperRatio / _containerSize.Height;
        var lowerLimit = _viewModel.IsHorizontal
            ? MinLowerRatio / _containerSize.Width
            : MinLowerRatio / _containerSize.Height;

        // If the bounds cross, Math.Max applies last, so the lower bound wins.
        value = Math.Max(_lowerLimit + lowerLimit, Math.Min(_upperLimit - upperLimit, value));

        // Executed before the ratio is written.
        _viewModel.UserSetRatioManually.Execute(null);
        _viewModel.AxisRatioValue = value;
    }

    /// <summary>
    ///   Cancel manipulation.
    /// </summary>
    private void SplitterMouseCancelManipulation()
    {
        // Cleared before Moved is raised, so handlers see no drag active.
        _ticking = false;
        _previousPosition = null;
        _isSplitterUpdating = false;
        EnqueueSplitterMove(this, SplitterPosition, SplitterHandleState.Moved);
    }
}
