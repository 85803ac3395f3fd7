using System.Reactive.Disposables;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.Services.Dialogs
{
    /// <summary>
    /// How a dialog ended.
    /// </summary>
    public enum Result
    {
        Cancel,
        Done,
        OK,
    }

    /// <summary>
    /// Shows a view model in the view the view locator pairs with it.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows <paramref name="viewModel"/> and waits until its dialog closes.
        /// </summary>
        Result ShowModal(ViewModelBase viewModel);

        /// <summary>
        /// Shows <paramref name="viewModel"/> without waiting.
        /// </summary>
        void Show(ViewModelBase viewModel);
    }

    /// <summary>
    /// The dialog service without the platform: the views are made and shown by a derived class.
    /// </summary>
    public abstract class DialogServiceBase : IDialogService
    {
        protected DialogServiceBase(IEventPublisher eventPublisher)
        {
            EventPublisher = eventPublisher;
            ViewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
            Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        }

        /// <summary>
        /// What ends with the service.
        /// </summary>
        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        protected IEventPublisher EventPublisher { get; }

        protected IViewLocator ViewLocator { get; }

        protected ISynchronizer Synchronizer { get; }

        /// <inheritdoc />
        public Result ShowModal(ViewModelBase viewModel) => PlatformSpecificShowModal(viewModel);

        /// <inheritdoc />
        public void Show(ViewModelBase viewModel) => PlatformSpecificShow(viewModel);

        /// <summary>
        /// Shows the view of <paramref name="modalViewModel"/> modally.
        /// </summary>
        protected abstract Result PlatformSpecificShowModal(ViewModelBase modalViewModel);

        /// <summary>
        /// Shows the view of <paramref name="viewModel"/> without blocking.
        /// </summary>
        protected abstract void PlatformSpecificShow(ViewModelBase viewModel);
    }
}
