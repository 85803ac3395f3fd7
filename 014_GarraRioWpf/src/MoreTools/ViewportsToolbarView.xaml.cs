/*
 * Toolbar view that loads its XAML, then labels its Viewports element.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools
{
	internal sealed partial class ViewportsToolbarView : UserControl
	{
		public ViewportsToolbarView()
		{
			InitializeComponent();
			// This must follow InitializeComponent, which assigns Viewports.
			Viewports.LabelResourceId = "ToolbarButtonState.CK24A_ViewportLayouts";
		}
	}
}
