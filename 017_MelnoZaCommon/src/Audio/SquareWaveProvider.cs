using NAudio.Wave;

namespace MelnoZa.Common.Audio
{
    /// <summary>
    /// Provides a square wave for a given frequency.
    /// </summary>
    internal class SquareWaveProvider : WaveProvider16
    {
        private int _sampleCount;
        private int _toggleInterval;
        private bool _negative;

        public SquareWaveProvider(float frequency)
        {
            Frequency = frequency;
        }

        private float Frequency { get; set; }

        public override int Read(short[] buffer, int offset, int sampleCount)
        {
            int sampleRate = WaveFormat.SampleRate;
            // Samples per half period; for example 44100 / 1000 / 2 gives 22, so a 1000 Hz request
            // flips every 22 samples.
            _toggleInterval = (int)(sampleRate / Frequency / 2f);
            for (int i = 0; i < sampleCount; i++)
            {
                // Full scale output, the loudest possible square wave.
                buffer[i + offset] = _negative ? short.MinValue : short.MaxValue;
                _sampleCount++;
                if (_sampleCount >= _toggleInterval)
                {
                    _negative = !_negative;
                    _sampleCount = 0;
                }
            }
            // Always fills the buffer, so the stream never ends.
            return sampleCount;
        }
    }
}
