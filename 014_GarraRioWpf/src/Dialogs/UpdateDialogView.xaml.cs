using GarraRio.Wpf.Controls;
using Velbebex.ViewModels.Dialogs;
using System;
using System.Reactive.Disposables;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using System.Reactive.Linq;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Shows view for update dialog
    /// </summary>
    internal sealed partial class UpdateDialogView : DismissableDialogWindow
    {
        /// <summary>
        /// Gets the view model
        /// </summary>
        private readonly UpdateDialogViewModel viewModel;

        /// <summary>
        /// The disposable container for this instance
        /// </summary>
        private readonly CompositeDisposable container = new System.Reactive.Disposables.CompositeDisposable();

        /// <summary>
        /// The synchronizer interface for scheduling events
        /// </summary>
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(Interfaces.Synchronization);

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDialogView"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public UpdateDialogView(UpdateDialogViewModel vm)
        {
            InitializeComponent();

            viewModel = vm;

            // The disposal signal may arrive on any thread, so it is marshalled to the main
            // scheduler before the dialog is touched; closing a window from a background thread
            // would throw.
            container.Add(viewModel.WhenDisposing.ObserveOn(synchronizer.MainScheduler).Subscribe(OnViewModelDisposing));

            Unloaded += OnUnloaded;

            DataContext = viewModel;
        }

        /// <summary>
        /// Delegate for handling the unloaded event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments</param>
        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing disposes the subscription, so a view model disposed after the window has
            // unloaded no longer tries to close it.
            container.Clear();
        }

        /// <summary>
        /// Called when [ok].
        /// </summary>
        private void OnOk()
        {
            // Guards against closing twice, since the disposal signal can arrive after the window
            // has already been closed or is closing.
            if (isClosed)
                return;

            isClosed = true;

            // Setting DialogResult closes the dialog and is only valid while it is shown modally;
            // the flag above keeps this to a single call.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Identify if the dialog has been closed.
        /// </summary>
        private bool isClosed;

        /// <summary>
        /// Called when the dialog is dismissed.
        /// </summary>
        protected override void OnDismiss()
        {
            base.OnDismiss();
            // Dismissing the window, by Escape or the close box, is forwarded to the view model as
            // a cancel so both sides agree the update was declined.
            this.viewModel.CancelCommand.Execute(null);
        }

        /// <summary>
        /// Closes the dialog when the view model is disposed.
        /// </summary>
        private void OnViewModelDisposing(IDisposable disposable)
        {
            OnOk();
        }
    }
}
