using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes
{
	/// <summary>
	/// Interaction logic for ManageProbesView.xaml
	/// </summary>
	internal sealed partial class ManageProbesView : UserControl
    {
        /// <summary>
        /// Has no behaviour of its own; loads its XAML.
        /// </summary>
        public ManageProbesView() => InitializeComponent();
	}
}
