using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Velbebex.Common.Preferences;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The user's settings, kept for the next start: one value a key in an XML file in the user's local data
    /// folder, written each time a value changes.
    /// </summary>
    public sealed partial class SettingsStore
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly object _sync = new object();

        /// <summary>
        /// The settings in GarraRio.Settings in the user's local data folder.
        /// </summary>
        public SettingsStore()
            : this(Path.Combine(ApplicationPaths.LocalUserData, "GarraRio.Settings"))
        {
        }

        /// <summary>
        /// The settings in <paramref name="filePath"/>; a missing or unreadable file holds none.
        /// </summary>
        public SettingsStore(string filePath)
        {
            FilePath = filePath;
            if (!File.Exists(filePath))
            {
                return;
            }

            try
            {
                foreach (var setting in XDocument.Load(filePath).Root.Elements("setting"))
                {
                    _values[(string)setting.Attribute("key")] = (string)setting.Attribute("value");
                }
            }
            catch (System.Xml.XmlException)
            {
                _values.Clear();
            }
        }

        public string FilePath { get; }

        /// <summary>
        /// The value under <paramref name="key"/>; <paramref name="defaultValue"/> when none is kept.
        /// </summary>
        public string GetValue(string key, string defaultValue = null)
        {
            lock (_sync)
            {
                return _values.TryGetValue(key, out string value) ? value : defaultValue;
            }
        }

        /// <summary>
        /// Keeps <paramref name="value"/> under <paramref name="key"/> (null removes it) and writes the file.
        /// </summary>
        public void SetValue(string key, string value)
        {
            lock (_sync)
            {
                if (value == null)
                {
                    _values.Remove(key);
                }
                else
                {
                    _values[key] = value;
                }

                var root = new XElement("settings");
                foreach (var pair in _values)
                {
                    root.Add(new XElement("setting", new XAttribute("key", pair.Key), new XAttribute("value", pair.Value)));
                }

                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
                new XDocument(root).Save(FilePath);
            }
        }
    }
}
