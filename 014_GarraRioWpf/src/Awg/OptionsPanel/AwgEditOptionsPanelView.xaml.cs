/*
 * WPF user control that gets its content solely from InitializeComponent, run at construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel
{
    internal sealed partial class AwgEditOptionsPanelView : UserControl
    {
        public AwgEditOptionsPanelView() => this.InitializeComponent();
    }
}
