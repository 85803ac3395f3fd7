/*
 * User control code-behind with no behavior of its own beyond loading its XAML.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Details {
    /// <summary>
    /// Interaction logic for ProbeDetailsUnitsView.xaml
    /// </summary>
    internal sealed partial class ProbeDetailsUnitsView : UserControl {
        public ProbeDetailsUnitsView() {
            // Builds the element tree from the markup and assigns the named-element fields, so
            // those fields are unset until this call runs.
            InitializeComponent();
        }
    }
}
