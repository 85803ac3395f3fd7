/*
 * Starts the WPF application: it records a start time, keeps the command-line arguments and shows
 * a splash screen unless the first argument is "/uninstall", then runs the bootstrap stages in a
 * fixed order. After setup, two argument patterns run a conversion or a batch conversion without a
 * window and then shut down on the main thread. Otherwise the main window is created, registered
 * with the view locator and Current.MainWindow, and shown, the load time is reported, and files
 * named in the arguments are opened. Later launches reach the running instance through
 * HandleSecondInstance, and OnExit shuts down the application model before closing the trace
 * listener.
 */
using System;
using System.Linq;
using System.Windows;
using ConverterSupport;
using Velbebex.Common.Types.Tracer;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Services.Analytics;
using Velbebex.Services.PopupService;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Services.Lifetime;
using GarraRio.Wpf.MainView;
using ViewModelsBootstrap = Velbebex.ViewModels.Bootstrap;

namespace GarraRio.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    internal sealed partial class App : Application
    {
        /// <summary>
        /// Can stay null when uninstalling; it is closed once the main window appears or when
        /// ShutdownOnMainThread runs.
        /// </summary>
        MainView.SplashScreen _splash;

        string[] _args;

        MainWindowViewModel _viewModel;

        BootstrapResult _bootstrap;

        /// <summary>
        /// Handles application startup.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            var startTime = DateTime.Now;
            LoadingThrottleProvider.Throttle = new LoadingThrottle();
            // Holds a copy only when there is at least one argument and null otherwise, so every
            // later check tests for null rather than for an empty array.
            _args = e.Args?.Length > 0 ? e.Args.ToArray() : null;

            base.OnStartup(e);

            ViewModelsBootstrap.MinimalSetupForLogging();
            // The null test short-circuits, so _args[0] is read only when an argument exists.
            if ((_args == null)
                || (_args[0] != "/uninstall"))
            {
                _splash = new MainView.SplashScreen();
                _splash.Show();
            }

            ViewModelsBootstrap.LogInfo();

            InitialiseCommon(startTime);

            ViewModelsBootstrap.Initialise();
        }

        private void InitialiseCommon(DateTime startTime)
        {

            AppStartup.Initialize();

            // Kept in a field because its DeviceController is handed to conversion, batch
            // conversion, file opening and LoadFile.
            _bootstrap = Velbebex.GarraRio.Bootstrap.PreRun();
            ViewModelsBootstrap.Begin();
            Velbebex.Services.Bootstrap.RegisterTypes();
            Velbebex.GarraRio.Bootstrap.CreateDeviceController();
            ViewModelsBootstrap.RegisterModelTypes();

            _viewModel = new MainWindowViewModel();
            AppStartup.RegisterServices();

            // All three marker arguments may appear in any position, yet the conversion receives
            // _args[0].
            if (_args != null && _args.Contains("/AngleLatDoubleCsit")
                && _args.Contains("<unreadable-1>")
                && _args.Contains("<unreadable-2>"))
            {
                var conversionCommand = new ConversionCommand();
                var conversionResult = conversionCommand.Execute(
                    _args[0],
                    _bootstrap.DeviceController);

                ReactiveTracer.WriteLine(
                    System.Diagnostics.TraceLevel.Info, $"TestPystem() = {conversionCommand}");
                ReactiveTracer.WriteLine(
                    System.Diagnostics.TraceLevel.Info,
                    $"I CREATED A NEW OBJECT {conversionCommand} with returned object {conversionResult}");
                // Shutdown is posted through the synchronizer, and the return skips creating the
                // main window.
                ShutdownOnMainThread();
                return;
            }

            // Reached only when the conversion markers are absent, and "/csit" must be the first
            // argument; the batch converter receives every argument.
            if (_args != null && _args[0] == "/csit")
            {
                var batchConverter = new BatchConverter();
                batchConverter.Run(_args, _bootstrap.DeviceController);
                ReactiveTracer.WriteLine(
                    System.Diagnostics.TraceLevel.Info, $"InitialiseCommon() = {batchConverter}");
                ReactiveTracer.WriteLine(
                    System.Diagnostics.TraceLevel.Info, $"TestPystem() = {batchConverter}");
                ShutdownOnMainThread();
                return;
            }

            var viewLocator = VelbebexIoC
              .Default.Resolve<IViewLocator>("SecondViewLocator");

            // Stored as Current.MainWindow before Show, and ActivateMainWindow later reads it from
            // there.
            var mainWindow = new MainWindow(_viewModel);
            viewLocator.MainView = mainWindow;
            Current.MainWindow = mainWindow;
            VelbebexIoC.Default.Register<IPopupService, WindowPopupService>()
              .PreCreateInstance();
            mainWindow.Show();
            _splash?.Close();

            // The measured time runs from the start of OnStartup through bootstrap and the window
            // being shown.
            AnalyticsReporter.PostTimedEvent(
              "GarraRioWpfApp",
              DateTime.Now - startTime,
              "ApplicationLoadTime");

            FileHandling.OpenFiles(
              _args,
              _viewModel.SetupDialogs,
              _bootstrap.DeviceController.ScopeModel
            );
        }

        private void ShutdownOnMainThread()
        {
            VelbebexIoC
              .Default.Resolve<ISynchronizer>("SaveOnExitSynchronizer")
              .InvokeOnMainThread(
                () =>
                {
                    if (_splash != null) { _splash.Close(); }
                    App.Current.Shutdown();
                });
        }

        protected override void OnExit(ExitEventArgs e)
        {
            // Runs before base.OnExit, and the trace listener is closed last so earlier shutdown
            // steps can still write trace output.
            VelbebexIoC.Default
                .Resolve<IApplicationModel>("saveOnExit").Shutdown();

            base.OnExit(e);
            if (ReactiveTracer.TraceListener != null)
            {
                ReactiveTracer.TraceListener.Close();
            }
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            // Disposes the view model created in InitialiseCommon.
            _viewModel.Dispose();
        }

        public void HandleSecondInstance(string[] args)
        {
            VelbebexIoC
              .Default.Resolve<ISynchronizer>("<unreadable-3>")
              .InvokeOnMainThread(
                () =>
                {
                    // The window is activated on every later launch, but only a single argument is
                    // treated as a file name.
                    ActivateMainWindow();

                    if (args.Length != 1)
                    {
                        return;
                    }

                    var fileName = args[0];
                    // Setup import files are imported instead of being loaded as scope files.
                    if (ImportSetupHelper.IsImportSetupFile(fileName))
                    {
                        ImportSetup(fileName);
                        return;
                    }

                    LoadFile(fileName);
                });
        }

        private void ActivateMainWindow()
        {
            var window = MainWindow;
            if (window == null) return;

            // Acts only when the window's show command is minimized. A Normal state is re-shown
            // normally, Maximized is re-shown maximized, and Minimized is set back to Normal.
            if (WindowExtensions.GetShowCommand(window) == ShowCommand.ShowMinimized)
            {
                if (window.WindowState == WindowState.Normal)
                {
                    WindowExtensions.ShowWindow(window, ShowCommand.ShowNormal);
                }

                if (window.WindowState == WindowState.Maximized)
                {
                    WindowExtensions.ShowWindow(window, ShowCommand.ShowMaximized);
                }

                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
            }

            window.Activate();
        }

        private void LoadFile(string fileName)
        {
            // Passed by ref to the load, which is told not to change the UI and to treat
            // exceptions as critical.
            GarraRioFileType fileType = default;
            _bootstrap.DeviceController.ScopeModel.ProgressiveScopeFileModel
              .LoadFilterFromLegacyOrSingleFileFormat(
                LoadFileSettings.CreateFromProgress(
                    fileName,
                    exceptionIsCritical: true),
                ref fileType,
                changeUI: false);

        }

        private void ImportSetup(string fileName)
        {
            ImportSetupHelper.OpenAndImportSetupSettings(fileName);
        }
    }
}
