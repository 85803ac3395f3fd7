using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.MVVM.IoC;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Opens, pops out, pops in and closes one popup through the popup service, from the clicks its parent
    /// and buttons get. A popup popped in is placed against its parent and goes when it loses the focus; one
    /// popped out stays where it is until it is closed.
    /// </summary>
    public abstract class PopupWindowManagerBase
    {
        private readonly PopupSettingsBase _settings;
        private readonly Func<object> _windowFactory;

        /// <param name="windowFactory">Gives the body the popup shows each time it opens.</param>
        protected PopupWindowManagerBase(PopupSettingsBase settings, Func<object> windowFactory)
        {
            _settings = settings;
            _windowFactory = windowFactory;
        }

        public PopupStates State { get; private set; } = PopupStates.Closed;

        /// <summary>The popup while it is open; null while it is closed.</summary>
        public IPopupWindow Window { get; private set; }

        /// <summary>Told when the popup is closed or dismissed, before it goes.</summary>
        public Action ClosedOrDismissed { get; set; }

        /// <summary>
        /// Attaches to <paramref name="window"/> the handlers that dismiss it (<paramref name="hook"/> true: it
        /// lost the focus), or those that tell that it closed (false).
        /// </summary>
        protected abstract void HookUpEvents(IPopupWindow window, bool hook);

        /// <summary>Detaches what <see cref="HookUpEvents"/> attached with the same flag.</summary>
        protected abstract void DisposeEvents(IPopupWindow window, bool dispose);

        /// <summary>The button that pops the popup back in; null where there is none.</summary>
        protected abstract object PopInButtonFactory();

        /// <summary>The command the popup runs when it closes, from the next time it opens.</summary>
        public void SetCloseCommand(ICommand command)
        {
            _settings.CloseCommand = command;
        }

        /// <summary>Opens a closed popup (popped out if the settings say so), and closes an open one.</summary>
        protected void HandleParentClick()
        {
            if (State == PopupStates.Closed)
                Open(_settings.ShowInitiallyAsPoppedOut ? PopupStates.PoppedOut : PopupStates.PoppedIn);
            else
                Close();
        }

        /// <summary>A popup popped in stays once popped out, if it may pop out and has a way back in.</summary>
        protected void HandlePopOutClick()
        {
            if (State != PopupStates.PoppedIn || !_settings.CanPopOut || PopInButtonFactory() == null)
                return;
            DisposeEvents(Window, true);
            State = PopupStates.PoppedOut;
        }

        /// <summary>A popup popped out or docked goes back against its parent.</summary>
        protected void HandlePopInClick()
        {
            if (State == PopupStates.Closed || State == PopupStates.PoppedIn)
                return;
            Close();
            Open(PopupStates.PoppedIn);
        }

        /// <summary>Losing the focus closes a popup that is popped in, and no other.</summary>
        protected void HandleDismissClick()
        {
            if (State == PopupStates.PoppedIn)
                Close();
        }

        protected void HandleCloseClick()
        {
            Close();
        }

        /// <summary>Takes the new positions; a popup popped in is placed again by them.</summary>
        protected void HandleUpdatePosition(IList<IPopupPosition> positions)
        {
            _settings.Positions = positions;
            if (State != PopupStates.PoppedIn)
                return;
            Close();
            Open(PopupStates.PoppedIn);
        }

        private static IPopupService PopupService => VelbebexIoC.Default.Resolve<IPopupService>();

        private void Open(PopupStates state)
        {
            var window = PopupService.ShowPopupWindow(_windowFactory(), _settings);
            // No position could be resolved: the popup stays closed, and the next click tries again.
            if (window == null)
                return;

            Window = window;
            State = state;
            HookUpEvents(window, false);
            if (state == PopupStates.PoppedIn)
                HookUpEvents(window, true);
        }

        private void Close()
        {
            if (State == PopupStates.Closed)
                return;

            var window = Window;
            if (State == PopupStates.PoppedIn)
                DisposeEvents(window, true);
            DisposeEvents(window, false);
            State = PopupStates.Closed;
            Window = null;
            // A popup that closed itself has popped itself down already.
            if (!window.IsClosed)
                PopupService.PopDown(window);
        }
    }
}
