/*
 * Declares one toolbar button view model per tool. Each constructor only passes the tool it stands
 * for on to ToolbarItemViewModelBase. The tools panel view models create these through
 * CreateToolbarItem, handing themselves in. The favourites tray keeps one button per favourite
 * tool, finds it again by comparing its tool, and disposes it when the tool leaves the favourites.
 * Every class here is partial and adds nothing else in this file.
 */
namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    public sealed partial class AboutToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// AboutToolsPanelViewModel passes itself here; the tray relies on this tool being the very
        /// instance that created the button.
        /// </summary>
        public AboutToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class ActionsToolbarViewModel : ToolbarItemViewModelBase
    {
        public ActionsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class AutoSetupToolbarViewModel : ToolbarItemViewModelBase
    {
        public AutoSetupToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class ChannelLabelsToolbarViewModel : ToolbarItemViewModelBase
    {
        public ChannelLabelsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class ConnectDetectToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// Distinct from ConnectDeviceToolbarViewModel; each one pairs only with its own tools
        /// panel class.
        /// </summary>
        public ConnectDetectToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class ConnectDeviceToolbarViewModel : ToolbarItemViewModelBase
    {
        public ConnectDeviceToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class CopyAsImageToolbarViewModel : ToolbarItemViewModelBase
    {
        public CopyAsImageToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class CopyAsTextToolbarViewModel : ToolbarItemViewModelBase
    {
        public CopyAsTextToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class DeepMeasureToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// Built by DeepMeasureToolsPanelViewModel; the properties sheet's deep measure entry uses
        /// the PressButton of that same tool instance.
        /// </summary>
        public DeepMeasureToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class FullscreenModeToolbarViewModel : ToolbarItemViewModelBase
    {
        public FullscreenModeToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class GuidedTestsToolbarViewModel : ToolbarItemViewModelBase
    {
        public GuidedTestsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class HelpToolbarViewModel : ToolbarItemViewModelBase
    {
        public HelpToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class InstrumentsToolbarViewModel : ToolbarItemViewModelBase
    {
        public InstrumentsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class MasksToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// Built by MasksToolsPanelViewModel, whose PressButton also drives the sheet's masks
        /// entry.
        /// </summary>
        public MasksToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class MathChannelsToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// Built by MathChannelsToolsPanelViewModel, whose PressButton also drives the sheet's
        /// maths channel entry.
        /// </summary>
        public MathChannelsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class MeasurementsToolbarViewModel : ToolbarItemViewModelBase
    {
        public MeasurementsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class NotesToolbarViewModel : ToolbarItemViewModelBase
    {
        public NotesToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class OpenDialogToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// Built by OpenFileToolsPanelViewModel; the two names differ, so search by that class when
        /// tracing this button.
        /// </summary>
        public OpenDialogToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class PrintToolbarViewModel : ToolbarItemViewModelBase
    {
        public PrintToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class ReferenceWaveformToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// Built by ReferenceWaveformsToolsPanelViewModel, whose PressButton also drives the
        /// sheet's reference waveform entry.
        /// </summary>
        public ReferenceWaveformToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class ResetConfigurationToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// Built by ResetConfigToolsPanelViewModel; the names differ here as well.
        /// </summary>
        public ResetConfigurationToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class RulersToolbarViewModel : ToolbarItemViewModelBase
    {
        public RulersToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class SaveDialogToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// Built by SaveFileToolsPanelViewModel; the names differ here as well.
        /// </summary>
        public SaveDialogToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class SendFeedbackToolbarViewModel : ToolbarItemViewModelBase
    {
        public SendFeedbackToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class SerialDecodingToolbarViewModel : ToolbarItemViewModelBase
    {
        public SerialDecodingToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class SettingsToolbarViewModel : ToolbarItemViewModelBase
    {
        public SettingsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class SetupByChannelLabelToolbarViewModel : ToolbarItemViewModelBase
    {
        public SetupByChannelLabelToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class SetupWizardToolbarViewModel : ToolbarItemViewModelBase
    {
        public SetupWizardToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class VehicleDetailsToolbarViewModel : ToolbarItemViewModelBase
    {
        public VehicleDetailsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class ViewportsToolbarViewModel : ToolbarItemViewModelBase
    {
        public ViewportsToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class WaveformLibraryToolbarViewModel : ToolbarItemViewModelBase
    {
        public WaveformLibraryToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }

    public sealed partial class WaveformManagerToolbarViewModel : ToolbarItemViewModelBase
    {
        /// <summary>
        /// The tools panel entries whose CreateToolbarItem returns null, annotations and More
        /// Tools, never get a button of this kind.
        /// </summary>
        public WaveformManagerToolbarViewModel(MoreToolsViewModelBase tool)
            : base(tool)
        {
        }
    }
}
