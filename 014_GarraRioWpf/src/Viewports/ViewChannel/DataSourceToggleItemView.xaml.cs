using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using NorleFen;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;

namespace GarraRio.Wpf.Viewports.ViewChannel;

/// <summary>
/// Interaction logic for DataSourceToggleItemView.xaml
/// </summary>
internal sealed partial class DataSourceToggleItemView
{
    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="DataSourceToggleItemView" />
    /// class.
    /// </summary>
    public DataSourceToggleItemView()
    {
        // Builds the visual tree and bindings declared in DataSourceToggleItemView.xaml.
        this.InitializeComponent();
    }
}
