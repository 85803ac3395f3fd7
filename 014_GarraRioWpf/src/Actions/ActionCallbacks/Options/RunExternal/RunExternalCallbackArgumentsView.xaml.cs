/*
 * Code-behind for a WPF user control; the constructor only loads the paired XAML, adding no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.RunExternal;

/// <summary>
/// Interaction logic for RunExternalCallbackArgumentsView.xaml
/// </summary>
internal sealed partial class RunExternalCallbackArgumentsView : UserControl
{
  public RunExternalCallbackArgumentsView()
  {
    // Generated from XAML at build time; without it the control would render empty.
    InitializeComponent();
  }
}
