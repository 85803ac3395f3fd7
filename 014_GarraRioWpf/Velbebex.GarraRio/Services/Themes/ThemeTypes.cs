using System;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The two themes: light and dark.
    /// </summary>
    public enum ThemeSetting
    {
        Light,
        Dark,
    }

    /// <summary>
    /// The theme the operating system is set to, as it changes.
    /// </summary>
    public interface INativeThemeResolver
    {
        IObservable<ThemeSetting> ConfiguredTheme { get; }
    }

    /// <summary>
    /// The colours a theme defines, by name.
    /// </summary>
    public enum ThemeArgs
    {
        Border,
        DisabledText,
        MainText,
        SuccessText,
        ValidationError,
        WarningText,
    }

    /// <summary>
    /// The state an icon is drawn in; <see cref="Inverted"/> may be added to any of them.
    /// </summary>
    [Flags]
    public enum ThemedIconState
    {
        Normal = 0,
        Default = Normal,
        Active = 1,
        Enabled = 2,
        Disabled = 4,
        Highlighted = 8,
        Pressed = 16,
        Selected = 32,
        ContentSelected = 64,
        NoMeasurements = 128,
        NoMeasurementsConnected = 256,
        Inverted = 0x10000,
    }
}
