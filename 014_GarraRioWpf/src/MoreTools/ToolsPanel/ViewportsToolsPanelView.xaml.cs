using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  using System.Windows;
  using GarraRio.Wpf.Controls.ToolsPanel;

  /// <summary>
  /// Interaction logic for ViewportsToolsPanelView.xaml
  /// </summary>
  internal sealed partial class ViewportsToolsPanelView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="ViewportsToolsPanelView" /> class.
    /// </summary>
    public ViewportsToolsPanelView()
    {
      // The markup declares no child elements, so InitializeComponent only applies the root
      // settings and this view starts empty.
      this.InitializeComponent();
    }

    #endregion
  }
}
