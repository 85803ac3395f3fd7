using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Tabs
{
  /// <summary>
  /// Represents the display tab of the channel options panel
  /// </summary>
  internal sealed partial class ChannelOptionsPanelDisplayTabView : UserControl
  {
    /// <summary>
    /// Creates a new instance
    /// </summary>
    public ChannelOptionsPanelDisplayTabView()
    {
      // Has no code-behind logic; all content and bindings come from the markup.
      InitializeComponent();
    }
  }
}
