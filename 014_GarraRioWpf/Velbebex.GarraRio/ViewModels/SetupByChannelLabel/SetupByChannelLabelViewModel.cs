using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using Velbebex.ViewModels.SetupWizard;

namespace Velbebex.ViewModels.SetupByChannelLabel
{
    /// <summary>
    /// Sets the scope up by labelling each channel with the signal it will see: the label gives the channel's
    /// probe and range; a channel with no label is turned off. Apply sets the channels and keeps their labels
    /// (the channel-labels viewport shows them), and ends it.
    /// </summary>
    public sealed partial class SetupByChannelLabelViewModel : ViewModelBase
    {
        private readonly ScopeModel _model;

        public SetupByChannelLabelViewModel(ScopeModel model)
        {
            _model = model;
            var labels = TestSetups.Labels;
            Items = model.Channels.Select(channel => new SetupByChannelLabelItemViewModel(channel, labels)).ToList();
            ApplyCommand = new RelayCommand(Apply);
            CancelCommand = new RelayCommand(Dispose);
        }

        public IReadOnlyList<SetupByChannelLabelItemViewModel> Items { get; }

        public ICommand ApplyCommand { get; }

        public ICommand CancelCommand { get; }

        private void Apply()
        {
            ChannelSetupViewModel.Apply(_model, Items.Select(item => item.Setup));
            foreach (var item in Items)
            {
                _model.Channels.First(channel => channel.Name == item.ChannelName).Label = item.SelectedLabel;
            }

            Dispose();
        }
    }

    /// <summary>
    /// A channel and the label chosen for it, with the setup the label gives.
    /// </summary>
    public sealed partial class SetupByChannelLabelItemViewModel : ViewModelBase
    {
        private readonly ChannelSettings _channel;
        private readonly IReadOnlyDictionary<string, ChannelLabel> _labels;
        private string _selectedLabel;

        internal SetupByChannelLabelItemViewModel(ChannelSettings channel, IReadOnlyDictionary<string, ChannelLabel> labels)
        {
            _channel = channel;
            _labels = labels;
            _selectedLabel = channel.Label != null && labels.ContainsKey(channel.Label) ? channel.Label : null;
        }

        public string ChannelName => _channel.Name;

        /// <summary>
        /// The labels on offer, by name.
        /// </summary>
        public IEnumerable<string> Labels => _labels.Keys;

        /// <summary>
        /// The chosen label; null for none (the channel goes off). A name not on offer is refused.
        /// </summary>
        public string SelectedLabel
        {
            get => _selectedLabel;
            set
            {
                if ((value == null || _labels.ContainsKey(value)) && SetProperty(ref _selectedLabel, value))
                {
                    RaisePropertyChanged(nameof(Setup));
                    RaisePropertyChanged(nameof(IsDisabled));
                }
            }
        }

        /// <summary>
        /// Whether the channel goes off (no label).
        /// </summary>
        public bool IsDisabled => SelectedLabel == null;

        /// <summary>
        /// The channel's setup for its label (range, probe), or off.
        /// </summary>
        public ChannelItemViewModel Setup => SelectedLabel == null
            ? new ChannelItemViewModel(ChannelName, false, _channel.Range, _channel.ProbeName, _channel.ProbeScaling, _channel.ProbeUnit, _channel.Coupling)
            : _labels[SelectedLabel].ToChannelItem(ChannelName);
    }
}
