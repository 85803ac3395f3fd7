using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.Masks;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The masks' options for a channel, opened from the Masks tool.
    /// </summary>
    public sealed partial class MaskOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        public MaskOptionsPanelViewModel(string channelName)
        {
            ChannelName = channelName;
            Options = VelbebexIoC.Default.Resolve<MasksViewModel>();
        }

        /// <summary>The channel whose waveform the masks test.</summary>
        public string ChannelName { get; }
    }
}
