using System;
using System.Diagnostics;
using Velbebex.Common.Types.Tracer;

namespace Velbebex.Services.Analytics
{
    /// <summary>
    /// The usage statistics. The statistics service is not part of this source: each event is
    /// written to the trace, and nothing is sent.
    /// </summary>
    public static class AnalyticsReporter
    {
        /// <summary>
        /// Reports how long <paramref name="name"/> in <paramref name="category"/> took.
        /// </summary>
        public static void PostTimedEvent(string category, TimeSpan duration, string name)
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, $"{category}: {name} took {duration.TotalMilliseconds:F0} ms", "Analytics");
        }
    }
}
