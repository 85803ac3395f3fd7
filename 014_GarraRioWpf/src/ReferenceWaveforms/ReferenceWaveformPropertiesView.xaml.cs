/*
 * A mouse press on the scale, offset or delay field opens the matching calculator popup. The
 * popup's boolean result becomes the event's Handled flag.
 */
using Velbebex.ViewModels.ReferenceWaveforms;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ReferenceWaveforms
{
  /// <summary>
  /// Interaction logic for ReferenceWaveformPropertiesView.xaml
  /// </summary>
  internal sealed partial class ReferenceWaveformPropertiesView : UserControl
  {
    /// <remarks>Implicit Constructor required => do not remove</remarks>
    public ReferenceWaveformPropertiesView()
    {
      InitializeComponent();
    }

    private void OnScaleDown(object sender, MouseButtonEventArgs e)
    {
      // When ShowPopup returns false, the press is left unhandled and keeps routing to parent
      // elements; the offset and delay handlers behave the same way.
      e.Handled = ScaleCalculator.ShowPopup();
    }

    private void OnOffsetDown(object sender, MouseButtonEventArgs e)
    {
      e.Handled = OffsetCalculator.ShowPopup();
    }

    private void OnDelayDown(object sender, MouseButtonEventArgs e)
    {
      e.Handled = DelayCalculator.ShowPopup();
    }
  }
}
