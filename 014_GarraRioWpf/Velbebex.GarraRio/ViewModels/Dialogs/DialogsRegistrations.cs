using System.Reactive.Concurrency;
using NorleFen.Application;
using NorleFen.UI.UIMessages;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Dialogs;
using Velbebex.Services.Themes;
using Velbebex.UsageStats;
using Velbebex.ViewModels.Settings;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// What the dialogs, settings and guided flows register and start: Bootstrap.Begin calls
    /// <see cref="Register"/>, Bootstrap.Initialise calls <see cref="Start"/> once the main window is up.
    /// </summary>
    public static partial class DialogsRegistrations
    {
        /// <summary>
        /// The settings kept for the next start (the language and theme kept from the last start are applied
        /// at once, before any view is made), the usage-statistics consent kept in them, and the message service
        /// that shows messages and confirmations through the dialog service.
        /// </summary>
        public static void Register()
        {
            var container = VelbebexIoC.Default;
            if (container.IsRegistered<SettingsStore>())
            {
                return;
            }

            container.Register<SettingsStore>();
            container.Register<IStatsPreferences, UsageStatisticsPreferences>().Factory(type => new UsageStatisticsPreferences(container.Resolve<SettingsStore>()));
            container.Register<IMessageService, MessageService>();
            var settings = container.Resolve<SettingsStore>();
            SettingsLanguageViewModel.ApplyStored(container.Resolve<Localizer>(), settings);
            SettingsThemeViewModel.ApplyStored(Theme.Instance, settings);
        }

        /// <summary>
        /// Starts looking for units and watching the scope's unit (the device-lost dialog) and asks for the
        /// usage-statistics consent if the user has not given it.
        /// </summary>
        public static void Start()
        {
            var container = VelbebexIoC.Default;

            var controller = Velbebex.GarraRio.Bootstrap.Result?.DeviceController;
            if (controller != null)
            {
                controller.ListenForDevices();
                var monitor = new DeviceConnectionMonitor(controller, viewModel => container.Resolve<IDialogService>().Show(viewModel));
                monitor.Start(container.IsRegistered<ISynchronizer>() ? container.Resolve<ISynchronizer>().MainScheduler : Scheduler.Default);
                container.Resolve<IApplicationDisposables>().Add(monitor);
            }

            var preferences = container.Resolve<IStatsPreferences>();
            if (UsageStatisticsNotificationViewModel.IsNeeded(preferences))
            {
                container.Resolve<IDialogService>().Show(new UsageStatisticsNotificationViewModel(preferences));
            }
        }
    }
}
