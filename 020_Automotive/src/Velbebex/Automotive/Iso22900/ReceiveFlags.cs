/*
 * Bit mask of receive flags. Every member except None is one distinct bit, so values combine with
 * | and are tested with &.
 */
using System;


namespace Velbebex.Automotive.Iso22900
{
    [Flags]
    public enum ReceiveFlags : uint
    {
        None = 0x00000000,
        RemoteFrame = 0x00000080,
        SingleWireCanHighVoltage = 0x00000100,
        EcuTimingChange = 0x00000200,
        SpeedChangeEvent = 0x00000400,
        Can29BitId = 0x00010000,
        TransmitMessageType = 0x01000000,
        StartOfMessage = 0x02000000,
        ReceiveBreak = 0x04000000,
        TransmitIndication = 0x08000000,
        Iso15765PaddingError = 0x10000000,
        CanSegmentation = 0x40000000,
        /// <summary>
        /// Top bit, with the same value as TransmitFlags.Iso15765AddressType.
        /// </summary>
        Iso15765AddressType = 0x80000000
    }
}
