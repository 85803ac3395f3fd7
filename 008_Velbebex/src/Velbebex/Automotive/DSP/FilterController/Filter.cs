namespace Velbebex.Automotive.DSP.FilterController
{
    /// <summary>
    ///  Filter types.
    /// </summary>
    public enum Filter
    {
        /// <summary>
        ///  No filter.
        /// </summary>
        None = 0,

        /// <summary>
        ///  Low-pass filter.
        /// </summary>
        LowPass = 1,

        /// <summary>
        ///  High-pass filter.
        /// </summary>
        HighPass = 2,

        /// <summary>
        ///  Band-reject filter.
        /// </summary>
        BandReject = 3,

        /// <summary>
        ///  Band-pass filter.
        /// </summary>
        BandPass = 4,

        // The names 016's filter settings use for the same filters.
        NoFilter = None,
        Lowpass = LowPass,
        Highpass = HighPass,
        Bandstop = BandReject,
        Bandpass = BandPass
    }
}
