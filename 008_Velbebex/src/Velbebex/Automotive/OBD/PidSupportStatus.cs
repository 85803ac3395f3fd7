namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// The different states a PID can be in
    /// </summary>
    public enum PidSupportStatus
    {
        /// <summary>
        /// Unchecked is first, so it is the default value.
        /// </summary>
        Unchecked,
        NotSupported,
        Supported
    }
}
