/*
 * Code-behind for the channel name control, with no logic beyond loading the companion XAML
 * markup.
 */
#region Namespaces
using System.Windows.Controls;
#endregion

namespace GarraRio.Wpf.ChannelOptions
{
	/// <summary>
	/// Interaction logic for ChannelNameView.xaml
	/// </summary>
    internal sealed partial class ChannelNameView : UserControl
    {
		public ChannelNameView()
        {
            this.InitializeComponent();
        }
    }
}
