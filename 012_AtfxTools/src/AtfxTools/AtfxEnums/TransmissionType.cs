namespace AtfxTools.AtfxEnums
{
    /// <summary>
    /// TransmissionType enum - represents 'transmissionType' ATFX enum
    /// </summary>
    /// <remarks>
    /// <para>
    /// enum-name = TransmissionType
    /// </para>
    /// </remarks>
    [AtfxName("TransmissionType")]
    public enum TransmissionType
    {
        /// <summary>
        /// Automatic transmission
        /// </summary>
        [AtfxName("automatic")]
        Automatic = 0,

        /// <summary>
        /// Manual transmission
        /// </summary>
        [AtfxName("manual")]
        Manual = 1,

        /// <summary>
        /// Continuously Variable Transmission
        /// </summary>
        [AtfxName("CVT")]
        Cvt = 2,


        /// <summary>
        /// Hybrid Transmission
        /// </summary>
        [AtfxName("hybrid")]
        Hybrid = 3
    }
}
