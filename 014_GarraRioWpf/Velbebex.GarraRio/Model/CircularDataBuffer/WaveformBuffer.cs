using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.CircularDataBuffer
{
    /// <summary>
    /// One buffer of a capture: the samples of each channel that was on, taken <see cref="SampleInterval"/>
    /// seconds apart.
    /// </summary>
    public sealed partial class WaveformBuffer
    {
        public WaveformBuffer(double sampleInterval, int triggerIndex, IReadOnlyList<ChannelSamples> channels)
        {
            SampleInterval = sampleInterval;
            TriggerIndex = triggerIndex;
            Channels = channels;
        }

        /// <summary>Seconds between samples.</summary>
        public double SampleInterval { get; }

        /// <summary>The sample at time zero (the trigger's); 0 for a capture without a trigger.</summary>
        public int TriggerIndex { get; }

        public IReadOnlyList<ChannelSamples> Channels { get; }

        public int SampleCount => Channels.Count == 0 ? 0 : Channels[0].Samples.Length;

        /// <summary>The time of a sample in seconds, from the trigger.</summary>
        public double TimeAt(int index)
        {
            return (index - TriggerIndex) * SampleInterval;
        }

        /// <summary>The sample nearest a time in seconds from the trigger (it may lie outside the buffer).</summary>
        public int IndexAt(double time) => (int)Math.Round(time / SampleInterval) + TriggerIndex;
    }

    /// <summary>
    /// The samples of one channel in a buffer, in the channel's unit (the probe's: volts without a probe).
    /// </summary>
    public sealed class ChannelSamples
    {
        public ChannelSamples(string name, string unit, double[] samples)
        {
            Name = name;
            Unit = unit;
            Samples = samples;
        }

        public string Name { get; }

        public string Unit { get; }

        public double[] Samples { get; }
    }
}
