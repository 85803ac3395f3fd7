using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
	internal sealed partial class AutoSetupToolsPanelView : ToolsPanelPresenterItem
	{
		public AutoSetupToolsPanelView()
		{
			InitializeComponent();
			// Reuses the setup wizard label key; set only after InitializeComponent assigns
			// AutoSetup.
			AutoSetup.LabelResourceId = "ToolbarButtonState.CK24A_SetupWizard";
		}
	}
}
