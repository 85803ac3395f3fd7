/*
 * Code-behind for a tools-panel item derived from ToolsPanelPresenterItem; the constructor only
 * loads its XAML.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.ToolsPanel;


namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for ConnectDeviceToolsPanelView
    /// </summary>
    internal sealed partial class ConnectDeviceToolsPanelView : ToolsPanelPresenterItem
    {
        public ConnectDeviceToolsPanelView()
        {
            // Creates the content declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
