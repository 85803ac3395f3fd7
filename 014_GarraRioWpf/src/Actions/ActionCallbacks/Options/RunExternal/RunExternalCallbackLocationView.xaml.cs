/*
 * Code-behind for a WPF user control whose visual content is defined wholly by its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.RunExternal;

/// <summary>
/// Interaction logic for RunExternalCallbackLocationView.xaml
/// </summary>
internal sealed partial class RunExternalCallbackLocationView : UserControl
{
  public RunExternalCallbackLocationView()
  {
    // Loads the compiled XAML and wires named elements; must run before touching them.
    InitializeComponent();
  }
}
