using System;
using System.Collections.Generic;
using NorleFen.Timebase;

namespace Velbebex.GarraRio.Reactive
{
    /// <summary>
    /// The timebase options: the time a division, which sets how long a capture collects, and how its samples
    /// are set (<see cref="Update"/> gives <see cref="SampleRate"/> and <see cref="SampleCount"/>); streaming.
    /// </summary>
    public sealed partial class TimebaseSettings
    {
        /// <summary>Divisions across the graph.</summary>
        public const int Divisions = 10;

        /// <summary>The times a division can span: 10 ns to 5000 s in 1-2-5 steps.</summary>
        public static readonly IReadOnlyList<double> TimePerDivisionChoices = Steps125.Between(1e-8, 5000);

        /// <summary>Seconds a division; a capture collects for ten of them.</summary>
        public double TimePerDivision { get; set; } = 1e-4;

        public SampleMode SampleMode { get; set; } = SampleMode.Samples;

        /// <summary>The samples a capture takes at most, in <see cref="NorleFen.Timebase.SampleMode.Samples"/>.</summary>
        public int MaximumSamples { get; set; } = 1000;

        /// <summary>Samples a second, in <see cref="NorleFen.Timebase.SampleMode.SampleRate"/>.</summary>
        public double FixedSampleRate { get; set; } = 1e6;

        /// <summary>The time a division from which captures stream instead of collecting a block.</summary>
        public double StreamingFromTimePerDivision { get; set; } = 0.2;

        public StreamingPreviousBufferMode StreamingPreviousBufferMode { get; set; }

        /// <summary>Seconds a capture collects.</summary>
        public double CollectionTime => TimePerDivision * Divisions;

        /// <summary>True when captures of this timebase stream.</summary>
        public bool IsStreaming => TimePerDivision >= StreamingFromTimePerDivision;

        /// <summary>
        /// Sets <see cref="SampleRate"/> and <see cref="SampleCount"/> from the time a division and the sample
        /// mode, within the device's limits.
        /// </summary>
        /// <param name="maximumRate">The fastest rate the device takes.</param>
        /// <param name="maximumCount">The most samples the device's memory holds.</param>
        public void Update(double maximumRate, long maximumCount)
        {
            var rate = SampleMode == SampleMode.Samples ? MaximumSamples / CollectionTime : FixedSampleRate;
            SampleRate = Math.Min(rate, maximumRate);
            SampleCount = (int)Math.Max(1, Math.Min(Math.Min(maximumCount, int.MaxValue), Math.Round(SampleRate * CollectionTime)));
        }
    }
}
