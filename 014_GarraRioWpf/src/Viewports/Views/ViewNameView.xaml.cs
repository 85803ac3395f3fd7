using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using NorleFen;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Viewports;
using GarraRio.Common.ViewModels.Viewports;


namespace GarraRio.Wpf.Viewports.Views;

/// <summary>
/// Interaction logic for ViewNameView.xaml
/// </summary>
internal sealed partial class ViewNameView 
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="ViewNameView" />
    /// class.
    /// </summary>
    public ViewNameView()
    {
        // Builds the visual tree and bindings declared in ViewNameView.xaml; nothing in the markup
        // exists until this call returns.
        this.InitializeComponent();
    }

}
