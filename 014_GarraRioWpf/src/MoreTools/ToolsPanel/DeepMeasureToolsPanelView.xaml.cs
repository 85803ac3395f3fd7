/*
 * Code-behind for a tools-panel item that loads its XAML and then gives the named Rulers element a
 * fixed label resource key.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels;
using GarraRio.Wpf.Controls.ToolsPanel;


namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    /// <summary>
    /// Interaction logic for DeepMeasureToolsPanelView
    /// </summary>
    internal sealed partial class DeepMeasureToolsPanelView : ToolsPanelPresenterItem
    {
        public DeepMeasureToolsPanelView()
        {
            InitializeComponent();
            // This depends on InitializeComponent having run first, because Rulers is a XAML-named
            // field assigned during that call.
            Rulers.LabelResourceId = "UISTRING_IDS_RULERS_LBL";
        }
    }
}
