/*
 * Registers container factories for the channel, digital-channel, timebase, trigger,
 * signal-generator and AWG view models. Every factory is built on the model's device controller.
 * Register must run before any of these types is resolved.
 */
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Awg;
using Velbebex.ViewModels.DigitalChannels;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.Timebase;
using Velbebex.ViewModels.Triggers;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The view models of the channels, digital channels, timebase, trigger, signal generator and AWG editor,
    /// each made once over the model's device controller (<see cref="Velbebex.GarraRio.Bootstrap.Result"/>).
    /// </summary>
    public static class ChannelOptionsRegistrations
    {
        public static void Register()
        {
            var container = VelbebexIoC.Default;
            container.Register<ChannelOptionsPanelViewModel>().Factory(type => new ChannelOptionsPanelViewModel(Controller));
            container.Register<DigitalChannelsViewModel>().Factory(type => new DigitalChannelsViewModel(Controller));
            container.Register<TimebaseOptionsViewModel>().Factory(type => new TimebaseOptionsViewModel(Controller));
            container.Register<TriggerOptionsViewModel>().Factory(type => new TriggerOptionsViewModel(Controller));
            // The new view model is passed through ShowOnArbitrary before the container gets it.
            container.Register<SignalGeneratorOptionsViewModel>().Factory(type => Viewports.UtilityViewports.UtilityViewportOpens.ShowOnArbitrary(new SignalGeneratorOptionsViewModel(Controller)));
            // The AWG view model gets the signal generator options from the container, not a
            // separate instance.
            container.Register<AwgViewModel>().Factory(type => new AwgViewModel(Controller, container.Resolve<SignalGeneratorOptionsViewModel>()));
        }

        /// <summary>
        /// Read each time a factory runs, so Bootstrap.Result must be set by the first resolve.
        /// </summary>
        private static Velbebex.GarraRio.DeviceController Controller => Velbebex.GarraRio.Bootstrap.Result.DeviceController;
    }
}
