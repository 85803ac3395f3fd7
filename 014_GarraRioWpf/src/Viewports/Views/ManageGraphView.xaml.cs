/*
 * Code-behind for a WPF user control that adds nothing beyond loading its XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Views
{
    internal sealed partial class ManageGraphView : UserControl
    {
        public ManageGraphView()
        {
            InitializeComponent();
        }
    }
}
