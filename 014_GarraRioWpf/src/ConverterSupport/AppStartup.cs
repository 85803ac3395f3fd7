/*
 * Sets up the shared IoC container and the view-model-to-view map for the WPF application at
 * startup. Initialize registers the app-config feature flag provider, the UI synchronizer, the
 * base and logging types, and environment and locale services, then writes a trace warning if a
 * defaults file is present. RegisterServices registers dialog, icon, theme, clipboard and table
 * services and ends by calling RegisterViews. RegisterViews pairs each view model with the view
 * that displays it, and picks the vehicle details view from the VCDS feature setting. The
 * synchronizer registration is guarded by a static flag and lock, so it happens once per process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using System.Windows.Threading;
using Velbebex.Common.Interfaces;
using Velbebex.Common.Localisation;
using Velbebex.Common.Types.Events;
using Velbebex.Common.Types.Oem;
using Velbebex.Common.Types.Tracer;
using Velbebex.DeviceInteraction.Can;
using Velbebex.DeviceInteraction.VCDS;
using NorleFen;
using NorleFen.Analytics;
using NorleFen.Table;
using NorleFen.UI;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using IViewLocator = Velbebex.MVVM.ViewLocation.IViewLocator;
using Velbebex.Services;
using Velbebex.Services.Dialogs;
using Velbebex.Services.FeatureFlagging;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.Dialogs.Overvoltage;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.ViewModels.Dialogs.ZeroOffset;
using Velbebex.ViewModels.Feedback;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.SaveFileProcess;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.Services.Lifetime;
using Velbebex.ViewModels.Settings.Shortcuts;
using Velbebex.ViewModels.SetupByChannelLabel;
using Velbebex.ViewModels.SetupWizard.TestSelection;
using Velbebex.ViewModels.SetupWizard.Warnings;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.VehicleDetails;
using GarraRio.Wpf.Actions.ActionCallbacks.Options.ExportDecoder;
using GarraRio.Wpf.Actions.ActionCallbacks.Options.RunExternal;
using GarraRio.Wpf.Actions.ActionCallbacks.Options.Save;
using GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds;
using GarraRio.Wpf.ChannelOptions;
using GarraRio.Wpf.Dialogs;
using GarraRio.Wpf.Dialogs.ChannelSetup;
using GarraRio.Wpf.Dialogs.Overvoltage;
using GarraRio.Wpf.Dialogs.Printing;
using GarraRio.Wpf.Dialogs.ProbeMismatch;
using GarraRio.Wpf.Dialogs.RecentFiles;
using GarraRio.Wpf.Dialogs.ZeroOffset;
using GarraRio.Wpf.Measurements;
using GarraRio.Wpf.ReferenceWaveforms;
using GarraRio.Wpf.SaveFileProcess;
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using GarraRio.Wpf.Settings.Shortcuts;
using GarraRio.Wpf.SetupByChannelLabel;
using GarraRio.Wpf.SetupWizard.TestSelection;
using GarraRio.Wpf.SetupWizard.Warnings;
using GarraRio.Wpf.Toolbars;
using GarraRio.Wpf.VehicleDetails;

namespace ConverterSupport
{
    /// <summary>
    /// Static holder for startup registration; every method works on the process-wide
    /// VelbebexIoC.Default container, so registrations from different calls add to the same
    /// container.
    /// </summary>
    internal static class AppStartup
    {
        /// <summary>
        /// Set only after the synchronizer registration completes, so a call that throws midway
        /// leaves it false and a later call tries again.
        /// </summary>
        private static bool synchronizerRegistered;
        /// <summary>
        /// Private lock object for RegisterSynchronizer, so the check and the setting of
        /// synchronizerRegistered happen as one step.
        /// </summary>
        private static readonly object syncRoot = new object();

        /// <summary>
        /// Registers core services in a fixed order. RegisterSynchronizer captures the dispatcher
        /// of the calling thread, so this should be called on the thread whose dispatcher is meant
        /// to run UI work.
        /// </summary>
        public static void Initialize()
        {
            // Registered first, before any other registration in this method.
            FeatureFlag.RegisterAppConfigFeaturesFlagProvider();
            // Repeated calls skip this step because of the synchronizerRegistered flag.
            RegisterSynchronizer();
            Velbebex.ViewModels.Bootstrap.RegisterFundamentalTypes();
            Velbebex.ViewModels.Bootstrap.MinimalSetupForLogging();
            VelbebexIoC.Default.Register<IEnvironment, AnalyticsEnvironment>();
            VelbebexIoC.Default.Register<ISystemLocaleResolver, SystemLocaleResolver>();
            // The path is built from the directory separator alone, so it is rooted at the current
            // drive, for example "\help\Default\Velbebex\GarraRioLoggingDefaults.xml" on Windows,
            // and does not depend on the install folder.
            if (File.Exists(Path.Combine(string.Format("{0}help{0}Default", Path.DirectorySeparatorChar), "Velbebex", "GarraRioLoggingDefaults.xml")))
            {
                // Runs only when the file exists. It only writes a trace line and does not read
                // the file.
                ReactiveTracer.WriteLine(TraceLevel.Warning, "GarraRio.PSV", "ConfigHelper");
            }
        }

        /// <summary>
        /// Registers service types, mostly interface to implementation, and then the view mappings.
        /// The views are mapped last because RegisterViews resolves the view locator registered
        /// here.
        /// </summary>
        public static void RegisterServices()
        {
            VelbebexIoC container = VelbebexIoC.Default;
            // The factory builds SaveFileDialogService with its parameterless constructor instead
            // of leaving construction to the container.
            container.Register<INativeFileDialogService, SaveFileDialogService>().Factory(type => new SaveFileDialogService());
            container.Register<LozengeIconProvider>();
            container.Register<ExportFileSaveDialog>();
            container.Register<DockRequestRegister>();
            // One store instance is created here and captured by both factories below. Resolving
            // the concrete type and resolving ITableBackendStore therefore return the same object
            // and share its state.
            DefaultTableBackendStore tableBackendStore = new DefaultTableBackendStore();
            container.Register<DefaultTableBackendStore>().Factory(type => tableBackendStore);
            container.Register<ITableBackendStore, DefaultTableBackendStore>().Factory(type => tableBackendStore);
            container.Register<ThemedBitmapIconProvider>();
            container.Register<ThemedImageCache>();
            container.Register<TitleBarImageCache>();
            container.Register<OptionsPanelTabIconProvider>();
            container.Register<IFolderDialog, FolderDialogAdapter>();
            Velbebex.Interop.Windows.Bootstrap.RegisterTypes();
            container.Register<IViewLocator, ViewLocator>();
            container.Register<IApplicationModel, ApplicationModel>();
            // The IEventPublisher for the dialogs channel is resolved inside the factory, when the
            // factory runs, not at registration time. So the publisher only has to be registered
            // before IDialogService is first resolved.
            container.Register<IDialogService, DialogService>().Factory(type => new DialogService(container.Resolve<IEventPublisher>(ConstantsChannels.DialogsService)));
            container.Register<IMessageBoxService, DummyMessageBoxService>();
            container.Register<ISoundFactory, SoundFactory>();
            container.Register<ISleepNotifier, SleepNotifier>();
            container.Register<INativeThemeResolver, NativeThemeResolver>();
            container.Register<IClipboard, ClipboardService>();
            container.Register<IOpenFileDialog, OpenFileDialogBase>();
            container.Register<ISaveFileDialog, SaveDialogAdapter>();
            container.Register<OpenTemplateFileDialog>();
            container.Register<ViewportRequestRegister>();
            // Must come after the IViewLocator registration above, because RegisterViews resolves
            // it.
            RegisterViews();
        }

        /// <summary>
        /// Pairs view models with views in the resolved view locator. When a call site asks for the
        /// view of a view model type, the locator can use the view type registered here.
        /// </summary>
        private static void RegisterViews()
        {
            // Resolved by the name "ViewLocator". This depends on the IViewLocator registration
            // made earlier in RegisterServices.
            IViewLocator model = VelbebexIoC.Default.Resolve<IViewLocator>("ViewLocator");
            model.Register<SaveDialogViewModel, SaveDialogAdapter>();
            model.Register<FolderBrowserDialogViewModel, FolderDialogAdapter>();
            model.Register<ProbeMismatchDialogViewModel, ProbeMismatchDialogView>();
            model.Register<PowerIssuesViewModel, PowerIssuesView>();
            model.Register<ChannelGroupViewModel, ChannelGroupView>();
            model.Register<OpenDialogViewModel, OpenFileDialogBase>();
            model.Register<ConfirmationViewModel, ConfirmationView>();
            model.Register<ChannelSetupViewModel, ChannelSetupView>();
            model.Register<ProgressViewModel, ProgressView>();
            model.Register<SpinnerViewModel, SpinnerView>();
            model.Register<VehicleDetailsPropertiesViewModel, VehicleDetailsPropertiesView>();
            model.Register<TestAndMeasurementDialogComponentViewModel, TestAndMeasurementDialogComponentView>();
            model.Register<DeviceSelectionViewModel, DeviceSelectionView>();
            model.Register<UsageStatisticsNotificationViewModel, UsageStatisticsNotificationView>();
            model.Register<MessageViewModel, MessageView>();
            model.Register<DeviceLostViewModel, DeviceLostView>();
            model.Register<OpenTemplateFileDialogViewModel, OpenTemplateFileDialog>();
            model.Register<OpenMaskFileDialogViewModel, OpenMaskFileDialog>();
            model.Register<SaveFileActionDialogViewModel, SaveFileActionDialog>();
            model.Register<ExportDecoderActionDialogViewModel, ExportDecoderActionSaveDialog>();
            model.Register<OvervoltageResetConfirmationViewModel, OvervoltageResetConfirmationView>();
            model.Register<OpenActionDialogViewModel, OpenActionFileDialog>();
            model.Register<MeasurementsLoggingFilePathDialogViewModel, MeasurementsLoggingSaveDialog>();
            // The main window is registered like any other view, keyed by its view model.
            model.Register<MainWindowViewModel, GarraRio.Wpf.MainView.MainWindow>();
            model.Register<ToolbarTrayViewModel, ToolbarTrayView>();
            model.Register<FeedbackDialogViewModel, FeedbackDialogView>();
            model.Register<ValidationConfirmationViewModel, ValidationConfirmationView>();
            // The generic save dialog view model is registered once per payload type. Each closed
            // generic type maps to the adapter closed over the same type.
            model.Register<SelectFileSaveDialogViewModel<VcdsResultSet>, SaveFileDialogAdapter<VcdsResultSet>>();
            model.Register<SelectFileSaveDialogViewModel<DbcImportResultViewModel>, SaveFileDialogAdapter<DbcImportResultViewModel>>();
            model.Register<SelectFileSaveDialogViewModel<Velbebex.GarraRio.Reactive.Awg.AwgWaveform>, SaveFileDialogAdapter<Velbebex.GarraRio.Reactive.Awg.AwgWaveform>>();
            model.Register<SelectFileSaveDialogViewModel<Velbebex.ViewModels.Masks.MaskViewModel>, SaveFileDialogAdapter<Velbebex.ViewModels.Masks.MaskViewModel>>();
            model.Register<PrintCallerViewModel, PrintCallerView>();
            model.Register<SelectFileOpenDialogViewModel, SelectFileOpenDialog>();
            model.Register<TabbedLightboxViewModel, TabbedLightboxView>();
            model.Register<ExportFileDialogViewModel, ExportFileSaveDialog>();
            // When the feature flag returns any value other than the empty string, null included,
            // the flag decides. Otherwise the application feature table decides. Both lookups
            // default to false.
            if (FeatureFlag.GetValue("VCDS") != string.Empty
                ? FeatureFlag.IsEnabled("VCDS", false)
                : AppFeatures.FeatureSupported("VCDS", false))
            {
                // Only one of the two vehicle details view models gets a view, depending on the
                // VCDS setting.
                model.Register<ExtendedVehicleDetailsViewModel, ExtendedVehicleDetailsView>();
            }
            else
            {
                model.Register<VehicleDetailsViewModel, VehicleDetailsView>();
            }

            model.Register<SaveFileProcessViewModel, SaveFileProcessView>();
            model.Register<ExportDecoderCallbackLocationViewModel, ExportDecoderCallbackLocationView>();
            // The upper and lower limits view models both map to the same FailureLimitsViewBase
            // view type.
            model.Register<UpperLimitsViewModel, FailureLimitsViewBase>();
            model.Register<LowerLimitsViewModel, FailureLimitsViewBase>();
            model.Register<MeasurementEditSettingsViewModel, MeasurementEditSettingsView>();
            model.Register<UpdateDialogViewModel, UpdateDialogView>();
            model.Register<SetupWizardChannelSettingsViewModel, SetupWizardChannelSettingsView>();
            model.Register<SetupWizardSelectTestViewModel, SetupWizardSelectTestView>();
            model.Register<SetupWizardWarningsViewModel, SetupWizardWarningsView>();
            model.Register<AboutBoxViewModel, AboutBoxView>();
            model.Register<FailureLimitsViewModel, FailureLimitsView>();
            model.Register<ExportDecoderCallbackSourcesViewModel, ExportDecoderCallbackSourcesView>();
            model.Register<ShortcutsCategoryViewModel, ShortcutsCategoryView>();
            model.Register<ReferenceWaveformAddSectionViewModel, ReferenceWaveformManageSectionView>();
            model.Register<SoundCustomFilePreferenceViewModel, SoundCustomFilePreferenceView>();
            model.Register<ZeroOffsetResultsViewModel, ZeroOffsetResultsView>();
            model.Register<SetupByChannelLabelItemViewModel, SetupByChannelLabelItemView>();
            model.Register<SetupByChannelLabelViewModel, SetupByChannelLabelView>();
            model.Register<ZeroOffsetConfirmationViewModel, ZeroOffsetConfirmationView>();
            model.Register<SoundCallbackSoundPreferenceViewModel, SoundCallbackSoundPreferenceView>();
            model.Register<SaveCallbackLocationViewModel, SaveCallbackLocationView>();
            model.Register<ShortcutsItemViewModel, ShortcutsItemView>();
            model.Register<RunExternalCallbackLocationViewModel, RunExternalCallbackLocationView>();
            model.Register<RunExternalCallbackArgumentsViewModel, RunExternalCallbackArgumentsView>();
            model.Register<SaveCallbackSavePreferenceViewModel, SaveCallbackSavePreferenceView>();
            model.Register<AdvancedOptionItemViewModel, AdvancedOptionItemView>();
        }

        /// <summary>
        /// Registers ISynchronizer with a factory that builds the Synchronizer on the dispatcher
        /// thread. The lock and flag make the registration run at most once, even if Initialize is
        /// called again or from several threads.
        /// </summary>
        private static void RegisterSynchronizer()
        {
            lock (syncRoot)
            {
                if (synchronizerRegistered)
                {
                    return;
                }

                // Dispatcher.CurrentDispatcher is the dispatcher of the thread running this
                // method, so UI work scheduled through this scheduler goes to that thread at
                // Render priority.
                DispatcherScheduler scheduler = new DispatcherScheduler(Dispatcher.CurrentDispatcher, DispatcherPriority.Render);
                VelbebexIoC.Default.Register<ISynchronizer, Synchronizer>().Factory(type =>
                {
                    // The completion source carries the instance, or null, out of the dispatcher
                    // delegate back to the factory's caller.
                    var tcs = new TaskCompletionSource<ISynchronizer>();
                    // Dispatcher.Invoke is synchronous, so the Synchronizer is constructed on the
                    // dispatcher thread and the delegate has finished before Invoke returns.
                    scheduler.Dispatcher.Invoke(new Action(() =>
                    {
                        try
                        {
                            // The dispatcher scheduler handles UI-side work and the thread pool
                            // scheduler handles background work. The same exception handler is
                            // passed in for later failures.
                            tcs.SetResult(
                                new Synchronizer(scheduler, ThreadPoolScheduler.Instance, Velbebex.ViewModels.Bootstrap.SynchronizedExceptionHandler, 0));
                        }
                        catch (Exception exception)
                        {
                            // A construction failure is reported through the same handler given to
                            // the Synchronizer, and is not rethrown.
                            Velbebex.ViewModels.Bootstrap.SynchronizedExceptionHandler(exception);
                            // The factory then yields null for ISynchronizer, so callers resolving
                            // it must cope with a null result after a failure.
                            tcs.SetResult(null);
                        }
                    }));
                    // The task is already completed, because Invoke returned after the delegate
                    // set the result. Reading Result therefore returns at once.
                    return tcs.Task.Result;
                }).PreCreateInstance();

                // Set inside the lock after the registration call returns, so only a fully
                // completed registration stops later calls.
                synchronizerRegistered = true;
            }
        }
    }
}
