using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Dialogs.ProbeMismatch
{
    /// <summary>
    /// Compares the probe each channel's settings name (e.g. those of a file just opened) with the probe found
    /// on the channel. The user takes the probes found, or forces the settings as they are; either ends it.
    /// </summary>
    public sealed partial class ProbeMismatchDialogViewModel : ViewModelBase
    {
        public ProbeMismatchDialogViewModel(ScopeModel model, IReadOnlyDictionary<string, string> foundProbes)
        {
            Items = model.Channels
                .Select(channel => new ProbeMismatchItemViewModel(channel, foundProbes.TryGetValue(channel.Name, out string found) ? found : null))
                .ToList();
            UseFoundProbes = new RelayCommand(() =>
            {
                foreach (var item in Items)
                {
                    item.UseFoundProbe();
                }

                Dispose();
            });
            Force = new RelayCommand(Dispose);
        }

        public IReadOnlyList<ProbeMismatchItemViewModel> Items { get; }

        /// <summary>
        /// Whether any channel that is on expects another probe than the one found.
        /// </summary>
        public bool HasMismatch => Items.Any(item => item.State == ProbeMatchItemState.NotMatched);

        /// <summary>
        /// Sets each mismatched channel to the probe found on it.
        /// </summary>
        public ICommand UseFoundProbes { get; }

        /// <summary>
        /// Keeps the settings as they are.
        /// </summary>
        public ICommand Force { get; }
    }

    /// <summary>
    /// A channel's expected and found probe.
    /// </summary>
    public sealed partial class ProbeMismatchItemViewModel : ViewModelBase
    {
        private readonly ChannelSettings _channel;
        private bool _popupCloseEventSource;

        internal ProbeMismatchItemViewModel(ChannelSettings channel, string foundProbe)
        {
            _channel = channel;
            FoundProbe = foundProbe ?? "x1";
        }

        public string ChannelName => _channel.Name;

        public string ExpectedProbe => _channel.ProbeName;

        /// <summary>
        /// The probe on the channel; a channel with no probe that identifies itself reads as a plain x1.
        /// </summary>
        public string FoundProbe { get; }

        public ProbeMatchItemState State => !_channel.Enabled ? ProbeMatchItemState.NotRequired
            : ExpectedProbe == FoundProbe ? ProbeMatchItemState.Matched
            : ProbeMatchItemState.NotMatched;

        /// <summary>
        /// Changes each time the found-probe popup of the item is to close.
        /// </summary>
        public bool PopupCloseEventSource
        {
            get => _popupCloseEventSource;
            private set => SetProperty(ref _popupCloseEventSource, value);
        }

        internal void UseFoundProbe()
        {
            if (State != ProbeMatchItemState.NotMatched)
            {
                return;
            }

            _channel.ProbeName = FoundProbe;
            _channel.ProbeScaling = FoundProbe.StartsWith("x") && double.TryParse(FoundProbe.Substring(1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double scaling) ? scaling : 1;
            RaisePropertyChanged(nameof(ExpectedProbe));
            RaisePropertyChanged(nameof(State));
            PopupCloseEventSource = !PopupCloseEventSource;
        }
    }
}
