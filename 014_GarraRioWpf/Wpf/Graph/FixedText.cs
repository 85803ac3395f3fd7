namespace GarraRio.Wpf.Graph
{
    /// <summary>
    /// The texts the graph's converters report a value they cannot take with.
    /// </summary>
    internal static class FixedText
    {
        public const string ProportionalAbsoluteConverter = "The proportional absolute converter takes a float proportion and a double length.";

        public const string UnknownData = "The zoom maximum is not a number.";
    }
}
