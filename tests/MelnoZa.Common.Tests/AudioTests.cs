/*
 * Writes a three-frame, 8-bit stereo WAV with NAudio's WaveFileWriter and loads it through
 * MelnoZa.Common.Audio.NAudio, expecting one channel of three 16-bit samples from the left
 * channel. The left bytes 255, 0 and 128 must come out near positive full scale, near negative
 * full scale and exactly zero; the right channel is dropped.
 */
using System;
using System.IO;
using NAudio.Wave;
using Xunit;

namespace MelnoZa.Common.Tests
{
    public class AudioTests
    {
        [Fact]
        public void EightBitStereoWav_LoadsAsSixteenBitSamplesOfTheFirstChannel()
        {
            // A unique temporary name, deleted in the finally block even when an assertion fails.
            string wav = Path.Combine(Path.GetTempPath(), "mz-audio-" + Guid.NewGuid().ToString("N") + ".wav");
            try
            {
                // Three frames of left/right bytes; 8 bit samples are unsigned with 128 as zero.
                using (var writer = new WaveFileWriter(wav, new WaveFormat(8000, 8, 2)))
                    writer.Write(new byte[] { 255, 0, 0, 255, 128, 128 }, 0, 6);

                // The fully qualified name keeps this class apart from the imported NAudio
                // namespace.
                var data = new MelnoZa.Common.Audio.NAudio().CreateSignalFromFile(wav);

                Assert.Equal(1, data.Channels);
                Assert.Equal(3, data.Data.Length);
                Assert.True(data.Data[0] > 32000 && data.Data[1] < -32000 && data.Data[2] == 0);
            }
            finally
            {
                File.Delete(wav);
            }
        }
    }
}
