using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
	internal sealed partial class AutoSetupToolsPanelView : ToolsPanelPresenterItem
	{
		public AutoSetupToolsPanelView()
		{
			InitializeComponent();
			// The auto setup label key, as the favourites toolbar's button has; set only after
			// InitializeComponent assigns AutoSetup.
			AutoSetup.LabelResourceId = "ToolsPanelAutoSetupToolLabel";
		}
	}
}
