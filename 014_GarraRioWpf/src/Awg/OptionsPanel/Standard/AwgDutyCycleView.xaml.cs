/*
 * Partial WPF user control built entirely by InitializeComponent in its constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Standard
{
    internal sealed partial class AwgDutyCycleView : UserControl
    {
        public AwgDutyCycleView() => this.InitializeComponent();
    }
}
