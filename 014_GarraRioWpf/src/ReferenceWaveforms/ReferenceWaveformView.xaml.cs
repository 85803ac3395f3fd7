using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ReferenceWaveforms
{
  /// <summary>
  /// Interaction logic for ReferenceWaveformView.xaml
  /// </summary>
  internal sealed partial class ReferenceWaveformView : UserControl
  {
    /// <remarks>Implicit Constructor required => do not remove</remarks>
    public ReferenceWaveformView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Releasing the mouse over a single waveform triggers nothing here.
    /// </summary>
    private void OnReferenceWaveformMouseUp(object sender, MouseButtonEventArgs e)
    {
    }
  }
}
