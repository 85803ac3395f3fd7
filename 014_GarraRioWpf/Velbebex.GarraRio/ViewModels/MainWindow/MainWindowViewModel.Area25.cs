using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Awg;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.Timebase;
using Velbebex.ViewModels.Triggers;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The main window's panels of the channels, digital channels, timebase, trigger and AWG editor, resolved
    /// when first shown.
    /// </summary>
    public sealed partial class MainWindowViewModel
    {
        public ChannelOptionsPanelViewModel ChannelOptions => VelbebexIoC.Default.Resolve<ChannelOptionsPanelViewModel>();

        public DigitalChannelsViewModel DigitalChannels => VelbebexIoC.Default.Resolve<DigitalChannelsViewModel>();

        public TimebaseOptionsViewModel Timebase => VelbebexIoC.Default.Resolve<TimebaseOptionsViewModel>();

        public TriggerOptionsViewModel Trigger => VelbebexIoC.Default.Resolve<TriggerOptionsViewModel>();

        public AwgViewModel Awg => VelbebexIoC.Default.Resolve<AwgViewModel>();
    }
}
