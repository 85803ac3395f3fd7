using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The measurements' options, opened from the Measurements tool.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class MeasurementsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MeasurementsOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The maths channels' library, opened from the Maths Channels tool.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class MathLibraryOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MathLibraryOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The reference waveforms' options, opened from the Reference Waveforms tool.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class ReferenceWaveformOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public ReferenceWaveformOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The rulers' options, opened from the Rulers tool.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class RulersOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public RulersOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The signal generator's options.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class SignalGeneratorOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public SignalGeneratorOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The digital channels' options.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class DigitalChannelsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public DigitalChannelsOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The options of a group of digital channels.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class DigitalGroupOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public DigitalGroupOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The deep measure's options, opened from the Deep Measure tool.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class DeepMeasureOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public DeepMeasureOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The actions on events, opened from the Actions tool.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class ActionOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public ActionOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }

    /// <summary>
    /// The program's settings, opened from the Settings tool.
    /// What it shows is given by the area that owns those options.
    /// </summary>
    public sealed partial class SettingsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public SettingsOptionsPanelViewModel()
        {
            object options = null;
            CreateOptions(ref options);
            Options = options;
        }

        partial void CreateOptions(ref object options);
    }
}
