/*
 * Code-behind for a WPF user control that only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Save;

/// <summary>
/// Interaction logic for SaveCallbackSavePreferenceView.xaml
/// </summary>
internal sealed partial class SaveCallbackSavePreferenceView : UserControl
{
  public SaveCallbackSavePreferenceView()
  {
    // Generated from XAML; loads markup and connects named elements before any later code uses
    // them.
    InitializeComponent();
  }
}
