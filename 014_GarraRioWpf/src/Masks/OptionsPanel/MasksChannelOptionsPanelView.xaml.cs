namespace GarraRio.Wpf.Masks.OptionsPanel
{
  /// <summary>
  /// Interaction logic for MasksChannelOptionsPanelView.xaml
  /// </summary>
  internal sealed partial class MasksChannelOptionsPanelView : System.Windows.Controls.UserControl {
    
    /// <summary>
    /// InitializeComponent creates the elements declared in the matching XAML file; omitting it
    /// leaves an empty control.
    /// </summary>
    public MasksChannelOptionsPanelView() {
      InitializeComponent();
    }
  }
}
