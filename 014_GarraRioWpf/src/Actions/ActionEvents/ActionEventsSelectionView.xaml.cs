/*
 * Shows PopupContent in a popup anchored below ChangeEventButton when the start-recording button
 * is clicked, and closes it on Enter, Escape, deactivation or unload. The _popupWindow field holds
 * the open popup, and every close path detaches handlers and clears it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.Actions.ActionEvents
{
    // Interaction logic for ActionEventsSelectionView.xaml
    internal sealed partial class ActionEventsSelectionView
    {
        /// <summary>
        /// Resolved once per type from the IoC container and shared by all instances of this view.
        /// </summary>
        private static readonly IPopupService _popupService = VelbebexIoC.Default.Resolve<IPopupService>();

        private PopupWindow? _popupWindow;

        public ActionEventsSelectionView()
        {
            InitializeComponent();

            Unloaded += OnUnloaded;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            OnClosePopupRequest(sender, e);
            // The handler detaches itself, so only the first unload runs this cleanup.
            Unloaded -= OnUnloaded;
        }

        private bool ShowPopupWindow()
        {
            // While a popup is open, a second click opens nothing and returns false.
            if (_popupWindow != null)
            {
                return false;
            }

            _popupWindow = _popupService.ShowPopupWindow(PopupContent, new DependencyPropertyPopupSettings
            {
                HasTitleBar = false,
                CanPopOut = false,
                ShowInitiallyAsPoppedOut = true,
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParent(ChangeEventButton), 0)
                    {
                        // The popup's top-center is placed at the button's bottom-center.
                        ParentRelation = PopupRelation.BottomCenter,
                        ChildRelation = PopupRelation.TopCenter
                    }
                }
            }) as PopupWindow;

            // The as cast yields null for any other window type, which counts as failure.
            if (_popupWindow == null)
            {
                return false;
            }

            // Bindings in the popup content resolve against the same view model as this view.
            _popupWindow.DataContext = DataContext;
            _popupWindow.KeyDown += OnPopupKeyDown;
            _popupWindow.Deactivated += OnClosePopupRequest;

            return true;
        }

        private void OnPopupKeyDown(object sender, KeyEventArgs e)
        {
            var key = e.Key;

            switch (key)
            {
                case Key.Enter:
                case Key.Escape:
                    OnClosePopupRequest(sender, e);
                    break;
            }
        }

        private void OnClosePopupRequest(object? sender, EventArgs? e)
        {
            if (_popupWindow == null)
            {
                return;
            }

            // Detaching first means a Deactivated raised during PopDown cannot run this handler
            // again.
            _popupWindow.Deactivated -= OnClosePopupRequest;
            _popupWindow.KeyDown -= OnPopupKeyDown;
            // An already-closed window is not popped down, but the field is still cleared.
            if (_popupWindow.IsClosed == false)
            {
                _popupService.PopDown(_popupWindow);
            }

            _popupWindow = null;
        }

        private void OnClosePopupRequest()
        {
            OnClosePopupRequest(null, null);
        }

        private void OnStartRecordingPopupButtonClicked(object sender, MouseButtonEventArgs e)
        {
            // Marks the click handled only when a new popup was opened.
            e.Handled = ShowPopupWindow();
        }
    }
}
