namespace GarraRio.Wpf
{
    /// <summary>
    /// The keys of the application's resources that the converters look up.
    /// </summary>
    internal static class Resources
    {
        /// <summary>The colour of a source (a channel, a trigger's) that is not set.</summary>
        public const string UnsetSourceColourKey = "UnsetSourceColour";
    }
}
