using CommunityToolkit.Mvvm.Input;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Shows that work is running, and lets the user cancel it. The dialog finishes when the work ends, however
    /// it ends; the view then closes.
    /// </summary>
    public partial class SpinnerViewModel : MessageViewModelBase
    {
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private bool _cancelled;

        public SpinnerViewModel(string title)
            : base(title, MessageType.Information)
        {
            CancelCommand = new RelayCommand(Cancel, () => !HasFinished);
            ShouldDispose(_cancellation);
        }

        /// <summary>
        /// Cancels the work.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// True when the user cancelled the work.
        /// </summary>
        public bool Cancelled
        {
            get => _cancelled;
            private set => SetProperty(ref _cancelled, value);
        }

        /// <summary>
        /// Runs <paramref name="work"/> in the background; the dialog finishes when it ends, on the thread that
        /// started it where that thread has a synchronisation context (the views' thread).
        /// </summary>
        /// <returns>The work; a fault or a cancellation of the work comes out of it.</returns>
        public Task Run(Func<CancellationToken, Task> work)
        {
            var scheduler = SynchronizationContext.Current == null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext();
            var token = _cancellation.Token;
            var task = Task.Run(() => work(token), token);
            task.ContinueWith(done => HasFinished = true, CancellationToken.None, TaskContinuationOptions.None, scheduler);
            return task;
        }

        private void Cancel()
        {
            if (HasFinished)
            {
                return;
            }

            Cancelled = true;
            _cancellation.Cancel();
        }
    }
}
