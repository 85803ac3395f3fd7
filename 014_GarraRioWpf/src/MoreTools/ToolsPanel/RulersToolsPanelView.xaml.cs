/*
 * Tools panel item that loads its markup and then sets the Rulers element's label resource key.
 */
using GarraRio.Wpf.Controls.ToolsPanel;
namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class RulersToolsPanelView : ToolsPanelPresenterItem
    {
        public RulersToolsPanelView()
        {
            this.InitializeComponent();
            // Runs after InitializeComponent, because that call assigns the Rulers element read
            // here.
            Rulers.LabelResourceId = "ToolsPanelRulersToolLabel";
        }
    }
}
