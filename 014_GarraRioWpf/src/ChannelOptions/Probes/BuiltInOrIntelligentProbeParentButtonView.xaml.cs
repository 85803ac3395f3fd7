/*
 * A user control with no logic of its own; its content comes entirely from the paired XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes
{
    /// <summary>
    /// Interaction logic for BuiltInOrIntelligentProbeParentButtonView.xaml
    /// </summary>
    internal sealed partial class BuiltInOrIntelligentProbeParentButtonView : UserControl
    {
        public BuiltInOrIntelligentProbeParentButtonView()
        {
            // Builds the element tree from the XAML markup.
            InitializeComponent();
        }
    }
}
