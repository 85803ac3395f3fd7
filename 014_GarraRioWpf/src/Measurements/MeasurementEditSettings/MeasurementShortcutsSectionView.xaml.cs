/*
 * Code-behind for the measurement shortcuts section view; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements.MeasurementEditSettings
{
	internal sealed partial class MeasurementShortcutsSectionView : UserControl
	{
		public MeasurementShortcutsSectionView()
		{
			InitializeComponent();
		}
	}
}
