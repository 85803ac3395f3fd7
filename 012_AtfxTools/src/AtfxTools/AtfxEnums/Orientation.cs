namespace AtfxTools.AtfxEnums
{
    /// <summary>
    /// Represents ATFX enumeration of same name (so don't change it)
    /// </summary>
    /// <remarks>
    /// enum-name = Orientation
    /// </remarks>
    [AtfxName("Orientation")]
    public enum Orientation
    {
        /// <summary>
        /// Orientation unspecific
        /// </summary>
        [AtfxName("unspecified")]
        Unspecified = 0, 

        /// <summary>
        /// Fore-aft orientation (along the fore-aft axis of the vehicle)
        /// </summary>
        [AtfxName("foreaft")]
        ForeAft = 1,

        /// <summary>
        /// Vertical orientation (along the vertical axis of the vehicle)
        /// </summary>
        [AtfxName("vertical")]
        Vertical = 2,

        /// <summary>
        /// Lateral orientation (along the lateral axis of the vehicle)
        /// </summary>
        [AtfxName("lateral")]
        Lateral = 3
   }
}
