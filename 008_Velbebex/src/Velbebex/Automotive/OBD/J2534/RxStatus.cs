using System;

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// Flags combine with bitwise OR. Can29BitId and Iso15765AddrType share their values with
    /// TxFlags, so 0x100 means a 29-bit ID in both.
    /// </summary>
    [Flags]
    public enum RxStatus : uint
    {
        /// <summary>
        /// 0X0001 - Tx Indication
        /// </summary>
        TxMsgType = 0x00000001,

        /// <summary>
        /// 0X0002 - First frame indication
        /// </summary>
        ISO15765FirstFrame = 0x00000002,

        /// <summary>
        /// 0x0004 - RxBreak
        /// </summary>
        RxBreak = 0x00000004,

        /// <summary>
        /// 0x0100 - 29-bit CAN IDs
        /// </summary>
        Can29BitId = 0x00000100,

        /// <summary>
        ///  0x0080 - Indicates functional addresses for ISO 15765 if set 
        /// </summary>
        Iso15765AddrType = 0x00000080,
    }
}
