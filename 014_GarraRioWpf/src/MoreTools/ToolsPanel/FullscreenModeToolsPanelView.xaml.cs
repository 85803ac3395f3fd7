/*
 * Code-behind for a tools-panel item derived from ToolsPanelPresenterItem; the constructor only
 * loads the XAML-defined content.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.ToolsPanel;


namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for FullscreenModeToolsPanelView
    /// </summary>
    internal sealed partial class FullscreenModeToolsPanelView : ToolsPanelPresenterItem
    {
        public FullscreenModeToolsPanelView()
        {
            // Builds the element tree from the paired XAML.
            InitializeComponent();
        }
    }
}
