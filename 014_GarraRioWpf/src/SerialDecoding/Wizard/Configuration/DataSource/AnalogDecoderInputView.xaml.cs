/*
 * Code-behind for a WPF user control whose content comes entirely from its XAML.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.DataSource
{
    using System.Windows.Controls;

    internal sealed partial class AnalogDecoderInputView : UserControl
    {
        public AnalogDecoderInputView()
        {
            this.InitializeComponent();
        }
    }
}
