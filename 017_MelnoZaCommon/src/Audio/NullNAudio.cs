/*
 * Silent player for the same interface as the working one: every play method returns false, so
 * callers take the path they use when a device fails, loading yields empty data and saving writes
 * nothing.
 */
using System;
using System.IO;
using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Audio
{
    /// <summary>
    /// Audio player that plays nothing.
    /// </summary>
    public sealed class NullNAudio : INAudio, IDisposable
    {
        public void Dispose()
        {
        }

        public bool PlayAudio(short[] data, int length, int sampleRate)
        {
            return false;
        }

        public bool PlayFrequencyAudio(float frequency)
        {
            return false;
        }

        public void Stop()
        {
        }

        public INAudioData CreateSignalFromFile(string filename)
        {
            // Each call builds a new empty object, so callers get no samples and a zero sample
            // rate.
            return new NullNAudioData();
        }

        public bool PlayAudio(INAudioData data, Action stopped)
        {
            return false;
        }

        public void SaveAudioToWav(Stream stream, short[] data, int length, int sampleRate)
        {
        }
    }
}
