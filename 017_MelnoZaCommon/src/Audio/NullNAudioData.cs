/*
 * Audio data with an empty sample array, so loops over Data do nothing; TotalTime and Channels
 * keep their default zero values.
 */
using System;
using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Audio
{
    /// <summary>
    /// Audio data without any samples.
    /// </summary>
    internal class NullNAudioData : INAudioData
    {
        internal NullNAudioData()
        {
            Data = Array.Empty<short>();
            SampleRate = 0;
        }

        public short[] Data { get; private set; }

        public int SampleRate { get; private set; }

        public TimeSpan TotalTime { get; private set; }

        public int Channels { get; private set; }
    }
}
