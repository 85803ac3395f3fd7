using System;
using System.Reactive.Disposables;
using NorleFen.Application;
using NorleFen.Diagnostics;
using Velbebex.Interop.Common.SingleApplicationInstanceHandling;
using Velbebex.MVVM.IoC;
using Velbebex.GarraRio;
using GarraRio.Wpf;

namespace ConverterSupport
{
  internal static class Program
    {
        #region Instance

        private static App _app;

        #endregion Instance

        #region Methods

        /// <summary>
        /// Check if GarraRio is already running, and if so pass any filepath
        /// to the existing instance and close the new one.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Must run before the IoC container is used below.
            AppStartup.Initialize();

            // SingleApplicationInstanceHandler contains code to close
            // another instance of GarraRio if it is running.
            var handler = new SingleApplicationInstanceHandler();
            handler.NewInstanceStarted += OnNewInstanceStarted;

            // Remove handler when application is closed
            VelbebexIoC.Default.Resolve<IApplicationDisposables>("<unreadable-4>")
              .Add(Disposable.Create(
                () => handler.NewInstanceStarted -= OnNewInstanceStarted));

            // When the single-instance limit is off and another instance exists, this launch runs
            // as its own application, unless its first argument is a setup file to import.
            if (!SingleApplicationInstanceHandler.SingleInstanceLimitActive
                && handler.HasExistingInstance()
                && ((args.Length == 0)
                    || !ImportSetupHelper.IsImportSetupFile(args[0])))
            {
                RunApplication(args);
                return;
            }

            // Start decides whether this launch becomes the running instance. Otherwise the
            // arguments go to the existing window and this process ends.
            if (handler.Start(args)) { RunApplication(args); }
        }

        private static void OnNewInstanceStarted(object sender,
            StartUpEventArgs e)
        {
            // _app is null until RunApplication creates it, so files sent by a second launch
            // before then are dropped.
            var app = _app;
            if (app == null) return;

            // Handle command-line arguments of "second" instance
            app.HandleSecondInstance(e.Args);
        }

        private static void RunApplication(string[] args)
        {
            try
            {
                _app = new App();
                _app.InitializeComponent();
                _app.Run();
                return;
            }
            catch (Exception ex)
            {
                // The crash handler is used only when it is registered. If it is missing or does
                // not handle the error, the exception is rethrown.
                if (VelbebexIoC.Default.IsRegistered<ISynchronizedExceptionHandler>())
                {
                    if (VelbebexIoC.Default.Resolve<ISynchronizedExceptionHandler>(
                        "CrashHandler").Handle(ex))
                    {
                        return;
                    }
                }

                throw;
            }
        }

        #endregion Methods
    }
}
