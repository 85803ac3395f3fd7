/*
 * Hosts a user control whose click handler marks the routed event handled and then raises
 * ClosePopupRequest if anything subscribes to it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks
{
    internal sealed partial class ActionAddCallbackItemView : UserControl
    {
        public event Action? ClosePopupRequest;

        public ActionAddCallbackItemView()
        {
            InitializeComponent();
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // A local copy keeps the delegate from becoming null between the check and the call.
            var closePopupRequest = ClosePopupRequest;
            if (closePopupRequest == null)
            {
                return;
            }

            closePopupRequest();
        }
    }
}
