/*
 * Code-behind for a user control whose constructor only loads its XAML-defined layout.
 */
namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab
{
    using System.Windows.Controls;

    internal sealed partial class SignalGeneratorFrequencyView : UserControl
    {
        public SignalGeneratorFrequencyView()
        {
            InitializeComponent();
        }
    }
}
