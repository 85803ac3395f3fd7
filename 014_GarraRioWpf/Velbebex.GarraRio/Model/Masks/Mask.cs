using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velbebex.Common.Exceptions;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.FileHandling;

namespace Velbebex.GarraRio.Masks
{
    /// <summary>
    /// A mask on a channel: the region a waveform may pass through, between an upper and a lower boundary (each a
    /// line through points in time from the trigger and value). A waveform fails the mask when a sample within the
    /// boundaries' time span lies above the upper or below the lower one.
    /// </summary>
    public sealed class Mask
    {
        /// <summary>The first line of a mask file (.mask, UTF-8 text).</summary>
        internal const string FirstLine = "GarraRio mask 1";

        public Mask(string name, string channel, IReadOnlyList<MaskPoint> upper, IReadOnlyList<MaskPoint> lower)
        {
            if (upper.Count < 2 || lower.Count < 2)
                throw new ArgumentException("Each boundary of a mask needs two points at least.");
            Name = name;
            Channel = channel;
            Upper = upper;
            Lower = lower;
        }

        public string Name { get; set; }

        /// <summary>The channel the mask is applied to.</summary>
        public string Channel { get; set; }

        /// <summary>The upper boundary, its points in time order.</summary>
        public IReadOnlyList<MaskPoint> Upper { get; }

        /// <summary>The lower boundary, its points in time order.</summary>
        public IReadOnlyList<MaskPoint> Lower { get; }

        /// <summary>
        /// A mask around <paramref name="channel"/> of <paramref name="buffer"/>: at each sample, the boundaries
        /// hold the highest and lowest values within <paramref name="timeMargin"/> seconds of it, widened by
        /// <paramref name="valueMargin"/>.
        /// </summary>
        /// <exception cref="ArgumentException">The buffer holds no such channel.</exception>
        public static Mask FromWaveform(string name, WaveformBuffer buffer, string channel, double timeMargin, double valueMargin)
        {
            var samples = (buffer.Channels.FirstOrDefault(c => c.Name == channel)
                           ?? throw new ArgumentException("The buffer holds no channel " + channel + ".", nameof(channel))).Samples;
            var reach = (int)Math.Floor(Math.Abs(timeMargin) / buffer.SampleInterval + 1e-9);
            var highest = SlidingExtreme(samples, reach, (a, b) => a >= b);
            var lowest = SlidingExtreme(samples, reach, (a, b) => a <= b);
            var upper = new List<MaskPoint>();
            var lower = new List<MaskPoint>();
            for (var i = 0; i < samples.Length; i++)
            {
                upper.Add(new MaskPoint(buffer.TimeAt(i), highest[i] + Math.Abs(valueMargin)));
                lower.Add(new MaskPoint(buffer.TimeAt(i), lowest[i] - Math.Abs(valueMargin)));
            }

            return new Mask(name, channel, upper, lower);
        }

        /// <summary>
        /// Whether the mask's channel in <paramref name="buffer"/> leaves the region; a buffer without the channel
        /// does not fail.
        /// </summary>
        public bool Fails(WaveformBuffer buffer)
        {
            var samples = buffer.Channels.FirstOrDefault(c => c.Name == Channel);
            if (samples == null)
                return false;
            for (var i = 0; i < samples.Samples.Length; i++)
            {
                var time = buffer.TimeAt(i);
                if (time < Upper[0].Time || time > Upper[Upper.Count - 1].Time || time < Lower[0].Time || time > Lower[Lower.Count - 1].Time)
                    continue;
                var value = samples.Samples[i];
                if (value > ValueAt(Upper, time) || value < ValueAt(Lower, time))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Writes the mask: <see cref="FirstLine"/>, a header (Name, Channel, the boundaries' point counts), then
        /// one line a point, time and value, the upper boundary's first.
        /// </summary>
        public void Save(TextWriter writer)
        {
            writer.WriteLine(FirstLine);
            var header = new FileSettings();
            header.Set("Name", Name);
            header.Set("Channel", Channel);
            header.Set("Upper", Upper.Count);
            header.Set("Lower", Lower.Count);
            header.WriteBlock(writer);
            // G17 gives each double back exactly (Mono's "R" misses a few).
            foreach (var point in Upper.Concat(Lower))
                writer.WriteLine(point.Time.ToString("G17", CultureInfo.InvariantCulture) + " " + point.Value.ToString("G17", CultureInfo.InvariantCulture));
        }

        /// <exception cref="DamagedOrCorruptFileException">The text is no mask.</exception>
        public static Mask Load(TextReader reader)
        {
            if (reader.ReadLine() != FirstLine)
                throw new DamagedOrCorruptFileException("The file is no GarraRio mask.");
            var header = FileSettings.ReadBlock(reader);
            try
            {
                return new Mask(header.GetString("Name", string.Empty), header.GetString("Channel", "A"),
                    ReadPoints(reader, header.GetInt("Upper", 0)), ReadPoints(reader, header.GetInt("Lower", 0)));
            }
            catch (ArgumentException exception)
            {
                throw new DamagedOrCorruptFileException(exception.Message);
            }
        }

        private static List<MaskPoint> ReadPoints(TextReader reader, int count)
        {
            var points = new List<MaskPoint>();
            for (var i = 0; i < count; i++)
            {
                var values = (reader.ReadLine() ?? throw new DamagedOrCorruptFileException("The mask file ends inside a boundary.")).Split(' ');
                if (values.Length != 2)
                    throw new DamagedOrCorruptFileException("A mask point is no time and value: " + string.Join(" ", values));
                points.Add(new MaskPoint(double.Parse(values[0], NumberStyles.Float, CultureInfo.InvariantCulture), double.Parse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture)));
            }

            return points;
        }

        /// <summary>The boundary's value at <paramref name="time"/>, on the line between the points either side.</summary>
        internal static double ValueAt(IReadOnlyList<MaskPoint> boundary, double time)
        {
            int low = 0, high = boundary.Count - 1;
            while (high - low > 1)
            {
                var middle = (low + high) / 2;
                if (boundary[middle].Time <= time)
                    low = middle;
                else
                    high = middle;
            }

            var a = boundary[low];
            var b = boundary[high];
            return b.Time == a.Time ? Math.Max(a.Value, b.Value) : a.Value + (b.Value - a.Value) * (time - a.Time) / (b.Time - a.Time);
        }

        /// <summary>
        /// For each sample, the sample within <paramref name="reach"/> samples of it that <paramref name="keeps"/>
        /// prefers over the others (the highest or the lowest), kept in a window that slides along.
        /// </summary>
        private static double[] SlidingExtreme(double[] samples, int reach, Func<double, double, bool> keeps)
        {
            var result = new double[samples.Length];
            var window = new LinkedList<int>();
            var next = 0;
            for (var i = 0; i < samples.Length; i++)
            {
                for (; next < samples.Length && next <= i + reach; next++)
                {
                    while (window.Count > 0 && keeps(samples[next], samples[window.Last.Value]))
                        window.RemoveLast();
                    window.AddLast(next);
                }

                while (window.First.Value < i - reach)
                    window.RemoveFirst();
                result[i] = samples[window.First.Value];
            }

            return result;
        }
    }

    /// <summary>
    /// A point of a mask's boundary: a time from the trigger in seconds and a value in the channel's unit.
    /// </summary>
    public struct MaskPoint
    {
        public MaskPoint(double time, double value)
        {
            Time = time;
            Value = value;
        }

        public double Time { get; }

        public double Value { get; }
    }
}
