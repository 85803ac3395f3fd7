/*
 * Code-behind that builds the deep measurement options panel and sets its title from a localized
 * string.
 */
#nullable enable
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
namespace GarraRio.Wpf.OptionsPanel;

/// <summary>
/// Interaction logic for DeepMeasureOptionsPanelView.xaml
/// </summary>
internal sealed partial class DeepMeasureOptionsPanelView
{
    /// <summary>
    /// Resolved once for the class, by name, from the shared IoC container.
    /// </summary>
    protected static Localizer localizer =
        VelbebexIoC.Default.Resolve<Localizer>("GarraRioLocalizer");

    public DeepMeasureOptionsPanelView()
    {
        this.InitializeComponent();
        this.Title = localizer.GetString("DeepMeasurementControlsTitle");
    }
}
