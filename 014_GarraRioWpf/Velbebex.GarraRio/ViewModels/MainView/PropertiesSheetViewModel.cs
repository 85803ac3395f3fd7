using System;
using System.Linq;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.DigitalChannels;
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
        public PropertiesSheetViewModel(DeviceController controller, OptionsPanelViewModel optionsPanel, ToolsPanelViewModel toolsPanel)
        {
            ToolsPanel = toolsPanel;
            ChannelProperties = new PropertiesGroupViewModel(controller.ScopeModel.Channels.Select(channel =>
                ShouldDispose(new ChannelPropertiesViewModel(channel, optionsPanel))));
            // The channels' entries read their channels again as settings are applied (a reset, a file opened).
            EventHandler applied = (sender, e) =>
            {
                foreach (var item in ChannelProperties.Items)
                    item.Invalidate();
            };
            controller.ScopeModel.SettingsApplied += applied;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => controller.ScopeModel.SettingsApplied -= applied));
            DigitalChannels = controller.HasDigitalInputs ? VelbebexIoC.Default.Resolve<DigitalChannelsViewModel>() : null;
            ShowAreaGroups(toolsPanel);
        }

        /// <summary>The input channels.</summary>
        public PropertiesGroupViewModel ChannelProperties { get; }

        /// <summary>
        /// The digital inputs of a device that has them: an entry a port (opening the digital channels' options),
        /// then one a group made of them (opening the group's); null while the device has none.
        /// </summary>
        public DigitalChannelsViewModel DigitalChannels { get; }

        public PropertiesGroupViewModel MathsChannelProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel ReferenceWaveformProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel SerialDecoderProperties { get; } = new PropertiesGroupViewModel();

        /// <summary>Deep measure's entry, while it is enabled.</summary>
        public PropertiesGroupViewModel DeepMeasureProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel MasksGroupProperties { get; } = new PropertiesGroupViewModel();

        public PropertiesGroupViewModel ActionsProperties { get; } = new PropertiesGroupViewModel();

        public ToolsPanelViewModel ToolsPanel { get; }
    }
}
