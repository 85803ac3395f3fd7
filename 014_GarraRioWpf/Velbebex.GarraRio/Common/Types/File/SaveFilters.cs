using System;

namespace Velbebex.Common.Types.File
{
    /// <summary>
    /// What a save dialog offers beside GarraRio's captures.
    /// </summary>
    [Flags]
    public enum SaveFilters
    {
        None = 0,

        /// <summary>Decoder data, as CSV.</summary>
        DecoderData = 1,

        /// <summary>Any file.</summary>
        AnyFilesFilter = 2,

        /// <summary>The "open read-only" check box.</summary>
        ReadOnlyCheck = 4,
    }
}
