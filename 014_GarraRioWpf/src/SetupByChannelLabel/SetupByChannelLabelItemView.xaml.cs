using System.Windows.Controls;

namespace GarraRio.Wpf.SetupByChannelLabel
{
    /// <summary>
    /// Interaction logic for SetupByChannelLabelItemView.xaml
    /// </summary>
    internal sealed partial class SetupByChannelLabelItemView : UserControl
    {
        /// <summary>
        /// Creates an instance of the <see cref="SetupByChannelLabelItemView"/>
        /// </summary>
        public SetupByChannelLabelItemView()
        {
            // Builds the content declared in the XAML, including the channel name, range and probe
            // text blocks.
            InitializeComponent();
        }
    }
}
