/*
 * Tools panel item that loads its XAML and labels its Masks element.
 */
using System.Windows;
using GarraRio.Wpf.Controls.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
	/// <summary>
	/// Implements the Masks ToolsPanelPresenterItem
	/// </summary>
	internal partial class MasksToolsPanelView
		: ToolsPanelPresenterItem
	{
		#region Constructor

		public MasksToolsPanelView()
			: base()
		{
			InitializeComponent();

			// Unlike the other views here, the label id is a literal key rather than a StringVault
			// lookup.
			Masks.LabelResourceId = "Toolbars.Masks.Label";
		}

		#endregion
	}
}
