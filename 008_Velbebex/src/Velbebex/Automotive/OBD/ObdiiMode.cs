namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// Byte-backed, so a value casts straight to the service byte sent first in a request. A
    /// positive reply echoes the mode plus 0x40, e.g. Mode1 0x01 answers 0x41 and ModeA 0x0A
    /// answers 0x4A.
    /// </summary>
    public enum ObdiiMode : byte
    {
        /// <summary>
        /// Request current powertrain diagnostic data
        /// </summary>
        Mode1 = 0x1,

        /// <summary>
        /// Request powertrain freeze frame data
        /// </summary>
        Mode2 = 0x2,

        /// <summary>
        /// Request emission-related diagnostic trouble codes
        /// </summary>
        Mode3 = 0x3,

        /// <summary>
        ///  Clear/reset emission-related diagnostic information 
        /// </summary>
        Mode4 = 0x4,

        /// <summary>
        /// Request oxygen sensor monitoring test results
        /// </summary>
        Mode5 = 0x5,

        /// <summary>
        /// Request on-board monitoring test results for non-continuously monitored systems
        /// </summary>
        Mode6 = 0x6,

        /// <summary>
        /// Request emission-related diagnostic trouble codes detected during current or last driving cycle
        /// </summary>
        Mode7 = 0x7,

        /// <summary>
        /// Request control of on-board system, test or component
        /// </summary>
        Mode8 = 0x8,

        /// <summary>
        /// Request vehicle information
        /// </summary>
        Mode9 = 0x9,

        /// <summary>
        /// Request permanent diagnostic trouble codes
        /// </summary>
        ModeA = 0xA,
    }
}
