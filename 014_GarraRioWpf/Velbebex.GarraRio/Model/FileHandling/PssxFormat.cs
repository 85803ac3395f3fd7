using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velbebex.Common.Exceptions;
using Velbebex.GarraRio.CircularDataBuffer;

namespace Velbebex.GarraRio.FileHandling
{
    /// <summary>
    /// The .pssx capture file in its plainest working form, UTF-8 text:
    /// <list type="bullet">
    /// <item>the line <see cref="FirstLine"/>;</item>
    /// <item>the header: one setting a line as key=value, ended by a blank line. It holds the file's own settings
    /// (ContainsReferences, FileGuid, ReadOnly, Buffers: the count of buffers that follow) and the scope's
    /// settings when the capture was made (Channel.A.Range, Timebase.SampleRate, Trigger.Level ...);</item>
    /// <item>each buffer: a block of its own settings (SampleInterval in seconds, TriggerIndex: the sample at
    /// time zero, Channels and Units: comma-separated, Samples: the count), ended by a blank line, then one line
    /// a sample with one value a channel, separated by spaces.</item>
    /// <item>the reference waveforms (the header's References: their count; Reference.N.*: their settings), each a
    /// buffer of one channel in the same form, after the buffers.</item>
    /// </list>
    /// Numbers are written in the invariant culture.
    /// </summary>
    internal static class PssxFormat
    {
        internal const string FirstLine = "GarraRio .pssx 1";

        internal static FileSettings ReadHeader(TextReader reader)
        {
            if (reader.ReadLine() != FirstLine)
                throw new DamagedOrCorruptFileException("The file is no GarraRio .pssx file.");
            return FileSettings.ReadBlock(reader);
        }

        internal static WaveformItem Read(TextReader reader, string filePath)
        {
            var header = ReadHeader(reader);
            var count = header.GetInt("Buffers", 0);
            var waveform = new WaveformItem(header, Math.Max(1, count)) { FilePath = filePath };
            for (var i = 0; i < count; i++)
                waveform.Buffers.Add(ReadBuffer(reader));
            waveform.ReadNotesAndReferences(() => ReadBuffer(reader));
            return waveform;
        }

        /// <param name="references">The reference waveforms' samples, each a buffer of one channel; the header
        /// gives their count.</param>
        internal static void Write(TextWriter writer, FileSettings header, IReadOnlyList<WaveformBuffer> buffers, IEnumerable<WaveformBuffer> references = null)
        {
            writer.WriteLine(FirstLine);
            header.WriteBlock(writer);
            foreach (var buffer in buffers.Concat(references ?? Enumerable.Empty<WaveformBuffer>()))
            {
                var block = new FileSettings();
                block.Set("SampleInterval", buffer.SampleInterval);
                block.Set("TriggerIndex", buffer.TriggerIndex);
                block.Set("Channels", string.Join(",", buffer.Channels.Select(channel => channel.Name)));
                block.Set("Units", string.Join(",", buffer.Channels.Select(channel => channel.Unit)));
                block.Set("Samples", buffer.SampleCount);
                block.WriteBlock(writer);
                for (var i = 0; i < buffer.SampleCount; i++)
                    writer.WriteLine(string.Join(" ", buffer.Channels.Select(channel => channel.Samples[i].ToString("R", CultureInfo.InvariantCulture))));
            }
        }

        private static WaveformBuffer ReadBuffer(TextReader reader)
        {
            var block = FileSettings.ReadBlock(reader);
            var names = SplitList(block.GetString("Channels", null));
            var units = SplitList(block.GetString("Units", null));
            var count = block.GetInt("Samples", 0);
            if (units.Length != names.Length)
                throw new DamagedOrCorruptFileException("A buffer names " + names.Length + " channels and " + units.Length + " units.");

            var columns = names.Select(name => new double[count]).ToArray();
            for (var i = 0; i < count; i++)
            {
                var values = (reader.ReadLine() ?? throw new DamagedOrCorruptFileException("The file ends inside a buffer.")).Split(' ');
                if (values.Length != names.Length)
                    throw new DamagedOrCorruptFileException("Sample " + i + " of a buffer holds " + values.Length + " values for " + names.Length + " channels.");
                for (var c = 0; c < names.Length; c++)
                    columns[c][i] = double.Parse(values[c], NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            return new WaveformBuffer(
                block.GetDouble("SampleInterval", double.NaN),
                block.GetInt("TriggerIndex", 0),
                names.Select((name, c) => new ChannelSamples(name, units[c], columns[c])).ToList());
        }

        private static string[] SplitList(string list)
        {
            return (list ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
