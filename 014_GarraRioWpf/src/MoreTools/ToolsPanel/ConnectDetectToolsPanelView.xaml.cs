/*
 * Code-behind for a tools-panel item that loads its XAML content and then gives the ConnectDetect
 * element a fixed label resource key.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels;
using GarraRio.Wpf.Controls.ToolsPanel;


namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for ConnectDetectToolsPanelView
    /// </summary>
    internal sealed partial class ConnectDetectToolsPanelView : ToolsPanelPresenterItem
    {
        public ConnectDetectToolsPanelView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because the named ConnectDetect field is only
            // assigned while the XAML loads.
            ConnectDetect.LabelResourceId = "RS_SetupConnectL2";
        }
    }
}
