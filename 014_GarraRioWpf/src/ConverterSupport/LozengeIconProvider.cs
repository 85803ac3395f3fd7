/*
 * Connects lozenge icons to WPF. The provider builds a LozengeBitmapIcon for each source string,
 * and that icon turns each image it receives into a BitmapSource through the shared
 * ImageBitmapConverter.
 */
using System.Windows.Media.Imaging;
using Velbebex.Services.Themes;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace ConverterSupport
{
    internal sealed class LozengeIconProvider : ThemedIconProvider<LozengeIcon<BitmapSource>, BitmapSource>
    {
        protected override LozengeIcon<BitmapSource> CreateThemedIcon(string source)
        {
            return new LozengeBitmapIcon(source);
        }
    }

    internal sealed class LozengeBitmapIcon : LozengeIcon<BitmapSource>
    {
        public LozengeBitmapIcon(string source)
            : base(source)
        {
        }

        protected override BitmapSource ConvertImage(IImage image)
        {
            return ImageBitmapConverter.ToBitmapSource(image);
        }
    }
}
