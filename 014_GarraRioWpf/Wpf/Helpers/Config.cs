namespace GarraRio.Wpf.Helpers
{
    /// <summary>
    /// Settings of the views' drawing.
    /// </summary>
    internal static class Config
    {
        /// <summary>
        /// The distance, in device-independent pixels, over which a scroll gradient fades in fully.
        /// </summary>
        public const float PresentationLayerMaxGradientDistance = 20f;
    }
}
