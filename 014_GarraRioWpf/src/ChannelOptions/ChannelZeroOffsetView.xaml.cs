using GarraRio.Wpf.Controls.Buttons;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions
{
  /// <summary>
  /// Represents the button for zeroing out the offset in the channel range options.
  /// </summary>
  internal sealed partial class ChannelZeroOffsetView : UserControl
  {
    #region Class Functions

    /// <summary>
    /// Creates a new instance
    /// </summary>
    public ChannelZeroOffsetView()
    {
      // Has no code-behind logic; the zeroing action comes from the markup bindings.
      InitializeComponent();
    }

    #endregion
  }
}
