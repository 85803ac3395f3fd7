/*
 * Code-behind for the waveform library tool view in the options panel; it only loads its XAML
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
  /// <summary>
  /// Interaction logic for WaveformLibraryToolView.xaml
  /// </summary>
  internal sealed partial class WaveformLibraryToolView : System.Windows.Controls.UserControl
  {
    public WaveformLibraryToolView()
    {
      InitializeComponent();
    }
  }
}
