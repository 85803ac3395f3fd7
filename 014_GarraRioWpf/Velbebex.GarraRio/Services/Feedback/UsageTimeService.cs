using System;
using System.Diagnostics;
using Velbebex.Services.Analytics;

namespace Velbebex.Services.Feedback
{
    /// <summary>
    /// How long the program has been used this session; told when the main window closes.
    /// </summary>
    public interface IUsageTimeService
    {
        /// <summary>
        /// Tells the session's usage time.
        /// </summary>
        void ShowMessage();
    }

    /// <summary>
    /// Measures the session from its start; the usage statistics take its length (they write it to
    /// the trace and send nothing).
    /// </summary>
    public sealed class UsageTimeService : IUsageTimeService
    {
        private readonly Stopwatch _session = Stopwatch.StartNew();

        /// <inheritdoc />
        public void ShowMessage() => AnalyticsReporter.PostTimedEvent("Usage", _session.Elapsed, "Session");
    }
}
