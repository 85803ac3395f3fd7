using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows;

namespace GarraRio.Wpf.OptionsPanel;

using static Properties.Resources;

/// <summary>
/// Interaction logic for InstrumentsOptionsPanelView.xaml
/// </summary>
internal sealed partial class InstrumentsOptionsPanelView : OptionPanelControl
{
    /// <summary>
    /// Static field, so the localizer is resolved once when the type is first used and shared by
    /// all instances.
    /// </summary>
    private static readonly Localizer _ = VelbebexIoC.Default.Resolve<Localizer>(ConverterSupport.StringVault.GetString(14496));
    /// <summary>
    /// Initializes a new instance of the <see cref="InstrumentsOptionsPanelView"/> class.
    /// </summary>
    public InstrumentsOptionsPanelView()
    {
        this.InitializeComponent();
        // Set after InitializeComponent so the localized title replaces any title set in the
        // markup.
        this.Title = _.GetString(nameof(InstrumentsOptionsPanelTitle));
    }
}
