/*
 * Tools panel item that loads its XAML, then labels its MathChannels element.
 */
using System.Windows;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class MathChannelsToolsPanelView
        : ToolsPanelPresenterItem, IComponentConnector
    {
	    #region Constructor

		public MathChannelsToolsPanelView()
        {
            InitializeComponent();
            // The label id is fetched by number from StringVault once InitializeComponent has
            // created MathChannels.
            MathChannels.LabelResourceId = ConverterSupport.StringVault.GetString(4030);
        }

	    #endregion
    }
}
