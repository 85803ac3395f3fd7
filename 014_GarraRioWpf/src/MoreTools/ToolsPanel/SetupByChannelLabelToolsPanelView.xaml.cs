/*
 * Tools panel item whose constructor only loads its markup; no label key is set here.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class SetupByChannelLabelToolsPanelView : ToolsPanelPresenterItem
    {
        public SetupByChannelLabelToolsPanelView()
        {
            InitializeComponent();
        }
    }
}
