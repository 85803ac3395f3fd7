namespace GarraRio.Wpf.Masks.OptionsPanel
{
  /// <summary>
  /// Interaction logic for MaskOptionsPanelMaskNameView.xaml
  /// </summary>
  internal sealed partial class MaskOptionsPanelMaskNameView : System.Windows.Controls.UserControl {
    
    /// <summary>
    /// InitializeComponent builds the layout from the matching XAML file; any logic touching named
    /// elements must come after it.
    /// </summary>
    public MaskOptionsPanelMaskNameView() {
      InitializeComponent();
    }
  }
}
