/*
 * Tools panel item that only loads the content declared in its XAML.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
	internal sealed partial class AnnotationsToolsPanelView : ToolsPanelPresenterItem
	{
		public AnnotationsToolsPanelView()
		{
			InitializeComponent();
		}
	}
}
