/*
 * Code-behind for the measurements export configuration view; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements
{
	internal sealed partial class MeasurementsExportConfigurationView : UserControl
	{
		public MeasurementsExportConfigurationView()
		{
			InitializeComponent();
		}
	}
}
