/*
 * Shows the title-bar icon from a shared TitleBarImageCache. The base class hooks RefreshImage to
 * the cache's CacheChanged event through the two lambdas, so the icon is fetched again whenever
 * the cache changes.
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
	/// A specific <see cref="ThemedImageBase"/> for the application icon that is displayed in the window title bar.
	/// </summary>
	internal sealed class TitleBarImage : ThemedImageBase
	{
		#region Fields

		protected static readonly TitleBarImageCache ImageCache =
			VelbebexIoC.Default.Resolve<TitleBarImageCache>("IWindowIconService");

		#endregion Fields

		public TitleBarImage() : base(onCacheChangedSubscribe: action => ImageCache.CacheChanged += action,
									  onCacheChangedUnsubscribe: action => ImageCache.CacheChanged -= action)
		{
		}

		#region Implementation of ThemedImageBase

		protected override BitmapSource GetImage(string iconResourceId, ThemedIconState state)
		{
			// No colour is passed, so this image ignores any PredeterminedColor set on it.
			return ImageCache.GetImage(iconResourceId, state, default(Color?));
		}

		#endregion Implementation of ThemedImageBase
	}
}
