/*
 * WPF user control whose constructor only calls InitializeComponent, so its whole appearance comes
 * from markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.ToolBar
{
    internal sealed partial class AwgZoomOverviewShowingView : System.Windows.Controls.UserControl
    {
        public AwgZoomOverviewShowingView() => this.InitializeComponent();
    }
}
