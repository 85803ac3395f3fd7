namespace GarraRio.Wpf.Masks.OptionsPanel.Channel
{
  /// <summary>
  /// Interaction logic for MaskCreatorYAxisView.xaml
  /// </summary>
  internal sealed partial class MaskCreatorYAxisView : System.Windows.Controls.UserControl {
    
    /// <summary>
    /// InitializeComponent loads the declared layout; named elements exist only after it.
    /// </summary>
    public MaskCreatorYAxisView() {
      InitializeComponent();
    }
  }
}
