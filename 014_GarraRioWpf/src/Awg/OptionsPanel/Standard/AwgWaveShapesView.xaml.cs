/*
 * Code-behind for a WPF user control with no logic of its own; its constructor only calls
 * InitializeComponent to load the XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Standard
{
    // ReSharper disable once UnusedMember.Global
    internal sealed partial class AwgWaveShapesView : global::System.Windows.Controls.UserControl
    {
        public AwgWaveShapesView()
        {
            this.InitializeComponent();
        }
    }
}
