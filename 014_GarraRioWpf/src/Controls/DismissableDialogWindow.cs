using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// Describes a dialog window
    /// </summary>
    internal class DismissableDialogWindow : Window
    {
        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A template without a part named DismissButton leaves the dialog with no clickable
            // way to close it.
            if (!(GetTemplateChild("DismissButton") is Button dismissButton))
            {
                return;
            }

            // A handler is added each time the template is applied.
            dismissButton.Click += DismissButtonOnClick;
        }

        /// <summary>
        /// Handles the <see cref="System.Windows.Controls.Button.Click" /> event
        /// </summary>
        /// <param name="sender">The object invoking the event</param>
        /// <param name="e">The event information</param>
        private void DismissButtonOnClick(object sender, RoutedEventArgs e)
        {
            OnDismiss();
        }

        /// <summary>
        /// Called when the dismiss button is clicked, so derived dialogs can play their closing
        /// animation etc.
        /// </summary>
        /// <remarks>
        /// Do note you can call <see cref="Window.Close" /> from this method to actually close the
        /// window and dispose of it.
        /// </remarks>
        protected virtual void OnDismiss() { }

        /// <summary>
        /// Constructor
        /// </summary>
        public DismissableDialogWindow()
        {
            // The dialog is centred over Owner when one is set.
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SourceInitialized += DismissableDialog_SourceInitialized;
        }

        /// <inheritdoc />
        protected override void OnClosed(EventArgs e)
        {
            // This detaches the SourceInitialized handler once the window is closed.
            SourceInitialized -= DismissableDialog_SourceInitialized;
            base.OnClosed(e);
        }

        /// <summary>
        /// Handles the <see cref="Window.SourceInitialized" /> event
        /// </summary>
        /// <param name="sender">The object invoking the event</param>
        /// <param name="e">The event information</param>
        private void DismissableDialog_SourceInitialized(object? sender, EventArgs e)
        {
            //
            // Execute this once the window is actually displaying so we can hook on the window
            // chrome It's too early if we hook the chrome to early so we wait.
            var wih = new WindowInteropHelper(this);
            // EnsureHandle creates the native window if it does not exist yet, so Handle is filled
            // in before the hook is added.
            wih.EnsureHandle();
            var hwnd = wih.Handle;

            // When there is no handle, no hook is added and the system close command is not
            // filtered.
            if (hwnd.ToInt32() == 0)
            {
                return;
            }

            // FromHwnd can return null, in which case no hook is installed.
            HwndSource.FromHwnd(wih.Handle)?.AddHook(OnWindowMessagePumpMessage);
        }

        /// <summary>
        /// Called by the window message pump prior to message handlers being invoked. This gives us
        /// the opportunity to filter messages and the ability to control how messages are
        /// propagated to the window.
        /// </summary>
        /// <param name="hwnd">Specifies the window handle.</param>
        /// <param name="msg">Specifies the message ID.</param>
        /// <param name="wParam">
        /// Additional message-specific information specific to the "Window Message" being handled.
        /// See MSDN for details.
        /// </param>
        /// <param name="lParam">
        /// Additional message-specific information specific to the "Window Message" being handled.
        /// See MSDN for details.
        /// </param>
        /// <param name="handled">
        /// Indicates if the message was handled or not. If it is marked as
        /// handled, the message will stop being propagated.
        /// </param>
        /// <returns>Always <see cref="IntPtr.Zero" /></returns>
        private IntPtr OnWindowMessagePumpMessage(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam,
            ref bool handled)
        {
            // Consume the system close command so the dialog is only closed by dismissing it
            if (msg == 0x0112 && (wParam.ToInt32() & 0xFFF0) == 0xF060)
            {
                // 0x0112 is WM_SYSCOMMAND and 0xF060 is SC_CLOSE. The mask drops the low four
                // bits, which Windows uses internally, so Alt+F4, the caption close button and the
                // system menu Close are all swallowed. Window.Close called from code does not
                // travel this path and still works.
                handled = true;
            }

            // The return value is ignored once handled is true, and other messages pass through
            // unchanged.
            return IntPtr.Zero;
        }
    }
}
