using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for ProbeChildButtonView.xaml
/// </summary>
internal sealed partial class ProbeChildButtonView
{
    public ProbeChildButtonView()
    {
        // Loads the XAML markup; named elements are null until this runs.
        InitializeComponent();
    }
}
