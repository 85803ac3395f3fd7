/*
 * Code-behind for the spectrum-with-harmonics measurement edit view; construction only loads its
 * XAML.
 */
namespace GarraRio.Wpf.Measurements.MeasurementEditSettings
{
	internal sealed partial class SpectrumMeasurementWithHarmonicsEditView : MeasurementEditViewBase
	{
		public SpectrumMeasurementWithHarmonicsEditView()
		{
			InitializeComponent();
		}
	}
}
