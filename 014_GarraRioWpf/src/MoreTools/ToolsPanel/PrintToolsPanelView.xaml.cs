/*
 * Tools panel item that loads its markup, then names the resource key for its tool's label.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  internal sealed partial class PrintToolsPanelView : ToolsPanelPresenterItem
  {
    public PrintToolsPanelView()
    {
      InitializeComponent();
      // Must follow InitializeComponent, which assigns the Print element.
      Print.LabelResourceId = "ToolsPanelPrintToolLabel";
    }
  }
}
