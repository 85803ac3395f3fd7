using System.Collections.ObjectModel;
using Velbebex.Devices;
using Velbebex.GarraRio.Reactive.Enums;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// What the device dialogs (area 28) need of the controller: the units on offer and the check that the
    /// open one still answers.
    /// </summary>
    public sealed partial class DeviceController
    {
        /// <summary>
        /// The units the device selection offers. The program accepts a scope driver only past its signature
        /// check, so a unit comes here opened through 015's device classes (as <see cref="Connect"/> takes it).
        /// </summary>
        public ObservableCollection<PS4000A> FoundDevices { get; } = new ObservableCollection<PS4000A>();

        /// <summary>
        /// Pings the open device. A unit that no longer answers leaves the scope
        /// <see cref="DeviceInstanceState.Missing"/>; the device stays named, so that it can be found again.
        /// </summary>
        /// <returns>False when there is no device or it does not answer.</returns>
        public bool CheckConnection()
        {
            var device = Device;
            if (device == null)
            {
                return false;
            }

            try
            {
                device.Ping();
            }
            catch (ConverterException)
            {
            }

            if (device.State != DeviceStates.Disconnected && device.State != DeviceStates.Closed)
            {
                return true;
            }

            ScopeModel.State = DeviceInstanceState.Missing;
            return false;
        }
    }
}
