using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ConverterSupport
{
    /// <summary>
    /// Runs a command when a press that began on the owner is released over it, by touch or by left
    /// mouse button. After a touch up, the mouse events WPF promotes from that touch are ignored
    /// until the pointer leaves, so one tap never executes twice.
    /// </summary>
    internal sealed class TouchCommandBehavior : IDisposable
    {
        private bool ignoreMouse;
        private readonly ContentControl owner;
        private readonly Func<ICommand> commandGetter;
        private readonly Func<object> itemGetter;

        /// <summary>
        ///     Removes the event and other stuff from the items control
        /// </summary>
        private void RemoveHandlers()
        {
            owner.RemoveHandler(
                UIElement.TouchDownEvent,
                new EventHandler<TouchEventArgs>(OnTouchDown)
            );
            owner.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            owner.TouchUp -= OnTouchUp;
            owner.MouseLeave -= OnMouseLeave;
            owner.MouseLeftButtonDown -= OnMouseLeftButtonDown;
        }

        public TouchCommandBehavior(ContentControl owner, Func<ICommand> commandGetter, Func<object> itemGetter)
        {
            this.owner = owner;
            this.commandGetter = commandGetter;
            this.itemGetter = itemGetter;
        }


        /// <summary>
        ///     Fired when the mouse leaves the items control which owns the
        ///     binding
        /// </summary>
        private void OnMouseLeave(
            object sender, RoutedEventArgs me)
        {
            // Leaving the control re-arms mouse handling after a touch, so a later real click is
            // not swallowed.
            ignoreMouse = false;
            me.Handled = true;
        }

        /// <summary>
        ///     fired on the mouse button being released
        /// </summary>
        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs me)
        {
            ICommand command = default(ICommand);
            object item = default(object);
            bool focus = true;
            Control control = (Control) sender;
            // The hit test against the release point means a press dragged off the control and
            // released elsewhere does not run the command.
            if (control.InputHitTest(me.GetPosition(control)) == null)
            {
                focus = false;
            }

            //touch sensitive monitors don't work well
            //so pick up the release here
            control.ReleaseMouseCapture();
            // Set by a touch up; the promoted mouse up for that tap must not execute the command
            // again.
            if (ignoreMouse)
            {
                return;
            }
            if (focus)
            {
                command = commandGetter();
                item = itemGetter();
                if (command.CanExecute(item))
                {
                    command.Execute(item);
                }
            }

            me.Handled = true;
        }

        /// <summary>
        ///     fired when the mouse is down on a particular item
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs me)
        {
            if (ignoreMouse)
            {
                return;
            }
            Control control = (Control) sender;
            // Capture makes the button up arrive here even when released outside, so the hit test
            // above can reject it.
            control.CaptureMouse();
            me.Handled = true;
        }

        /// <summary>
        ///     Picks up touch events from above the control
        /// </summary>
        /// <param name="sender"> The control that was touched </param>
        /// <param name="le"> The touch event </param>
        private void OnTouchUp(object sender, TouchEventArgs le)
        {
            Control source = (Control) sender;
            TouchPoint point = le.GetTouchPoint(source);
            // A null touch point is treated as over the control, so the command still runs.
            if (point == null || source.InputHitTest(point.Position) != null)
            {
                object item = itemGetter();
                ICommand command = commandGetter();
                if (command.CanExecute(item))
                {
                    command.Execute(item);
                }
            }

            source.ReleaseTouchCapture(le.TouchDevice);
            le.Handled = true;
            // Marks the promoted mouse events that follow this touch to be skipped until the mouse
            // leaves.
            ignoreMouse = true;
        }

        /// <summary>
        ///     fired when a user's finger touches the screen
        /// </summary>
        private void OnTouchDown(object owner, TouchEventArgs tpe)
        {
            ((Control) owner).CaptureTouch(tpe.TouchDevice);
            tpe.Handled = true;
        }

        /// <summary>
        ///     Registers all the events with the control
        /// </summary>
        public void SubscribeHandlers()
        {
            // Removing first keeps repeated calls from adding each handler twice; each removal
            // must match its add exactly.
            owner.RemoveHandler(
                UIElement.TouchDownEvent,
                new EventHandler<TouchEventArgs>(OnTouchDown)
            );
            owner.MouseLeftButtonUp -= OnMouseLeftButtonUp;
            owner.TouchUp -= OnTouchUp;
            owner.MouseLeave -= OnMouseLeave;
            owner.MouseLeftButtonDown -= OnMouseLeftButtonDown;
            owner.AddHandler(
                UIElement.TouchDownEvent,
                new EventHandler<TouchEventArgs>(OnTouchDown)
            );
            // Registered with handledEventsToo so button up still arrives when an inner element
            // has already handled it.
            owner.AddHandler(
                UIElement.MouseLeftButtonUpEvent,
                new MouseButtonEventHandler(OnMouseLeftButtonUp),
                true
            );
            owner.AddHandler(
                UIElement.TouchUpEvent,
                new EventHandler<TouchEventArgs>(OnTouchUp)
            );
            owner.AddHandler(
                UIElement.MouseLeaveEvent,
                new RoutedEventHandler(OnMouseLeave),
                true
            );
            owner.AddHandler(
                UIElement.MouseLeftButtonDownEvent,
                new MouseButtonEventHandler(OnMouseLeftButtonDown),
                true
            );
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Dispose detaches handlers; without it the owner keeps this instance alive through
            // its event routes.
            RemoveHandlers();
        }
    }
}
