/*
 * Tools panel item that loads its XAML, then labels its Notes element.
 */
using System.Windows;
using System.Windows.Markup;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
    internal sealed partial class NotesToolsPanelView
        : ToolsPanelPresenterItem, IComponentConnector
    {
	    #region Constructor

		public NotesToolsPanelView()
        {
            // Must run before the next line, which reads the Notes element that
            // InitializeComponent assigns.
            InitializeComponent();
            Notes.LabelResourceId = ConverterSupport.StringVault.GetString(662);
        }

	    #endregion
    }
}
