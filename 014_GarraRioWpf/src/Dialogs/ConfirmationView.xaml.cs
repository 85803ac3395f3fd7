using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using Velbebex.MVVM.Base;

using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs;
using UiElements = Velbebex.Resources.Localization.UIElements;

namespace GarraRio.Wpf.Dialogs
{
    // ReSharper disable once RedundantNameQualifier
    sealed partial class ConfirmationView
    {
        #region Fields

        /// <summary>
        /// Held for the view's lifetime so the dismiss handler can run Cancel on the same view
        /// model that was bound as DataContext.
        /// </summary>
        readonly ConfirmationViewModel _viewModel;
        /// <summary>
        /// Guards CloseDialog so a second dispose notification never sets DialogResult or calls
        /// Close on a window already closed.
        /// </summary>
        bool _isClosed;
        readonly CompositeDisposable   _subscription = new CompositeDisposable();

        readonly ISynchronizer _synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(UiElements.SynchronizerKey);
        #endregion Fields

        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmationView"/> class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public ConfirmationView(ConfirmationViewModel viewModel)
        {
            this.InitializeComponent();

            this._viewModel = viewModel;

            // The dispose notification may arrive on any thread; ObserveOn moves it to the main
            // scheduler because closing the window and setting DialogResult must happen on the UI
            // thread.
            this._subscription.Add(this._viewModel.WhenDisposing.ObserveOn(this._synchronizer.MainScheduler).Subscribe(this.OnViewModelDispose));

            // Hooked before DataContext is set so the subscription is always released when the
            // window unloads.
            this.Unloaded += this.OnDialogUnloaded;
            this.DataContext = this._viewModel;
            this.YesButton.Focus();
        }

        #endregion ctors

        #region Handlers

        #region Button Handlers

        #region Dialog Handlers

        /// <summary>
        /// Called when the Dialog is unloaded. 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        void OnDialogUnloaded(object sender, RoutedEventArgs e)
        {
            // Clear disposes the view model subscription, so a later dispose of the view model no
            // longer tries to close this window.
            this._subscription.Clear();
        }

        #endregion Dialog Handlers

        #region ViewModel Handlers

        /// <summary>
        /// Called when the viewmodel is disposing.
        /// </summary>
        /// <param name="obj">The object.</param>
        void OnViewModelDispose(IDisposable obj)
        {
            this.CloseDialog();
        }

        #region Synchronous
        /// <summary>
        /// Closes the dialog with a positive result, only the first time it is called.
        /// </summary>
        void CloseDialog()
        {
            // Only the first call closes the window; later calls return without touching
            // DialogResult.
            if (this._isClosed)
                return;

            this._isClosed = true;
            // Setting DialogResult to true reports a positive outcome to the caller of ShowDialog.
            this.DialogResult = true;
            this.Close();
        }
        #endregion Synchronous

        #endregion ViewModel Handlers
        #endregion Button Handlers

        #endregion Handlers

        #region IDialog Implementations

        /// <summary>
        /// Dismisses the dialog and invokes cancel in the viewmodel.
        /// </summary>
        protected override void OnDismiss() {
            base.OnDismiss();

            // Runs after the base dismiss so the view model is told the dialog was cancelled.
            this._viewModel.Cancel.Execute(null);
        }

        #endregion IDialog Implementations
    }
}
