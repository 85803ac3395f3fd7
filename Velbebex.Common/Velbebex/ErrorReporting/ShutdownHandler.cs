using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Velbebex.Common;

namespace Velbebex.ErrorReporting
{
    /// <summary>
    /// Runs the application and reports the first exception it leaves uncaught, whether thrown
    /// by the run itself, on the Windows Forms thread or on any other thread: adds the files to
    /// the report, logs the exception, runs the reporter and closes the application.
    /// </summary>
    public sealed class ShutdownHandler : IDisposable
    {
        private readonly IExceptionReporter _reporter;
        private readonly Action _run;
        private readonly Action _addFiles;
        private readonly Action _close;
        private readonly Action<Exception> _log;
        private int _reported;

        public ShutdownHandler(IExceptionReporter reporter, Action run, Action addFiles, Action close, Action<Exception> log)
        {
            _reporter = reporter;
            _run = run;
            _addFiles = addFiles;
            _close = close;
            _log = log;
            try
            {
                // Only takes effect before the first window is made; later the default stays.
                Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            }
            catch (InvalidOperationException)
            {
            }
            Application.ThreadException += OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        /// <summary>Runs the application; returns when it ends or after its exception is reported.</summary>
        /// <param name="owner">Unused by this handler; kept for the callers.</param>
        public void RunApplication(object owner)
        {
            try
            {
                _run();
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        public void Dispose()
        {
            Application.ThreadException -= OnThreadException;
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
        }

        private void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Report(e.Exception);
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Report(e.ExceptionObject as Exception ?? new Exception(Convert.ToString(e.ExceptionObject)));
        }

        private void Report(Exception exception)
        {
            // Only the first exception is reported; a second one while reporting is traced.
            if (Interlocked.Exchange(ref _reported, 1) != 0)
            {
                Tracer.WriteException(TraceLevel.Error, "Further unhandled exception", exception, true);
                return;
            }

            try
            {
                Tracer.WriteException(TraceLevel.Error, "Unhandled exception", exception, true);
                _addFiles?.Invoke();
                _log?.Invoke(exception);
                _reporter.Exception = exception;
                _reporter.Run();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(TraceLevel.Error, "Error report failed", ex, true);
            }
            finally
            {
                _close?.Invoke();
            }
        }
    }
}
