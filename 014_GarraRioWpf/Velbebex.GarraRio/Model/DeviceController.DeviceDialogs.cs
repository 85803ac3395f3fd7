using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Velbebex.Common;
using Velbebex.Common.Crypto;
using Velbebex.Devices;
using Velbebex.GarraRio.Reactive.Enums;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// What the device dialogs need of the controller: the units on offer and the check that the
    /// open one still answers.
    /// </summary>
    public sealed partial class DeviceController
    {
        private bool _driverValid;

        /// <summary>
        /// The units the device selection offers, each opened through 015's device classes (as
        /// <see cref="Connect"/> takes it) by <see cref="FindDevices"/>.
        /// </summary>
        public ObservableCollection<PS4000A> FoundDevices { get; } = new ObservableCollection<PS4000A>();

        /// <summary>
        /// Looks for units from now on, as MelnoZa's device manager does: the ps4000a driver is taken only past
        /// its signature check; then a unit is looked for now and each time the driver tells of one plugged in.
        /// A driver that fails the check (a stand-in does) finds none.
        /// </summary>
        public void ListenForDevices()
        {
            _driverValid = DigitalSignature.IsModuleValid("ps4000a.dll", string.Empty);
            if (!_driverValid)
            {
                Tracer.WriteLine(TraceLevel.Info, "DeviceController.ListenForDevices(): PS4000A driver invalid signature.", true);
                return;
            }

            PS4000A.OnConnection += (sender, e) => FindDevices();
            FindDevices();
        }

        /// <summary>
        /// Opens the next unit the driver has, once the driver has passed its signature check; one that opens joins
        /// <see cref="FoundDevices"/>.
        /// </summary>
        public void FindDevices()
        {
            if (!_driverValid)
            {
                return;
            }

            var device = new PS4000A();
            var result = device.BeginOpen();
            var ended = 0;
            EventHandler onProgress = null;
            onProgress = (sender, e) =>
            {
                if (!result.IsCompleted || Interlocked.Exchange(ref ended, 1) == 1)
                {
                    return;
                }

                result.ProgressChanged -= onProgress;
                device.EndOpen(result);
                if (device.State == DeviceStates.Open)
                {
                    FoundDevices.Add(device);
                }
                else
                {
                    Tracer.WriteLine(TraceLevel.Info, "DeviceController.FindDevices(): Could not open device.", true);
                    device.Dispose();
                }
            };
            result.ProgressChanged += onProgress;
            onProgress(result, EventArgs.Empty);
        }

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
