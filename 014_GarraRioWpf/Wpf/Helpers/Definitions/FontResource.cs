namespace GarraRio.Wpf.Helpers.Definitions
{
    /// <summary>
    /// A font of the theme (e.g. the resource <c>Medium</c>): its size, and the height offset a
    /// control keeps for it, which the text-fitting converters use as the smallest size to shrink to.
    /// </summary>
    internal sealed class FontResource
    {
        public double FontSize { get; set; }

        public double ControlHeightOffset { get; set; }
    }
}
