/*
 * Code-behind for a single edge decoder input view; it only loads the XAML that defines its layout
 * and bindings.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// Interaction logic for EdgeDecoderInputView.xaml
    /// </summary>
    internal sealed partial class EdgeDecoderInputView : UserControl
    {
        public EdgeDecoderInputView()
        {
            InitializeComponent();
        }
    }
}
