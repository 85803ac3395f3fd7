/*
 * Code-behind for a user control; its constructor only loads the XAML-defined layout.
 */
namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab
{
    using System.Windows.Controls;

    internal sealed partial class SignalGeneratorBasicTabView : UserControl
    {
        public SignalGeneratorBasicTabView()
        {
            InitializeComponent();
        }
    }
}
