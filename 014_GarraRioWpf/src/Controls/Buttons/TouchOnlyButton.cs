/*
 * Runs a button's command on touch and turns off its hit testing while the mouse cursor rests over
 * it. A DispatcherTimer polls the Win32 cursor position and compares it with the button's bounds.
 * While the cursor is inside, IsHitTestVisible is false, so mouse input goes past the button; when
 * the cursor is outside, hit testing comes back. A touch sets isTouched, which keeps hit testing
 * on during later cursor-over polls, and a mouse leave clears it. Touch down either starts the
 * attached RepeatInputService, which touch up stops, or runs Command once.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using ConverterSupport;
using Velbebex.MVVM.Extensions;
using Velbebex.Services.RepeatInput;

namespace GarraRio.Wpf.Controls.Buttons
{
    internal sealed class TouchOnlyButton : Button, IDisposable
    {
        /// <summary>
        /// Same layout as the Win32 POINT that GetCursorPos fills: two 32-bit ints, X then Y.
        /// </summary>
        private struct CursorPoint
        {
            public int X;

            public int Y;
        }

        /// <summary>
        /// Registered in the static constructor. When set, touch down starts this service and touch
        /// up stops it, in place of running Command.
        /// </summary>
        public static readonly DependencyProperty RepeatServiceProperty;

        /// <summary>
        /// Win32 call that reports the cursor position in screen pixels and returns false if it
        /// fails.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetCursorPos", CharSet = CharSet.Auto)]
        private static extern bool GetCursorPos(out CursorPoint point);

        /// <summary>
        /// Ticks on the application's dispatcher at Background priority, and IsFastPolling switches
        /// its interval.
        /// </summary>
        private readonly DispatcherTimer pollTimer;

        private bool isFastPolling;

        private bool isDisposed;

        /// <summary>
        /// Set on touch down and cleared on mouse leave or when a poll finds the button not shown.
        /// While it is true, a cursor-over poll leaves hit testing on.
        /// </summary>
        private bool isTouched;

        /// <summary>
        /// When true, the poll handlers set opacity to 0.25 with the cursor over the button and 0.5
        /// with it away. When false, they leave the opacity alone.
        /// </summary>
        private bool isOpacityFixed;

        public RepeatInputService RepeatService
        {
            get { return (RepeatInputService)GetValue(RepeatServiceProperty); }
            set { SetValue(RepeatServiceProperty, value); }
        }

        public bool IsOpacityFixed
        {
            get { return isOpacityFixed; }
            set { isOpacityFixed = value; }
        }

        public TouchOnlyButton()
        {
            base.Opacity = 0.75;
            // Starts at the slow 0.6 second interval, which matches isFastPolling starting false.
            pollTimer = new DispatcherTimer(TimeSpan.FromSeconds(0.6), DispatcherPriority.Background, OnPollTimerTick, Application.Current.Dispatcher);
        }

        ~TouchOnlyButton()
        {
            // Only unsubscribes from the timer, because the timer is stopped only on the disposing
            // path.
            Dispose(disposing: false);
        }

        /// <summary>
        /// Walks up the visual tree and returns true only on reaching a Window with no visual
        /// parent without passing a Hidden or Collapsed element. A chain that ends at any other
        /// root gives false. For example, a button inside a collapsed panel in a window returns
        /// false at the panel.
        /// </summary>
        private bool IsVisibleInWindow()
        {
            DependencyObject dependencyObject = this;
            while ((dependencyObject != null) && ((DependencyObject)VisualTreeHelper.GetParent(dependencyObject) != null || !(dependencyObject is Window)))
            {
                if (dependencyObject is UIElement uIElement && (uIElement.Visibility == Visibility.Hidden || uIElement.Visibility == Visibility.Collapsed))
                {
                    return false;
                }
                dependencyObject = VisualTreeHelper.GetParent(dependencyObject);
            }
            if (dependencyObject != null)
            {
                return true;
            }
            return false;
        }

        private void OnPollTimerTick(object sender, EventArgs e)
        {
            // When the button is not shown, the poll switches to 0.25 seconds and forgets any
            // touch.
            if (!IsVisibleInWindow())
            {
                IsFastPolling = true;
                isTouched = false;
            }
            else
            {
                Rectangle bounds = ElementScreenBounds.GetElementScreenBounds(this);
                // If GetCursorPos fails, this tick changes nothing, including the interval.
                if (GetCursorPos(out var cursor))
                {
                    IsFastPolling = false;
                    // Rectangle.Contains counts the left and top edges but not the right and
                    // bottom ones.
                    if (bounds.Contains(cursor.X, cursor.Y))
                    {
                        HandleCursorOver();
                    }
                    else
                    {
                        HandleCursorAway();
                    }
                }
            }
        }

        private bool IsFastPolling
        {
            get
            {
                return isFastPolling;
            }
            set
            {
                // Only a change of state touches the interval: true gives 0.25 seconds and false
                // gives 0.6.
                if (isFastPolling != value)
                {
                    isFastPolling = value;
                    pollTimer.Interval = (value ? TimeSpan.FromSeconds(0.25) : TimeSpan.FromSeconds(0.6));
                }
            }
        }

        private void HandleCursorOver()
        {
            // While a touch is recorded, hit testing stays on so that further touches still reach
            // the button.
            if (!isTouched)
            {
                base.IsHitTestVisible = false;
                if (IsOpacityFixed)
                {
                    base.Opacity = 0.25;
                }
            }
        }

        private void HandleCursorAway()
        {
            base.IsHitTestVisible = true;
            if (IsOpacityFixed)
            {
                base.Opacity = 0.5;
            }
        }

        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            if (RepeatService != null)
            {
                // The service keeps running until OnTouchUp stops it.
                RepeatService.Start();
            }
            else
            {
                // Without a repeat service, the command runs once on touch down rather than
                // through Click.
                base.Command.Execute(base.CommandParameter);
            }
            // Marks the touch so the next cursor-over poll does not turn hit testing off.
            isTouched = true;
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            if (RepeatService != null)
            {
                RepeatService.Stop();
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            isTouched = false;
        }

        /// <summary>
        /// Raises the UI Automation invoke event and Click but does not run Command, since
        /// OnTouchDown runs it.
        /// </summary>
        protected override void OnClick()
        {
            if (AutomationPeer.ListenerExists(AutomationEvents.InvokePatternOnInvoked))
            {
                AutomationPeer automationPeer = UIElementAutomationPeer.CreatePeerForElement(this);
                if (automationPeer != null)
                {
                    automationPeer.RaiseAutomationEvent(AutomationEvents.InvokePatternOnInvoked);
                }
            }
            RoutedEventArgs e = new RoutedEventArgs(Button.ClickEvent, this);
            RaiseEvent(e);
        }

        /// <summary>
        /// The isDisposed guard makes repeated calls do nothing. The timer is stopped only when the
        /// call comes from Dispose, not from the finalizer.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                pollTimer.Tick -= OnPollTimerTick;
                if (disposing)
                {
                    pollTimer?.Stop();
                }
                isDisposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        static TouchOnlyButton()
        {
            // Registers the property under the name the helper derives from the x =>
            // x.RepeatService expression, with no default value or metadata.
            RepeatServiceProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression((TouchOnlyButton x) => x.RepeatService), typeof(RepeatInputService), typeof(TouchOnlyButton));
        }
    }
}
