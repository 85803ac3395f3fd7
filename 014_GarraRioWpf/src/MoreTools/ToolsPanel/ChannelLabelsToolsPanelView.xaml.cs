/*
 * Code-behind for a tools-panel item derived from ToolsPanelPresenterItem; it adds no behaviour
 * beyond loading its XAML content.
 */
using System.CodeDom.Compiler;
using System.Windows;
using Velbebex.ViewModels;
using GarraRio.Wpf.Controls.ToolsPanel;
using System.Windows.Controls;


namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for ChannelLabelsToolsPanelView
    /// </summary>
    internal sealed partial class ChannelLabelsToolsPanelView : ToolsPanelPresenterItem
    {
        public ChannelLabelsToolsPanelView()
        {
            // Builds the element tree declared in the matching XAML.
            InitializeComponent();
        }
    }
}
