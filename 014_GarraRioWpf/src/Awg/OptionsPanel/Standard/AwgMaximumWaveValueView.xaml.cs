/*
 * WPF user control whose constructor loads its markup-defined content through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Standard
{
    internal sealed partial class AwgMaximumWaveValueView : UserControl
    {
        public AwgMaximumWaveValueView() => this.InitializeComponent();
    }
}
