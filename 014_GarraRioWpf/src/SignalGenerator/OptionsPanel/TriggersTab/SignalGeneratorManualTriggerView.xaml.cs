/*
 * Code-behind for a WPF user control whose constructor only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.TriggersTab
{
    internal sealed partial class SignalGeneratorManualTriggerView : UserControl
    {
        public SignalGeneratorManualTriggerView()
        {
            InitializeComponent();
        }
    }
}
