/*
 * Copies an image's raw pixels into a new 96-DPI Bgra32 WriteableBitmap, so the themed icon
 * classes can hand WPF a BitmapSource.
 */
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;
using Size32 = System.Drawing.Size;

namespace ConverterSupport
{
    internal static class ImageBitmapConverter
    {
        public static BitmapSource ToBitmapSource(IImage image)
        {
            var bmp = new WriteableBitmap(image.Width, image.Height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
            var rect = new System.Windows.Int32Rect(0, 0, bmp.PixelWidth, bmp.PixelHeight);
            var pixels = image.GetPixelData();
            // Bgra32 uses four bytes per pixel, so each row's stride is the width times four, and
            // the pixel array is read row by row.
            bmp.WritePixels(rect, pixels, (image.Width * 4), 0, 0);
            return bmp;
        }
    }
}
