using System.Diagnostics;

namespace Velbebex.Common.Types.Tracer
{
    /// <summary>
    /// GarraRio's name for the program's trace (<see cref="Velbebex.Common.Tracer"/>).
    /// </summary>
    public static class ReactiveTracer
    {
        /// <summary>
        /// The listener writing the trace file; null until the trace is opened.
        /// </summary>
        public static TraceListener TraceListener => Velbebex.Common.Tracer.TraceListener;

        /// <summary>
        /// Writes one line at <paramref name="level"/>.
        /// </summary>
        public static void WriteLine(TraceLevel level, string message)
        {
            Velbebex.Common.Tracer.WriteLine(level, message);
        }

        /// <summary>
        /// Writes one line at <paramref name="level"/> under <paramref name="category"/>.
        /// </summary>
        public static void WriteLine(TraceLevel level, string message, string category)
        {
            Velbebex.Common.Tracer.WriteLine(level, message, false, category);
        }
    }
}
