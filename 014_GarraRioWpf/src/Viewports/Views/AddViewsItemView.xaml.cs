/*
 * Code-behind for a WPF user control whose constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports.Views
{
    internal sealed partial class AddViewsItemView : UserControl
    {
        public AddViewsItemView()
        {
            InitializeComponent();
        }
    }
}
