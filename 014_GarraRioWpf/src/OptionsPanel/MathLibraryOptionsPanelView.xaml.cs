namespace GarraRio.Wpf.OptionsPanel
{
  /// <summary>
  /// Interaction logic for MathLibraryOptionsPanelView.xaml
  /// </summary>
  internal sealed partial class MathLibraryOptionsPanelView : OptionPanelControl
  {
    public MathLibraryOptionsPanelView()
    {
      // Loads the XAML layout for the math library panel.
      this.InitializeComponent();
    }
  }
}
