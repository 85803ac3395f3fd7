/*
 * Code-behind for a WPF user control whose constructor just builds the XAML-declared element tree.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Views
{
    internal sealed partial class AxisLayoutView : UserControl
    {
        public AxisLayoutView()
        {
            InitializeComponent();
        }
    }
}
