/*
 * Code-behind for a user control; its constructor does nothing beyond loading the XAML layout.
 */
namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab
{
    using System.Windows.Controls;

    internal sealed partial class SignalGeneratorTyphoonFilterEnabledView : UserControl
    {
        public SignalGeneratorTyphoonFilterEnabledView()
        {
            InitializeComponent();
        }
    }
}
