using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ConverterSupport;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Velbebex.MVVM;
using Velbebex.MVVM.Extensions;
using Velbebex.MVVM.IoC;
using GarraRio.Wpf.Helpers.PopupService;
using Velbebex.Services.PopupService;

namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// Interaction logic for SerialDecodingTableFilterAddView.xaml
    /// </summary>
    internal sealed partial class SerialDecodingTableFilterAddView : TableControlBase
    {
        #region Fields

        /// <summary>
        /// Resolved once per type, so every instance of this view shares the same popup service.
        /// </summary>
        private static readonly IPopupService PopupService = VelbebexIoC.Default.Resolve<IPopupService>(PopupServiceTypeKeys.PopupService);
        /// <summary>
        /// Non-null only while a popup from this view is showing; ShowPopup refuses to open a
        /// second one until the Deactivated handler clears it.
        /// </summary>
        private PopupWindow _popupWindow;
        public static readonly DependencyProperty PopupOpenProperty =
            DependencyProperty.Register(((Expression<Func<SerialDecodingTableFilterAddView, object>>)(owner => owner.PopupOpen)).GetPropertyNameFromTypedExpression(),
                typeof(bool), typeof(SerialDecodingTableFilterAddView));

        #endregion

        /// <summary>
        /// Set true when the popup opens and false when it is deactivated, so the button can
        /// reflect the popup state.
        /// </summary>
        public bool PopupOpen
        {
            get { return (bool)GetValue(PopupOpenProperty); }
            set { SetValue(PopupOpenProperty, value); }
        }

        public SerialDecodingTableFilterAddView()
        {
            InitializeComponent();
        }

        private void OnAddButtonClick(object sender, RoutedEventArgs e)
        {
            _popupWindow.Close();
        }

        private void OnButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled only when a popup actually opened keeps the button from
            // also reacting to the press.
            e.Handled = ShowPopup();
        }

        /// <summary>
        /// Returns true only if a new popup window was opened; false when one is already open or
        /// the service returned something other than a PopupWindow.
        /// </summary>
        private bool ShowPopup()
        {
            //Check that no window has been created
            if (_popupWindow != null) return false;

            // Show the window, using the element that’s in the FilterPopup as the popup’s content,
            // and using the specified settings object.
            _popupWindow = PopupService.ShowPopupWindow(FilterPopup,
                new DependencyPropertyPopupSettings
                {
                    HasTitleBar = false,
                    CanPopOut = false,
                    Positions = new List<IPopupPosition>
                    {
                        new PopupPosition(new PopupParent(this), 0)
                        {
                            // The popup's top-right corner is pinned to this control's
                            // bottom-right corner, so it drops down aligned to the right edge.
                            ParentRelation = PopupRelation.BottomRightCorner,
                            ChildRelation = PopupRelation.TopRightCorner
                        }
                    }
                }) as PopupWindow;

            if (_popupWindow == null) return false;
            // The popup hosts FilterPopup outside this control's tree, so it needs this view's
            // DataContext for its bindings to reach the view model.
            _popupWindow.DataContext = DataContext;

            // This handler is the only place that resets _popupWindow and PopupOpen, so the popup
            // cannot be reopened without it.
            _popupWindow.Deactivated += OnPopupWindowDeactivated;

            // Now that we have a popup window, hook up to the window’s
            // Deactivated event so we can handle the popup button state
            // in response.

            PopupOpen = true;
            return true;
        }

        /// <summary>
        /// Pops down the window unless it has already been closed.
        /// </summary>
        private void OnPopupWindowDeactivated(object sender, EventArgs e)
        {
            // Prevent handling the event if the window has been closed
            if (_popupWindow == null) return;

            // Unregister Deactivated handler (so we don’t get a cascading
            // set of events happening).
            _popupWindow.Deactivated -= OnPopupWindowDeactivated;

            // Pop the window down unless it has already been closed.
            if (!_popupWindow.IsClosed)
            {
                // The window has not been closed, so it can simply be popped down.
                PopupService.PopDown(_popupWindow);
            }
            // Update the button state.
            PopupOpen = false;
            // Clear out the popup window.
            _popupWindow = null;
        }

        private void OnFilterPopupKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            if (!(DataContext is SerialDecodingTableFilterAddViewModel serialDecodingTableFilterAddViewModel)) return;
            // Enter does nothing unless the Add command allows it, so an incomplete filter is not
            // added.
            if (!serialDecodingTableFilterAddViewModel.Add.CanExecute(null))  return;
            serialDecodingTableFilterAddViewModel.Add.Execute(null);
            // Closing the window is expected to raise Deactivated, which resets the popup state.
            _popupWindow.Close();
        }
    }
}
