using System.Linq;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.OptionsPanel;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.ViewModels.MainView.Properties;
using Velbebex.ViewModels.ViewModels.MainView.Properties.Channels;

namespace Velbebex.ViewModels.ViewModels.MainView
{
    /// <summary>
    /// The properties sheet beside the scope display: an entry for each channel, then the entries the areas
    /// add (maths channels, reference waveforms, serial decoders ...), and the tools panel below.
    /// </summary>
    public sealed partial class PropertiesSheetViewModel : ViewModelBase
    {
        public PropertiesSheetViewModel(ScopeModel model, OptionsPanelViewModel optionsPanel, ToolsPanelViewModel toolsPanel)
        {
            ToolsPanel = toolsPanel;
            ChannelProperties = new PropertiesGroupViewModel(model.Channels.Select(channel =>
                ShouldDispose(new ChannelPropertiesViewModel(channel, optionsPanel))));
            ShowAreaGroups(toolsPanel);
        }

        /// <summary>The input channels.</summary>
        public PropertiesGroupViewModel ChannelProperties { get; }

        public PropertiesGroupViewModel DigitalChannelsProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel MathsChannelProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel ReferenceWaveformProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel SerialDecoderProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel DeepMeasureProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel DigitalGroupProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel MasksGroupProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel ActionsProperties { get; } = new PropertiesGroupViewModel();

        public ToolsPanelViewModel ToolsPanel { get; }
    }
}
