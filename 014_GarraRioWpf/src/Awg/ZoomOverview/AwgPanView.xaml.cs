/*
 * Code-behind for the pan view, which only loads its XAML content.
 */
#pragma warning disable CA1307

using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.ZoomOverview
{
    internal sealed partial class AwgPanView : UserControl
    {
        public AwgPanView()
        {
            InitializeComponent();
        }
    }
}
