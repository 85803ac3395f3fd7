/*
 * Loads engine records from JSON once per process and describes engine-order vibrations for them.
 * EngineManager.Current builds the instance lazily on first access. Its constructor reads
 * EngineConfigurations.json from the working directory when that file exists, and falls back to
 * the resource embedded in the assembly when the file is absent or loading it throws. Each record
 * becomes a DatabaseEngine keyed by its Id. DatabaseEngine keys its vibration table by twice the
 * engine order, so half orders become whole numbers, and it takes localized names and description
 * formats from VibrationManager.Current.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace NoiseVibrationHarshness.Vibrations.EngineSpeed
{
    public class DatabaseEngine
    {
        public Guid Id { get; set; }
        public IReadOnlyDictionary<string, string> Name { get; set; }
        public string VehicleType { get; set; }
        public string PowerUnitType { get; set; }
        public string Position { get; set; }
        public string[] FuelTypes { get; set; }

        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [JsonProperty(PropertyName = "configuration")]
        public EngineConfiguration EngineConfiguration { get; set; }

        [JsonProperty(PropertyName = "cylinders")]
        public int CylinderCount { get; set; }

        public IReadOnlyDictionary<int, VibrationDescriptor[]> Vibrations { get; set; }

        /// <summary>
        /// Builds the display text for an engine order. The order is doubled and truncated to match
        /// the table keys, so 0.5 gives 1 and 1.5 gives 3. With no table entry, key 1 yields the
        /// single-cylinder misfire text, a key equal to CylinderCount yields the normal firing
        /// text, and any other key the default text. With an entry, each descriptor's format is
        /// filled with its name and the engine name, and each is followed by a space, so the result
        /// ends with one.
        /// </summary>
        public string GetVibrationForOrder(float order)
        {
            var multipliedOrder = (int)(order * 2.0f);
            var languageTag = System.Globalization.CultureInfo.CurrentUICulture.IetfLanguageTag;

            // If the current language is not found or is null, return english.
            if (!this.Name.ContainsKey(languageTag))
            {
                languageTag = "en-US";
            }

            if (!this.Vibrations.ContainsKey(multipliedOrder))
            {
                if (multipliedOrder == 1)
                {
                    var oneHalf = VibrationManager.Current.VibrationNames["Half"];
                    var vibrationFormat = VibrationManager.Current.VibrationDescriptions["SingleCylinderMisfire"];
                    return string.Format(vibrationFormat, oneHalf, Name[languageTag]);
                }
                else if (multipliedOrder == CylinderCount)
                {
                    var vibrationFormat = VibrationManager.Current.VibrationDescriptions["NormalFiringFrequency"];
                    // This is integer division: 4 cylinders (key 4, order 2) formats 2, and 5
                    // cylinders (key 5, order 2.5) also formats 2.
                    return string.Format(vibrationFormat, CylinderCount / 2);
                }
                else
                {
                    return VibrationManager.Current.VibrationDescriptions["Default"];
                }
            }
            else
            {
                var sb = new System.Text.StringBuilder();

                foreach (var vibrationDescriptor in this.Vibrations[multipliedOrder])
                {
                    sb.Append(string.Format(vibrationDescriptor.Description, vibrationDescriptor.Name, Name[languageTag])).Append(' ');
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Returns true for keys 1 and 2 (orders 0.5 and 1), for the key equal to CylinderCount,
        /// and for any key in Vibrations; for example, a 6-cylinder engine always enables order 3.
        /// </summary>
        public bool IsVibrationEnabled(float order)
        {
            var multipliedOrder = (int)(order * 2.0f);
            var alwaysEnabled = new[] { this.CylinderCount, 2, 1 };

            return alwaysEnabled.Contains(multipliedOrder) || this.Vibrations.ContainsKey(multipliedOrder);
        }
    }

    public sealed class EngineManager
    {
        private static readonly Lazy<EngineManager> lazy = new Lazy<EngineManager>(() => new EngineManager());
        private const string settingsFile = "EngineConfigurations.json";
        private readonly IReadOnlyDictionary<Guid, DatabaseEngine> engines;

        /// <summary>
        /// Any exception while opening or parsing the external file, including a repeated Id, is
        /// caught and the embedded data is loaded instead. A missing file goes straight to the
        /// embedded data.
        /// </summary>
        private EngineManager()
        {
            if (File.Exists(settingsFile))
            {
                try
                {
                    using (var file = new FileStream(settingsFile, FileMode.Open, FileAccess.Read))
                    {
                        Velbebex.Common.Tracer.WriteLine(TraceLevel.Warning, "Loading external engine data structures.", true);
                        this.engines = Load(file);
                    }
                }
                catch
                {
                    Velbebex.Common.Tracer.WriteLine(TraceLevel.Warning, "Failed to load external engine data structures. Loading internal engine data structures.", true);
                    this.engines = Load();
                }
            }
            else
            {
                this.engines = Load();
            }
        }

        public static EngineManager Current => lazy.Value;

        public IReadOnlyDictionary<Guid, DatabaseEngine> Engines => this.engines;

        private static Dictionary<Guid, DatabaseEngine> Load()
        {
            using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(EngineManager).Namespace + ".EngineConfigurations.json"))
            {
                return Load(stream);
            }
        }

        private static Dictionary<Guid, DatabaseEngine> Load(Stream resourceStream)
        {
            var ret = new Dictionary<Guid, DatabaseEngine>();
            // Camel-case naming maps properties such as Id to id, but ProcessDictionaryKeys =
            // false keeps dictionary keys, such as language tags, exactly as written.
            var serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy { ProcessDictionaryKeys = false } }
            };

            using (var reader = new StreamReader(resourceStream))
            {
                foreach (var engine in JsonConvert.DeserializeObject<DatabaseEngine[]>(reader.ReadToEnd(), serializerSettings))
                {
                    // Add throws on a repeated Id instead of overwriting the earlier engine.
                    ret.Add(engine.Id, engine);
                }

                return ret;
            }
        }
    }
}
