using System;
using System.Collections.Generic;
using System.Text;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.ReferenceWaveforms;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// What a capture keeps beside its buffers and saves in its file: the user's notes and the reference waveforms.
    /// </summary>
    public sealed partial class WaveformItem
    {
        /// <summary>The user's notes on the capture.</summary>
        public string Notes { get; set; } = string.Empty;

        /// <summary>The reference waveforms; a new capture on the device takes those of the capture before it.</summary>
        public List<ReferenceWaveform> References { get; } = new List<ReferenceWaveform>();

        /// <summary>
        /// Puts the notes and the settings of <paramref name="references"/> into a file's header
        /// (ContainsReferences, References and Reference.N.*); their samples follow the buffers.
        /// </summary>
        internal void WriteNotesAndReferences(FileSettings header, IReadOnlyList<ReferenceWaveform> references)
        {
            header.Set("Notes", Escape(Notes));
            header.Set("ContainsReferences", references.Count > 0);
            header.Set("References", references.Count);
            for (var i = 0; i < references.Count; i++)
                references[i].Write(header, "Reference." + i + ".");
        }

        /// <summary>
        /// Takes the notes and the references a file's header names, reading each reference's samples with
        /// <paramref name="readBuffer"/>.
        /// </summary>
        internal void ReadNotesAndReferences(Func<WaveformBuffer> readBuffer)
        {
            Notes = Unescape(Settings.GetString("Notes", string.Empty));
            var count = Settings.GetInt("References", 0);
            for (var i = 0; i < count; i++)
                References.Add(ReferenceWaveform.Read(Settings, "Reference." + i + ".", readBuffer()));
        }

        /// <summary>A header value is one line: line breaks and backslashes are written as \n, \r and \\.</summary>
        private static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] != '\\' || i + 1 == text.Length)
                {
                    result.Append(text[i]);
                    continue;
                }

                var next = text[++i];
                result.Append(next == 'n' ? '\n' : next == 'r' ? '\r' : next);
            }

            return result.ToString();
        }
    }
}
