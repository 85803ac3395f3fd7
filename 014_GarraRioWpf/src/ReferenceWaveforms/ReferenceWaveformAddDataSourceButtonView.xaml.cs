/*
 * Code-behind for the add-data-source button view; the constructor only loads the XAML-defined
 * content through InitializeComponent.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.ReferenceWaveforms
{
    /// <summary>
    /// Interaction logic for ReferenceWaveformAddDataSourceButtonView.xaml
    /// </summary>
    internal sealed partial class ReferenceWaveformAddDataSourceButtonView : UserControl
    {
        public ReferenceWaveformAddDataSourceButtonView()
        {
            InitializeComponent();
        }
    }
}
