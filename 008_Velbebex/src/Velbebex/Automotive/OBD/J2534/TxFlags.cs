using System;

namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// Blocking is 0x10000, clear of the low flags, so all of them combine without overlap. For
    /// example, Can29BitId | ISO15765FramePad is 0x140.
    /// </summary>
    [Flags]
    public enum TxFlags : uint
    {
        /// <summary>
        ///  0x00010000 - 100 8F Enable block procession of tx queue
        /// </summary>
        Blocking = 0x00010000,

        /// <summary>
        /// 0x00000100 - Force compliance with SAE J2178-4 Set CAN (ISO15765) ID of 29 bits on per message basis; otherwise, 11 bits is default. (fn-00FF)
        /// </summary>
        Can29BitId = 0x00000100,

        /// <summary>
        /// 0x00000080 - Indicates functional addresses for ISO 15765, if set
        /// </summary>
        Iso15765AddrType = 0x00000080,

        /// <summary>
        /// 0x00000040 - SAE J2534-1 DPuFEX: ISO15765_FRAME_PAD - enables padding for unused bytes in ISO15765 transmitted frames. 
        /// Note: GM/Holden uses this flag
        /// </summary>
        ISO15765FramePad = 0x00000040,
    }
}
