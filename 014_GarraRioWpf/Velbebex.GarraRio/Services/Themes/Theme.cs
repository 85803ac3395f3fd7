using System;
using System.Globalization;
using System.Reactive.Subjects;
using System.Resources;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// The theme in use; its resources are named "&lt;theme&gt;.&lt;name&gt;" (e.g. "Dark.Border").
    /// </summary>
    public sealed class Theme
    {
        private readonly BehaviorSubject<ThemeSetting> _current = new BehaviorSubject<ThemeSetting>(ThemeSetting.Dark);

        public static Theme Instance { get; } = new Theme();

        /// <summary>
        /// The theme in use; setting it tells <see cref="Changed"/>.
        /// </summary>
        public ThemeSetting Current
        {
            get => _current.Value;
            set => _current.OnNext(value);
        }

        /// <summary>
        /// The theme now, then each new one.
        /// </summary>
        public IObservable<ThemeSetting> Changed => _current;

        /// <summary>
        /// The full name of the theme resource <paramref name="name"/> in the theme in use.
        /// </summary>
        public string GetFullResourcePath(string name) => $"{Current}.{name}";
    }

    /// <summary>
    /// Reads the themes' resources.
    /// </summary>
    public static class ThemeHelpers
    {
        private static readonly ResourceManager Resources = new ResourceManager("Velbebex.Services.Themes.ThemeResources", typeof(Theme).Assembly);

        /// <summary>
        /// The theme resource at <paramref name="fullPath"/> (from <see cref="Theme.GetFullResourcePath"/>);
        /// null when the theme holds none.
        /// </summary>
        public static object ResolveResource(string fullPath) => Resources.GetObject(fullPath, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reads a theme colour written as hexadecimal bytes, "#RRGGBB" or "#AARRGGBB".
    /// </summary>
    public static class ResourceColorStringConverter
    {
        public static byte[] ToByteArray(string colour)
        {
            string hex = (colour ?? string.Empty).TrimStart('#');
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return bytes;
        }
    }
}

namespace Velbebex.Services.Extensions
{
    using Velbebex.Services.Themes;

    /// <summary>
    /// Theme colours as drawing colours.
    /// </summary>
    public static class ThemeArgsExtensions
    {
        /// <summary>
        /// The colour <paramref name="colour"/> has in the theme in use (opaque when the theme gives no alpha).
        /// </summary>
        public static Color ToResourcedHTMLColour(this ThemeArgs colour)
        {
            byte[] bytes = ResourceColorStringConverter.ToByteArray(ThemeHelpers.ResolveResource(Theme.Instance.GetFullResourcePath(colour.ToString())) as string);
            return bytes.Length < 4 ? Color.FromArgb(0xFF, bytes[0], bytes[1], bytes[2]) : Color.FromArgb(bytes[0], bytes[1], bytes[2], bytes[3]);
        }
    }
}
