/*
 * Hosts the feedback dialog around its view model, and the view model's disposal closes the
 * window. The disposal notification is observed on the main scheduler, then sets a true dialog
 * result and closes the window only once. Closing by any other means runs the view model's
 * dialog-closed command instead.
 */
namespace GarraRio.Wpf.Dialogs
{
    using System;
    using System.Reactive.Disposables;
    using GarraRio.Wpf.Controls;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.ViewModels.Feedback;
    using System.Reactive.Linq;

    internal sealed partial class FeedbackDialogView : DismissableDialogWindow
    {
        private FeedbackDialogViewModel viewModel;
        /// <summary>
        /// Set on the first close request, so a repeated disposal notification does not close the
        /// window twice.
        /// </summary>
        private bool supposedToBlockUi;

        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Resolved once per view from the shared container, under a named registration.
        /// </summary>
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("ScopeApplicationProfile");

        public FeedbackDialogView(FeedbackDialogViewModel viewModel)
        {
            this.InitializeComponent();

            this.viewModel = viewModel;
            this.disposables.Add(this.viewModel.WhenDisposing.ObserveOn(this.synchronizer.MainScheduler).Subscribe(
                _ => this.DisposeView()));

            this.DataContext = this.viewModel;
        }

        private void DisposeView()
        {
            if (this.supposedToBlockUi)
            {
                return;
            }

            this.supposedToBlockUi = true;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Called when the view gets closed by some means other than the binding.
        /// </summary>
        protected override void OnDismiss()
        {
            base.OnDismiss();

            this.viewModel.DialogClosedCommand.Execute(null);
        }
    }
}
