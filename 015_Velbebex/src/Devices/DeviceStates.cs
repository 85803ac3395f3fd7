namespace Velbebex.Devices
{
    /// <summary>
    /// Open and Idle share the value 2, so they cannot be told apart at runtime.
    /// </summary>
    public enum DeviceStates
    {
        Closed = 0,
        Opening = 1,
        Open = 2,
        Idle = 2,
        Running = 3,
        Disconnected = 4,

        // Names the callers use for the states above.
        NotFound = Closed,
        Opened = Open,
        OpenedState = Open,
        Capturing = Running,
        Streaming = Running,
        WaitingForTrigger = Open
    }
}
