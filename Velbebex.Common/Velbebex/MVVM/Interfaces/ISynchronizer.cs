using System;
using System.Reactive.Concurrency;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>Runs work on the program's main thread or in the background.</summary>
    public interface ISynchronizer
    {
        IScheduler MainScheduler { get; }

        void InvokeOnMainThread(Action action);

        void InvokeInBackground(Action action);
    }
}
