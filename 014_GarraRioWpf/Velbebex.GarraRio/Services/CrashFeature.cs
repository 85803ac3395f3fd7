using System;
using System.Threading;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace Velbebex.Services
{
    /// <summary>
    /// The feature flags of the crash tools.
    /// </summary>
    public static class CrashFeature
    {
        /// <summary>
        /// Shows the toolbar that makes the program fail on purpose, to try the error reporting.
        /// </summary>
        public const string DebugReportErrors = "DebugReportErrors";
    }

    /// <summary>
    /// Makes the program fail on purpose, on the main thread or on a background thread.
    /// </summary>
    public static class DebugExceptionThrower
    {
        public static void ThrowOnMain()
        {
            VelbebexIoC.Default.Resolve<ISynchronizer>().InvokeOnMainThread(() => throw new InvalidOperationException("Crash on the main thread, asked for from the crash toolbar."));
        }

        public static void ThrowOnBackground()
        {
            new Thread(() => throw new InvalidOperationException("Crash on a background thread, asked for from the crash toolbar.")) { IsBackground = true }.Start();
        }
    }
}
