/*
 * Code-behind for a sealed WPF user control that adds no logic beyond loading its XAML.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel.Channel {
    /// <summary>
    /// Interaction logic for MaskCreatorGenerateView.xaml
    /// </summary>
    internal sealed partial class MaskCreatorGenerateView : System.Windows.Controls.UserControl {

        public MaskCreatorGenerateView() {
            InitializeComponent();
        }
    }
}
