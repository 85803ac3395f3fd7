/*
 * User control code-behind whose only work is loading the content declared in its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Details {
    /// <summary>
    /// Interaction logic for ProbeDetailsView.xaml
    /// </summary>
    internal sealed partial class ProbeDetailsView : UserControl {
        public ProbeDetailsView() {
            // Builds the markup's element tree, so named elements can be reached only after this
            // call returns.
            InitializeComponent();
        }
    }
}
