using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Velbebex.Common.Types.Tracer;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>
    /// Work given to the synchronizer under a name.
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
    }
}
