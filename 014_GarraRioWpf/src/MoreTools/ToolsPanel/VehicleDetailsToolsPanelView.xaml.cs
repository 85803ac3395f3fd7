using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  using System.Windows;
  using System.Windows.Markup;
  using GarraRio.Wpf.Controls.ToolsPanel;

  /// <summary>
  /// Interaction logic for VehicleDetailsToolsPanelView.xaml
  /// </summary>
  internal sealed partial class VehicleDetailsToolsPanelView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="VehicleDetailsToolsPanelView" /> class.
    /// </summary>
    public VehicleDetailsToolsPanelView()
    {
      // InitializeComponent builds the VehicleDetails button from the markup; the constructor adds
      // nothing after it, so any setup must go into the XAML.
      this.InitializeComponent();
    }

    #endregion
  }
}
