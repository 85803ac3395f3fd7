/*
 * Tools panel item that loads its XAML, then labels its Help element.
 */
using System.Windows;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class HelpToolsPanelView
        : ToolsPanelPresenterItem, IComponentConnector
    {
	    #region Constructor

		public HelpToolsPanelView()
        {
            InitializeComponent();
            // The label id comes from a numbered StringVault lookup, read after
            // InitializeComponent has created Help.
            Help.LabelResourceId = ConverterSupport.StringVault.GetString(2579);
        }

	    #endregion
    }
}
