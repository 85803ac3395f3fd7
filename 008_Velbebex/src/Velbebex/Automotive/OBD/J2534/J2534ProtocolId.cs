namespace Velbebex.Automotive.OBD.J2534
{
    public enum J2534ProtocolId : uint
    {
        /// <summary>
        /// These are J2534 protocol IDs. Their numbering differs from ObdiiProtocol and
        /// Elm327Protocol: ISO 15765 is 6 here but 4 in ObdiiProtocol, and J1850 VPW is 1 here but
        /// 2 in Elm327Protocol.
        /// </summary>
        J1850Vpw = 0x00000001,          // SAE surface vehicle recommended practice J1850 with Variable Pulse Width encoding
        J1850Pwm = 0x00000002,          // SAE surface vehicle recommended practice J1850 with Pulse Width Modulation encoding
        Iso9141 = 0x00000003,           // ISO 9141-2
        Iso14230 = 0x00000004,          // ISO 14230-4
        Can = 0x00000005,               // ISO 11898-1
        Iso15765 = 0x00000006,          // ISO 15765-4
        SciAEngine = 0x00000007,        // J1708/J1587, Serial Communication Interface A. Designed for Heavy-Duty Engines
        SciATrans = 0x00000008,         // J1708/J1587, Serial Communication Interface A. Designed for Heavy-Duty Transmissions
        SciBEngine = 0x00000009,        // J1708/J1587, Serial Communication Interface B. Designed for Heavy-Duty Engines
        SciBTrans = 0x0000000A,         // J1708/J1587, Serial Communication Interface B. Designed for Heavy-Duty Transmissions
    }
}
