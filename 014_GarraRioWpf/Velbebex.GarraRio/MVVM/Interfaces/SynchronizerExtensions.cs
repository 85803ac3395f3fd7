using System;
using System.Threading.Tasks;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>
    /// Background work with a result, in the call form some callers write.
    /// </summary>
    public static class SynchronizerExtensions
    {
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
