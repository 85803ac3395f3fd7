/*
 * Provides a toolbar with two buttons that deliberately throw exceptions through
 * DebugExceptionThrower, one on the main thread and one on a background thread. The whole control
 * stays collapsed unless the DebugReportErrors crash feature flag is enabled.
 */
namespace GarraRio.Wpf.Controls
{
	using System.Windows;
	using Velbebex.Services;
	using Velbebex.Services.FeatureFlagging;

	internal sealed partial class CrashGeneratorToolbarControl
	{
		public CrashGeneratorToolbarControl()
		{
			this.InitializeComponent();
			this.Visibility = FeatureFlag.IsEnabled(CrashFeature.DebugReportErrors, false) ? Visibility.Visible : Visibility.Collapsed;
			// Each button's label and icon are set as resource id strings, not as literal text.
			this.CrashMainThreadBtn.LabelResourceId = "CrashMainThreadLabel";
			this.CrashMainThreadBtn.IconResourceId = "CrashMainThreadIcon";
			this.CrashBackgroundThreadBtn.LabelResourceId = "CrashBackgroundThreadLabel";
			this.CrashBackgroundThreadBtn.IconResourceId = "CrashBackgroundThreadIcon";
		}

		private void CrashMainThreadButtonClick(object sender, RoutedEventArgs e)
		{
			DebugExceptionThrower.ThrowOnMain();
		}

		private void CrashBackgroundThreadButtonClick(object sender, RoutedEventArgs e)
		{
			DebugExceptionThrower.ThrowOnBackground();
		}
	}
}
