/*
 * Code-behind for the connect probe option view; the constructor only builds the XAML-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for VelbebexConnectProbeOptionView.xaml
/// </summary>
internal sealed partial class VelbebexConnectProbeOptionView
{
    public VelbebexConnectProbeOptionView()
    {
        InitializeComponent();
    }
}
