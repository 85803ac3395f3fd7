/*
 * Code-behind for the waveform manager tool view in the options panel; it only loads its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
  /// <summary>
  /// Interaction logic for WaveformManagerToolView.xaml
  /// </summary>
  internal sealed partial class WaveformManagerToolView : System.Windows.Controls.UserControl
  {
    public WaveformManagerToolView()
    {
      InitializeComponent();
    }
  }
}
