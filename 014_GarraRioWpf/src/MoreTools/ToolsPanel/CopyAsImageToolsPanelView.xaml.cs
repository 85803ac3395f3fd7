/*
 * Code-behind for a tools-panel item that loads its XAML and then assigns a fixed label resource
 * key to its CopyAsImage element.
 */
using Velbebex.ViewModels;
using GarraRio.Wpf.Controls.ToolsPanel;
using System.CodeDom.Compiler;
using System.Windows;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for CopyAsImageToolsPanelView.xaml
    /// </summary>
    internal sealed partial class CopyAsImageToolsPanelView : ToolsPanelPresenterItem
    {
        public CopyAsImageToolsPanelView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, since CopyAsImage exists only once the XAML has
            // loaded.
            CopyAsImage.LabelResourceId = "RS_Copy_Image";
        }
    }
}
