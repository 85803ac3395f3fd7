using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.OptionsPanel;

namespace Velbebex.ViewModels.ViewModels.MainView.Properties.Channels
{
    /// <summary>
    /// A channel's entry in the properties sheet: whether it is on, its range and probe; pressing it opens the
    /// channel's options, and the entry shows selected while they are open.
    /// </summary>
    public sealed partial class ChannelPropertiesViewModel : ViewModelBase
    {
        private readonly ChannelSettings _channel;
        private readonly OptionsPanelViewModel _optionsPanel;

        public ChannelPropertiesViewModel(ChannelSettings channel, OptionsPanelViewModel optionsPanel)
        {
            _channel = channel;
            _optionsPanel = optionsPanel;
            ShowOptions = new RelayCommand(() => optionsPanel.Show(new ChannelOptionsPanelViewModel(channel)));
            optionsPanel.PropertyChanged += OnOptionsPanelChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => optionsPanel.PropertyChanged -= OnOptionsPanelChanged));
        }

        public string Name => _channel.Name;

        /// <summary>Whether the channel is on: the model's setting.</summary>
        public bool IsEnabled
        {
            get => _channel.Enabled;
            set
            {
                if (_channel.Enabled == value)
                    return;
                _channel.Enabled = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>E.g. "±5 V", or "±50 A" through a current probe.</summary>
        public string RangeText => "\u00B1" + _channel.Range.ToString("G4", CultureInfo.CurrentCulture) + " " + _channel.ProbeUnit;

        public string ProbeName => _channel.ProbeName;

        /// <summary>True while the options panel shows this channel's options.</summary>
        public bool IsSelected => _optionsPanel.Panel is ChannelOptionsPanelViewModel panel && panel.ChannelName == Name;

        /// <summary>Opens the channel's options, or closes them when they are open.</summary>
        public ICommand ShowOptions { get; }

        private void OnOptionsPanelChanged(object sender, PropertyChangedEventArgs e)
        {
            // What the options panel set shows when it closes or moves on.
            if (e.PropertyName == nameof(OptionsPanelViewModel.Panel))
                Invalidate();
        }
    }
}
