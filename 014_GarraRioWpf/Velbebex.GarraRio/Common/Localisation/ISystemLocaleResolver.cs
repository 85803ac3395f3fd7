namespace Velbebex.Common.Localisation
{
    /// <summary>
    /// The locales the operating system's user works in, most preferred first.
    /// </summary>
    public interface ISystemLocaleResolver
    {
        string[] Locales { get; }
    }
}
