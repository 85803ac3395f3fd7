using System;
using System.Collections.ObjectModel;
using System.Reactive.Concurrency;
using GarraRio.ViewModels;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MoreTools.Toolbar;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.SignalGenerator;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The main window's toolbars: capture mode, run/stop, buffers, timebase, trigger, signal generator and More
    /// Tools. The buffers, timebase, trigger and signal generator toolbars open their options in the options panel.
    /// </summary>
    public sealed partial class ToolbarTrayViewModel : ViewModelBase
    {
        public ToolbarTrayViewModel(DeviceController controller, OptionsPanelViewModel optionsPanel, Action showMoreTools, IScheduler scheduler)
        {
            var model = controller.ScopeModel;
            CaptureMode = ShouldDispose(new CaptureModeToolbarViewModel(model, scheduler));
            CapturePlayback = ShouldDispose(new CapturePlaybackToolbarViewModel(controller, scheduler));
            WaveformBuffer = ShouldDispose(new WaveformBufferToolbarViewModel(model,
                () => optionsPanel.Show(new WaveformNavigatorOptionsPanelViewModel(model)), scheduler));
            Timebase = ShouldDispose(new TimebaseToolbarViewModel(controller, () => optionsPanel.Show(new TimebaseOptionsPanelViewModel(model))));
            TriggerOptions = ShouldDispose(new TriggerOptionsToolbarViewModel(model, () => optionsPanel.Show(new TriggerOptionsPanelViewModel(model))));
            SignalGenerator = ShouldDispose(new SignalGeneratorGroupViewModel(VelbebexIoC.Default.Resolve<SignalGeneratorOptionsViewModel>(),
                () => optionsPanel.Show(new SignalGeneratorOptionsPanelViewModel())));
            MoreTools = ShouldDispose(new MoreToolsToolbarViewModel(showMoreTools));
            Toolbars = new ObservableCollection<ViewModelBase> { CaptureMode, CapturePlayback, WaveformBuffer, Timebase, TriggerOptions, SignalGenerator, MoreTools };

            // The timebase and the trigger are set in their options panels too, and by the settings applied from
            // a reset or a file: the toolbars read them again as a panel closes and as settings are applied.
            System.ComponentModel.PropertyChangedEventHandler panelChanged = (sender, e) =>
            {
                if (e.PropertyName != nameof(OptionsPanelViewModel.Panel))
                    return;
                Timebase.Invalidate();
                TriggerOptions.Invalidate();
            };
            optionsPanel.PropertyChanged += panelChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => optionsPanel.PropertyChanged -= panelChanged));
            EventHandler applied = (sender, e) =>
            {
                Timebase.Invalidate();
                TriggerOptions.Invalidate();
            };
            model.SettingsApplied += applied;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => model.SettingsApplied -= applied));
        }

        /// <summary>The toolbars, in the order the tray shows them.</summary>
        public ObservableCollection<ViewModelBase> Toolbars { get; }

        public CaptureModeToolbarViewModel CaptureMode { get; }

        public CapturePlaybackToolbarViewModel CapturePlayback { get; }

        public WaveformBufferToolbarViewModel WaveformBuffer { get; }

        public TimebaseToolbarViewModel Timebase { get; }

        public TriggerOptionsToolbarViewModel TriggerOptions { get; }

        /// <summary>The signal generator's button: whether it is on; a click opens its options.</summary>
        public SignalGeneratorGroupViewModel SignalGenerator { get; }

        public MoreToolsToolbarViewModel MoreTools { get; }
    }
}
