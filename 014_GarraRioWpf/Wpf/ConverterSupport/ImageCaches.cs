using System.Windows.Media.Imaging;
using Velbebex.Services.Themes;

namespace ConverterSupport
{
    /// <summary>
    /// The icons of window title bars.
    /// </summary>
    internal sealed class TitleBarImageCache : ThemedIconProvider<ThemedIcon<BitmapSource>, BitmapSource>
    {
        protected override ThemedIcon<BitmapSource> CreateThemedIcon(string source) => new ThemedBitmapIcon(source);
    }

    /// <summary>
    /// The themed images that views show outside a button or lozenge.
    /// </summary>
    internal sealed class ThemedImageCache : ThemedIconProvider<ThemedIcon<BitmapSource>, BitmapSource>
    {
        protected override ThemedIcon<BitmapSource> CreateThemedIcon(string source) => new ThemedBitmapIcon(source);
    }
}
