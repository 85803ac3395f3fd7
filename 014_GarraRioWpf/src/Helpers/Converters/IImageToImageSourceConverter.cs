/*
 * Copies the pixels of an IImage into a new WriteableBitmap so that WPF can show it as an
 * ImageSource. Each call builds a fresh bitmap, and any value that is not an IImage gives null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts an <see cref="IImage"/> into an <see cref="ImageSource"/>.
    /// </summary>
    internal sealed class IImageToImageSourceConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IImage velbebexImage)
            {
                // At 96 DPI one bitmap pixel is one device-independent unit. The pixel data is
                // read as four bytes per pixel in BGRA order.
                var wpfImage = new WriteableBitmap(velbebexImage.Width, 
                                                   velbebexImage.Height, 
                                                   96.0, 
                                                   96.0, 
                                                   PixelFormats.Bgra32, 
                                                   null);
                
                // The rectangle covers the whole bitmap, so every pixel is replaced.
                var rect = new Int32Rect(0, 
                                         0,
                                         wpfImage.PixelWidth,
                                         wpfImage.PixelHeight);

                // The stride is the width times 4 bytes, one row of Bgra32 pixels with no padding;
                // for example, a 100-pixel-wide image gives 400. The array must hold Height rows
                // of that stride, or WritePixels throws.
                wpfImage.WritePixels(rect, 
                                     velbebexImage.GetPixelData(),
                                     velbebexImage.Width * 4,
                                     0, 
                                     0);

                return wpfImage;
            }

            // A null binding value shows no image.
            return null;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; converting back throws.
            throw new NotImplementedException();
        }
    }
}
