using Velbebex.Wpf;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Controls.Primitives;
  using System.Windows.Markup;
  using Velbebex.Platform.ApplicationServices;
  using GarraRio.ApplicationServices;
  using GarraRio.Wpf.Controls;

  /// <summary>
  /// Interaction logic for AnnotationsToolView.xaml
  /// </summary>
  internal sealed partial class AnnotationsToolView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="AnnotationsToolView" /> class.
    /// </summary>
    public AnnotationsToolView()
    {
      // The XAML declares no children, so InitializeComponent only sets up the root UserControl
      // and nothing else is configured here.
      this.InitializeComponent();
    }

    #endregion
  }
}
