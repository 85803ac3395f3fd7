using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for X1ProbeParentButtonView.xaml
/// </summary>
internal sealed partial class X1ProbeParentButtonView
{
    public X1ProbeParentButtonView()
    {
        // Loads the XAML markup before the view is used.
        InitializeComponent();
    }
}
