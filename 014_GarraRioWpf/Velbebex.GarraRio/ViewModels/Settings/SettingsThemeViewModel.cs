using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.Services.Themes;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The program's theme, light or dark: it takes effect at once and is kept for the next start.
    /// </summary>
    public sealed partial class SettingsThemeViewModel : ViewModelBase
    {
        internal const string ThemeKey = "Theme";

        private readonly Theme _theme;
        private readonly SettingsStore _settings;

        public SettingsThemeViewModel(Theme theme, SettingsStore settings)
        {
            _theme = theme;
            _settings = settings;
        }

        public IReadOnlyList<ThemeSetting> Themes { get; } = Enum.GetValues(typeof(ThemeSetting)).Cast<ThemeSetting>().ToList();

        public ThemeSetting CurrentTheme
        {
            get => _theme.Current;
            set
            {
                if (value == _theme.Current)
                {
                    return;
                }

                _theme.Current = value;
                _settings.SetValue(ThemeKey, value.ToString());
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gives the program the theme kept from an earlier start, if one was.
        /// </summary>
        public static void ApplyStored(Theme theme, SettingsStore settings)
        {
            if (Enum.TryParse(settings.GetValue(ThemeKey), out ThemeSetting stored))
            {
                theme.Current = stored;
            }
        }
    }
}
