/*
 * Tools panel item that loads its XAML, then labels its MoreToolsButton element.
 */
using System.Windows;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class MoreToolsToolsPanelView
        : ToolsPanelPresenterItem, IComponentConnector
    {
	    #region Constructor

		public MoreToolsToolsPanelView()
        {
            InitializeComponent();
            // The named element here is MoreToolsButton, and its label id comes from a numbered
            // StringVault lookup.
            MoreToolsButton.LabelResourceId = ConverterSupport.StringVault.GetString(3150);
        }

	    #endregion
    }
}
