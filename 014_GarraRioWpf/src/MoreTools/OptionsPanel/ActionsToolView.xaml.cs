using Velbebex.Wpf;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Markup;
  using Velbebex.Platform.ApplicationServices;
  using GarraRio.ApplicationServices;

  /// <summary>
  /// Interaction logic for ActionsToolView.xaml
  /// </summary>
  internal sealed partial class ActionsToolView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="ActionsToolView" /> class.
    /// </summary>
    public ActionsToolView()
    {
      // InitializeComponent loads a XAML file with no child elements, so this view is empty when
      // construction finishes.
      this.InitializeComponent();
    }

    #endregion
  }
}
