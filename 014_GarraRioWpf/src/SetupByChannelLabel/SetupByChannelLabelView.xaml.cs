using System.Windows.Controls;

namespace GarraRio.Wpf.SetupByChannelLabel
{
    /// <summary>
    /// Interaction logic for SetupByChannelLabelView.xaml
    /// </summary>
    internal sealed partial class SetupByChannelLabelView : UserControl
    {
        /// <summary>
        /// Creates an instance of the <see cref="SetupByChannelLabelView"/>
        /// </summary>
        public SetupByChannelLabelView()
        {
            // Builds the content declared in the XAML, including the InformationLabel.
            InitializeComponent();
        }
    }
}
