namespace AtfxTools.AtfxEnums
{
    /// <summary>
    /// PulleyRatioType enum - represents 'pulleyRatioType' ATFX enum
    /// </summary>
    /// <remarks>
    /// <para>
    /// enum-name = PulleyRatioType
    /// </para>
    /// </remarks>
    [AtfxName("PulleyRatioType")]
    public enum PulleyRatioType
    {
    
        /// <summary>
        /// Engine speed (RPM) is calculated by multiplying the vehicle speed by the configured ratio.
        /// </summary>
        [AtfxName("diameter")]
        Diameter = 0,
    
        /// <summary>
        /// Vehicle speed is calculated by dividing the engine speed (RPM) by the configured ratio
        /// and using the this formula for the tire diameter to when calculating vehicle speed.
        /// </summary>
        [AtfxName("speed")]
        Speed = 1
    }
}
