/*
 * Adapts the base popup manager to PopupWindow instances and to two factories that supply the
 * pop-in and pop-out buttons. The public methods forward user actions to the base Handle methods.
 * Except for UpdatePosition and OnCloseClicked, they then refresh button visibility from the new
 * State. HookUpEvents and DisposeEvents attach and detach Deactivated or Closed, depending on
 * their flag. Losing activation or closing raises ClosedOrDismissed before the base class
 * dismisses or closes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.HelperClasses;
using Velbebex.Services.PopupService;

namespace ConverterSupport
{
	//------------------------------//
	// PopupWindowController
	//------------------------------//
	internal sealed class PopupWindowController : PopupWindowManagerBase
	{
		//------------------------------//
		// _popInButtonFactory
		//------------------------------//
		private readonly Func<Object> _popInButtonFactory;

		//------------------------------//
		// popOutButtonFactory
		//------------------------------//
		private readonly Func<Object> popOutButtonFactory;

		//------------------------------//
		// PopupWindowController
		//------------------------------//
		public PopupWindowController(DependencyPropertyPopupSettings settings,
			Func<Object> windowFactory,
			Func<Object> popInFactory,
			Func<Object> popOutFactory)
			: base(settings, windowFactory)
		{
			_popInButtonFactory = popInFactory;
			popOutButtonFactory = popOutFactory;
		}

		//------------------------------//
		// HookUpEvents
		//------------------------------//
		protected override void HookUpEvents(IPopupWindow window, Boolean hook)
		{
			// Any IPopupWindow that is not a PopupWindow is rejected with ArgumentException.
			PopupWindow popup = window as PopupWindow;
			if (popup == null)
				throw new ArgumentException(Strings.PV_PopupWindowManager_IsNotOfType + "GarraRio.Windows.PSV.PopupWindow");

			// The flag chooses which event is wired, not whether to add or remove: true subscribes
			// Deactivated and false subscribes Closed.
			if (hook == true)
			{
				popup.Deactivated += Popup_Deactivated;
			}
			else
			{
				popup.Closed += OnPopupWindowClosed;
			}
		}

		//------------------------------//
		// DisposeEvents
		//------------------------------//
		protected override void DisposeEvents(IPopupWindow window, Boolean dispose)
		{
			PopupWindow popup = window as PopupWindow;
			if (popup == null)
				throw new ArgumentException(Strings.PV_PopupWindowManager_IsNotOfType + "GarraRio.Windows.PSV.PopupWindow");

			// Mirrors HookUpEvents. The same flag value used when hooking must be passed here, or
			// that handler stays attached.
			if (dispose == true)
			{
				popup.Deactivated -= Popup_Deactivated;
			}
			else
			{
				popup.Closed -= OnPopupWindowClosed;
			}
		}

		//------------------------------//
		// PopInButtonFactory
		//------------------------------//
		protected override Object PopInButtonFactory()
		{
			return _popInButtonFactory();
		}

		//------------------------------//
		// SetWindowVisibility
		//------------------------------//
		private void SetWindowVisibility()
		{
			// The factories are called on every refresh, so they must return the buttons already
			// shown in the UI. If either result is not a Button, visibility is left unchanged.
			Button popOutButton = popOutButtonFactory() as Button;
			if (popOutButton == null)
				return;

			Button popInButton = _popInButtonFactory() as Button;
			if (popInButton == null)
				return;

			// Closed hides both buttons, PoppedIn shows only pop-out, and either docked state
			// shows only pop-in. Any other state changes nothing.
			switch (State)
			{
				case PopupStates.Closed:
					{
						popInButton.Visibility = Visibility.Hidden;
						popOutButton.Visibility = Visibility.Hidden;
						break;
					}

				case PopupStates.PoppedIn:
					{
						popInButton.Visibility = Visibility.Hidden;
						popOutButton.Visibility = Visibility.Visible;
						break;
					}

				case PopupStates.DockedLeft:
				case PopupStates.DockedRight:
					{
						popInButton.Visibility = Visibility.Visible;
						popOutButton.Visibility = Visibility.Hidden;
						break;
					}
			}
		}

		//------------------------------//
		// UpdatePosition
		//------------------------------//
		public void UpdatePosition(List<IPopupPosition> previousPositions)
		{
			HandleUpdatePosition(previousPositions);
		}

		//------------------------------//
		// ParentClick
		//------------------------------//
		public void ParentClick()
		{
			HandleParentClick();
			SetWindowVisibility();
		}

		//------------------------------//
		// OnPopOutClicked
		//------------------------------//
		public void OnPopOutClicked()
		{
			HandlePopOutClick();
			SetWindowVisibility();
		}

		//------------------------------//
		// OnPopInClicked
		//------------------------------//
		public void OnPopInClicked()
		{
			HandlePopInClick();
			SetWindowVisibility();
		}

		//------------------------------//
		// OnCloseClicked
		//------------------------------//
		public void OnCloseClicked()
		{
			HandleCloseClick();
		}

		//------------------------------//
		// Popup_Deactivated
		//------------------------------//
		private void Popup_Deactivated(Object sender, EventArgs e)
		{
			PopupWindow popup;

			// While popped in or closed, losing activation to a window owned by the popup is
			// ignored, so a dialog the popup opens does not dismiss it. Docked states always
			// dismiss.
			if ((State == PopupStates.PoppedIn) || (State == PopupStates.Closed))
			{
				if (((popup = Window as PopupWindow) != null)
					&& (popup.OwnedWindows.Count > 0))
				{
					return;
				}
			}

			// Subscribers are notified before the base class handles the dismissal.
			ClosedOrDismissed?.Invoke();

			HandleDismissClick();
		}

		//------------------------------//
		// OnPopupWindowClosed
		//------------------------------//
		private void OnPopupWindowClosed()
		{
			ClosedOrDismissed?.Invoke();

			HandleCloseClick();
		}
	}
}
