/*
 * Code-behind that builds this StackPanel-based transition view from its XAML layout.
 */
namespace GarraRio.Wpf.Timebase;

internal sealed partial class TimebaseStreamingTransitionView
{
	public TimebaseStreamingTransitionView()
	{
		InitializeComponent();
	}
}
