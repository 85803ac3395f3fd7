/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.ColorPicker
{
	internal sealed partial class ColorButtonView : UserControl
	{
		public ColorButtonView()
		{
			InitializeComponent();
		}
	}
}
