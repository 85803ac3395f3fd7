/*
 * Code-behind for a WPF user control whose layout and bindings are declared in its XAML, not here.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Decoders
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SerialDecodingDecodersView.xaml
    /// </summary>
    internal sealed partial class SerialDecodingDecodersView : UserControl
    {
        public SerialDecodingDecodersView()
        {
            this.InitializeComponent();
        }
    }
}
