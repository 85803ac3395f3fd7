/*
 * Code-behind whose constructor loads the axis configuration view's XAML layout.
 */
namespace GarraRio.Wpf.Spectrum;

internal sealed partial class SpectrumAxisConfigView
{
	public SpectrumAxisConfigView()
	{
		InitializeComponent();
	}
}
