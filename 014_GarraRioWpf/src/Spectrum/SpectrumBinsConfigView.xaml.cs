/*
 * Code-behind whose constructor loads the bins configuration view's XAML layout.
 */
namespace GarraRio.Wpf.Spectrum;

internal sealed partial class SpectrumBinsConfigView
{
	public SpectrumBinsConfigView()
	{
		InitializeComponent();
	}
}
