using GarraRio.Wpf.Controls;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ChannelOptions.Tabs
{
  /// <summary>
  /// Represents the zeroing/scaling options in the channel options when clicking the circle above a channel's vertical
  /// axis
  /// </summary>
  internal sealed partial class AxisScaleDisplayTabView : UserControl
  {
    /// <summary>
    /// Creates a new instance
    /// </summary>
    public AxisScaleDisplayTabView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Marks the click handled only when ShowPopup returns true, so otherwise the click keeps
    /// routing.
    /// </summary>
    private void HandleOffset(object sender, MouseButtonEventArgs e) { e.Handled = OffsetCalculator.ShowPopup(); }
    private void HandleScale(object sender, MouseButtonEventArgs e) { e.Handled = ScaleCalculator.ShowPopup(); }
  }
}
