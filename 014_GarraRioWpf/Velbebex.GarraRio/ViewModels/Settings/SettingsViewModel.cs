using Velbebex.MVVM.Resources;
using Velbebex.Services.Layouts;
using Velbebex.Services.Themes;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// What the Settings panel shows: the language, the theme, where the options panels open and the
    /// usage-statistics consent, each over the program's settings kept for the next start.
    /// </summary>
    public sealed partial class SettingsViewModel
    {
        public SettingsViewModel(Localizer localizer, SettingsStore settings, Theme theme, LayoutPreferences layout)
        {
            Language = new SettingsLanguageViewModel(localizer, settings);
            Theme = new SettingsThemeViewModel(theme, settings);
            PanelLayout = new PanelLayoutViewModel(layout);
            UsageStatistics = new SettingsUsageStatisticsViewModel(new UsageStatisticsPreferences(settings));
        }

        public SettingsLanguageViewModel Language { get; }

        public SettingsThemeViewModel Theme { get; }

        public PanelLayoutViewModel PanelLayout { get; }

        public SettingsUsageStatisticsViewModel UsageStatistics { get; }
    }
}
