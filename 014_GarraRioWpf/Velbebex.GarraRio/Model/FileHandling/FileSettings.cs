using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Velbebex.Common.Exceptions;

namespace Velbebex.GarraRio.FileHandling
{
    /// <summary>
    /// Named settings as a file holds them: text values under keys, written and read in the invariant culture.
    /// A value that is missing, or does not read as the type asked for, gives the default.
    /// </summary>
    public sealed class FileSettings
    {
        private readonly List<string> _keys = new List<string>();
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        public FileSettings()
        {
        }

        /// <summary>
        /// A copy of <paramref name="settings"/>.
        /// </summary>
        public FileSettings(FileSettings settings)
        {
            foreach (var key in settings._keys)
                Set(key, settings._values[key]);
        }

        public string GetString(string key, string defaultValue)
        {
            return _values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            return bool.TryParse(GetString(key, null), out var value) ? value : defaultValue;
        }

        public int GetInt(string key, int defaultValue)
        {
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public double GetDouble(string key, double defaultValue)
        {
            return double.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
        }

        public T GetEnum<T>(string key, T defaultValue) where T : struct
        {
            return Enum.TryParse(GetString(key, null), out T value) ? value : defaultValue;
        }

        /// <summary>
        /// Sets the value of the key; a new key goes after the others.
        /// </summary>
        public void Set(string key, object value)
        {
            if (!_values.ContainsKey(key))
                _keys.Add(key);
            _values[key] = value is double number
                ? number.ToString("R", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads one block: a line "key=value" a setting, up to a blank line or the end.
        /// </summary>
        internal static FileSettings ReadBlock(TextReader reader)
        {
            var settings = new FileSettings();
            string line;
            while (!string.IsNullOrEmpty(line = reader.ReadLine()))
            {
                var separator = line.IndexOf('=');
                if (separator <= 0)
                    throw new DamagedOrCorruptFileException("A setting line holds no key=value: " + line);
                settings.Set(line.Substring(0, separator), line.Substring(separator + 1));
            }

            return settings;
        }

        /// <summary>
        /// Writes the settings as one block, ended by a blank line.
        /// </summary>
        internal void WriteBlock(TextWriter writer)
        {
            foreach (var key in _keys)
                writer.WriteLine(key + "=" + _values[key]);
            writer.WriteLine();
        }
    }
}
