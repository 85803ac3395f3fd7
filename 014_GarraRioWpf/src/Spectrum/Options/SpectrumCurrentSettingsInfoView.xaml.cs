/*
 * Code-behind that builds the current-settings info view from its XAML layout.
 */
namespace GarraRio.Wpf.Spectrum.Options;

internal sealed partial class SpectrumCurrentSettingsInfoView
{
	public SpectrumCurrentSettingsInfoView()
	{
		InitializeComponent();
	}
}
