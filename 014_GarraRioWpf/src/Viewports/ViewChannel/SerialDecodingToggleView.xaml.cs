using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using NorleFen;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for SerialDecodingToggleView.xaml
/// </summary>
internal sealed partial class SerialDecodingToggleView 
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="SerialDecodingToggleView" />
    /// class.
    /// </summary>
    public SerialDecodingToggleView()
    {
        // Builds the visual tree and bindings declared in SerialDecodingToggleView.xaml.
        this.InitializeComponent();
    }
}
