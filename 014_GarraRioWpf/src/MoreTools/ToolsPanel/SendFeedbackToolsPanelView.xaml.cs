/*
 * Tools panel item that loads its markup and sets the label resource key of its SendFeedback
 * element.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  internal sealed partial class SendFeedbackToolsPanelView : ToolsPanelPresenterItem
  {
    public SendFeedbackToolsPanelView()
    {
      InitializeComponent();
      SendFeedback.LabelResourceId = "ToolsPanelSendFeedbackToolLabel";
    }
  }
}
