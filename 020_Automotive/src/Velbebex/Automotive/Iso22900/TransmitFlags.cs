/*
 * Transmit flag bit mask. Can29BitId and Iso15765AddressType use the same bits as the matching
 * ReceiveFlags members.
 */
using System;


namespace Velbebex.Automotive.Iso22900
{
    [Flags]
    public enum TransmitFlags : uint
    {
        None = 0x0000,
        EnableExtraInfo = 0x0020,
        SuppressPositiveResponse = 0x40,
        Can29BitId = 0x10000,
        WaitP3MinOnly = 0x20000,
        Iso15765FramePad = 0x40000000,
        Iso15765AddressType = 0x80000000
    }
}
