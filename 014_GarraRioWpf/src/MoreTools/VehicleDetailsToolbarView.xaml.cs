/*
 * Toolbar view whose content is declared wholly in its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools
{
	internal sealed partial class VehicleDetailsToolbarView : UserControl
	{
		public VehicleDetailsToolbarView()
		{
			InitializeComponent();
		}
	}
}
