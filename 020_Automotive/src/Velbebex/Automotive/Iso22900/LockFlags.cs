using System;

namespace Velbebex.Automotive.Iso22900
{
    /// <summary>
    /// Each lock is a separate bit. ComParameters | TransmitQueue equals 0x03, which locks both.
    /// </summary>
    [Flags]
    public enum LockFlags : UInt32
    {
        /// <summary>
        /// Zero means nothing is locked. With a Flags enum it should not be tested with HasFlag,
        /// since HasFlag(None) is always true.
        /// </summary>
        None = 0x00,
        /// <summary>
        ///     Lock the temporary ComParam data and allow no changes.
        /// </summary>
        ComParameters = 0x01,
        /// <summary>
        ///     Lock the transmit queue for the ComLogicalLink and allow no additions.
        /// </summary>
        TransmitQueue = 0x02,
    }
}
