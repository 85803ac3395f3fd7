using GarraRio.Wpf.Controls.Buttons;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions
{
  /// <summary>
  /// Represents an individual radio button with data bindings to corresponding values. Shows differently based on the
  /// state of the underlying view option.
  /// </summary>
  internal sealed partial class ChannelRangeView : UserControl
  {
    #region Class Functions

    /// <summary>
    /// Creates a new instance of the view
    /// </summary>
    public ChannelRangeView()
    {
      // Has no code-behind logic; bindings in the markup drive the checked and highlighted states.
      InitializeComponent();
    }

    #endregion
  }
}
