/*
 * Code-behind for the persistence saturation view that labels it from localized text and opens a
 * calculator popup on left click.
 */
#nullable enable
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.IoC;
using GarraRio.Wpf.Controls;

namespace GarraRio.Wpf.Persistence.OptionsPanel;

/// <summary>
/// Interaction logic for PersistenceSaturationView.xaml
/// </summary>
internal sealed partial class PersistenceSaturationView
{
    private static readonly Localizer localizer =
        VelbebexIoC.Default.Resolve<Localizer>("GarraRioLocalizer");

    public PersistenceSaturationView()
    {
        this.InitializeComponent();
        
        this.PersistenceSaturation.Content = localizer.GetString("PersistenceSaturationLabel");
    }
    
    /// <summary>
    /// Runs in the preview phase; the event is marked handled only when ShowPopup returns true, so
    /// the press otherwise continues to other elements.
    /// </summary>
    private void GarraRioScopeDisplayPanel_OnPreviewMouseLeftButtonDown(object sender,
        MouseButtonEventArgs e)
    {
        e.Handled = this.SaturationCalculator.ShowPopup();
    }
}
