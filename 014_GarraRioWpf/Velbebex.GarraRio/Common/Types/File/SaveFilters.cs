using System;

namespace Velbebex.Common.Types.File
{
    /// <summary>
    /// What a save dialog offers beside a capture (.pssx).
    /// </summary>
    [Flags]
    public enum SaveFilters
    {
        None = 0,

        /// <summary>Decoded data and logged values, as comma-separated values.</summary>
        DecoderData = 1,

        /// <summary>Any file.</summary>
        AnyFilesFilter = 2,

        /// <summary>The file may be saved read-only.</summary>
        ReadOnlyCheck = 4,
    }
}
