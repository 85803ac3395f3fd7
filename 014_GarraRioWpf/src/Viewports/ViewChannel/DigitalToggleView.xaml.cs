using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using NorleFen;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for DigitalToggleView.xaml
/// </summary>
internal sealed partial class DigitalToggleView 
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="DigitalToggleView" />
    /// class.
    /// </summary>
    public DigitalToggleView()
    {
        // Builds the visual tree and bindings declared in DigitalToggleView.xaml.
        this.InitializeComponent();
    }
}
