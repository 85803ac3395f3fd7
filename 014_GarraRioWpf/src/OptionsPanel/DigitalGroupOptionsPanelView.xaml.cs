/*
 * Code-behind for the digital group options panel, which returns its tab control to the first tab
 * whenever its data context changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel
{
  /// <summary>
  /// Interaction logic for DigitalGroupOptionsPanelView.xaml
  /// </summary>
  internal sealed partial class DigitalGroupOptionsPanelView : OptionPanelControl
  {
    public DigitalGroupOptionsPanelView()
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Each new model starts on the first tab, not on whichever tab was last shown.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      this.DigitalGroupOptionsTabControl.SelectedIndex = 0;
    }
  }
}
