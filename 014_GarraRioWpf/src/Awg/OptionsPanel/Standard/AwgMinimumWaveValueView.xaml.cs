/*
 * Sealed WPF user control; construction only runs InitializeComponent to create its visual
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Standard
{
    internal sealed partial class AwgMinimumWaveValueView : UserControl
    {
        public AwgMinimumWaveValueView() => this.InitializeComponent();
    }
}
