namespace AtfxTools.AtfxElements
{
    /// <summary>
    /// Represents int: 0/1 for independent false/true enum
    /// </summary>
    /// <remarks>
    /// enum-name = IndependentFlag
    /// </remarks>
    public enum IndependentFlag
    {
        /// <summary>
        /// The numeric values 0 and 1 are the flag values written out, so they must stay fixed.
        /// </summary>
        Dependent = 0,
        Independent = 1
    }
}
