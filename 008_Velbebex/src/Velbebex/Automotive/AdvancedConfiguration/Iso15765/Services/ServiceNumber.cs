namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.Services
{
    /// <summary>
    /// The OBD service numbers the preset configurations name in their PID requests.
    /// </summary>
    public enum ServiceNumber : byte
    {
        /// <summary>
        /// Service 01: request current powertrain diagnostic data.
        /// </summary>
        CurrentData = 0x01
    }
}
