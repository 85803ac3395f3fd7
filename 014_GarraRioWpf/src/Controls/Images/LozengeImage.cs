/*
 * Shows themed lozenge icons taken from one LozengeIconProvider, which the IoC container resolves
 * once for the whole type. The base class gets delegates to subscribe to and unsubscribe from the
 * provider's CacheChanged event.
 */
using Velbebex.MVVM;
using Velbebex.Services.Themes;

using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Velbebex.Common.Types.Drawing;
using ConverterSupport;

namespace GarraRio.Wpf.Controls.Images
{
    internal sealed class LozengeImage : ThemedImageBase
    {
        protected static readonly LozengeIconProvider ImageCache
            = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<LozengeIconProvider>(StringVault.GetString(55452));

        public LozengeImage() : base(action => ImageCache.CacheChanged += action, action => ImageCache.CacheChanged -= action)
        {
        }

        protected override BitmapSource GetImage(string name, ThemedIconState state)
        {
            // No custom colour is passed, so the image depends only on the name and the themed
            // state.
            return ImageCache.GetImage(name, state, customColor: null);
        }
    }
}
