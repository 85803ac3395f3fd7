using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Resources;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The language of the program's texts: English, which the program holds, and each language whose texts
    /// stand beside it (a culture folder with the library's satellite resources). The choice takes effect at
    /// once and is kept for the next start.
    /// </summary>
    public sealed partial class SettingsLanguageViewModel : ViewModelBase
    {
        internal const string LanguageKey = "Language";

        private readonly Localizer _localizer;
        private readonly SettingsStore _settings;
        private readonly CultureInfo[] _cultures;

        public SettingsLanguageViewModel(Localizer localizer, SettingsStore settings)
            : this(localizer, settings, Path.GetDirectoryName(typeof(Localizer).Assembly.Location))
        {
        }

        /// <param name="folder">Where the culture folders of the program's texts are.</param>
        public SettingsLanguageViewModel(Localizer localizer, SettingsStore settings, string folder)
        {
            _localizer = localizer;
            _settings = settings;
            string satellite = typeof(Localizer).Assembly.GetName().Name + ".resources.dll";
            _cultures = new[] { CultureInfo.GetCultureInfo("en") }
                .Concat(Directory.GetDirectories(folder)
                    .Where(directory => File.Exists(Path.Combine(directory, satellite)))
                    .Select(directory => TryGetCulture(Path.GetFileName(directory)))
                    .Where(culture => culture != null))
                .ToArray();
            LanguageList = new ObservableCollection<string>(_cultures.Select(culture => culture.NativeName));
        }

        public ObservableCollection<string> LanguageList { get; }

        /// <summary>
        /// The language of the texts, as <see cref="LanguageList"/> names it. A name not in the list is refused.
        /// </summary>
        public string CurrentLanguage
        {
            get
            {
                var current = _cultures.FirstOrDefault(culture => culture.Name == _localizer.Culture.Name)
                              ?? _cultures.FirstOrDefault(culture => culture.Name == _localizer.Culture.TwoLetterISOLanguageName)
                              ?? _cultures[0];
                return current.NativeName;
            }

            set
            {
                var culture = _cultures.FirstOrDefault(c => c.NativeName == value);
                if (culture == null || culture.Name == _localizer.Culture.Name)
                {
                    return;
                }

                _localizer.Culture = culture;
                _settings.SetValue(LanguageKey, culture.Name);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gives the texts the language kept from an earlier start, if one was.
        /// </summary>
        public static void ApplyStored(Localizer localizer, SettingsStore settings)
        {
            var culture = TryGetCulture(settings.GetValue(LanguageKey));
            if (culture != null)
            {
                localizer.Culture = culture;
            }
        }

        private static CultureInfo TryGetCulture(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            try
            {
                return CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                return null;
            }
        }
    }
}
