using System.Linq;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.Timebase;
using Velbebex.ViewModels.Triggers;
using ChannelOptions = Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.OptionsPanel
{
    // The options that area 25 gives the panels: its view models, each made once over the model's device
    // controller (ChannelOptionsRegistrations).

    public sealed partial class ChannelOptionsPanelViewModel
    {
        partial void CreateOptions(ChannelSettings channel, ref object options) =>
            options = VelbebexIoC.Default.Resolve<ChannelOptions.ChannelOptionsPanelViewModel>().Channels.Single(c => c.Name == channel.Name);
    }

    public sealed partial class TimebaseOptionsPanelViewModel
    {
        partial void CreateOptions(ScopeModel model, ref object options) =>
            options = VelbebexIoC.Default.Resolve<TimebaseOptionsViewModel>();
    }

    public sealed partial class SignalGeneratorOptionsPanelViewModel
    {
        partial void CreateOptions(ref object options) =>
            options = VelbebexIoC.Default.Resolve<SignalGeneratorGroupViewModel>();
    }
}

namespace GarraRio.ViewModels
{
    public sealed partial class TriggerOptionsPanelViewModel
    {
        partial void CreateOptions(ScopeModel model, ref object options) =>
            options = VelbebexIoC.Default.Resolve<TriggerOptionsViewModel>();
    }
}
