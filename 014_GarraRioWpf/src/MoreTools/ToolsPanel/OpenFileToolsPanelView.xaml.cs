/*
 * Tools panel item that only loads its XAML; unlike the other views here, its constructor sets no
 * label.
 */
using System.Windows;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class OpenFileToolsPanelView
        : ToolsPanelPresenterItem, IComponentConnector
    {
	    #region Constructor

		public OpenFileToolsPanelView()
        {
            InitializeComponent();
        }

	    #endregion
    }
}
