/*
 * Gives options-panel tab icons a WPF bitmap form. The provider creates an
 * OptionsPanelTabBitmapIcon for each requested source string, and that icon converts each image it
 * is given into a BitmapSource by copying its pixels through ImageBitmapConverter.
 */
using System.Reactive;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM;
using Velbebex.Services.Themes;

namespace ConverterSupport
{
    internal sealed class OptionsPanelTabIconProvider : ThemedIconProvider<OptionsPanelTabIcon<BitmapSource>, BitmapSource>
    {
        protected override OptionsPanelTabIcon<BitmapSource> CreateThemedIcon(string source)
        {
            return new OptionsPanelTabBitmapIcon(source);
        }
    }

    internal sealed class OptionsPanelTabBitmapIcon : OptionsPanelTabIcon<BitmapSource>
    {
        public OptionsPanelTabBitmapIcon(string source)
            : base(source)
        {
        }

        protected override BitmapSource ConvertImage(IImage image)
        {
            return ImageBitmapConverter.ToBitmapSource(image);
        }
    }
}
