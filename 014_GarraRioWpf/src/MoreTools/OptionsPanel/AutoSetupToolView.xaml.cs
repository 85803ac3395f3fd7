using Velbebex.Wpf;
using GarraRio.ApplicationServices;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Markup;
  using Velbebex.Platform.ApplicationServices;

  /// <summary>
  /// Interaction logic for AutoSetupToolView.xaml
  /// </summary>
  internal sealed partial class AutoSetupToolView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="AutoSetupToolView" /> class.
    /// </summary>
    public AutoSetupToolView()
    {
      // InitializeComponent applies markup that declares no children, leaving this view empty
      // after construction.
      this.InitializeComponent();
    }

    #endregion
  }
}
