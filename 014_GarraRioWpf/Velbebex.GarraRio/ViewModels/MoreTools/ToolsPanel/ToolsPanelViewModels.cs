/*
 * Pairs each tools panel entry with its toolbar button. CreateToolbarItem builds a fresh button
 * around the entry itself, or returns null for an entry that has no button. The favourites tray
 * calls it only when no existing button already matches the tool. It takes ownership of what it
 * gets, inserting the button in tools-panel order and disposing it once the tool stops being a
 * favourite. The properties sheet separately looks four of these classes up by type in the panel's
 * Tools and reads their PressButton commands.
 */
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    public sealed partial class AboutToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Passes this, so the button's Tool is this panel entry; the tray matches buttons to
        /// favourites by that reference. Every call returns a new instance.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => new AboutToolbarViewModel(this);
    }

    public sealed partial class ActionsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new ActionsToolbarViewModel(this);
    }

    public sealed partial class AnnotationsToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Returns null, so the favourites tray skips this tool without advancing its insert
        /// position and an annotations favourite takes no slot. Because nothing is kept for it, the
        /// tray asks again at each update.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => null;
    }

    public sealed partial class AutoSetupToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new AutoSetupToolbarViewModel(this);
    }

    public sealed partial class ChannelLabelsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new ChannelLabelsToolbarViewModel(this);
    }

    public sealed partial class ConnectDetectToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new ConnectDetectToolbarViewModel(this);
    }

    public sealed partial class ConnectDeviceToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new ConnectDeviceToolbarViewModel(this);
    }

    public sealed partial class CopyAsImageToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new CopyAsImageToolbarViewModel(this);
    }

    public sealed partial class CopyAsTextToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new CopyAsTextToolbarViewModel(this);
    }

    public sealed partial class DeepMeasureToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// The properties sheet finds this class with Single() among the panel's Tools, so exactly
        /// one instance must be there.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => new DeepMeasureToolbarViewModel(this);
    }

    public sealed partial class FullscreenModeToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new FullscreenModeToolbarViewModel(this);
    }

    public sealed partial class GuidedTestsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new GuidedTestsToolbarViewModel(this);
    }

    public sealed partial class HelpToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new HelpToolbarViewModel(this);
    }

    public sealed partial class InstrumentsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new InstrumentsToolbarViewModel(this);
    }

    public sealed partial class MasksToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Looked up the same way for the sheet's masks entry, so exactly one instance must be in
        /// Tools.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => new MasksToolbarViewModel(this);
    }

    public sealed partial class MathChannelsToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Looked up the same way for the sheet's maths channel entry.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => new MathChannelsToolbarViewModel(this);
    }

    public sealed partial class MeasurementsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new MeasurementsToolbarViewModel(this);
    }

    public sealed partial class NotesToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new NotesToolbarViewModel(this);
    }

    public sealed partial class OpenFileToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Returns OpenDialogToolbarViewModel, whose name does not follow this class's.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => new OpenDialogToolbarViewModel(this);
    }

    public sealed partial class PrintToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new PrintToolbarViewModel(this);
    }

    public sealed partial class ReferenceWaveformsToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Looked up the same way for the sheet's reference waveform entry.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => new ReferenceWaveformToolbarViewModel(this);
    }

    public sealed partial class ResetConfigToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Returns ResetConfigurationToolbarViewModel, the longer form of this class's name.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => new ResetConfigurationToolbarViewModel(this);
    }

    public sealed partial class RulersToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new RulersToolbarViewModel(this);
    }

    public sealed partial class SaveFileToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Returns SaveDialogToolbarViewModel, whose name does not follow this class's.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => new SaveDialogToolbarViewModel(this);
    }

    public sealed partial class SendFeedbackToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new SendFeedbackToolbarViewModel(this);
    }

    public sealed partial class SerialDecodingToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new SerialDecodingToolbarViewModel(this);
    }

    public sealed partial class SettingsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new SettingsToolbarViewModel(this);
    }

    public sealed partial class SetupByChannelLabelToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new SetupByChannelLabelToolbarViewModel(this);
    }

    public sealed partial class SetupWizardToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new SetupWizardToolbarViewModel(this);
    }

    public sealed partial class VehicleDetailsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new VehicleDetailsToolbarViewModel(this);
    }

    public sealed partial class ViewportsToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new ViewportsToolbarViewModel(this);
    }

    public sealed partial class WaveformLibraryToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new WaveformLibraryToolbarViewModel(this);
    }

    public sealed partial class WaveformManagerToolsPanelViewModel : MoreToolsViewModelBase
    {
        public override ToolbarItemViewModelBase CreateToolbarItem() => new WaveformManagerToolbarViewModel(this);
    }

    /// <summary>
    /// The first entry of the tools panel: opens the More Tools panel, where every tool is.
    /// </summary>
    public sealed partial class MoreToolsToolsPanelViewModel : MoreToolsViewModelBase
    {
        /// <summary>
        /// Returns null like the annotations entry, so even as a favourite this entry never gets a
        /// button in the favourites toolbar.
        /// </summary>
        public override ToolbarItemViewModelBase CreateToolbarItem() => null;
    }
}
