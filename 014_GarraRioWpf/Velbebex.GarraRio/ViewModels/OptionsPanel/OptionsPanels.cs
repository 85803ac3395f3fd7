using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Layouts;
using Velbebex.Services.OptionsPanel;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Actions;
using Velbebex.ViewModels.DeepMeasure;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.MathsChannels;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.ReferenceWaveforms;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The measurements' options, opened from the Measurements tool.
    /// </summary>
    public sealed partial class MeasurementsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MeasurementsOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<MeasurementsViewModel>();
        }
    }

    /// <summary>
    /// The maths channels' library, opened from the Maths Channels tool.
    /// </summary>
    public sealed partial class MathLibraryOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MathLibraryOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<MathsChannelsViewModel>();
        }
    }

    /// <summary>
    /// The reference waveforms' options, opened from the Reference Waveforms tool.
    /// </summary>
    public sealed partial class ReferenceWaveformOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public ReferenceWaveformOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<ReferenceWaveformAddSectionViewModel>();
        }
    }

    /// <summary>
    /// The rulers' options, opened from the Rulers tool.
    /// </summary>
    public sealed partial class RulersOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        /// <summary>The rulers of the graph the rulers' tool acts on; none while there is no graph.</summary>
        public RulersOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<MainViewportGridViewModel>().SelectedGraph?.Rulers;
        }
    }

    /// <summary>
    /// The signal generator's options, opened from its button in the toolbar tray.
    /// </summary>
    public sealed partial class SignalGeneratorOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public SignalGeneratorOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<SignalGeneratorOptionsViewModel>();
        }
    }

    /// <summary>
    /// The serial-decoding wizard, opened from the Serial Decoding tool.
    /// </summary>
    public sealed partial class SerialDecodingOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public SerialDecodingOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<SerialDecodingWizardViewModel>();
        }
    }

    /// <summary>
    /// The digital channels' options (ports, pins, a new group), opened from a digital port's entry in the
    /// properties sheet.
    /// </summary>
    public sealed partial class DigitalChannelsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public DigitalChannelsOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<DigitalChannelsViewModel>();
        }
    }

    /// <summary>
    /// The options of a group of digital channels, opened from the group's entry in the properties sheet.
    /// </summary>
    public sealed partial class DigitalGroupOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public DigitalGroupOptionsPanelViewModel(DigitalGroupViewModel group)
        {
            Options = group;
        }

        /// <inheritdoc />
        public override bool IsSamePanel(OptionsPanelViewModelBase other) =>
            other is DigitalGroupOptionsPanelViewModel groupPanel && groupPanel.Options == Options;
    }

    /// <summary>
    /// The deep measure's options, opened from the Deep Measure tool.
    /// </summary>
    public sealed partial class DeepMeasureOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public DeepMeasureOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<DeepMeasureViewModel>();
        }
    }

    /// <summary>
    /// The actions on events, opened from the Actions tool.
    /// </summary>
    public sealed partial class ActionOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public ActionOptionsPanelViewModel()
        {
            Options = VelbebexIoC.Default.Resolve<ActionsViewModel>();
        }
    }

    /// <summary>
    /// The program's settings, opened from the Settings tool.
    /// </summary>
    public sealed partial class SettingsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public SettingsOptionsPanelViewModel()
        {
            Options = new SettingsViewModel(VelbebexIoC.Default.Resolve<Localizer>(), VelbebexIoC.Default.Resolve<SettingsStore>(),
                Theme.Instance, LayoutPreferences.Instance);
        }
    }
}
