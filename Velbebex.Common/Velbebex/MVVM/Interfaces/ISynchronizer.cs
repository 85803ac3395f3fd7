using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>Runs work on the program's main thread or in the background.</summary>
    public interface ISynchronizer
    {
        IScheduler MainScheduler { get; }

        void InvokeOnMainThread(Action action);

        /// <summary>Runs the work on the main thread; the task ends when it has run.</summary>
        Task InvokeOnMainThreadAsync(Action action);

        /// <summary>Runs the work on the main thread; the task gives its result.</summary>
        Task<T> InvokeOnMainThreadAsync<T>(Func<T> function);

        /// <summary>Runs the work on the main thread and waits until it has run.</summary>
        void ExecuteOnMainThreadBlocking(Action action);

        Task InvokeInBackground(Action action);
    }
}
