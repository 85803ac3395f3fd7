/*
 * Code-behind for the spectrum measurement edit view; construction only loads its XAML.
 */
namespace GarraRio.Wpf.Measurements.MeasurementEditSettings
{
	internal sealed partial class SpectrumMeasurementEditView : MeasurementEditViewBase
	{
		public SpectrumMeasurementEditView()
		{
			InitializeComponent();
		}
	}
}
