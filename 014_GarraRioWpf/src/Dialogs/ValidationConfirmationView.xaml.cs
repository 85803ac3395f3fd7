using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using GarraRio.Wpf.Controls;
using Velbebex.ViewModels.Dialogs;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;

namespace GarraRio.Wpf.Dialogs
{
    /// <summary>
    /// Partial class to display the validation confirmation view
    /// </summary>
    internal sealed partial class ValidationConfirmationView : DismissableDialogWindow
    {
        /// <summary>
        /// The view model
        /// </summary>
        private readonly ValidationConfirmationViewModel viewModel;

        /// <summary>
        /// The disposable container for this instance
        /// </summary>
        private readonly CompositeDisposable container = new System.Reactive.Disposables.CompositeDisposable();

        /// <summary>
        /// The synchronizer interface for scheduling events
        /// </summary>
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(Interfaces.Synchronization);

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationConfirmationView"/> class.
        /// </summary>
        /// <param name="vm">The vm.</param>
        public ValidationConfirmationView(ValidationConfirmationViewModel vm)
        {
            InitializeComponent();

            viewModel = vm;

            // Gives the Yes button keyboard focus so Enter confirms without the user first
            // clicking into the dialog.
            YesButton.Focus();

            Unloaded += OnUnloaded;

            // The subscription is added after the Unloaded handler, and the disposal signal is
            // moved to the main scheduler so the window is closed on its own thread.
            container.Add(viewModel.WhenDisposing.ObserveOn(synchronizer.MainScheduler).Subscribe(OnViewModelDisposing));

            DataContext = viewModel;
        }

        /// <summary>
        /// Delegate for handling the unloaded event
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The event arguments</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Disposes rather than clears, so this window cannot be reused once unloaded.
            container.Dispose();
        }

        /// <summary>
        /// Called when [yes].
        /// </summary>
        private void OnYes()
        {
            // Prevents a second close when the view model is disposed while the window is already
            // closing.
            if (isClosed)
                return;

            isClosed = true;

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
            // Dismissal is reported to the view model through its Cancel command, while disposal
            // of the view model closes the dialog as confirmed.
            viewModel.Cancel.Execute(null);
        }

        /// <summary>
        /// Closes the dialog when the view model is disposed.
        /// </summary>
        private void OnViewModelDisposing( IDisposable disposable )
        {
            OnYes();
        }
    }
}
