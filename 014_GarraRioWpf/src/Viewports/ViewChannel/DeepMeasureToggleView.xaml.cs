using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using NorleFen;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;


namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
///     Interaction logic for DeepMeasureToggleView.xaml
/// </summary>
internal sealed partial class DeepMeasureToggleView 
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="DeepMeasureToggleView" />
    /// class.
    /// </summary>
    public DeepMeasureToggleView()
    {
        // Builds the visual tree and bindings declared in DeepMeasureToggleView.xaml.
        this.InitializeComponent();
    }
}
