using System;
using System.Reactive.Concurrency;
using System.Threading;
using System.Threading.Tasks;
using Velbebex.Common;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Runs work on the main thread (through the main scheduler, or without one through the
    /// synchronisation context of the thread that makes the synchroniser) or on a background
    /// scheduler. Work asked for on the main thread from the main thread runs at once. An
    /// exception from the work goes to the handler; one it does not handle is thrown again.
    /// </summary>
    public class Synchronizer : ISynchronizer
    {
        private readonly IScheduler _backgroundScheduler;
        private readonly Func<Exception, bool> _exceptionHandler;
        private readonly int _mainThreadId;

        /// <param name="mainScheduler">Runs work on the main thread; null for the current synchronisation context.</param>
        /// <param name="mainThreadId">The main thread's id; 0 for the thread that makes the synchroniser.</param>
        public Synchronizer(IScheduler mainScheduler, IScheduler backgroundScheduler, Func<Exception, bool> exceptionHandler, int mainThreadId)
        {
            MainScheduler = mainScheduler ?? new SynchronizationContextScheduler(SynchronizationContext.Current ?? new SynchronizationContext());
            _backgroundScheduler = backgroundScheduler;
            _exceptionHandler = exceptionHandler;
            _mainThreadId = mainThreadId == 0 ? Environment.CurrentManagedThreadId : mainThreadId;
        }

        public IScheduler MainScheduler { get; }

        public void InvokeOnMainThread(Action action)
        {
            if (Environment.CurrentManagedThreadId == _mainThreadId)
                Run(action);
            else
                MainScheduler.Schedule(() => Run(action));
        }

        public Task InvokeOnMainThreadAsync(Action action) => InvokeOnMainThreadAsync(() =>
        {
            action();
            return true;
        });

        public Task<T> InvokeOnMainThreadAsync<T>(Func<T> function)
        {
            var completion = new TaskCompletionSource<T>();
            void Complete()
            {
                try
                {
                    completion.SetResult(function());
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            }

            if (Environment.CurrentManagedThreadId == _mainThreadId)
                Complete();
            else
                MainScheduler.Schedule(Complete);
            return completion.Task;
        }

        public void ExecuteOnMainThreadBlocking(Action action)
        {
            InvokeOnMainThreadAsync(action).GetAwaiter().GetResult();
        }

        public Task InvokeInBackground(Action action)
        {
            var completion = new TaskCompletionSource<bool>();
            _backgroundScheduler.Schedule(() =>
            {
                Run(action);
                completion.SetResult(true);
            });
            return completion.Task;
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex) when (_exceptionHandler != null && _exceptionHandler(ex))
            {
                Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "Synchronizer", ex, true);
            }
        }
    }
}
