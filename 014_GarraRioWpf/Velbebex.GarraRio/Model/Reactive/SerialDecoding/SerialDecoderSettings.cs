using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace Velbebex.GarraRio.Reactive.SerialDecoding
{
    /// <summary>
    /// How one decoder is set up: the plug-in's protocol, the scope channel each of its inputs reads, and the
    /// options the decode engine takes, as text keyed like the engine's options (invert, order, baud,
    /// threshold.&lt;channel number&gt;, a field's bits, a plug-in setting's value index). Saved as a template: a
    /// text file of key=value lines.
    /// </summary>
    public sealed partial class SerialDecoderSettings
    {
        /// <summary>The extension of a decoder template.</summary>
        public const string TemplateExtension = ".psdecoder";

        private const string FirstLine = "GarraRio decoder template 1";
        private const string DecoderKey = "decoder";
        private const string SourceKey = "source.";

        /// <summary>The protocol of the plug-in (its <c>Protocol</c>).</summary>
        public string Protocol { get; set; }

        /// <summary>The scope channel (its name, as "A") that each input reads, by the plug-in's channel number.</summary>
        public Dictionary<int, string> Sources { get; } = new Dictionary<int, string>();

        /// <summary>The decode engine's options.</summary>
        public Dictionary<string, string> Options { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Writes the settings as a template.
        /// </summary>
        public void Save(string path)
        {
            var lines = new List<string> { FirstLine, DecoderKey + "=" + Protocol };
            lines.AddRange(Sources.OrderBy(source => source.Key).Select(source => SourceKey + source.Key.ToString(CultureInfo.InvariantCulture) + "=" + source.Value));
            lines.AddRange(Options.Select(option => option.Key + "=" + option.Value));
            File.WriteAllLines(path, lines, Encoding.UTF8);
        }

        /// <summary>
        /// Reads a template.
        /// </summary>
        /// <exception cref="InvalidDataException">The file is no decoder template.</exception>
        public static SerialDecoderSettings Open(string path)
        {
            var lines = File.ReadAllLines(path, Encoding.UTF8);
            if (lines.Length == 0 || lines[0] != FirstLine)
                throw new InvalidDataException(path + " is no decoder template.");
            var settings = new SerialDecoderSettings();
            foreach (var line in lines.Skip(1).Where(line => line.Contains("=")))
            {
                int equals = line.IndexOf('=');
                string key = line.Substring(0, equals), value = line.Substring(equals + 1);
                if (key == DecoderKey)
                    settings.Protocol = value;
                else if (key.StartsWith(SourceKey, StringComparison.Ordinal) && int.TryParse(key.Substring(SourceKey.Length), NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                    settings.Sources[number] = value;
                else
                    settings.Options[key] = value;
            }
            return settings;
        }
    }
}
