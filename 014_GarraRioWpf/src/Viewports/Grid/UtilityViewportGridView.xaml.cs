/*
 * Code-behind that loads the grid control's XAML layout at construction.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Grid;

internal sealed partial class UtilityViewportGridView : UserControl
{
   public UtilityViewportGridView()
   {
      InitializeComponent();
   }
}
