using Velbebex.Services.OptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The masks' options for a channel, opened from the Masks tool. What it shows is given by the area that
    /// owns the masks.
    /// </summary>
    public sealed partial class MaskOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MaskOptionsPanelViewModel(string channelName)
        {
            ChannelName = channelName;
            object options = null;
            CreateOptions(channelName, ref options);
            Options = options;
        }

        /// <summary>The channel whose waveform the masks test.</summary>
        public string ChannelName { get; }

        partial void CreateOptions(string channelName, ref object options);
    }
}
