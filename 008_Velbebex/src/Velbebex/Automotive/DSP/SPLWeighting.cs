namespace Velbebex.Automotive.DSP
{
    /// <summary>
    ///  SPL weighting standards.
    /// </summary>
    public enum SPLWeighting
    {
        /// <summary>
        ///  Flat. No weighting is applied.
        /// </summary>
        DbF = 0,

        /// <summary>
        ///  A-weighting.
        /// </summary>
        DbA = 1,

        /// <summary>
        ///  B-weighting.
        /// </summary>
        DbB = 2,

        /// <summary>
        ///  C-weighting.
        /// </summary>
        DbC = 3
    }
}
