/*
 * Tools panel item that loads its XAML, then sets a label key on About.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
	internal sealed partial class AboutToolsPanelView : ToolsPanelPresenterItem
	{
		public AboutToolsPanelView()
		{
			InitializeComponent();
			// This is valid only once InitializeComponent has assigned About.
			About.LabelResourceId = "ToolbarButtonState.CK24A_AboutDoc";
		}
	}
}
