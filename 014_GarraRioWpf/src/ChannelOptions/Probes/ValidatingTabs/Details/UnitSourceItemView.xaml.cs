using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Details {
    /// <summary>
    /// A view of probe units for a source.<br/>
    /// Interaction logic for UnitSourceItemView.xaml
    /// </summary>
    internal sealed partial class UnitSourceItemView : UserControl {
        /// <summary>
        /// InitializeComponent loads the XAML for this source's probe-units view and must run
        /// before any other setup.
        /// </summary>
        public UnitSourceItemView() {
            InitializeComponent();
        }
    }
}
