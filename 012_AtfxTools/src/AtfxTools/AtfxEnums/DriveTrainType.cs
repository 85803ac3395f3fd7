namespace AtfxTools.AtfxEnums
{
    /// <summary>
    /// DriveTrainType enum - represents 'driveTrainType' ATFX enum
    /// </summary>
    /// <remarks>
    /// <para>
    /// enum-name = DriveTrainType
    /// </para>
    /// </remarks>
    [AtfxName("DriveTrainType")]
    public enum DriveTrainType
    {
        /// <summary>
        /// All-wheel drive (AWD)
        /// </summary>
        [AtfxName("allWheelDrive")]
        AllWheelDrive = 0,

        /// <summary>
        /// Four-wheel drive (4WD) with capability to chance to 2WD dynamically if specified
        /// </summary>
        [AtfxName("fourWheelDrive")]
        FourWheelDrive = 1,

        /// <summary>
        /// Rear wheel drive
        /// </summary>
        [AtfxName("rearWheelDrive")]
        RearWheelDrive = 2,

        /// <summary>
        /// Front wheel drive
        /// </summary>
        [AtfxName("frontWheelDrive")]
        FrontWheelDrive = 3
    };
}
