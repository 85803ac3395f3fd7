/*
 * Toolbar view that loads its XAML, then labels WaveformManager.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools
{
	internal sealed partial class WaveformManagerToolbarView : UserControl
	{
		public WaveformManagerToolbarView()
		{
			InitializeComponent();
			// This needs InitializeComponent first, which assigns WaveformManager.
			WaveformManager.LabelResourceId = "ToolbarButtonState.TT_WaveformManager";
		}
	}
}
