/*
 * Code-behind for a WPF tools panel view whose only logic is the constructor loading its
 * XAML-defined content; the class-coupling analysis warning is suppressed for this class.
 */
using Velbebex.Wpf;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.ToolsPanel
{
  using System.Diagnostics.CodeAnalysis;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Markup;
  using Velbebex.Platform.ApplicationServices;
  using GarraRio.ApplicationServices;
  using GarraRio.Wpf.Controls.ToolsPanel;

  /// <summary>
  /// Interaction logic for SetupWizardToolsPanelView.xaml
  /// </summary>
  [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
                   Justification = "Code behind classes need to be coupled")]
  internal sealed partial class SetupWizardToolsPanelView
  {
    #region Constructors and Finalizers

    /// <summary>
    /// Initializes a new instance of the <see cref="SetupWizardToolsPanelView" /> class.
    /// </summary>
    public SetupWizardToolsPanelView()
    {
      // Builds the elements declared in the XAML markup, so any code added here that touches named
      // elements must come after this call.
      this.InitializeComponent();
    }

    #endregion
  }
}
