/*
 * Code-behind for a user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions
{
    internal sealed partial class ChannelColourView : UserControl
    {
        public ChannelColourView() => this.InitializeComponent();
    }
}
