/*
 * Code-behind that builds this option view by loading its XAML layout.
 */
namespace GarraRio.Wpf.Spectrum.Options;

internal sealed partial class SpectrumBinsNumberOptionView
{
	public SpectrumBinsNumberOptionView()
	{
		// InitializeComponent returns early if content is already loaded.
		InitializeComponent();
	}
}
