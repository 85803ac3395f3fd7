using System;
using Velbebex.GarraRio.Reactive.Enums;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// Stopping the scope, as an action on an event does.
    /// </summary>
    public sealed partial class DeviceController
    {
        /// <summary>Raised when the scope is asked to stop capturing; the run/stop control follows it.</summary>
        public event Action Stopped;

        /// <summary>
        /// Stops the device's block (if a device is connected), marks the scope stopped and tells
        /// <see cref="Stopped"/>.
        /// </summary>
        public void Stop()
        {
            Device?.Stop();
            ScopeModel.State = DeviceInstanceState.Stopped;
            Stopped?.Invoke();
        }
    }
}
