/*
 * A header control for one viewport member that turns left-mouse and touch presses into grab, move
 * and drop events, and either tears the member off or drags the window that hosts it. Press
 * handlers record GrabPosition and DropPosition, publish a ViewsGrabEvent, capture input and
 * select the member. Mouse moves and device-level touch updates feed ProcessPosition, which
 * requests a tear or moves a window. Touch points are first averaged over the last three. Release
 * handlers publish a ViewsDropEvent, drop capture and restore the cursor. _grabOffset,
 * _updateGrabOffset and the DPI ratios are shared across one drag, and ResetGrabOffset makes the
 * next move rebuild the offset.
 */
using ConverterSupport;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Viewports;
using GarraRio.Wpf.Viewports.Grid;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Velbebex.Services.EventPublishers;
using Velbebex.MVVM.Extensions;
using GarraRio.Wpf.Controls;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Viewports.Headers
{
    /// <summary>
    /// Interaction logic for MemberHeaderView.xaml
    /// </summary>
    internal partial class MemberHeaderView : UserControl, HeaderElement
    {

        #region Dependencies

        private readonly IEventPublisher _eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
		private readonly IViewLocator _locator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

        #endregion Dependencies

        #region Fields

        private readonly MemberHeaderViewModel _memberHeaderViewModel;
		/// <summary>
		/// Holds the most recent touch points for averaging; ProcessPointChange keeps at most two
		/// between calls, and TouchDeviceDeactivated clears it.
		/// </summary>
		private readonly Queue<Point> _previousPositions;
		private static readonly ViewportRequestRegister ViewportRequests = VelbebexIoC.Default.Resolve<ViewportRequestRegister>();
		private static readonly DockRequestRegister DockRequests = VelbebexIoC.Default.Resolve<DockRequestRegister>();
		/// <summary>
		/// Distance from the pointer to the dragged window's top-left corner, subtracted from each
		/// pointer position before the window is moved.
		/// </summary>
		private Point _grabOffset;
		private Point _lastTouchPoint;
		/// <summary>
		/// When true, the next ProcessPosition rebuilds _grabOffset from DropPosition and clears
		/// the flag.
		/// </summary>
		private bool _updateGrabOffset;
		private bool _isMouseMoving;
		private bool _isTouchMoving;
		private TouchDevice _touchDevice;
		/// <summary>
		/// Subscription to the dragged window's DpiChanged event; non-null means tracking is
		/// already active for this drag, and OnMouseUp disposes it.
		/// </summary>
		private IDisposable _dpiChangedDisposable;
		/// <summary>
		/// Ratio of new to old DPI scale, used to rescale GrabPosition in ProcessPosition; reset to
		/// 1 each time tracking starts.
		/// </summary>
		private double _dpiX = 1;
		private double _dpiY = 1;
		/// <summary>
		/// Read-only key, so MemberId can only be set from inside this class; the constructor sets
		/// it once.
		/// </summary>
		public static readonly DependencyPropertyKey MemberIdPropertyKey =
            DependencyProperty.RegisterReadOnly(
                (ExpressionExtensions.GetPropertyNameFromTypedExpression<MemberHeaderView>(mpv => mpv.MemberId)),
                typeof(Guid),
                typeof(MemberHeaderView),
                new PropertyMetadata(Guid.Empty));
        public static readonly DependencyProperty GrabPositionProperty =
            DependencyProperty.Register(
                (ExpressionExtensions.GetPropertyNameFromTypedExpression<MemberHeaderView>(mpv => mpv.GrabPosition)),
                typeof(Point),
                typeof(MemberHeaderView),
                new PropertyMetadata(new Point(0, 0)));
        public static readonly DependencyProperty DropPositionProperty =
            DependencyProperty.Register(
                (ExpressionExtensions.GetPropertyNameFromTypedExpression<MemberHeaderView>(mpv => mpv.DropPosition)),
                typeof(Point),
                typeof(MemberHeaderView),
                new PropertyMetadata(new Point(0, 0)));
        private MemberBodyView _bodyView;

        #endregion Fields

        #region Constructors
        
        /// <summary>
        /// InitializeComponent must run before Header is used, because Header is created from the
        /// XAML. Subscriptions go through ShouldDispose so their lifetime follows the view model. A
        /// null headerName binds the header to the view model's Name; otherwise the given text is
        /// shown, either as is or localized.
        /// </summary>
        public MemberHeaderView(MemberHeaderViewModel memberHeaderViewModel, string headerName = null, bool localizeHeaderName = false)
        {
			_previousPositions = new Queue<Point>();
			_lastTouchPoint = new Point(0, 0);

            _memberHeaderViewModel = memberHeaderViewModel;

            InitializeComponent();

            SetValue(MemberIdPropertyKey, _memberHeaderViewModel.MemberId);

            DataContext = _memberHeaderViewModel;
            
            MemberBody = new MemberBodyView
            {
                DataContext = _memberHeaderViewModel.Body
            };

            // Whenever IsByTypeSelected becomes true, the hosting window is brought forward.
            _memberHeaderViewModel.ShouldDispose(_memberHeaderViewModel
                .AttachMethodUp(() => _memberHeaderViewModel.IsByTypeSelected, value =>
                {
                    if (value)
                        FocusGarraRioMainWindow();
                }));

            // Keeps the cursor in sync with whether tearing is currently allowed.
            _memberHeaderViewModel.TearCommand.CanExecuteChanged += (sender, args) => UpdateCursorMode();

            UpdateCursorMode();

            if (headerName == null)
            {
                Header.SetBinding(ViewportHeader.HeaderNameProperty,
                    new Binding(ExpressionExtensions.GetPropertyNameFromExpression(() => memberHeaderViewModel.Name)));
                return;
            }

            if (localizeHeaderName)
            {
                Header.HeaderName = _localizer.GetString(headerName);

                // Looks the localized text up again on every culture change, so the header follows
                // the current language.
                _memberHeaderViewModel.ShouldDispose(
                    _localizer.CultureChanged.Subscribe(info =>
                    {
                        Header.HeaderName = _localizer.GetString(headerName);
                    }));
            }
            else
            {
                Header.HeaderName = headerName;
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Restores a minimized host window. It activates the window only while the main view is
        /// itself an active Window, so focus is not taken from other applications.
        /// </summary>
        private void FocusGarraRioMainWindow()
        {
            var window = Window.GetWindow(this);

            if (window == null)
                return;

            if (window.WindowState == WindowState.Minimized)
                window.WindowState = WindowState.Normal;

            var mainWindow = _locator.MainView as Window;

            if (mainWindow != null)
                if (mainWindow.IsActive)
                    window.Activate();
        }

        /// <summary>
        /// Hand cursor when a tear is possible, arrow otherwise.
        /// </summary>
        private void UpdateCursorMode()
        {
            if (_memberHeaderViewModel.TearCommand.CanExecute(null))
                MouseTearMode();
            else
                MouseGrabMode();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_memberHeaderViewModel != null && _memberHeaderViewModel.IsByTypeSelected)
                FocusGarraRioMainWindow();
        }

        /// <summary>
        /// Registers a dock request with ResetGrabOffset as its callback before running
        /// DockCommand, so a later drag can recompute its offset.
        /// </summary>
        public void Dock()
        {
            DockRequests.RegisterRequest(this, ResetGrabOffset, true);

            _memberHeaderViewModel.DockCommand.Execute(null);
        }

        /// <summary>
        /// Starts a mouse drag only for a plain left press. Right or middle buttons held, stylus
        /// input (handled by the touch path) and presses on an element whose parent is a Button are
        /// ignored.
        /// </summary>
        protected virtual void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            if (e.RightButton == MouseButtonState.Pressed)
                return;

            if (e.MiddleButton == MouseButtonState.Pressed)
                return;

            if (e.StylusDevice != null)
                return;

            if (e.OriginalSource is FrameworkElement c && c.Parent is Button)
                return;

            _isMouseMoving = true;

            var parentWindow = Window.GetWindow(this);

            // Inside a grid window, the offset is taken from the live mouse position relative to
            // the window's Left and Top.
            if (parentWindow is ViewportGridWindow gridWindow)
            {
                _grabOffset = GetGridWindowGrabOffset(gridWindow);
            }

            var point = e.GetPosition(this);

            GrabPosition = DpiExtensions.GetDpiPosition(this, point);

            // Shifts the press point by half the width difference between body and header.
            // Example: header 100 wide, body 300 wide, press at X=40 gives 150-50+40=140.
            var bodyOffset = MemberBody.ActualWidth / 2 - ActualWidth / 2 + point.X;

            var maxHeight = point.Y;

            DropPosition = new Point(bodyOffset, maxHeight);

            _eventPublisher.Publish(new ViewsGrabEvent((int)GrabPosition.X, (int)GrabPosition.Y, this, parentWindow));

            CaptureMouse();

            _memberHeaderViewModel.SelectCommand.Execute(null);
        }
        
        /// <summary>
        /// A drop is published only if a mouse drag was started. DPI tracking ends here, so the
        /// next drag subscribes afresh.
        /// </summary>
        protected virtual void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Window parentWindow = null;

            if (_isMouseMoving)
            {
                var position = DpiExtensions.GetDpiPosition(this, e.GetPosition(this));

                _eventPublisher.Publish(new ViewsDropEvent((int)position.X, (int)position.Y, this));
            }

            _isMouseMoving = false;

            _dpiChangedDisposable?.Dispose();

            _dpiChangedDisposable = null;

			ReleaseMouseCapture();

            parentWindow = Window.GetWindow(this);

			UpdateCursorMode();

			// When the header ends up outside a grid window, the host attached during the move is
			// detached.
			if (parentWindow != null && (parentWindow is ViewportGridWindow) == false)
			{
				ShellWindow.DetachHost();
			}
			
            e.Handled = true;
        }

        /// <summary>
        /// Any earlier touch device is released first, so only one device drives the drag. Grab and
        /// selection happen only when the DPI position can be resolved.
        /// </summary>
        private void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            if (e.OriginalSource is FrameworkElement c && c.Parent is Button)
                return;

            ReleaseTouchDevice();

            _isTouchMoving = true;

			Window parentWindow = Window.GetWindow(this);

            var gridWindow = parentWindow as ViewportGridWindow;

            _touchDevice = e.TouchDevice;

            _touchDevice.Deactivated += TouchDeviceDeactivated;

            _touchDevice.Updated += OnTouchUpdate;

			if (gridWindow != null)
			{
				_grabOffset = GetGridWindowGrabOffset(gridWindow);
			}

            var point = e.GetTouchPoint(this).Position;

            var bodyOffset = MemberBody.ActualWidth / 2 - ActualWidth / 2 + point.X;

            var maxHeight = point.Y;

            DropPosition = new Point(bodyOffset, maxHeight);

            if (DpiExtensions.TryGetDpiPosition(this, point, out var grabPosition))
            {
                GrabPosition = grabPosition;

			    CaptureTouch(e.TouchDevice);

                _eventPublisher.Publish(new ViewsGrabEvent((int)GrabPosition.X, (int)GrabPosition.Y, this, parentWindow));

                _memberHeaderViewModel.SelectCommand.Execute(null);
            }

            e.Handled = true;
        }

        /// <summary>
        /// Ends a touch drag. It publishes a drop if the position resolves, clears the smoothing
        /// history and flags the grab offset for rebuilding. It also unhooks the device and
        /// detaches the host outside grid windows.
        /// </summary>
        private void TouchDeviceDeactivated(object sender, EventArgs e)
        {
            if (_isTouchMoving)
            {
                if (DpiExtensions.TryGetDpiPosition(this, _touchDevice.GetTouchPoint(this).Position, out var p))
                    _eventPublisher.Publish(new ViewsDropEvent((int)p.X, (int)p.Y, this));

                _isTouchMoving = false;
            }

            _previousPositions.Clear();

            _updateGrabOffset = true;

            ReleaseTouchDevice();

            UpdateCursorMode();

            var parentWindow = Window.GetWindow(this);

			if (parentWindow != null && (parentWindow is ViewportGridWindow) == false)
			{
				ShellWindow.DetachHost();
			}
        }

        /// <summary>
        /// Unsubscribes both device events before releasing captures, so a stale device can no
        /// longer drive the drag.
        /// </summary>
        private void ReleaseTouchDevice()
        {
            if (_touchDevice == null)
                return;

            _touchDevice.Updated -= OnTouchUpdate;

            _touchDevice.Deactivated -= TouchDeviceDeactivated;

            ReleaseAllTouchCaptures();
        }

        /// <summary>
        /// Ignores updates from any other device, repeats of the last point and updates after the
        /// drag has ended.
        /// </summary>
        private void OnTouchUpdate(object sender, EventArgs e)
        {
            if (DpiExtensions.TryGetDpiPosition(this, _touchDevice.GetTouchPoint(this).Position, out var point))
                if (_lastTouchPoint.Equals(point) == false && sender == _touchDevice && _isTouchMoving)
                {
                    _lastTouchPoint = point;
                    ProcessPointChange(point);
                }
        }

        /// <summary>
        /// Recaptures the mouse on every move so that, if capture is lost mid-drag, it is taken
        /// again.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseMoving == false)
                return;

            if (e.StylusDevice != null)
                return;

            var position = GetCurrentMousePosition();

            ProcessPosition(position);

            CaptureMouse();

            e.Handled = true;
        }

        /// <summary>
        /// Only marks the event handled; touch tracking itself runs through the device's Updated
        /// event.
        /// </summary>
        private void OnTouchMove(object sender, TouchEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Smooths touch input by averaging the new point with up to two earlier ones. Example:
        /// (10,0), (13,0) and (16,0) give (13,0), after which (10,0) is dropped.
        /// </summary>
        private void ProcessPointChange(Point position)
        {
			_previousPositions.Enqueue(position);

			double currentX = 0;
			double currentY = 0;

			foreach (var point in _previousPositions)
			{
				currentX += point.X;
				currentY += point.Y;
			}

			var current = new Point(currentX / _previousPositions.Count, currentY / _previousPositions.Count);

			ProcessPosition(current);

			if (_previousPositions.Count == 3)
			{
				_previousPositions.Dequeue();
			}
		}

        /// <summary>
        /// Decides between tearing and moving. Example: GrabPosition.X 50, ratio 1, pointer X 54
        /// gives deltaX 4 &gt; 3, so a tear is requested if no viewport request is pending. While
        /// tearing is possible, no window is moved even below the threshold.
        /// </summary>
        private void ProcessPosition(Point position)
        {
            var tearRequested = _memberHeaderViewModel.TearCommand.CanExecute(null);
            var deltaX = position.X - GrabPosition.X * _dpiX;
            var deltaY = position.Y - GrabPosition.Y * _dpiY;

            if (tearRequested && (Math.Abs(deltaX) > 3 || Math.Abs(deltaY) > 3) && ViewportRequests.Request == null)
            {
                var window = Window.GetWindow(this);
                if (window != null)
                    window.Focusable = false;
                RequestTear();
                return;
            }

            if (tearRequested)
                return;

            var draggedWindow = Window.GetWindow(this);

            // The main window is never moved by this header.
            if (draggedWindow == null || draggedWindow == _locator.MainView as Window)
                return;

            // A grid window is not moved directly; it is attached to the shell host and the
            // overlay is moved instead.
            if (draggedWindow is ViewportGridWindow)
            {
                ShellWindow.AttachHost(draggedWindow);
                draggedWindow = ShellWindow.Overlay;
            }

            draggedWindow?.PointToScreen(GrabPosition);

            MouseMoveMode();

            TrackDpiChanges(draggedWindow);

            // Example: DropPosition (120,10) with caption height 23 gives offset (120,36). Pointer
            // (500,300) gives offsets (380,264), which MoveWindow turns into Left 383 and Top 290,
            // keeping the press point 10 above the pointer.
            if (_updateGrabOffset)
            {
                var dropPosition = DropPosition;

                _grabOffset = new Point(dropPosition.X, dropPosition.Y + 3 + SystemParameters.WindowCaptionHeight);

                _updateGrabOffset = false;
            }

            var offsetY = position.Y - _grabOffset.Y;

            double offsetX = position.X - _grabOffset.X;

            MoveWindow(draggedWindow, offsetX, offsetY);

            _eventPublisher.Publish(new ViewsMoveEvent((int)position.X, (int)position.Y, this, draggedWindow));
        }

        /// <summary>
        /// Registers the request with ResetGrabOffset before executing TearCommand; ProcessPosition
        /// only calls this while ViewportRequests.Request is null.
        /// </summary>
        private void RequestTear()
        {
            ViewportRequests.RegisterRequest(this, ResetGrabOffset, true);

            _memberHeaderViewModel.TearCommand.Execute(null);
        }

	    private void ResetGrabOffset()
	    {
		    _updateGrabOffset = true;
	    }

	    /// <summary>
	    /// Subscribes at most once per drag and skips a null window; the ratios start at 1 until a
	    /// DpiChanged event arrives.
	    /// </summary>
	    private void TrackDpiChanges(Window window)
        {
            if (_dpiChangedDisposable != null || window == null)
                return;

            _dpiX = 1;
            _dpiY = 1;

            _dpiChangedDisposable = Observable
                .FromEventPattern<DpiChangedEventHandler, DpiChangedEventArgs>(
                    handler => window.DpiChanged += handler,
                    handler => window.DpiChanged -= handler)
                .Subscribe(pattern =>
                {
                    _dpiY = pattern.EventArgs.NewDpi.DpiScaleX / pattern.EventArgs.OldDpi.DpiScaleX;
                    _dpiX = pattern.EventArgs.NewDpi.DpiScaleY / pattern.EventArgs.OldDpi.DpiScaleY;
                });
        }
        
        /// <summary>
        /// Falls back to the header's own window; returns (0,0) when there is none.
        /// </summary>
        private Point GetCurrentMousePosition(Window window = null)
        {
            window = window ?? Window.GetWindow(this);

            if (window == null)
                return new Point(0, 0);

            return DpiExtensions.GetDpiPosition(window, Mouse.GetPosition(window));
        }

        private Point GetGridWindowGrabOffset(ViewportGridWindow window)
        {
            var point = GetCurrentMousePosition(window);

            return new Point(
                x: point.X - window.Left,
                y: point.Y - window.Top);
        }
        
        /// <summary>
        /// Adds the same 3-unit margin and caption height that ProcessPosition folds into
        /// _grabOffset, so the two cancel on the vertical axis.
        /// </summary>
        private void MoveWindow(Window window, double left, double top)
        {
            if (window == null)
                return;

            window.Left = left + 3;

            window.Top = top + 3 + SystemParameters.WindowCaptionHeight;
        }

        private void MouseGrabMode()
        {
            Cursor = Cursors.Arrow;
        }

        private void MouseTearMode()
        {
            Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Move cursor, shown while a window is being dragged.
        /// </summary>
        private void MouseMoveMode()
        {
            Cursor = Cursors.SizeAll;
        }
        
        public Guid MemberId => (Guid) GetValue(MemberIdPropertyKey.DependencyProperty);
        public Point GrabPosition
        {
            get => (Point)GetValue(GrabPositionProperty);
            private set => SetValue(GrabPositionProperty, value);
        }
        public Point DropPosition
        {
            get => (Point)GetValue(DropPositionProperty);
            private set => SetValue(DropPositionProperty, value);
        }
        /// <summary>
        /// Body view created in the constructor with the view model's Body as its data context; its
        /// ActualWidth feeds DropPosition.
        /// </summary>
        public MemberBodyView MemberBody { get => _bodyView; protected set => _bodyView = value; }

        #endregion Methods
    }
}
