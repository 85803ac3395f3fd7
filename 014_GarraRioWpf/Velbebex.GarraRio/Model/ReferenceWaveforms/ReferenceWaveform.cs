using System;
using System.Linq;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.FileHandling;

namespace Velbebex.GarraRio.ReferenceWaveforms
{
    /// <summary>
    /// A reference waveform: a copy of a channel of a buffer, kept with the capture and saved in its file, shown
    /// beside the live channels scaled by <see cref="Scale"/>, moved by <see cref="Offset"/> and delayed by
    /// <see cref="Delay"/>.
    /// </summary>
    public sealed class ReferenceWaveform
    {
        public ReferenceWaveform(string name, string source, string unit, double sampleInterval, int triggerIndex, double[] samples)
        {
            Name = name;
            Source = source;
            Unit = unit;
            SampleInterval = sampleInterval;
            TriggerIndex = triggerIndex;
            Samples = samples;
        }

        public string Name { get; set; }

        /// <summary>The channel it was copied from.</summary>
        public string Source { get; }

        public string Unit { get; }

        public double SampleInterval { get; }

        public int TriggerIndex { get; }

        public double[] Samples { get; }

        /// <summary>Whether the scope's view shows it.</summary>
        public bool Visible { get; set; } = true;

        public double Scale { get; set; } = 1;

        /// <summary>Added to each value once scaled, in <see cref="Unit"/>.</summary>
        public double Offset { get; set; }

        /// <summary>Seconds added to each sample's time.</summary>
        public double Delay { get; set; }

        /// <summary>
        /// A copy of <paramref name="channel"/> in <paramref name="buffer"/>.
        /// </summary>
        /// <exception cref="ArgumentException">The buffer holds no such channel.</exception>
        public static ReferenceWaveform FromChannel(string name, WaveformBuffer buffer, string channel)
        {
            var samples = buffer.Channels.FirstOrDefault(c => c.Name == channel)
                          ?? throw new ArgumentException("The buffer holds no channel " + channel + ".", nameof(channel));
            return new ReferenceWaveform(name, channel, samples.Unit, buffer.SampleInterval, buffer.TriggerIndex, (double[])samples.Samples.Clone());
        }

        /// <summary>The time the view shows sample <paramref name="index"/> at, from the trigger.</summary>
        public double TimeAt(int index)
        {
            return (index - TriggerIndex) * SampleInterval + Delay;
        }

        /// <summary>The value the view shows for sample <paramref name="index"/>.</summary>
        public double ValueAt(int index)
        {
            return Samples[index] * Scale + Offset;
        }

        /// <summary>The samples as a buffer of one channel, as the file holds them.</summary>
        internal WaveformBuffer ToBuffer()
        {
            return new WaveformBuffer(SampleInterval, TriggerIndex, new[] { new ChannelSamples(Source, Unit, Samples) });
        }

        internal void Write(FileSettings header, string prefix)
        {
            header.Set(prefix + "Name", Name);
            header.Set(prefix + "Visible", Visible);
            header.Set(prefix + "Scale", Scale);
            header.Set(prefix + "Offset", Offset);
            header.Set(prefix + "Delay", Delay);
        }

        internal static ReferenceWaveform Read(FileSettings header, string prefix, WaveformBuffer buffer)
        {
            var channel = buffer.Channels.Single();
            return new ReferenceWaveform(header.GetString(prefix + "Name", channel.Name), channel.Name, channel.Unit, buffer.SampleInterval, buffer.TriggerIndex, channel.Samples)
            {
                Visible = header.GetBool(prefix + "Visible", true),
                Scale = header.GetDouble(prefix + "Scale", 1),
                Offset = header.GetDouble(prefix + "Offset", 0),
                Delay = header.GetDouble(prefix + "Delay", 0)
            };
        }
    }
}
