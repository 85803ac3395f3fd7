using System;
using System.Reactive.Concurrency;
using System.Threading;
using Velbebex.Common;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// Runs work on the main thread (through its synchronisation context, taken from the thread
    /// that makes the synchroniser when none is given) or on a background scheduler. An
    /// exception from the work goes to the handler; one it does not handle is thrown again.
    /// </summary>
    public class Synchronizer : ISynchronizer
    {
        private readonly SynchronizationContext _mainContext;
        private readonly IScheduler _backgroundScheduler;
        private readonly Func<Exception, bool> _exceptionHandler;
        private readonly int _mainThreadId;

        public Synchronizer(SynchronizationContext mainContext, IScheduler backgroundScheduler, Func<Exception, bool> exceptionHandler, int mainThreadId)
        {
            _mainContext = mainContext ?? SynchronizationContext.Current ?? new SynchronizationContext();
            _backgroundScheduler = backgroundScheduler;
            _exceptionHandler = exceptionHandler;
            _mainThreadId = mainThreadId;
            MainScheduler = new SynchronizationContextScheduler(_mainContext);
        }

        public IScheduler MainScheduler { get; }

        public void InvokeOnMainThread(Action action)
        {
            if (Environment.CurrentManagedThreadId == _mainThreadId)
                Run(action);
            else
                _mainContext.Post(state => Run(action), null);
        }

        public void InvokeInBackground(Action action)
        {
            _backgroundScheduler.Schedule(() => Run(action));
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
