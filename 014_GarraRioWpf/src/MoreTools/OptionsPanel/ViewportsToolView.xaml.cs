/*
 * Code-behind for the viewports tool view in the options panel; it only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel
{
  /// <summary>
  /// Interaction logic for ViewportsToolView.xaml
  /// </summary>
  internal sealed partial class ViewportsToolView : System.Windows.Controls.UserControl
  {
    public ViewportsToolView()
    {
      InitializeComponent();
    }
  }
}
