/*
 * Code-behind for a WPF user control; all of its layout and behavior come from the paired XAML
 * markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.ExportDecoder;

/// <summary>
/// Interaction logic for ExportDecoderCallbackLocationView.xaml
/// </summary>
internal sealed partial class ExportDecoderCallbackLocationView : UserControl
{
  public ExportDecoderCallbackLocationView()
  {
    // The XAML-generated method loads the markup, so named elements exist only after this call.
    InitializeComponent();
  }
}
