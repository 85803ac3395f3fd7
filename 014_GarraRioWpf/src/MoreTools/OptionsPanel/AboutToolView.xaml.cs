using Velbebex.Wpf;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Markup;
  using Velbebex.Platform.ApplicationServices;
  using GarraRio.ApplicationServices;

  /// <summary>
  /// Interaction logic for AboutToolView.xaml
  /// </summary>
  internal sealed partial class AboutToolView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="AboutToolView" /> class.
    /// </summary>
    public AboutToolView()
    {
      // The markup declares only the root UserControl, so after InitializeComponent this view has
      // no child content.
      this.InitializeComponent();
    }

    #endregion
  }
}
