namespace NorleFen.Diagnostics.AppInfo
{
    /// <summary>
    /// Represents the values available for an 
    /// <see cref="AppInfoLogEntry"/>.
    /// </summary>
    public enum LogEntryAction
    {
        /// <summary>
        /// Names are written into XML element names and SysMon lines, so renaming a value changes
        /// the output.
        /// </summary>
        None,
        ApplicationStarted,
        ApplicationClosed,
        ApplicationError,
        DeviceOpened,
        DeviceClosed,
        FileLoaded,
        FileSaved,
        ProbeChanged
    }

}
