/*
 * Code-behind for a user control that only loads its XAML markup; the layout and bindings live in
 * that markup.
 */
#region Namespaces
using System.Windows.Controls;
#endregion

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// Interaction logic for ChannelHtPickupProbeModeView.xaml
    /// </summary>
    internal sealed partial class ChannelHtPickupProbeModeView : UserControl
	{
		public ChannelHtPickupProbeModeView()
		{
			this.InitializeComponent();
		}
	}
}
