using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Layouts;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Settings;

namespace Velbebex.ViewModels.OptionsPanel
{
    // The settings that area 28 gives the panel, over the program's settings, texts, theme and layout.

    public sealed partial class SettingsOptionsPanelViewModel
    {
        partial void CreateOptions(ref object options) => options = new SettingsViewModel(
            VelbebexIoC.Default.Resolve<Localizer>(), VelbebexIoC.Default.Resolve<SettingsStore>(), Theme.Instance, LayoutPreferences.Instance);
    }
}
