using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velbebex.Common.Types.Tracer;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>
    /// Work given to the synchronizer under a name, or with a result.
    /// </summary>
    public static class SynchronizerExtensions
    {
        /// <summary>
        /// Runs <paramref name="action"/> in the background; its name goes to the trace with the work's
        /// failure.
        /// </summary>
        public static Task InvokeInBackground(this ISynchronizer synchronizer, Action action, string name)
        {
            return synchronizer.InvokeInBackground(() =>
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    ReactiveTracer.WriteLine(TraceLevel.Error, name + ": " + exception, "Synchronizer");
                    throw;
                }
            });
        }

        /// <summary>
        /// Runs <paramref name="work"/> in the background; the task gives its result, or, when it
        /// throws, what <paramref name="onError"/> makes of the exception (without one the task fails).
        /// </summary>
        public static Task<T> InvokeInBackgroundAsync<T>(this ISynchronizer synchronizer, Func<T> work, Func<Exception, T> onError)
        {
            var completion = new TaskCompletionSource<T>();
            synchronizer.InvokeInBackground(() =>
            {
                try
                {
                    completion.SetResult(work());
                }
                catch (Exception ex) when (onError != null)
                {
                    completion.SetResult(onError(ex));
                }
                catch (Exception ex)
                {
                    completion.SetException(ex);
                }
            });
            return completion.Task;
        }
    }
}
