/*
 * Replays the application's start and shutdown without WPF. It checks the shared device
 * controller, the view locator pairing, the registered services, and that ShutDown disposes the
 * application disposables. A second test checks that a method attached to a property stops being
 * called once the view model is disposed.
 */
using System.Collections.Generic;
using System.Reactive.Concurrency;
using NorleFen.Application;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Common.Types.Events;
using Velbebex.ViewModels.MainWindow;
using Xunit;

namespace Velbebex.GarraRio.Tests
{
    /// <summary>
    /// The WPF-free part of the start, in App.OnStartup's order: the bootstraps and registrations
    /// give the main window's view model, and the view locator pairs it with its view.
    /// </summary>
    public class StartTests
    {
        /// <summary>Stands in for GarraRio's MainWindow, which takes its view model.</summary>
        private sealed class MainWindowStandIn
        {
            public MainWindowStandIn(MainWindowViewModel viewModel) => ViewModel = viewModel;

            public MainWindowViewModel ViewModel { get; }
        }

        [Fact]
        public void BootstrapsGiveTheMainWindowViewModelAndItsView()
        {
            // AppStartup.Initialize
            VelbebexIoC.Default.Register<ISynchronizer, Synchronizer>()
                .Factory(type => new Synchronizer(ImmediateScheduler.Instance, ThreadPoolScheduler.Instance, Velbebex.ViewModels.Bootstrap.SynchronizedExceptionHandler, 0))
                .PreCreateInstance();
            // The synchronizer is created before any bootstrap runs. Its ImmediateScheduler runs
            // scheduled work at once on the calling thread, which keeps the test synchronous.
            Velbebex.ViewModels.Bootstrap.RegisterFundamentalTypes();
            Velbebex.ViewModels.Bootstrap.MinimalSetupForLogging();
            // Program.Main's handler removal runs when the program shuts down; App.InitialiseCommon
            // then runs AppStartup.Initialize a second time.
            bool removed = false;
            // This disposable only sets removed. The second run of the bootstraps must not lose
            // it, and ShutDown must dispose it.
            VelbebexIoC.Default.Resolve<IApplicationDisposables>("<unreadable-4>").Add(System.Reactive.Disposables.Disposable.Create(() => removed = true));
            Velbebex.ViewModels.Bootstrap.RegisterFundamentalTypes();
            Velbebex.ViewModels.Bootstrap.MinimalSetupForLogging();
            // App.OnStartup and InitialiseCommon
            Velbebex.ViewModels.Bootstrap.LogInfo();
            var bootstrap = Velbebex.GarraRio.Bootstrap.PreRun();
            Velbebex.ViewModels.Bootstrap.Begin();
            Velbebex.Services.Bootstrap.RegisterTypes();
            Velbebex.GarraRio.Bootstrap.CreateDeviceController();
            Velbebex.ViewModels.Bootstrap.RegisterModelTypes();
            var viewModel = new MainWindowViewModel();
            // The parameterless constructor takes its device controller from the bootstraps, and
            // it must be the one PreRun returned.
            Assert.Same(bootstrap.DeviceController, viewModel.DeviceController);
            // AppStartup.RegisterServices and RegisterViews
            VelbebexIoC.Default.Register<IViewLocator, ViewLocator>();
            VelbebexIoC.Default.Resolve<IViewLocator>("ViewLocator").Register<MainWindowViewModel, MainWindowStandIn>();

            var locator = VelbebexIoC.Default.Resolve<IViewLocator>("SecondViewLocator");
            var view = Assert.IsType<MainWindowStandIn>(locator.CreateView(viewModel.GetType(), viewModel));
            Assert.Same(viewModel, view.ViewModel);
            // The bootstraps must also have registered a localizer under this name and an event
            // publisher.
            Assert.NotNull(VelbebexIoC.Default.Resolve<Localizer>("GarraRioLocalizer"));
            Assert.NotNull(VelbebexIoC.Default.Resolve<IEventPublisher>());

            // App.OnExit, through IApplicationModel.Shutdown
            Velbebex.ViewModels.Bootstrap.ShutDown();
            Assert.True(removed);
        }

        /// <summary>
        /// Range goes through SetProperty, which raises the change notifications the attached
        /// method follows.
        /// </summary>
        private sealed class ChannelViewModel : ViewModelBase
        {
            private double _range;

            public double Range
            {
                get => _range;
                set => SetProperty(ref _range, value);
            }
        }

        [Fact]
        public void AttachedMethodsFollowThePropertyUntilTheViewModelIsDisposed()
        {
            var viewModel = new ChannelViewModel();
            var seen = new List<double>();
            // ShouldDispose ties the subscription that AttachMethodUp returns to the view model's
            // disposal.
            viewModel.ShouldDispose(viewModel.AttachMethodUp(() => viewModel.Range, seen.Add));

            viewModel.Range = 2;
            viewModel.Range = 2;
            viewModel.Invalidate();
            viewModel.Dispose();
            viewModel.Range = 5;

            // There are exactly two calls, both with 2, from the assignments and Invalidate;
            // setting 5 after Dispose reaches nothing.
            Assert.Equal(new double[] { 2, 2 }, seen);
            Assert.True(viewModel.IsDisposed);
        }
    }
}
