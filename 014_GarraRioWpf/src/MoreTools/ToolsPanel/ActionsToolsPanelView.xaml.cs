/*
 * Tools panel item whose content is defined wholly in its XAML.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
	internal sealed partial class ActionsToolsPanelView : ToolsPanelPresenterItem
	{
		public ActionsToolsPanelView()
		{
			InitializeComponent();
		}
	}
}
