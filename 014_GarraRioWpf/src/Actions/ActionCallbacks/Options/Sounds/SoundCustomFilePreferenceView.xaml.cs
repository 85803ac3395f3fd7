/*
 * Code-behind for a WPF user control; its content is declared entirely in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds;

/// <summary>
/// Interaction logic for SoundCustomFilePreferenceView.xaml
/// </summary>
internal sealed partial class SoundCustomFilePreferenceView : UserControl
{
  public SoundCustomFilePreferenceView()
  {
    // Loads the compiled XAML, creating the elements this control displays.
    InitializeComponent();
  }
}
