/*
 * Code-behind that does nothing beyond loading its XAML-defined layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformNavigator {
	internal sealed partial class TriggerTimestampVisibilityView : UserControl {
		public TriggerTimestampVisibilityView() {
			this.InitializeComponent();
		}
	}
}
