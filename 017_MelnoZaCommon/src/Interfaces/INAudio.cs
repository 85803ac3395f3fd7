/*
 * Audio playback and WAV export for sample arrays, files or a single frequency; it is disposable,
 * so callers should dispose it when they are done.
 */
using System;
using System.IO;

namespace MelnoZa.Common.Interfaces
{
    public interface INAudio : IDisposable
    {
        bool PlayAudio(short[] data, int length, int sampleRate);

        bool PlayFrequencyAudio(float frequency);

        void Stop();

        INAudioData CreateSignalFromFile(string filename);

        bool PlayAudio(INAudioData data, Action stopped);

        void SaveAudioToWav(Stream stream, short[] data, int length, int sampleRate);
    }
}
