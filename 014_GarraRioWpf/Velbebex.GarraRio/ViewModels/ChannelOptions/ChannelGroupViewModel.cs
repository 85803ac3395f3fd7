using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// A channel's button in the channel group: its name, whether it is on, its range; a click shows the
    /// channel's options panel.
    /// </summary>
    public sealed partial class ChannelGroupViewModel : ViewModelBase
    {
        private bool _isPanelShown;

        public ChannelGroupViewModel(ChannelOptionsViewModel options)
        {
            Options = options;
            ShowPanel = new RelayCommand(() => IsPanelShown = !IsPanelShown);
            PropertyChangedEventHandler onChanged = (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == nameof(ChannelOptionsViewModel.Enabled) || e.PropertyName == nameof(ChannelOptionsViewModel.RangeText))
                    RaisePropertyChanged(e.PropertyName);
            };
            options.PropertyChanged += onChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => options.PropertyChanged -= onChanged));
        }

        public ChannelOptionsViewModel Options { get; }

        public string Name => Options.Name;

        public bool Enabled => Options.Enabled;

        public string RangeText => Options.RangeText;

        /// <summary>True while the channel's options panel is shown.</summary>
        public bool IsPanelShown
        {
            get => _isPanelShown;
            set => SetProperty(ref _isPanelShown, value);
        }

        /// <summary>Shows the options panel, or hides it when it is shown.</summary>
        public ICommand ShowPanel { get; }
    }

    /// <summary>
    /// The channel labels at the side of a viewport: the scope's channels, the place of the viewport's own
    /// channel among them, and the share of the viewport's height the labels take.
    /// </summary>
    public sealed partial class ChannelLabelsViewportMemberViewModel : ViewModelBase
    {
        private int _channelPosition = 1;
        private double _ratio;

        public ChannelLabelsViewportMemberViewModel(ObservableCollection<ChannelGroupViewModel> channels)
        {
            ChannelsCollection = channels;
            RatioChangeRequest = new RelayCommand<object>(parameter => Ratio = (double)parameter);
        }

        public ObservableCollection<ChannelGroupViewModel> ChannelsCollection { get; }

        /// <summary>The place, from 1, of the channel the labels are drawn at.</summary>
        public int ChannelPosition
        {
            get => _channelPosition;
            set => SetProperty(ref _channelPosition, value);
        }

        /// <summary>The share of the viewport's height above the labels' channel, which the view asks for as it resizes.</summary>
        public double Ratio
        {
            get => _ratio;
            private set => SetProperty(ref _ratio, value);
        }

        /// <summary>Takes the share the view gives as its parameter.</summary>
        public ICommand RatioChangeRequest { get; }
    }

    /// <summary>
    /// The channel options of the scope: a view model a channel and the channel group's buttons.
    /// </summary>
    public sealed partial class ChannelOptionsPanelViewModel : ViewModelBase
    {
        public ChannelOptionsPanelViewModel(DeviceController controller)
        {
            Channels = controller.ScopeModel.Channels.Select(settings => ShouldDispose(new ChannelOptionsViewModel(controller, settings))).ToList().AsReadOnly();
            ChannelGroups = new ObservableCollection<ChannelGroupViewModel>(Channels.Select(channel => ShouldDispose(new ChannelGroupViewModel(channel))));
            ChannelLabels = ShouldDispose(new ChannelLabelsViewportMemberViewModel(ChannelGroups));
            // The channels' options, and through them their buttons, read their channels again as settings are applied
            // (a reset, a file opened).
            EventHandler applied = (sender, e) =>
            {
                foreach (var channel in Channels)
                    channel.OnSettingsApplied();
            };
            controller.ScopeModel.SettingsApplied += applied;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => controller.ScopeModel.SettingsApplied -= applied));
        }

        public ReadOnlyCollection<ChannelOptionsViewModel> Channels { get; }

        public ObservableCollection<ChannelGroupViewModel> ChannelGroups { get; }

        public ChannelLabelsViewportMemberViewModel ChannelLabels { get; }
    }
}
