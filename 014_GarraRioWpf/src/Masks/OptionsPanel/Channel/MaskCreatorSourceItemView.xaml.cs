/*
 * Code-behind for a WPF user control; everything it shows and does comes from its paired XAML.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel.Channel {
    /// <summary>
    /// Interaction logic for MaskCreatorSourceItemView.xaml
    /// </summary>
    internal sealed partial class MaskCreatorSourceItemView : System.Windows.Controls.UserControl {

        public MaskCreatorSourceItemView() {
            InitializeComponent();
        }
    }
}
