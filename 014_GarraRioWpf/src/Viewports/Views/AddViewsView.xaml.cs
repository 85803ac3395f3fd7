/*
 * Code-behind for a WPF user control; all its content and behavior come from XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Views
{
    internal sealed partial class AddViewsView : UserControl
    {
        public AddViewsView()
        {
            InitializeComponent();
        }
    }
}
