/*
 * Shows a themed icon that a shared ThemedBitmapIconProvider tints with PredeterminedColor. The
 * two lambdas hook RefreshImage to the provider's CacheChanged, so any change to the cache makes
 * the image ask for its bitmap again.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using ConverterSupport;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace GarraRio.Wpf.Controls
{
    /// <summary>
    /// A specific themed image that uses a pre-determined <see cref="Color"/> to apply the color to the icon.
    /// </summary>
    internal sealed class ThemedImage : ThemedImageBase
    {
        #region Fields

        /// <summary>
        /// All instances share this one provider, resolved once under the "ThemedIconService" key.
        /// </summary>
        protected static readonly ThemedBitmapIconProvider ImageCache =
            VelbebexIoC.Default.Resolve<ThemedBitmapIconProvider>("ThemedIconService");

        #endregion Fields

        public ThemedImage() : base(onCacheChangedSubscribe: action => ImageCache.CacheChanged += action,
                                    onCacheChangedUnsubscribe: action => ImageCache.CacheChanged -= action)
        {
        }

        protected override BitmapSource GetImage(string iconResourceId, ThemedIconState state)
        {
            return ImageCache.GetImage(iconResourceId, state, PredeterminedColor);
        }
    }
}
