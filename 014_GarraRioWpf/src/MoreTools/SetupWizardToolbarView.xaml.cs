/*
 * Code-behind for a toolbar view whose content comes only from its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools
{
	internal sealed partial class SetupWizardToolbarView : UserControl
	{
		public SetupWizardToolbarView()
		{
			InitializeComponent();
		}
	}
}
