/*
 * Code-behind for a WPF user control; all layout and bindings live in the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Save;

/// <summary>
/// Interaction logic for SaveCallbackLocationView.xaml
/// </summary>
internal sealed partial class SaveCallbackLocationView : UserControl
{
  public SaveCallbackLocationView()
  {
    // Builds the XAML element tree; skipping it leaves the control without content.
    InitializeComponent();
  }
}
