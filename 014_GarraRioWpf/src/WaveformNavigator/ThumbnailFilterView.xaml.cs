/*
 * Code-behind that only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformNavigator {
	internal sealed partial class ThumbnailFilterView : UserControl {
		public ThumbnailFilterView() {
			this.InitializeComponent();
		}
	}
}
