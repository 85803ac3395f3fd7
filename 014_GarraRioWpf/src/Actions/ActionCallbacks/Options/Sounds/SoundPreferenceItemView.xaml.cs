/*
 * Code-behind for a WPF user control whose constructor only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.Sounds;

/// <summary>
/// Interaction logic for SoundPreferenceItemView.xaml
/// </summary>
internal sealed partial class SoundPreferenceItemView : UserControl
{
  public SoundPreferenceItemView()
  {
    // Generated from XAML; builds the element tree, so named elements exist afterward.
    InitializeComponent();
  }
}
