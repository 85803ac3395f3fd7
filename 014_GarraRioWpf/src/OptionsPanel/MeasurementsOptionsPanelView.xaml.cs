namespace GarraRio.Wpf.OptionsPanel
{
  /// <summary>
  /// Interaction logic for MeasurementsOptionsPanelView.xaml
  /// </summary>
  internal sealed partial class MeasurementsOptionsPanelView : OptionPanelControl
  {
    public MeasurementsOptionsPanelView()
    {
      // Loads the XAML layout for the measurements panel.
      InitializeComponent();
    }
  }
}
