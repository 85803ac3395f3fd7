/*
 * Code-behind for the baud rate option view: it loads its XAML and inherits the header and info
 * icon properties from the base.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// Interaction logic for BaudRateAdvancedOptionView.xaml
    /// </summary>
    internal sealed partial class BaudRateAdvancedOptionView : AdvancedOptionViewBase
    {
        public BaudRateAdvancedOptionView()
        {
            InitializeComponent();
        }
    }
}
