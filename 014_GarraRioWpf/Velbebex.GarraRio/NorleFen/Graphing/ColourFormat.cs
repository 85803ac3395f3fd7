namespace NorleFen.Graphing.Graph
{
    /// <summary>
    /// How a pixel's colour is laid out.
    /// </summary>
    public enum ColourFormat
    {
        ARGB32,
    }
}
