/*
 * Code-behind for a view whose delay area opens a calculator popup on left mouse down.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.WaveformNavigator {
	internal sealed partial class MaxBuffersView : UserControl {
		public MaxBuffersView() {
			this.InitializeComponent();
		}

		private void OnDelayAreaPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			// The click is marked handled only when the popup reports that it opened.
			e.Handled = this.DelayCalculator.ShowPopup();
		}
	}
}
