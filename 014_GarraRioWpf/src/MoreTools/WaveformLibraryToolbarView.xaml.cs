/*
 * Toolbar view that loads its XAML, then sets a label key on WaveformLibrary.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools
{
	internal sealed partial class WaveformLibraryToolbarView : UserControl
	{
		public WaveformLibraryToolbarView()
		{
			InitializeComponent();
			// This is set after InitializeComponent, which assigns WaveformLibrary.
			WaveformLibrary.LabelResourceId = "ToolbarButtonState.CK24A_WaveformLibrary";
		}
	}
}
