/*
 * Shows a popup of wave-type options anchored to the change-type button when it is clicked, and
 * closes it when the popup loses focus, when Escape or Return is pressed in it, when a close
 * request arrives, or when the view unloads. The one field mPopupWindow holds the open popup:
 * OpenPopup refuses to open a second one while it is set, and OnPopupDeactivated is the single
 * teardown path that detaches the handlers, pops the window down and clears the field so the next
 * click can open again.
 */
using ConverterSupport;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.IoC;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>
    /// Represents the UI for the signal generator wave select, which opens a list of options as a popup
    /// </summary>
    internal sealed partial class SignalGeneratorWaveTypeView
    {
        /// <summary>
        /// Resolved once under the "popuppanel" key and shared by every instance of this view.
        /// </summary>
        private static readonly IPopupService PopupService = VelbebexIoC.Default.Resolve<IPopupService>("popuppanel");

        /// <summary>
        /// Null whenever no popup is open.
        /// </summary>
        private PopupWindow mPopupWindow;

        /// <summary>
        /// Initializes the <see cref="SignalGeneratorWaveTypeView"/> instance
        /// </summary>
        public SignalGeneratorWaveTypeView()
        {
            InitializeComponent();

            // Closing on unload keeps the popup from staying open after this view leaves the tree.
            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            OnPopupDeactivated(sender, e);
        }

        private bool OpenPopup()
        {
            // Returning false leaves the click unhandled when a popup is already showing.
            if (mPopupWindow != null)
            {
                return false;
            }

            // The "as" cast turns a result of any other type into null, which the check below
            // treats as a failed open.
            mPopupWindow = PopupService.ShowPopupWindow(
                        PopupContent,
                        new DependencyPropertyPopupSettings
                        {
                            HasTitleBar = false,
                            CanPopOut = false,
                            ShowInitiallyAsPoppedOut = false,
                            Positions = new List<IPopupPosition>
                            {
                                new PopupPosition(
                                    new PopupParent(ChangeTypeButton),
                                    false)
                                {
                                    ParentRelation = PopupRelation.Outside,
                                    ChildRelation = PopupRelation.Outside
                                }
                            }
                        })
                        as PopupWindow;

            if (mPopupWindow == null)
            {
                return false;
            }

            // The popup gets the view's DataContext so its bindings resolve against the same
            // object.
            mPopupWindow.DataContext = DataContext;
            mPopupWindow.KeyDown += OnPopupKeyDown;
            mPopupWindow.Deactivated += OnPopupDeactivated;

            return true;
        }

        private void OnPopupKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;

            switch (key)
            {
                case Key.Escape:
                case Key.Return:
                    OnPopupDeactivated(sender, e);
                    break;
            }
        }

        private void OnPopupDeactivated(object sender, EventArgs e)
        {
            if (mPopupWindow == null)
            {
                return;
            }

            // Handlers are detached before the window is popped down, so a later event from it
            // cannot reach this view.
            mPopupWindow.Deactivated -= OnPopupDeactivated;
            mPopupWindow.KeyDown -= OnPopupKeyDown;

            // A window that is already closed is not passed to PopDown again.
            if (!mPopupWindow.IsClosed)
            {
                PopupService.PopDown(mPopupWindow);
            }

            mPopupWindow = null;
        }

        private void OnButtonClick(object sender, MouseButtonEventArgs e)
        {
            // The click is marked handled only when a new popup actually opened.
            e.Handled = OpenPopup();
        }

        private void OnClosePopupRequest()
        {
            // Null arguments are fine because OnPopupDeactivated never reads them.
            OnPopupDeactivated(null, null);
        }
    }
}
