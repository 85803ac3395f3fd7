/*
 * Tracks lightbox state and handles keyboard, mouse and stylus input for a viewport grid window.
 * The constructor subscribes to lightbox opening and closing events, marshals them to the main
 * scheduler, and flips the read-only IsLightboxOpen property; OnClosing disposes both
 * subscriptions. In full-screen mode, mouse moves in the top fifth of the primary screen height
 * drive the exit overlay, and a short stylus downward swipe that starts there asks it to show.
 * Key-ups outside text boxes go to the keyboard service.
 */
using System;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Velbebex.Common.Types.Events;
using Velbebex.Interop.Windows.Win32Interop;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.WPF;
using Velbebex.Services.EventPublishers;

namespace GarraRio.Wpf.Viewports.Grid
{
    internal sealed partial class ViewportGridWindow
    {
        private readonly IEventPublisher _eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>();
        private readonly ISynchronizer _mainThreadSynchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private readonly IKeyboardService _keyboardService = VelbebexIoC.Default.Resolve<IKeyboardService>();

        /// <summary>
        /// Held only so OnClosing can dispose them and stop the handlers from running after the
        /// window closes.
        /// </summary>
        private readonly IDisposable _lightboxOpeningSubscription;
        private readonly IDisposable _lightboxClosingSubscription;

        private readonly bool _isFullScreen;
        private bool _isExitFullScreenVisible;
        /// <summary>
        /// Set only by a stylus press inside the top zone in full-screen mode; null means no swipe
        /// is in progress, and every path out of MouseUp_OnRelease clears it.
        /// </summary>
        private Point? _mouseDownPoint;
        private int _mouseDownTimestamp;

        /// <summary>
        /// Registered through a key so only this class can write the value; outside code reads
        /// IsLightboxOpenProperty, and the default is false.
        /// </summary>
        private static readonly DependencyPropertyKey IsLightboxOpenPropertyKey =
            DependencyProperty.RegisterReadOnly(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportGridWindow>(
                    viewportGrid => viewportGrid.IsLightboxOpen),
                typeof(bool), typeof(ViewportGridWindow), new PropertyMetadata(false));
        public static readonly DependencyProperty WindowContentProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportGridWindow>(viewportGrid =>
                    viewportGrid.WindowContent), typeof(UIElement), typeof(ViewportGridWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty IsLightboxOpenProperty = IsLightboxOpenPropertyKey.DependencyProperty;

        public bool IsLightboxOpen
        {
            get => (bool)GetValue(IsLightboxOpenProperty);
            protected set => SetValue(IsLightboxOpenPropertyKey, value);
        }

        public UIElement WindowContent
        {
            get => (UIElement)GetValue(WindowContentProperty);
            set => SetValue(WindowContentProperty, value);
        }

        public ViewportGridWindow(bool isFullScreen = false)
        {
            _isFullScreen = isFullScreen;

            InitializeComponent();

            Background = (SolidColorBrush)FindResource("WellBackgroundBrush");

            // ObserveOn moves the handler onto the main scheduler, because a dependency property
            // can only be set on the thread that owns the window.
            _lightboxOpeningSubscription = _eventPublisher.GetEvent<LightboxOpeningEvent>()
                                                          .ObserveOn(_mainThreadSynchronizer.MainScheduler)
                                                          .Subscribe(OnLightboxOpening);

            // The lambda reads the field each time it runs, so the overlay sees the latest zone
            // state rather than a copy taken here.
            ExitFullScreenOverlay.ShowCondition = () => _isExitFullScreenVisible == true;
            ExitFullScreenOverlay.IsActive = _isFullScreen;
            _lightboxClosingSubscription = _eventPublisher.GetEvent<LightboxClosingEvent>()
                                                           .ObserveOn(_mainThreadSynchronizer.MainScheduler)
                                                           .Subscribe(OnLightboxClosing);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            _lightboxOpeningSubscription.Dispose();
            _lightboxClosingSubscription.Dispose();
        }

        protected override void OnPreviewKeyUp(KeyEventArgs keyEventArgs)
        {
            // Keys typed into a text box stay with the text box and never reach the shortcut
            // handling.
            if (keyEventArgs.OriginalSource is TextBox)
            {
                return;
            }

            var keyCombination = KeyExtractor.GetKeyCombination(keyEventArgs);
            // Handled mirrors whether the keyboard service recognised the combination, so
            // unmatched keys keep routing.
            keyEventArgs.Handled = _keyboardService.HandleKeySequence(keyCombination);
        }

        private void MouseMove_OnMove(object sender, MouseEventArgs e)
        {
            // Mouse events promoted from a stylus carry a StylusDevice and are skipped here; the
            // stylus handlers below deal with that input.
            if (!_isFullScreen || e.StylusDevice != null)
            {
                return;
            }

            var mousePosition = e.GetPosition(this);
            var exitZoneIsVisible = _isExitFullScreenVisible;
            // The zone is the top fifth of the primary screen height, e.g. 1080 / 5 = 216, so Y
            // values up to 216 count as inside.
            _isExitFullScreenVisible = mousePosition.Y <= SystemParameters2.Current.FullPrimaryScreenHeight / 5f;

            // The overlay is only touched when the pointer crosses the zone boundary, not on every
            // move.
            if (!exitZoneIsVisible && _isExitFullScreenVisible)
            {
                ExitFullScreenOverlay.Hide();
            }

            if (exitZoneIsVisible && !_isExitFullScreenVisible)
            {
                ExitFullScreenOverlay.TryShow();
            }
        }

        private void MouseDown_OnPress(object sender, StylusDownEventArgs e)
        {
            if (!_isFullScreen)
            {
                return;
            }

            var mousePosition = e.StylusDevice.GetPosition(this);

            // Presses at or below the zone boundary leave _mouseDownPoint unchanged, so no swipe
            // is recorded for them.
            if (mousePosition.Y >= SystemParameters2.Current.FullPrimaryScreenHeight / 5f)
            {
                return;
            }

            _mouseDownPoint = mousePosition;
            _mouseDownTimestamp = e.Timestamp;
        }

        private void MouseUp_OnRelease(object sender, StylusEventArgs e)
        {
            if (!_isFullScreen || _mouseDownPoint == null)
            {
                return;
            }

            var mousePosition = e.StylusDevice.GetPosition(this);

            // The overlay is hidden on every tracked release, before the gesture checks decide
            // whether to show it again.
            ExitFullScreenOverlay.Hide();

            var timeElapsedSinceMouseDown = e.Timestamp - _mouseDownTimestamp;
            // Event timestamps are milliseconds, so the gesture must finish in under 600 ms.
            if (timeElapsedSinceMouseDown >= TimeSpan.FromSeconds(0.6).TotalMilliseconds)
            {
                _mouseDownPoint = null;
                return;
            }

            var dragDistanceY = _mouseDownPoint.Value;

            // The downward drop must be under a sixth of the window height; with ActualHeight 1080
            // that limit is 180.
            var downWithinLimit = mousePosition.Y - dragDistanceY.Y < ActualHeight / 6f;

            if (!downWithinLimit)
            {
                _mouseDownPoint = null;
                return;
            }

            // Horizontal drift must stay under 30 units for the release to count.
            var xMovedEnough = Math.Abs(dragDistanceY.X - mousePosition.X) < 30;

            if (!xMovedEnough)
            {
                _mouseDownPoint = null;
                return;
            }

            // Worked case: press at (100, 50), release at (110, 120) in a 1080-high window gives a
            // drop of 70 (above 30, below 180) and drift of 10, so the overlay is asked to show.
            var upMovedEnough = mousePosition.Y - dragDistanceY.Y > 30;

            if (!upMovedEnough)
            {
                _mouseDownPoint = null;
                return;
            }

            ExitFullScreenOverlay.TryShow();

            _mouseDownPoint = null;
        }

        private void OnLightboxOpening(LightboxOpeningEvent _)
        {
            IsLightboxOpen = true;
        }
        
        private void OnLightboxClosing(LightboxClosingEvent _)
        {
            IsLightboxOpen = false;
        }
    }
}
