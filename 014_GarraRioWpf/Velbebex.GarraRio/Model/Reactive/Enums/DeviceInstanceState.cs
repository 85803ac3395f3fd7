namespace Velbebex.GarraRio.Reactive.Enums
{
    /// <summary>
    /// The state of the scope: the model's capture state (<see cref="ScopeModel.State"/>) and the states the
    /// views show for a device.
    /// </summary>
    public enum DeviceInstanceState
    {
        /// <summary>No device.</summary>
        None,
        Unconfigured,
        Starting,
        UpdatingFirmware,
        Closed,
        Configuring,
        Sampling,
        Faulting,
        AttemptingReconnect,
        Reconnecting,
        Missing,
        Powered,

        /// <summary>A device is there and not capturing.</summary>
        Opened,

        /// <summary>A capture is running.</summary>
        Running,
        Acquisition,
        Queued,

        /// <summary>The last capture failed.</summary>
        Error,
        Cancelled,
        Progressing,
        Waiting,
        Configuration,
        Idle,
        Paused,
        Stopped,

        /// <summary>A device the device selection sees closing.</summary>
        Closing
    }
}
