/*
 * Tools panel item that loads its markup and then sets the Settings element's label resource key.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  internal sealed partial class SettingsToolsPanelView : ToolsPanelPresenterItem
  {
    public SettingsToolsPanelView()
    {
      this.InitializeComponent();
      Settings.LabelResourceId = "ToolsPanelSettingsToolLabel";
    }
  }
}
