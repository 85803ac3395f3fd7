namespace AtfxTools.AtfxEnums
{
    /// <summary>
    /// AxisType enum - represents axistype ATFX application enum
    /// </summary>
    /// <remarks>
    /// enum-name = AxisType
    /// </remarks>
    [AtfxName("AxisType")]
    public enum AxisType
    {
        /// <summary>
        /// x-axis
        /// </summary>
        [AtfxName("xaxis")]
        XAxis = 0,

        /// <summary>
        /// y-axis
        /// </summary>
        [AtfxName("yaxis")]
        YAxis = 1,

        /// <summary>
        /// both (x and y) axes
        /// </summary>
        [AtfxName("both")]
        Both = 2
   }
}
