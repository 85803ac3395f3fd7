/*
 * Code-behind for the capture mode toolbar that only loads its XAML content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Toolbars
{
    internal sealed partial class CaptureModeToolbarView : UserControl
    {
        public CaptureModeToolbarView()
        {
            InitializeComponent();
        }
    }
}
