/*
 * Code-behind for a user control whose layout and bindings are declared only in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Tabs
{
    /// <summary>
    /// Interaction logic for ChannelOptionsPanelDspTabView.xaml
    /// </summary>
    internal sealed partial class ChannelOptionsPanelDspTabView : UserControl
    {
        public ChannelOptionsPanelDspTabView()
        {
            // Loads the markup so the control has content when shown.
            InitializeComponent();
        }
    }
}
