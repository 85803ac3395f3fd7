/*
 * Supplies plain themed icons as WPF bitmaps. The provider creates a ThemedBitmapIcon for each
 * source string, and that icon converts each image it receives into a BitmapSource through
 * ImageBitmapConverter.
 */
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Services.Themes;

namespace ConverterSupport
{
    internal sealed class ThemedBitmapIconProvider : ThemedIconProvider<ThemedIcon<BitmapSource>, BitmapSource>
    {
        protected override ThemedIcon<BitmapSource> CreateThemedIcon(string source)
        {
            return new ThemedBitmapIcon(source);
        }
    }

    internal sealed class ThemedBitmapIcon : ThemedIcon<BitmapSource>
    {
        public ThemedBitmapIcon(string source)
            : base(source)
        {
        }

        protected override BitmapSource ConvertImage(IImage image)
        {
            return ImageBitmapConverter.ToBitmapSource(image);
        }
    }
}
