/*
 * Tools panel item whose constructor only loads its markup and sets no label key.
 */
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class SerialDecodingToolsPanelView : ToolsPanelPresenterItem
    {
        public SerialDecodingToolsPanelView()
        {
            InitializeComponent();
        }
    }
}
