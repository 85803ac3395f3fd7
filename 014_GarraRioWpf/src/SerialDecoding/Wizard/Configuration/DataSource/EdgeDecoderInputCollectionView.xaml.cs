/*
 * Code-behind for the edge decoder input collection view; it only loads the XAML that defines its
 * layout and bindings.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// Interaction logic for EdgeDecoderInputCollectionView.xaml
    /// </summary>
    internal sealed partial class EdgeDecoderInputCollectionView : UserControl
    {
        public EdgeDecoderInputCollectionView()
        {
            InitializeComponent();
        }
    }
}
