using System;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using System.Collections.Generic;
using Velbebex.Common;


namespace MelnoZa.Common
{
    /// <summary>
    /// Provides static memory for known cultures for the specific deployment of this software.
    /// </summary>
    public static class LanguageAndCulture
    {
        /// <summary>
        /// This is the default culture that is built into the main exe file. If the platform language falls
        /// outside this culture then the user is unable to change the language of the software.
        /// If a culture is specified here then it must exist within the supported cultures registered by the appplication as supported
        /// within app.config.
        /// </summary>
        public static readonly CultureInfo DefaultCulture;

        public static readonly Dictionary<string, string> Languages; // Language Display Name, Language Code

        static LanguageAndCulture()
        {
            // Used unless the DisableDefaultLanguage setting is "true", in which case the Language
            // setting replaces it.
            DefaultCulture = new CultureInfo("en-US");
            Languages = new Dictionary<string, string>();

            var disableDefaultLanguage = ConfigurationManager.AppSettings["DisableDefaultLanguage"];
            var defaultLanguage = ConfigurationManager.AppSettings["Language"];

            // The comparison ignores case, so "TRUE" also counts. If Language is missing or not a
            // valid culture name, the CultureInfo constructor throws and the type fails to
            // initialise.
            if (!string.IsNullOrEmpty(disableDefaultLanguage) && string.Compare("true", disableDefaultLanguage, StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                DefaultCulture = new CultureInfo(defaultLanguage);
            }

            // Add the default culture:
            Languages.Add(GetDisplayNameForLanguageAndCulture(DefaultCulture), DefaultCulture.Name);

            // Search for other satellite culture DLLs:
            foreach (string cultureDirectory in GetCultureDirectories(Application.StartupPath))
            {
                try
                {
                    // Each directory name is taken as a culture name, so a folder whose name matches
                    // the pattern but is not a culture makes the constructor throw.
                    CultureInfo localCulture = new CultureInfo(cultureDirectory);
                    // Neutral cultures such as "fr" are mapped to their first specific culture so the
                    // list holds a region-qualified code.
                    CultureInfo displayCulture = localCulture.IsNeutralCulture ? FindSpecificCulture(localCulture) : localCulture;

                    // Does the satellite assembly exist?
                    Assembly.GetExecutingAssembly().GetSatelliteAssembly(localCulture);
                    var display = GetDisplayNameForLanguageAndCulture(displayCulture);

                    // Display names are the dictionary keys, so two folders that give the same
                    // name keep only the first code.
                    if (!Languages.ContainsKey(display))
                    {
                        Languages.Add(display, displayCulture.Name);
                    }
                }
                catch (FileNotFoundException)
                {
                    // If the satellite assembly does not exist then allow no other language to be selected.
                }
                catch (FileLoadException exception)
                {
                    // If the satellite assebly uses an OLD culture then ignore.
                    Tracer.WriteException(TraceLevel.Warning, "Obsolete culture detected (" + cultureDirectory + ")", exception, true);
                }
                catch (ArgumentException)
                {
                    // The directory name is not a culture name, so it is not a language pack.
                }
            }

            // Every path above adds the default entry first, so in practice this throws only when
            // the default's display name is missing.
            if (Languages.Count == 0 || !Languages.ContainsKey(GetDisplayNameForLanguageAndCulture(DefaultCulture)))
            {
                // Ensure that the software has been deployed with its language packs.
                throw new ConfigurationErrorsException("Invalid Language Deployment");
            }
        }

        #region Methods

        /// <summary>
        /// Gets the display name for language and culture.
        /// </summary>
        /// <param name="cultureInfo">The culture info.</param>
        /// <returns></returns>
        public static string GetDisplayNameForLanguageAndCulture(CultureInfo cultureInfo)
        {
            // es-ES gets a fixed name, while other Spanish cultures keep the region in parentheses
            // via the branch below.
            if (cultureInfo.Name == "es-ES")
            {
                return "Español (España)";
            }

            // For these languages the region is kept so that variants such as zh-CN and zh-TW get
            // distinct keys. Every other language drops the text from '(' onward.
            if (cultureInfo.Name.StartsWith("zh") || cultureInfo.Name.StartsWith("es") || cultureInfo.Name.StartsWith("fr") || cultureInfo.Name.StartsWith("pt"))
            {
                return ConvertFirstCharacterIntoUpperCase(cultureInfo.NativeName);
            }

            int indexOfParen = cultureInfo.NativeName.IndexOf('(');
            return ConvertFirstCharacterIntoUpperCase(indexOfParen != -1 ? cultureInfo.NativeName.Substring(0, indexOfParen) : cultureInfo.NativeName).Trim();
        }

        /// <summary>
        /// Converts the first character of the value to upper case.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        public static string ConvertFirstCharacterIntoUpperCase(string value)
        {
            StringBuilder x = new StringBuilder(value);
            if (x.Length > 0)
            {
                x[0] = char.ToUpperInvariant(x[0]);
            }
            return x.ToString();
        }

        /// <summary>
        /// Determines whether [is language supported] [the specified culture name].
        /// </summary>
        /// <param name="cultureName">Name of the culture.</param>
        /// <returns></returns>
        public static bool LanguageSupported(string cultureName)
        {
            // Null and empty names are never supported.
            if (string.IsNullOrEmpty(cultureName))
            {
                return false;
            }

            foreach (string languageCode in Languages.Values)
            {
                // The match is ordinal and case-sensitive, so "en-us" does not match "en-US".
                if (languageCode == cultureName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the culture directories.
        /// </summary>
        /// <param name="basePath">The base path.</param>
        /// <returns></returns>
        private static IEnumerable<string> GetCultureDirectories(string basePath)
        {
            DirectoryInfo directory = new DirectoryInfo(basePath);

            // Get the directories that are of the following convention {xx}:
            DirectoryInfo[] directories = directory.GetDirectories("??", SearchOption.TopDirectoryOnly);

            foreach (DirectoryInfo d in directories)
            {
                yield return d.Name;
            }

            // Get the directories that are of the following convention {xx-???, zh-CN, zh-TW}:
            directories = directory.GetDirectories("??-???", SearchOption.TopDirectoryOnly);

            foreach (DirectoryInfo d in directories)
            {
                yield return d.Name;
            }

            // Get the directories that are of the following convention {xx-Latn-??, zh-Hans, zh-Hant}:
            directories = directory.GetDirectories("??-Latn-??", SearchOption.TopDirectoryOnly);

            foreach (DirectoryInfo d in directories)
            {
                yield return d.Name;
            }
        }

        /// <summary>
        /// Returns the first specific culture whose two-letter ISO code equals the neutral name,
        /// e.g. "de" gives a "de-XX" culture. Falls back to the neutral culture when none matches.
        /// </summary>
        static CultureInfo FindSpecificCulture(CultureInfo neutralCulture)
        {
            foreach (CultureInfo specificCulture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                if (specificCulture.TwoLetterISOLanguageName == neutralCulture.Name)
                {
                    return specificCulture;
                }
            }
            return neutralCulture;
        }

        #endregion
    }
}
