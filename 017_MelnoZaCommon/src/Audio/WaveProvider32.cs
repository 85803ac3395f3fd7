/*
 * Base for providers of 32 bit IEEE float samples: NAudio asks for bytes, and the byte Read turns
 * that request into a float request on the same buffer, which subclasses fill.
 */
using NAudio.Wave;

namespace MelnoZa.Common.Audio
{
    /// <summary>
    /// Base class for providers of 32 bit floating point samples.
    /// </summary>
    public abstract class WaveProvider32 : IWaveProvider
    {
        public const int CdAudioSampleRate = 44100;

        protected abstract int Read(float[] buffer, int offset, int sampleCount);

        public WaveProvider32()
            : this(CdAudioSampleRate, 1)
        {
        }

        public WaveProvider32(int sampleRate, int channels)
        {
            SetWaveFormat(sampleRate, channels);
        }

        public WaveFormat WaveFormat { get; private set; }

        public void SetWaveFormat(int sampleRate, int channels)
        {
            WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(sampleRate, channels);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            WaveBuffer waveBuffer = new WaveBuffer(buffer);
            // Four bytes per float: a request for 4096 bytes at byte offset 8 becomes 1024 floats
            // at float offset 2, and the float count returned is scaled back to bytes.
            int sampleCount = count / 4;
            return Read(waveBuffer.FloatBuffer, offset / 4, sampleCount) * 4;
        }
    }
}
