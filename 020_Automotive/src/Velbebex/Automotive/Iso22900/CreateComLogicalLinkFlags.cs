using System;

namespace Velbebex.Automotive.Iso22900
{
    /// <summary>
    ///     ref: ISO 22900-2 4.3.1.2.2
    /// </summary>
    [Flags]
    public enum CreateComLogicalLinkFlags : UInt32
    {
        /// <summary>
        /// The implicit value 0 serves as the no-flags value for this Flags enum.
        /// </summary>
        None,
        /// <summary>
        ///     When set the checksum of a received frame will be calculated and verified.
        /// </summary>
        ChecksumMode = 0x0040,
        /// <summary>
        /// Both flags are single bits and can be combined, for example 0x00C0 sets checksum and raw
        /// mode together.
        /// </summary>
        RawMode = 0x0080,
    }
}
