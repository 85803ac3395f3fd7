/*
 * WPF user control code-behind with no logic beyond InitializeComponent in the constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Standard
{
    internal sealed partial class AwgNumberOfCyclesView : UserControl
    {
        public AwgNumberOfCyclesView() => this.InitializeComponent();
    }
}
