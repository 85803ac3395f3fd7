/*
 * Code-behind for a WPF user control; the constructor loads the paired XAML, which declares all of
 * its content.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel {
    /// <summary>
    /// Interaction logic for MasksOptionsPanelAppliedChannelView.xaml
    /// </summary>
    internal sealed partial class MasksOptionsPanelAppliedChannelView : System.Windows.Controls.UserControl {

        public MasksOptionsPanelAppliedChannelView() {
            InitializeComponent();
        }
    }
}
