/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using Velbebex.MVVM.Interfaces;
using System.Windows.Controls;

namespace GarraRio.Wpf.VehicleDetails
{
	internal sealed partial class MileageView : UserControl
	{
		public MileageView()
		{
			InitializeComponent();
		}
	}
}
