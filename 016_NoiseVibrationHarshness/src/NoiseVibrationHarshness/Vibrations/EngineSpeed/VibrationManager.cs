/*
 * Lazily created singleton that loads two localized string tables, vibration names and
 * descriptions, on the first access to Current. Each table comes from a JSON file in the current
 * directory if it exists. Otherwise it comes from an embedded resource named with this class's
 * namespace, a dot and the file name. Any failure while reading the external file also falls back
 * to the embedded resource. The JSON maps language tags to key/value dictionaries, and only the
 * table for the current UI culture is kept, with en-US as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Vibrations.EngineSpeed
{
    public sealed class VibrationManager
    {
        private static readonly Lazy<VibrationManager> Instances = new Lazy<VibrationManager>(() => new VibrationManager());

        private const string NamesFile = "VibrationNames.json";
        private const string DescriptionsFile = "VibrationDescriptions.json";

        /// <summary>
        /// The constructor replaces both of these empty initial dictionaries with the loaded
        /// tables.
        /// </summary>
        private readonly Dictionary<string, string> _vibrationNames = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _vibrationDescriptions = new Dictionary<string, string>();

        private VibrationManager()
        {
            _vibrationNames = LoadData(NamesFile, "names");
            _vibrationDescriptions = LoadData(DescriptionsFile, "descriptions");
        }

        public static VibrationManager Current => Instances.Value;
        public IReadOnlyDictionary<string, string> VibrationNames => _vibrationNames;
        public IReadOnlyDictionary<string, string> VibrationDescriptions => _vibrationDescriptions;

        /// <summary>
        /// The file name is a relative path, so it resolves against the process's current
        /// directory. The message only fills in the trace text.
        /// </summary>
        private static Dictionary<string, string> LoadData(string file, string message)
        {
            if (File.Exists(file))
            {
                try
                {
                    using var stream = new FileStream(file, FileMode.Open, FileAccess.Read);
                    Tracer.WriteLine(TraceLevel.Warning, $@"Loading external {message} data structures.", true);
                    return ToDictionary(stream);
                }
                catch
                {
                    Tracer.WriteLine(TraceLevel.Warning, $@"Failed to load external {message} data structures. Loading internal {message} data structures.", true);
                    return LoadInternalSource(file);
                }
            }

            return LoadInternalSource(file);
        }

        private static Dictionary<string, string> LoadInternalSource(string file)
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(VibrationManager).Namespace + "." + file);
            return ToDictionary(stream);
        }

        private static Dictionary<string, string> ToDictionary(Stream stream)
        {
            var jsonSettings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy
                    {
                        ProcessDictionaryKeys = false
                    }
                }
            };

            // The tag must match a top-level key exactly. "de-DE" does not match a "de" entry, and
            // falls back to en-US.
            var lang = CultureInfo.CurrentUICulture.IetfLanguageTag;
            using var streamReader = new StreamReader(stream);
            var dictionary = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(streamReader.ReadToEnd(), jsonSettings);
            // When neither the UI language nor en-US is present, the indexer below throws
            // KeyNotFoundException.
            if (!dictionary.ContainsKey(lang))
                lang = "en-US";

            return dictionary[lang];
        }
    }
}
