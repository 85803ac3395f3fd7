/*
 * Tools panel item that loads its markup, then gives the SaveDialog element its label resource
 * key.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class SaveFileToolsPanelView : ToolsPanelPresenterItem
    {
        public SaveFileToolsPanelView()
        {
            InitializeComponent();
            SaveDialog.LabelResourceId = "ToolsPanelSaveToolLabel";
        }
    }
}
