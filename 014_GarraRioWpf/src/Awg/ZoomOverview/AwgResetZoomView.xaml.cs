/*
 * Code-behind for the reset-zoom view; the constructor only loads its XAML content.
 */
#pragma warning disable CA1307

using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.ZoomOverview
{
    internal sealed partial class AwgResetZoomView : UserControl
    {
        public AwgResetZoomView()
        {
            InitializeComponent();
        }
    }
}
