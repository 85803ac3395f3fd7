/*
 * Tools panel item that loads its XAML, then labels its Instruments element.
 */
using System.Windows;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class InstrumentsToolsPanelView
        : ToolsPanelPresenterItem, IComponentConnector
    {
	    #region Constructor

		public InstrumentsToolsPanelView()
        {
            // Runs first because InitializeComponent is what assigns the named Instruments element
            // used on the next line.
            InitializeComponent();
            Instruments.LabelResourceId = ConverterSupport.StringVault.GetString(2344);
        }

	    #endregion
    }
}
