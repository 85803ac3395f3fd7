using System;
using System.Globalization;
using System.Reactive.Subjects;
using System.Resources;

namespace Velbebex.MVVM.Resources
{
    /// <summary>
    /// The program's texts by key, in the culture the user chose.
    /// </summary>
    public class Localizer
    {
        private static readonly ResourceManager Strings = new ResourceManager("Velbebex.MVVM.Resources.Strings", typeof(Localizer).Assembly);

        private readonly BehaviorSubject<CultureInfo> _culture = new BehaviorSubject<CultureInfo>(CultureInfo.CurrentUICulture);

        /// <summary>
        /// The culture the texts are given in; setting it tells <see cref="CultureChanged"/>.
        /// </summary>
        public CultureInfo Culture
        {
            get => _culture.Value;
            set => _culture.OnNext(value);
        }

        /// <summary>
        /// The culture now, then each new one.
        /// </summary>
        public IObservable<CultureInfo> CultureChanged => _culture;

        /// <summary>
        /// The text under <paramref name="key"/>, or the key itself when the program holds no such text.
        /// </summary>
        public string GetString(string key)
        {
            return Strings.GetString(key, Culture) ?? key;
        }

        /// <summary>
        /// The text under <paramref name="key"/> in the user interface's culture, or the key itself
        /// when the program holds no such text (for the static string classes the views read).
        /// </summary>
        public static string Text(string key)
        {
            return Strings.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }

        /// <summary>
        /// The resource under <paramref name="key"/>, or null when the program holds none.
        /// </summary>
        public object GetObject(string key)
        {
            return Strings.GetObject(key, Culture);
        }
    }

    /// <summary>
    /// The localizer's texts in the call form some callers write.
    /// </summary>
    public static class LocalizerExtensions
    {
        /// <summary>
        /// The text under <paramref name="key"/> in the localizer's culture.
        /// </summary>
        public static string GetString(Localizer localizer, string key) => localizer.GetString(key);
    }
}
