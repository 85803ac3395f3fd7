namespace ConverterSupport
{
    using System;
    using System.Collections.Concurrent;
    using System.Linq;
    using System.Windows;

    using Velbebex.Common.Types.Events;
    using NorleFen.UI;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.ViewLocation;
    using Velbebex.Services.Dialogs;
    using Velbebex.Services.EventPublishers;
    using Velbebex.ViewModels.Dialogs;
    using Velbebex.ViewModels.MainWindow;

    /// <summary>
    /// The Dialog service which will show modal/blocking ViewModels by
    /// asking the main window to show them.
    /// </summary>
    internal sealed class DialogService : DialogServiceBase
    {
        /// <summary>
        /// A dictionary containing a viewmodel and its shown view.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> _viewPerViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogService"/> class.
        /// </summary>
        /// <param name="eventPublisher">An instance of the <see cref="IEventPublisher"/> to publish events.</param>
        public DialogService(IEventPublisher eventPublisher)
            : base(eventPublisher)
        {
            // Keyed by view model type, so at most one non-blocking window per view model type is
            // tracked at a time.
            _viewPerViewModel = new ConcurrentDictionary<Type, object>();
            // The subscription is added to Disposables so that it ends when the service is
            // disposed.
            Disposables.Add(EventPublisher.GetEvent<LightboxOpeningEvent>().Subscribe(LightboxOpeningEventHandler));
        }

        /// <summary>
        /// Shows the specified modal <see cref="ViewModelBase"/> object
        /// modally.
        /// </summary>
        /// <param name="modalViewModel">The view model.</param>
        protected override Result PlatformSpecificShowModal(ViewModelBase modalViewModel)
        {
            // The view is created on the main thread and this call blocks until it exists, so the
            // checks below run on a finished view.
            object modaldialog = this.CreateDialog(modalViewModel);

            // A view model disposed or finished while its view was being created gets Cancel and
            // no window.
            if (modaldialog is Window window)
            {
                // We do not want to show dialogs of view models which are disposed.
                if (modalViewModel.IsDisposed || (modalViewModel is MessageViewModelBase messageViewModel && messageViewModel.HasFinished))
                {
                    return Result.Cancel;
                }
                return this.ShowModalWindow(window);
            }

            // Views that are neither a window nor a folder or file picker are not shown and yield
            // Cancel.
            if (modaldialog is IFolderDialog folderDialog)
            {
                return this.ShowXpFolderDialog(folderDialog);
            }

            if (modaldialog is IFileDialog fileDialog)
            {
                return this.ShowXpFileDialog(fileDialog);
            }

            return Result.Cancel;
        }

        private void LightboxOpeningEventHandler(LightboxOpeningEvent args)
        {
            var window = this.ViewLocator.MainView as Window;
            // Activating the main window must happen on the main thread; the call is not awaited,
            // so the event source does not wait for it.
            this.Synchronizer.InvokeOnMainThreadAsync<bool>(() =>
                {
                    if (window != null)
                    {
                        window.Activate();
                    }

                    return true;
                });
        }

        private object CreateDialog(ViewModelBase modalViewModel)
        {
            return this.Synchronizer.InvokeOnMainThreadAsync(() => this.ViewLocator.CreateView(modalViewModel.GetType(), modalViewModel)).Result;
        }

        private Result ShowModalWindow(Window window)
        {
            // Owner and ShowDialog run on the main thread, and Result blocks the calling thread
            // until the modal window closes.
            var res = this.Synchronizer.InvokeOnMainThreadAsync(() =>
            {
                window.Owner = this.ViewLocator.MainView as Window;
                return window.ShowDialog();
            }).Result;

            // ShowDialog returns null or false when the window is closed without a true
            // DialogResult; both map to Cancel.
            return !res.HasValue ? Result.Cancel : res.Value ? Result.Done : Result.Cancel;
        }



        /// <summary>
        /// Show the XP style Folder Dialog.
        /// </summary>
        /// <param name="folderDialog">The folder dialog.</param>
        /// <returns>
        /// Done if a folder was selected, otherwise Cancel.
        /// </returns>
        private Result ShowXpFolderDialog(IFolderDialog folderDialog)
        {
            return this.Synchronizer.InvokeOnMainThreadAsync(() =>
                {
                    // The picker is owned by the main window, and only OK counts as a selection.
                    if (folderDialog.ShowDialog(this.ViewLocator.MainView as Window) == DialogResults.OK)
                    {
                        return Result.Done;
                    }

                    return Result.Cancel;
                }).Result;
        }

        /// <summary>
        /// Show the XP style File Dialog.
        /// </summary>
        /// <param name="fileDialog">The file dialog.</param>
        /// <returns>
        /// Done if a file was selected, otherwise Cancel.
        /// </returns>
        private Result ShowXpFileDialog(IFileDialog fileDialog)
        {
            return this.Synchronizer.InvokeOnMainThreadAsync(() =>
            {
                return fileDialog.ShowDialog(this.ViewLocator.MainView as Window) == DialogResults.OK ? Result.Done : Result.Cancel;
            }).Result;
        }

        /// <inheritdoc />
        protected override void PlatformSpecificShow(ViewModelBase viewModel)
        {
            object dialog;

            // Check if the view model is already shown in a window, if so, no need to create
            // the window.
            if (this._viewPerViewModel.Any(a => a.Key == viewModel.GetType()))
            {
                this._viewPerViewModel.TryGetValue(viewModel.GetType(), out dialog);
            }
            else
            {
                dialog = this.CreateDialog(viewModel);
                // A view that is not a window (a user control such as the usage-statistics consent)
                // is shown in the main window's lightbox, which closes when the view model ends.
                if (!(dialog is Window openDialog))
                {
                    this.Synchronizer.InvokeOnMainThread(() => VelbebexIoC.Default.Resolve<MainWindowViewModel>().ShowLightbox(viewModel));
                    return;
                }

                // On close the entry is removed, the view model is disposed, and the handler
                // detaches itself, so a later Show for this type creates a new window.
                void OpenDialogOnClosed(object sender, EventArgs e)
                {
                    this._viewPerViewModel.TryRemove(viewModel.GetType(), out var _);
                    viewModel.Dispose();
                    openDialog.Closed -= OpenDialogOnClosed;
                }

                this.Synchronizer.InvokeOnMainThread(() =>
                    {
                        openDialog.Owner = this.ViewLocator.MainView as Window;
                        openDialog.Closed += OpenDialogOnClosed;
                        openDialog.Show();
                    });

                // The entry is added after Show, so a call made before this point can still create
                // a second window for the same type.
                this._viewPerViewModel.TryAdd(viewModel.GetType(), dialog);
                return;
            }

            // Reached only for an already open window, which is brought forward instead of being
            // created again.
            if (!(dialog is Window openDialog_))
            {
                return;
            }

            this.Synchronizer.InvokeOnMainThread(
                () =>
                    {
                        // Hiding and showing again brings the open window to the front.
                        if (openDialog_.IsVisible)
                        {
                            openDialog_.Hide();
                        }

                        openDialog_.Show();
                    });
        }
    }
}
