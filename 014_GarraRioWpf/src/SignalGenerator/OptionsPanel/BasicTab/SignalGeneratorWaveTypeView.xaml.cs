using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab
{
    /// <summary>
    /// Interaction logic for SignalGeneratorWaveTypeView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorWaveTypeView : Grid
    {
    }
}
