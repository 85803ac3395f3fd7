/*
 * Code-behind for the K-factor view; its tunnelling left-button handler lets the upper-threshold
 * calculator popup claim presses, and marks a press handled when ShowPopup returns true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.Common;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for ProbeKFactorView.xaml
/// </summary>
internal sealed partial class ProbeKFactorView
{
    public ProbeKFactorView()
    {
        InitializeComponent();
    }

    private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        e.Handled = this.UpperThresholdCalculator.ShowPopup();
    }
}
