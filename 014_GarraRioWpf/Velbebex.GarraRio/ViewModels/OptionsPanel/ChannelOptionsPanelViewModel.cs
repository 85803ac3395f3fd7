using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using ChannelOptions = Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options of one input channel, opened from the channel's entry in the properties sheet.
    /// </summary>
    public sealed partial class ChannelOptionsPanelViewModel : OptionsPanelViewModelBase
    {
        private bool _isSelected;
        private bool _isManageProbesWithinScrollablePanelCutOff;

        public ChannelOptionsPanelViewModel(ChannelSettings channel)
        {
            Channel = channel;
            Selected = new RelayCommand(() => IsSelected = true);
            Unselected = new RelayCommand(() => IsSelected = false);
            Options = VelbebexIoC.Default.Resolve<ChannelOptions.ChannelOptionsPanelViewModel>().Channels.Single(c => c.Name == channel.Name);
        }

        /// <summary>The model's channel whose options these are.</summary>
        public ChannelSettings Channel { get; }

        public string ChannelName => Channel.Name;

        /// <summary>True while the panel's channel tab is the one shown.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            private set => SetProperty(ref _isSelected, value);
        }

        /// <summary>The channel tab has been shown.</summary>
        public ICommand Selected { get; }

        /// <summary>The channel tab has been left, or the panel shows another channel.</summary>
        public ICommand Unselected { get; }

        /// <summary>
        /// True when the probe controls need more height than the panel leaves them, so the manage-probes
        /// button scrolls with them rather than staying fixed below.
        /// </summary>
        public bool IsManageProbesWithinScrollablePanelCutOff
        {
            get => _isManageProbesWithinScrollablePanelCutOff;
            set => SetProperty(ref _isManageProbesWithinScrollablePanelCutOff, value);
        }

        /// <inheritdoc />
        public override bool IsSamePanel(OptionsPanelViewModelBase other) =>
            other is ChannelOptionsPanelViewModel channelPanel && channelPanel.ChannelName == ChannelName;
    }
}
