using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.MoreTools.OptionsPanel
{
    /// <summary>
    /// The More Tools panel: every tool, in groups; a tool is pressed here or made a favourite.
    /// </summary>
    public sealed partial class MoreToolsOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        /// <summary>The groups' title keys and the tools in each, by name.</summary>
        private static readonly (string Title, string[] Tools)[] Layout =
        {
            ("MoreToolsGroupMeasure", new[]
            {
                "Measurements", "Rulers", "Masks", "MathChannels", "ReferenceWaveforms", "DeepMeasure", "SerialDecoding",
                "Instruments", "Actions", "Annotations", "Notes",
            }),
            ("MoreToolsGroupFiles", new[]
            {
                "OpenFile", "SaveFile", "Print", "CopyAsImage", "CopyAsText", "WaveformLibrary", "WaveformManager",
            }),
            ("MoreToolsGroupSetup", new[]
            {
                "ConnectDevice", "ConnectDetect", "AutoSetup", "SetupWizard", "SetupByChannelLabel", "ChannelLabels",
                "VehicleDetails", "GuidedTests", "Viewports", "FullscreenMode", "ResetConfig", "Settings",
            }),
            ("MoreToolsGroupHelp", new[] { "Help", "About", "SendFeedback" }),
        };

        public MoreToolsOptionsPanelViewModel(IEnumerable<MoreToolsViewModelBase> tools)
        {
            var byKey = tools.ToDictionary(tool => tool.Key);
            Groups = new ObservableCollection<MoreToolsGroupViewModel>(Layout.Select(group =>
                new MoreToolsGroupViewModel(group.Title, group.Tools.Where(byKey.ContainsKey).Select(key => byKey[key]))));
        }

        public ObservableCollection<MoreToolsGroupViewModel> Groups { get; }
    }

    /// <summary>
    /// A group of tools in the More Tools panel.
    /// </summary>
    public sealed partial class MoreToolsGroupViewModel : ViewModelBase
    {
        public MoreToolsGroupViewModel(string titleResourceId, IEnumerable<MoreToolsViewModelBase> tools)
        {
            TitleResourceId = titleResourceId;
            Tools = new ObservableCollection<MoreToolsViewModelBase>(tools);
        }

        public string TitleResourceId { get; }

        /// <summary>The group's title, read from the program's strings by <see cref="TitleResourceId"/>.</summary>
        public string Title => VelbebexIoC.Default.Resolve<Localizer>().GetString(TitleResourceId);

        public ObservableCollection<MoreToolsViewModelBase> Tools { get; }
    }
}
