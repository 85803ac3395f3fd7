using System;
using System.Diagnostics;

namespace Velbebex.Common
{
    /// <summary>Runs named work items on the framework's thread pool.</summary>
    public static class ThreadPool
    {
        /// <summary>
        /// Queues <paramref name="work"/> with <paramref name="state"/>; an exception it throws is
        /// traced under <paramref name="name"/> and then left to the unhandled-exception handling.
        /// </summary>
        public static void StartNew(Action<object> work, string name, object state)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(s =>
            {
                try
                {
                    work(s);
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(TraceLevel.Error, "Work item '" + name + "' failed", ex, true);
                    throw;
                }
            }, state);
        }
    }
}
