/*
 * Code-behind for a tools-panel item that loads its XAML and then sets a fixed label resource key
 * on the CopyAsText element.
 */
using System.CodeDom.Compiler;
using System.Windows;
using GarraRio.Wpf.Controls.ToolsPanel;


namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for CopyAsTextToolsPanelView
    /// </summary>
    internal sealed partial class CopyAsTextToolsPanelView : ToolsPanelPresenterItem
    {
        public CopyAsTextToolsPanelView()
        {
            InitializeComponent();
            // This is placed after InitializeComponent so that the named CopyAsText field is
            // already populated.
            CopyAsText.LabelResourceId = "RS_Copy_Table";
        }
    }
}
