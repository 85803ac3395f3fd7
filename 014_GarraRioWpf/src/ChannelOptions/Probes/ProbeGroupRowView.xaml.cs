using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ChannelOptions.Probes;

/// <summary>
/// Interaction logic for ProbeGroupRowView.xaml
/// </summary>
internal sealed partial class ProbeGroupRowView
{
    public ProbeGroupRowView()
    {
        // Loads the XAML markup; named elements are null until this runs.
        InitializeComponent();
    }
}
