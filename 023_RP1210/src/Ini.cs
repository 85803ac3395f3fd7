/*
 * Keeps an INI file in memory as a map from section name to a map from key to value. Entries
 * before the first header go under the empty-string section, and section names are compared
 * case-insensitively. Reads and writes touch only these maps, and Save rewrites the whole file
 * from them. Comment and blank lines are stored as entries whose keys start with ';' and whose
 * values are the trimmed line text, so Save writes them back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace RP1210
{

    public class Ini
    {
        /// <summary>
        /// Splitting only on '\n' leaves a '\r' at the end of CRLF lines. The Trim in Load removes
        /// it, and a bare '\r' line then counts as blank.
        /// </summary>
        private static readonly char[] LineEnds = new[] { '\n' };

        private readonly string _file;
        private readonly Dictionary<string, Dictionary<string, string>> _data = new Dictionary<string, Dictionary<string, string>>(System.StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// A missing file leaves the maps empty rather than throwing. Load itself throws if the
        /// file does not exist.
        /// </summary>
        public Ini(string file)
        {
            _file = file;
            if (!File.Exists(file))
            {
                return;
            }

            Load();
        }

        /// <summary>
        /// The maps are not cleared first. Sections in the file replace same-named ones, while
        /// sections added only through WriteValue stay.
        /// </summary>
        public void Load()
        {
            string file = File.ReadAllText(_file);
            Dictionary<string, string> entries = new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase);
            _data[string.Empty] = entries;
            // idx numbers the non-empty pieces of the split, which gives each comment entry a
            // distinct key such as ';3'.
            foreach (var line in file.Split(LineEnds, System.StringSplitOptions.RemoveEmptyEntries).Select((text, idx) => new {idx, text = text.Trim()}))
            {
                if (line.text.StartsWith(";") || string.IsNullOrWhiteSpace(line.text))
                {
                    entries.Add(string.Format(";{0}", line.idx), line.text);
                }
                else if (line.text.StartsWith("[") && line.text.EndsWith("]"))
                {
                    // A repeated header replaces the earlier section's entries instead of merging
                    // with them.
                    entries = new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase);
                    _data[line.text.Substring(1, line.text.Length - 2)] = entries;
                }
                else
                {
                    int idx = line.text.IndexOf('=');
                    if (idx == -1)
                    {
                        // A line without '=' becomes a key with an empty value, which Save writes
                        // back as 'key='.
                        entries[line.text] = string.Empty;
                    }
                    else
                    {
                        // Key and value are both trimmed, and a repeated key keeps the last value.
                        entries[line.text.Substring(0, idx).Trim()] = line.text.Substring(idx + 1).Trim();
                    }
                }
            }
        }

        public string GetValue(string key)
        {
            return GetValue(key, string.Empty, string.Empty);
        }

        public string GetValue(string key, string section)
        {
            return GetValue(key, section, string.Empty);
        }

        public string GetValue(string key, string section, string @default)
        {
            if (!_data.TryGetValue(section, out Dictionary<string, string> entries))
            {
                return @default;
            }

            string value;
            if (!entries.TryGetValue(key, out value))
            {
                return @default;
            }

            return value;
        }

        public void Save()
        {
            var sb = new StringBuilder();
            foreach (var section in _data)
            {
                if (section.Key != string.Empty)
                {
                    sb.AppendFormat("[{0}]", section.Key);
                    sb.AppendLine();
                }
                foreach (var kvp in section.Value)
                {
                    if (kvp.Key.StartsWith(";"))
                    {
                        sb.Append(kvp.Value);
                        sb.AppendLine();
                    }
                    else
                    {
                        sb.AppendFormat("{0}={1}", kvp.Key, kvp.Value);
                        sb.AppendLine();
                    }
                }

                // Separates sections with a blank line unless one is already there. After
                // 'a=1\r\n' another line end is added. If the section ended with a stored blank
                // line, the text already ends in two line ends and nothing is added.
                if (!EndsWithNewLine(sb))
                {
                    sb.AppendLine();
                }
            }
            File.WriteAllText(_file, sb.ToString());
        }

        public void WriteValue(string key, string value)
        {
            WriteValue(key, string.Empty, value);
        }

        public void WriteValue(string key, string section, string value)
        {
            Dictionary<string, string> entries;
            if (!_data.TryGetValue(section, out entries))
            {
                // A section created here compares its keys with the default case-sensitive
                // comparer, unlike sections built by Load.
                entries = new Dictionary<string, string>();
                _data.Add(section, entries);
            }
            entries[key] = value;
        }

        /// <summary>
        /// The returned keys include the ';'-prefixed comment entries.
        /// </summary>
        public string[] GetKeys(string section)
        {
            if (!_data.TryGetValue(section, out Dictionary<string, string> entries))
            {
                return new string[0];
            }

            return entries.Keys.ToArray();
        }
        public string[] GetSections()
        {
            return _data.Keys.Where(x => x != string.Empty).ToArray();
        }
        /// <summary>
        /// Returns true when the text ends in two CRLF pairs, or, when it has only two or three
        /// characters, in one pair. An empty builder counts as true and a single character as
        /// false.
        /// </summary>
        private static bool EndsWithNewLine(StringBuilder value)
        {
            if (value.Length >= 4)
            {
                if (value[value.Length - 4] == '\r' &&
                    value[value.Length - 3] == '\n' &&
                    value[value.Length - 2] == '\r' &&
                    value[value.Length - 1] == '\n')
                {
                    return true;
                }
            }
            else
            {
                if (value.Length < 2)
                {
                    return value.Length == 0;
                }

                if (value[value.Length - 2] == '\r' &&
                    value[value.Length - 1] == '\n')
                {
                    return true;
                }
            }

            return false;
        }
    }
}
