namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// The different protocols that the ELM327 chip can communicate over with a vehicle
    /// </summary>
    public enum Elm327Protocol
    {
        /// <summary>
        /// Automatic protocol detection
        /// </summary>
        Automatic = 0,
        /// <summary>
        /// SAE J1850 PWM (41.6kbaud)
        /// </summary>
        Saej1850Pwm = 1,
        /// <summary>
        /// SAE J1850 VPW (10.4kbaud)
        /// </summary>
        Saej1850Vpw = 2,
        /// <summary>
        /// ISO 9141-2 (5 baud init)
        /// </summary>
        Iso91412 = 3,
        /// <summary>
        /// ISO 14230-4 KWP (5 baud init)
        /// </summary>
        Iso142304KwpSlow = 4,
        /// <summary>
        /// ISO 14230-4 KWP (fast init)
        /// </summary>
        Iso142304KwpFast = 5,
        /// <summary>
        /// ISO 15765-4 CAN (11 bit ID, 500 kbaud)
        /// </summary>
        Iso157564Can11Bit500K = 6,
        /// <summary>
        /// ISO 15765-4 CAN (29 bit ID, 500 kbaud)
        /// </summary>
        Iso157564Can29Bit500K = 7,
        /// <summary>
        /// ISO 15765-4 CAN (11 bit ID, 250 kbaud)
        /// </summary>
        Iso157564Can11Bit250K = 8,
        /// <summary>
        /// ISO 15765-4 CAN (29 bit ID, 250 kbaud)
        /// </summary>
        Iso157564Can29Bit250K = 9,
    }
}
