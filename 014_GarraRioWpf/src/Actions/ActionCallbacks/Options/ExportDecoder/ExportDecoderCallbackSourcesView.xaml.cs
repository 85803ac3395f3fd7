/*
 * Code-behind for a WPF user control whose content and bindings are declared entirely in its XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.ExportDecoder;

/// <summary>
/// Interaction logic for ExportDecoderCallbackSourcesView.xaml
/// </summary>
internal sealed partial class ExportDecoderCallbackSourcesView : UserControl
{
  public ExportDecoderCallbackSourcesView()
  {
    // Builds the element tree from XAML; anything added after this can rely on named children.
    InitializeComponent();
  }
}
