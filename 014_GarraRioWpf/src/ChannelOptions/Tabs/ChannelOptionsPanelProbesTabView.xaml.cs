/*
 * Plain code-behind: the control only loads its XAML, which defines everything it displays.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Tabs
{
    /// <summary>
    /// Interaction logic for ChannelOptionsPanelProbesTabView.xaml
    /// </summary>
    internal sealed partial class ChannelOptionsPanelProbesTabView : UserControl
    {
        public ChannelOptionsPanelProbesTabView()
        {
            // Named elements in the markup stay unset until this call runs.
            InitializeComponent();
        }
    }
}
