using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using NorleFen;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;


namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
///     Interaction logic for MaskToggleView.xaml
/// </summary>
internal sealed partial class MaskToggleView 
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MaskToggleView" />
    /// class.
    /// </summary>
    public MaskToggleView()
    {
        // Builds the visual tree and bindings declared in MaskToggleView.xaml.
        this.InitializeComponent();
    }
}
