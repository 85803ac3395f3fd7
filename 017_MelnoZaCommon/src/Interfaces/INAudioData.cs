/*
 * Decoded audio: 16-bit samples, sample rate, duration and channel count.
 */
using System;

namespace MelnoZa.Common.Interfaces
{
    public interface INAudioData
    {
        short[] Data { get; }
        int SampleRate { get; }
        TimeSpan TotalTime { get; }
        int Channels { get; }
    }
}
