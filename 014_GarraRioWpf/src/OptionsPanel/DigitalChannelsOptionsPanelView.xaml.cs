/*
 * Code-behind for the digital channels options panel, which only loads its XAML layout when
 * constructed.
 */
using GarraRio.Properties;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel
{
  /// <summary>
  /// Interaction logic for DigitalChannelsOptionsPanelView.xaml
  /// </summary>
  internal sealed partial class DigitalChannelsOptionsPanelView : OptionPanelControl
  {
    public DigitalChannelsOptionsPanelView()
    {
      this.InitializeComponent();
    }
  }
}
