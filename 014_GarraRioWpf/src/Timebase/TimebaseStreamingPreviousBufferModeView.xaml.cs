/*
 * Code-behind whose constructor loads this streaming buffer mode view's XAML layout.
 */
namespace GarraRio.Wpf.Timebase;

internal sealed partial class TimebaseStreamingPreviousBufferModeView
{
	public TimebaseStreamingPreviousBufferModeView()
	{
		InitializeComponent();
	}
}
