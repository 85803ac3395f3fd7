using Velbebex.GarraRio.FileHandling;

namespace Velbebex.GarraRio.Reactive
{
    /// <summary>
    /// The timebase and sample settings of a capture.
    /// </summary>
    public sealed partial class TimebaseSettings
    {
        /// <summary>Samples a second. The device takes the nearest rate its timebase gives.</summary>
        public double SampleRate { get; set; } = 1e6;

        /// <summary>Samples a buffer.</summary>
        public int SampleCount { get; set; } = 1000;

        /// <summary>Buffers a capture keeps: the newest, the oldest giving way.</summary>
        public int BufferCount { get; set; } = 32;

        internal void Write(FileSettings settings)
        {
            settings.Set("Timebase.SampleRate", SampleRate);
            settings.Set("Timebase.SampleCount", SampleCount);
            settings.Set("Timebase.BufferCount", BufferCount);
            settings.Set("Timebase.TimePerDivision", TimePerDivision);
            settings.Set("Timebase.SampleMode", SampleMode);
            settings.Set("Timebase.MaximumSamples", MaximumSamples);
            settings.Set("Timebase.FixedSampleRate", FixedSampleRate);
        }

        internal void Read(FileSettings settings)
        {
            SampleRate = settings.GetDouble("Timebase.SampleRate", SampleRate);
            SampleCount = settings.GetInt("Timebase.SampleCount", SampleCount);
            BufferCount = settings.GetInt("Timebase.BufferCount", BufferCount);
            TimePerDivision = settings.GetDouble("Timebase.TimePerDivision", TimePerDivision);
            SampleMode = settings.GetEnum("Timebase.SampleMode", SampleMode);
            MaximumSamples = settings.GetInt("Timebase.MaximumSamples", MaximumSamples);
            FixedSampleRate = settings.GetDouble("Timebase.FixedSampleRate", FixedSampleRate);
        }
    }
}
