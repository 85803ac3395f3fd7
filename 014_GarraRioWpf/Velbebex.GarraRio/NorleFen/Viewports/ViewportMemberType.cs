/*
 * Names the kinds of content a viewport can hold, numbered from zero in declared order.
 */
namespace NorleFen.Viewports.Enums
{
    /// <summary>
    /// What a viewport shows.
    /// </summary>
    public enum ViewportMemberType
    {
        Graph,
        ThumbnailViewer,
        ConnectDetect,
        Notes,
        ChannelLabels,
        Measurements,
        SerialDecodingTable,
        Awg,
        Masks,
        InteractiveTest,
    }
}
