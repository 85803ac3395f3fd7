/*
 * Read-only holder for decoded 16 bit samples with their sample rate, channel count and duration,
 * each set once by the internal constructor.
 */
using System;
using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Audio
{
    /// <summary>
    /// Audio samples loaded from a file.
    /// </summary>
    internal class NAudioData : INAudioData
    {
        internal NAudioData(short[] data, int sampleRate, int channels, TimeSpan totalTime)
        {
            Data = data;
            SampleRate = sampleRate;
            // The file loader passes 1 here, since it keeps only the first channel of each frame.
            Channels = channels;
            TotalTime = totalTime;
        }

        public short[] Data { get; private set; }

        public int SampleRate { get; private set; }

        public TimeSpan TotalTime { get; private set; }

        public int Channels { get; private set; }
    }
}
