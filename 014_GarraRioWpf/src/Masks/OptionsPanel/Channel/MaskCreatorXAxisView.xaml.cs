namespace GarraRio.Wpf.Masks.OptionsPanel.Channel
{
  /// <summary>
  /// Interaction logic for MaskCreatorXAxisView.xaml
  /// </summary>
  internal sealed partial class MaskCreatorXAxisView : System.Windows.Controls.UserControl {
    
    /// <summary>
    /// InitializeComponent loads the declared layout; named elements exist only after it.
    /// </summary>
    public MaskCreatorXAxisView() {
      InitializeComponent();
    }
  }
}
