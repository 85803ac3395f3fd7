using System;
using System.Diagnostics;
using System.Reflection;
using NorleFen.Application;
using Velbebex.Common;
using Velbebex.Common.Preferences;
using Velbebex.Common.Types.Tracer;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace Velbebex.ViewModels
{
    /// <summary>
    /// The start of the view-model layer, in the order App.OnStartup calls it:
    /// <see cref="RegisterFundamentalTypes"/> and <see cref="MinimalSetupForLogging"/> (from
    /// AppStartup.Initialize), <see cref="LogInfo"/>, <see cref="Begin"/> (after the model's
    /// PreRun), <see cref="RegisterModelTypes"/> (after the device controller is made), and
    /// <see cref="Initialise"/> once the main window is up. <see cref="ShutDown"/> ends it.
    /// </summary>
    public static partial class Bootstrap
    {
        private static readonly object SyncRoot = new object();
        private static bool _loggingSetUp;

        /// <summary>
        /// The types every later step resolves: the localizer, the program's disposables. Program.Main
        /// and App.InitialiseCommon both run AppStartup.Initialize; the second call keeps the
        /// instances the first one made (Program.Main has already added to the disposables).
        /// </summary>
        public static void RegisterFundamentalTypes()
        {
            if (VelbebexIoC.Default.IsRegistered<IApplicationDisposables>())
            {
                return;
            }

            VelbebexIoC.Default.Register<Localizer>();
            VelbebexIoC.Default.Register<IApplicationDisposables, ApplicationDisposables>();
        }

        /// <summary>
        /// Opens the trace file in the user's local data folder, once; lines written before it
        /// opens are kept and written first.
        /// </summary>
        public static void MinimalSetupForLogging()
        {
            lock (SyncRoot)
            {
                if (_loggingSetUp)
                {
                    return;
                }

                Tracer.OpenTracer(ApplicationPaths.CreateLocalUserFile("GarraRioTrace.xml"));
                _loggingSetUp = true;
            }
        }

        /// <summary>
        /// Writes the program's version and the machine it runs on to the trace.
        /// </summary>
        public static void LogInfo()
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(Bootstrap).Assembly;
            ReactiveTracer.WriteLine(TraceLevel.Info, $"{assembly.GetName().Name} {assembly.GetName().Version}", "Bootstrap");
            ReactiveTracer.WriteLine(TraceLevel.Info, $"{Environment.OSVersion}, CLR {Environment.Version}, {(Environment.Is64BitProcess ? 64 : 32)}-bit", "Bootstrap");
        }

        /// <summary>
        /// Starts the view-model layer, once the model's bootstrap has run.
        /// </summary>
        public static void Begin()
        {
            ReactiveTracer.WriteLine(TraceLevel.Info, "View models: begin", "Bootstrap");
            Velbebex.ViewModels.Dialogs.DialogsRegistrations.Register();
        }

        /// <summary>
        /// Registers the model's objects (the device controller and what it holds) for the view
        /// models to resolve.
        /// </summary>
        public static void RegisterModelTypes()
        {
            MainWindow.MainWindowRegistrations.Register();
            ChannelOptions.ChannelOptionsRegistrations.Register();
            SerialDecoding.SerialDecodingRegistrations.Register();
            Viewports.ViewportsRegistrations.Register();
            Measurements.MeasurementsRegistrations.Register();
        }

        /// <summary>
        /// Runs once the main window is shown.
        /// </summary>
        public static void Initialise()
        {
            Velbebex.ViewModels.Dialogs.DialogsRegistrations.Start();
            ReactiveTracer.WriteLine(TraceLevel.Info, "View models: initialised", "Bootstrap");
        }

        /// <summary>
        /// Disposes what the program holds; called as it exits, before the trace closes.
        /// </summary>
        public static void ShutDown()
        {
            VelbebexIoC.Default.Resolve<IApplicationDisposables>().Dispose();
            ReactiveTracer.WriteLine(TraceLevel.Info, "View models: shut down", "Bootstrap");
            Tracer.Flush();
        }

        /// <summary>
        /// An exception from work run through the synchronizer: written to the trace, and thrown on
        /// (false) so that the program's crash handling sees it.
        /// </summary>
        public static bool SynchronizedExceptionHandler(Exception exception)
        {
            Tracer.WriteException(TraceLevel.Error, "Synchronized work failed", exception, true);
            return false;
        }
    }
}
