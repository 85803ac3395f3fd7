namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// The different supported OBD-II protocols
    /// </summary>
    public enum ObdiiProtocol : byte
    {
        /// <summary>
        /// SAE J1850 PWM (pulse width modulation)
        /// </summary>
        SAEJ1850PWM = 0x00,

        /// <summary>
        /// SAE J1850 VPW (Variable Pulse Width)
        /// </summary>
        SAEJ1850VPW = 0x01,

        /// <summary>
        /// ISO9141-2 (most common for Asian and European cars, manufacturer specific)
        /// </summary>
        ISO9141 = 0x02,

        /// <summary>
        /// ISO 14230-4 KWP2000 (Most Asian and European cars, manufacturer specific)
        /// </summary>
        ISO14230 = 0x03,

        /// <summary>
        /// ISO 15765-4 CAN BUS (ISO 15765-4 on Mercedes, GM, Ford from 2003, chrysler 2008, most 2008+ cars mandatory)
        /// </summary>
        ISO15765 = 0x04
    }
}
