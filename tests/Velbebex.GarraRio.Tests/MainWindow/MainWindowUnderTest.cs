using System;
using System.Linq;
using System.Reactive.Concurrency;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.GarraRio.Tests.Dialogs;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.Services.EventPublishers;
using Velbebex.Services.Layouts;
using Velbebex.ViewModels.MainWindow;

namespace Velbebex.GarraRio.Tests.MainWindow
{
    /// <summary>
    /// The main window's view model as the program makes it, over the device controller the model's bootstrap
    /// makes and the view models registered with it, with its layout in a file of the test's and the
    /// synchronizer's main thread given by the test.
    /// </summary>
    internal sealed class MainWindowUnderTest : IDisposable
    {
        private readonly TempFolder _folder = new TempFolder();

        public MainWindowUnderTest(IScheduler scheduler = null)
        {
            LayoutPath = _folder.File("GarraRioLayout.xml");
            ViewModel = Start(scheduler);
        }

        public string LayoutPath { get; }

        public DeviceController Controller { get; private set; }

        public EventPublisher Events { get; private set; }

        public MainWindowViewModel ViewModel { get; private set; }

        /// <summary>The dialog service the program registers at its start, answered as the test's user would.</summary>
        public DialogServiceStandIn Dialogs { get; } = new DialogServiceStandIn();

        public ScopeModel Model => Controller.ScopeModel;

        /// <summary>Presses the tool <paramref name="key"/> in the tools panel.</summary>
        public void Press(string key) => ViewModel.ToolsPanel.Tools.Single(tool => tool.Key == key).PressButton.Execute(null);

        /// <summary>Saves <paramref name="settings"/> as the setup file <paramref name="path"/> and opens it with the OpenFile tool.</summary>
        public void OpenSetup(FileSettings settings, string path)
        {
            var manager = new SaveFileManager();
            manager.SetWaveform(new WaveformItem(settings, 1));
            manager.Save(path, new FileSaveOptions());
            Dialogs.User = DialogServiceStandIn.Picks(path);
            Press("OpenFile");
        }

        /// <summary>Closes the window (its view model is disposed, as App_Exit does) and starts the program again.</summary>
        public void Restart()
        {
            ViewModel.Dispose();
            ViewModel = Start(null);
        }

        public void Dispose()
        {
            ViewModel.Dispose();
            _folder.Dispose();
        }

        private MainWindowViewModel Start(IScheduler scheduler)
        {
            // AppStartup.Initialize registers the synchronizer first (the scope display draws on its main thread).
            VelbebexIoC.Default.Register<ISynchronizer, Synchronizer>()
                .Factory(type => new Synchronizer(ImmediateScheduler.Instance, ThreadPoolScheduler.Instance, Velbebex.ViewModels.Bootstrap.SynchronizedExceptionHandler, 0));
            Velbebex.ViewModels.Bootstrap.RegisterFundamentalTypes();
            Bootstrap.PreRun();
            Controller = Bootstrap.CreateDeviceController();
            Velbebex.ViewModels.Bootstrap.RegisterModelTypes();
            Velbebex.MVVM.IoC.VelbebexIoC.Default.Register<Velbebex.ViewModels.Settings.SettingsStore>()
                .Factory(type => new Velbebex.ViewModels.Settings.SettingsStore(_folder.File("GarraRio.Settings")));
            VelbebexIoC.Default.Register<IDialogService>().Factory(type => Dialogs);
            Events = new EventPublisher();
            return new MainWindowViewModel(Controller, LayoutPreferences.Load(LayoutPath), scheduler ?? ImmediateScheduler.Instance, Events);
        }
    }
}
