using System;
using NorleFen.Table;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.SerialDecoding.Wizard;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.SerialDecoding
{
    /// <summary>
    /// Serial decoding's registrations: the wizard over the scope model, with the decoder plug-ins in the
    /// program's folder, the tables' backends and the scope display (its time rulers); a decoder's table shows as it is set up.
    /// </summary>
    public static class SerialDecodingRegistrations
    {
        /// <summary>Registers the wizard; it is made on first resolve, once the device controller is.</summary>
        public static void Register()
        {
            VelbebexIoC.Default.Register<SerialDecodingWizardViewModel>().Factory(type => UtilityViewportOpens.ShowOnAdd(new SerialDecodingWizardViewModel(
                GarraRio.Bootstrap.Result.DeviceController.ScopeModel, ProtocolPluginDiscovery.Discover(AppDomain.CurrentDomain.BaseDirectory),
                VelbebexIoC.Default.Resolve<ITableBackendStore>(), VelbebexIoC.Default.Resolve<MainViewportGridViewModel>())));
        }
    }
}
