/*
 * Code-behind that builds the timebase current-settings info view from its XAML.
 */
namespace GarraRio.Wpf.Timebase.Options;

internal sealed partial class TimebaseCurrentSettingsInfoView
{
	public TimebaseCurrentSettingsInfoView()
	{
		InitializeComponent();
	}
}
