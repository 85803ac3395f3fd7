namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// The sizes images take when a control sets none, in device-independent pixels.
    /// </summary>
    internal static class ImageDefault
    {
        public const int IconWidthNormal = 24;
    }
}
