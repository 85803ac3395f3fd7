/*
 * Shows a border while fullscreen mode is active, collapses it after a two-second timer, and asks
 * the resolved fullscreen service to leave fullscreen when the close button is clicked. Setting
 * IsActive to true makes the border visible, attaches the tick handler and starts the timer.
 * Setting it to false collapses the border and stops the timer. When the pointer enters, the timer
 * stops and the border stays visible. When the pointer leaves, or TryShow is called, the timer
 * restarts unless the pointer is still over the border or ShowCondition returns false.
 */
namespace GarraRio.Wpf.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Viewports;

    /// <summary>
    /// Interaction logic for ExitFullscreenControl.xaml
    /// </summary>
    internal sealed partial class ExitFullscreenControl : Border
    {
        /// <summary>
        /// Its interval is _hideDelay. TimerTick stops it and collapses the border, so each start
        /// hides the border at most once.
        /// </summary>
        private readonly DispatcherTimer _dispatcherTimer;

        private readonly TimeSpan _hideDelay;

        private readonly IFullscreenModeService _fullscreenModeService;

        // private to ask if the cursor is over the control.
        private bool _isMouseOver;

        // private to ask if this control is in fullscreen mode.
        private bool _isFullscreenMode;

        private Func<bool> _isMouseOverVisualElement;

        /// <summary>
        /// TryShow reads this optional predicate before restarting the hide timer.
        /// </summary>
        public Func<bool> ShowCondition
        {
            get => _isMouseOverVisualElement;
            set => _isMouseOverVisualElement = value;
        }

        /// <summary>
        /// Write-only: the value is stored and then drives visibility and the timer through
        /// SetVisibilityOn or SetVisibilityOff.
        /// </summary>
        public bool IsActive
        {
            set
            {
                _isFullscreenMode = value;

                if (_isFullscreenMode)
                {
                    SetVisibilityOn();
                }
                else
                {
                    SetVisibilityOff();
                }
            }
        }

        public ExitFullscreenControl()
        {
            _hideDelay = new TimeSpan(0, 0, 2);

            // Resolved by name from the shared container before InitializeComponent, so the
            // service exists before the close button can be clicked.
            _fullscreenModeService = VelbebexIoC.Default.Resolve<IFullscreenModeService>(nameof(IFullscreenModeService));

            InitializeComponent();
            _dispatcherTimer = new DispatcherTimer { Interval = _hideDelay };

            // visibility is off as we're not in fullscreen mode.
            Visibility = Visibility.Collapsed;
        }

        private void SetVisibilityOn()
        {
            Visibility = Visibility.Visible;
            _dispatcherTimer.Tick += TimerTick;
            RestartTimer();
        }

        private void SetVisibilityOff()
        {
            Visibility = Visibility.Collapsed;
            _dispatcherTimer.Tick -= TimerTick;
            _dispatcherTimer.Stop();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // stop the timer.
            _dispatcherTimer.Stop();

            // turn off the visibility.
            Visibility = Visibility.Collapsed;
        }

        private void RestartTimer()
        {
            // The timer is started only when idle, so a running timer keeps its current countdown
            // and the hide deadline is not pushed back.
            if (!_dispatcherTimer.IsEnabled)
            {
                _dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Stops any pending hide and forces the border visible, which keeps it on screen while the
        /// pointer rests on it.
        /// </summary>
        public void Hide()
        {
            _dispatcherTimer.Stop();

            Visibility = Visibility.Visible;
        }

        private void TriggerMouseOver(object sender, MouseEventArgs e)
        {
            _isMouseOver = true;
            Hide();
        }

        private void TriggerMouseLeave(object sender, MouseEventArgs e)
        {
            // The flag makes a leave count only after TriggerMouseOver has handled a matching
            // enter.
            if (_isMouseOver)
            {
                _isMouseOver = false;
                TryShow();
            }
        }

        public void TryShow()
        {

            // we won't restart the hide timer if the cursor is in the fullscreen user control.
            if (!_isMouseOver)
            {
                // An unset ShowCondition gives null, and null != false is true, so the timer
                // restarts; only an explicit false blocks it.
                if (ShowCondition?.Invoke() != false)
                {
                    RestartTimer();
                }
            }
        }

        private void PresenterControlUnloaded(object sender, RoutedEventArgs e)
        {
            // Detaching the handler and stopping the timer on unload keeps ticks from reaching a
            // control that is no longer loaded.
            _dispatcherTimer.Tick -= TimerTick;
            _dispatcherTimer.Stop();
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            _fullscreenModeService.ExitFullscreen();
        }
    }
}
