/*
 * WPF user control code-behind whose only logic is calling InitializeComponent when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel
{
    internal sealed partial class AwgStandardOptionsPanelView : UserControl
    {
        public AwgStandardOptionsPanelView() => this.InitializeComponent();
    }
}
