/*
 * Code-behind for a WPF user control with no logic of its own, defined entirely in XAML.
 */
namespace GarraRio.Wpf.Masks.OptionsPanel
{
  /// <summary>
  /// Interaction logic for MaskOptionsPanelEditorButtonView.xaml
  /// </summary>
  internal sealed partial class MaskOptionsPanelEditorButtonView : System.Windows.Controls.UserControl {
    
    public MaskOptionsPanelEditorButtonView() {
      InitializeComponent();
    }
  }
}
