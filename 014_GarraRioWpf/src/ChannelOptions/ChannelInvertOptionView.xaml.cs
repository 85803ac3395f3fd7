/*
 * Code-behind for the invert option control; its constructor only loads the companion XAML markup.
 */
#region Namespaces
using System.Windows.Controls;
#endregion

namespace GarraRio.Wpf.ChannelOptions
{
	/// <summary>
	/// Interaction logic for ChannelInvertOptionView.xaml
	/// </summary>
	internal sealed partial class ChannelInvertOptionView : UserControl
	{
		public ChannelInvertOptionView()
		{
			this.InitializeComponent();
		}
	}
}
