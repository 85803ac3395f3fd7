namespace GarraRio.Wpf
{
    /// <summary>
    /// Keys of the theme's resources that code looks up (Wpf/Themes).
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The brush of a source that is not set.
        /// </summary>
        public const string UnsetSourceColourKey = "UnsetSourceColour";
    }
}
