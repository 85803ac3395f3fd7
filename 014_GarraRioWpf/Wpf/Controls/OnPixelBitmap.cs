using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// Shows a bitmap that a renderer draws pixel for pixel: unscaled, aligned to device pixels and
    /// without smoothing, so each bitmap pixel lands on one screen pixel.
    /// </summary>
    internal class OnPixelBitmap : Image
    {
        public OnPixelBitmap()
        {
            Stretch = Stretch.None;
            SnapsToDevicePixels = true;
            UseLayoutRounding = true;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
            RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetEdgeMode(this, EdgeMode.Aliased);
        }
    }
}
