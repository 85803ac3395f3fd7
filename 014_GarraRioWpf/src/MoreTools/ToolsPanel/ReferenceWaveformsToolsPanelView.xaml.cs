/*
 * Tools panel item that loads its markup and gives its ReferenceWaveform element a label resource
 * key.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  internal sealed partial class ReferenceWaveformsToolsPanelView : ToolsPanelPresenterItem
  {
    public ReferenceWaveformsToolsPanelView()
    {
      InitializeComponent();
      ReferenceWaveform.LabelResourceId = "ToolsPanelWaveformLibraryToolLabel";
    }
  }
}
