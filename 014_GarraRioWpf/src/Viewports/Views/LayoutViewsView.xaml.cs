/*
 * Code-behind for a WPF user control; InitializeComponent loads the markup, with no other logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Views
{
    internal sealed partial class LayoutViewsView : UserControl
    {
        public LayoutViewsView()
        {
            InitializeComponent();
        }
    }
}
