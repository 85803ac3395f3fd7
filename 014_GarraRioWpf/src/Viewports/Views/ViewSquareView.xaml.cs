using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using NorleFen;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Viewports;
using GarraRio.Common.ViewModels.Viewports;

namespace GarraRio.Wpf.Viewports.Views;

/// <summary>
/// Interaction logic for ViewSquareView.xaml
/// </summary>
internal sealed partial class ViewSquareView
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ViewSquareView" />
    /// class.
    /// </summary>
    public ViewSquareView()
    {
        // Builds the visual tree and bindings declared in ViewSquareView.xaml; nothing in the
        // markup exists until this call returns.
        this.InitializeComponent();
    }
}
