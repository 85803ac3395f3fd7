/*
 * Code-behind for a WPF user control; the constructor only loads the control's XAML, which defines
 * its content.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Decoders
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SerialDecoderChoiceView.xaml
    /// </summary>
    internal sealed partial class SerialDecoderChoiceView : UserControl
    {
        public SerialDecoderChoiceView()
        {
            this.InitializeComponent();
        }
    }
}
