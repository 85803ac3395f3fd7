using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.Devices;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Dialogs.ChannelSetup
{
    /// <summary>
    /// Shows the channel setup proposed (by the setup wizard or the channel labels) and asks the user to apply
    /// it. Yes sets the scope's channels as proposed; Cancel leaves them. Either ends the dialog.
    /// </summary>
    public sealed partial class ChannelSetupViewModel : ViewModelBase
    {
        private readonly ScopeModel _model;

        public ChannelSetupViewModel(ScopeModel model, IEnumerable<ChannelItemViewModel> proposed)
        {
            _model = model;
            Items = proposed.ToList();
            Yes = new RelayCommand(() =>
            {
                Apply(_model, Items);
                Applied = true;
                Dispose();
            });
            Cancel = new RelayCommand(Dispose);
        }

        public IReadOnlyList<ChannelItemViewModel> Items { get; }

        /// <summary>
        /// True once the setup is applied.
        /// </summary>
        public bool Applied { get; private set; }

        public ICommand Yes { get; }

        public ICommand Cancel { get; }

        /// <summary>
        /// Sets the channels of <paramref name="model"/> as <paramref name="proposed"/> gives them.
        /// </summary>
        internal static void Apply(ScopeModel model, IEnumerable<ChannelItemViewModel> proposed)
        {
            foreach (var item in proposed)
            {
                item.ApplyTo(model.Channels.First(channel => channel.Name == item.ChannelName));
            }
        }
    }

    /// <summary>
    /// A channel's proposed setup: on or off, its range (from -<see cref="RangeMax"/> to <see cref="RangeMax"/>)
    /// and its probe.
    /// </summary>
    public sealed partial class ChannelItemViewModel : ViewModelBase
    {
        public ChannelItemViewModel(string channelName, bool enabled, double range, string probeName, double probeScaling, string probeUnit, ChannelCouplings coupling = ChannelCouplings.DC)
        {
            Coupling = coupling;
            ChannelName = channelName;
            Enabled = enabled;
            RangeMax = range;
            ProbeName = probeName;
            ProbeScaling = probeScaling;
            ProbeUnit = probeUnit;
        }

        public string ChannelName { get; }

        public bool Enabled { get; }

        public double RangeMin => -RangeMax;

        public double RangeMax { get; }

        public string ProbeName { get; }

        public double ProbeScaling { get; }

        public string ProbeUnit { get; }

        public ChannelCouplings Coupling { get; }

        internal void ApplyTo(ChannelSettings channel)
        {
            channel.Enabled = Enabled;
            if (!Enabled)
            {
                return;
            }

            channel.Range = RangeMax;
            channel.ProbeName = ProbeName;
            channel.ProbeScaling = ProbeScaling;
            channel.ProbeUnit = ProbeUnit;
            channel.Coupling = Coupling;
        }
    }
}
