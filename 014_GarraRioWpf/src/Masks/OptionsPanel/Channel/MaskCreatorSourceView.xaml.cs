/*
 * Code-behind for a WPF user control whose constructor only builds its element tree from the XAML.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel.Channel {
    /// <summary>
    /// Interaction logic for MaskCreatorSourceView.xaml
    /// </summary>
    internal sealed partial class MaskCreatorSourceView : System.Windows.Controls.UserControl {

        public MaskCreatorSourceView() {
            InitializeComponent();
        }
    }
}
