using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.Measurements;

namespace Velbebex.GarraRio.DeepMeasure
{
    /// <summary>
    /// One cycle of a channel, from a rising edge to the next, and its measurements (a row of the deep-measure
    /// table). Times are in seconds, the values in the channel's unit; a measurement the cycle does not allow
    /// (an edge cut off by the buffer's start) is NaN.
    /// </summary>
    public sealed class DeepMeasureCycle
    {
        /// <summary>The cycle's number, from 1.</summary>
        public int Number { get; private set; }

        /// <summary>The time of the cycle's rising edge, from the trigger.</summary>
        public double StartTime { get; private set; }

        public double CycleTime { get; private set; }

        public double Frequency => 1 / CycleTime;

        public double HighPulseWidth { get; private set; }

        public double LowPulseWidth => CycleTime - HighPulseWidth;

        /// <summary>The part of the cycle spent high, in percent.</summary>
        public double DutyCycle => HighPulseWidth / CycleTime * 100;

        public double RiseTime { get; private set; }

        public double FallTime { get; private set; }

        public double Maximum { get; private set; }

        public double Minimum { get; private set; }

        public double PeakToPeak => Maximum - Minimum;

        public double Average { get; private set; }

        /// <summary>
        /// The whole cycles of <paramref name="channel"/> in <paramref name="buffer"/>, edges found as the
        /// measurements find them, those that start before <paramref name="from"/> or end after
        /// <paramref name="to"/> (times from the trigger) left out.
        /// </summary>
        /// <exception cref="ArgumentException">The buffer holds no such channel.</exception>
        public static List<DeepMeasureCycle> Find(WaveformBuffer buffer, string channel, double hysteresis,
            double from = double.NegativeInfinity, double to = double.PositiveInfinity)
        {
            var samples = (buffer.Channels.FirstOrDefault(c => c.Name == channel)
                           ?? throw new ArgumentException("The buffer holds no channel " + channel + ".", nameof(channel))).Samples;
            var edges = new MeasurementCalculator.Edges(samples, hysteresis);
            var rises = edges.TransitionSamplesEach(true);
            var falls = edges.TransitionSamplesEach(false);
            var interval = buffer.SampleInterval;
            var cycles = new List<DeepMeasureCycle>();
            for (var i = 0; i + 1 < edges.Rising.Length; i++)
            {
                double start = edges.Rising[i], end = edges.Rising[i + 1];
                var startTime = start * interval - buffer.TriggerIndex * interval;
                if (startTime < from || end * interval - buffer.TriggerIndex * interval > to)
                    continue;
                var fall = Array.FindIndex(edges.Falling, edge => edge > start && edge < end);
                var segment = samples.Skip(edges.RisingIndices[i]).Take(edges.RisingIndices[i + 1] - edges.RisingIndices[i]).ToArray();
                cycles.Add(new DeepMeasureCycle
                {
                    Number = cycles.Count + 1,
                    StartTime = startTime,
                    CycleTime = (end - start) * interval,
                    HighPulseWidth = fall < 0 ? double.NaN : (edges.Falling[fall] - start) * interval,
                    RiseTime = rises[i] * interval,
                    FallTime = fall < 0 ? double.NaN : falls[fall] * interval,
                    Maximum = segment.Max(),
                    Minimum = segment.Min(),
                    Average = segment.Average()
                });
            }

            return cycles;
        }
    }
}
