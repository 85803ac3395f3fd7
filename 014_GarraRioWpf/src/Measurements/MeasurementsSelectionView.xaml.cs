/*
 * Code-behind for the measurements selection view; construction only loads its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements
{
	internal sealed partial class MeasurementsSelectionView : UserControl
	{
		public MeasurementsSelectionView()
		{
			InitializeComponent();
		}
	}
}
