namespace Velbebex.Automotive.OBD.J2534
{
    /// <summary>
    /// The I/O control identifiers that can be passed to a PassThru device
    /// </summary>
    public enum IoCtlId : uint
    {
        /// <summary>
        /// Values pass as they are to the PassThru Ioctl, so they must keep J2534 numbering. Value
        /// 0x06 is not listed.
        /// </summary>
        GetConfig = 0x00000001,
        SetConfig = 0x00000002,
        ReadVbatt = 0x00000003,
        FiveBaudInit = 0x00000004,
        FastInit = 0x00000005,
        ClearTxBuffer = 0x00000007,
        ClearRxBuffer = 0x00000008,
        ClearPeriodicMsgs = 0x00000009,
        ClearMsgFilters = 0x0000000A,
        ClearFunctMsgLookupTable = 0x0000000B,
        AddToFunctMsgLookupTable = 0x0000000C,
    }
}
