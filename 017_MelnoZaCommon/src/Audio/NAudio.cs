using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MelnoZa.Common.Interfaces;
using NAudio;
using NAudio.Utils;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace MelnoZa.Common.Audio
{
    /// <summary>
    /// Plays and loads audio through the NAudio library.
    /// </summary>
    public sealed class NAudio : INAudio, IDisposable
    {
        /// <summary>
        /// Output used to play audio data objects.
        /// </summary>
        private WaveOutEvent _dataWaveOut;
        /// <summary>
        /// Output used to play raw sample arrays.
        /// </summary>
        private WaveOutEvent _sampleWaveOut;
        /// <summary>
        /// Output used to play a tone of a given frequency.
        /// </summary>
        private WaveOutEvent _frequencyWaveOut;

        /// <summary>
        /// Plays 16 bit mono samples at the given sample rate.
        /// </summary>
        /// <returns>True if playback started, false otherwise.</returns>
        public bool PlayAudio(short[] data, int length, int sampleRate)
        {
            try
            {
                // Not in a using block, because the reader below keeps reading from this stream
                // during playback.
                MemoryStream memoryStream = new MemoryStream();
                // The wrapper stops the wave writer from closing the memory stream when it
                // finishes the header.
                using (IgnoreDisposeStream wavStream = new IgnoreDisposeStream(memoryStream))
                {
                    SaveAudioToWav(wavStream, data, length, sampleRate);
                }
                // Rewinds past the written wave file so the reader parses it from the header.
                memoryStream.Seek(0L, SeekOrigin.Begin);
                WaveFileReader reader = new WaveFileReader(memoryStream);
                // Replaces any previous sample output without stopping it, so Stop only releases
                // the latest one.
                _sampleWaveOut = new WaveOutEvent();
                _sampleWaveOut.Init(reader);
                _sampleWaveOut.Play();
                return true;
            }
            catch (MmException)
            {
                return false;
            }
            catch (DllNotFoundException)
            {
                // No winmm (Mono on Linux): playback fails quietly, as for a device error.
                return false;
            }
        }

        /// <summary>
        /// Plays a tone of the given frequency.
        /// </summary>
        /// <returns>True if playback started, false otherwise.</returns>
        public bool PlayFrequencyAudio(float frequency)
        {
            try
            {
                // The provider has no end, so the tone plays until Stop is called.
                SquareWaveProvider provider = new SquareWaveProvider(frequency);
                if (_frequencyWaveOut != null)
                {
                    _frequencyWaveOut.Stop();
                    _frequencyWaveOut.Dispose();
                }
                _frequencyWaveOut = new WaveOutEvent();
                _frequencyWaveOut.Init(provider);
                _frequencyWaveOut.Play();
            }
            catch (MmException)
            {
                return false;
            }
            catch (DllNotFoundException)
            {
                // No winmm (Mono on Linux): playback fails quietly, as for a device error.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Stops and releases every output that is playing.
        /// </summary>
        public void Stop()
        {
            if (_dataWaveOut != null)
            {
                _dataWaveOut.Stop();
                _dataWaveOut.Dispose();
                _dataWaveOut = null;
            }
            if (_sampleWaveOut != null)
            {
                _sampleWaveOut.Stop();
                _sampleWaveOut.Dispose();
                _sampleWaveOut = null;
            }
            if (_frequencyWaveOut != null)
            {
                _frequencyWaveOut.Stop();
                _frequencyWaveOut.Dispose();
                _frequencyWaveOut = null;
            }
        }

        /// <summary>
        /// Loads the audio of a wave file.
        /// </summary>
        /// <param name="filename">The wave file to load</param>
        /// <returns>The loaded audio data</returns>
        public INAudioData CreateSignalFromFile(string filename)
        {
            // Failures to open the file propagate; the null check gives an empty result only for a
            // null stream.
            WaveStream stream = OpenPcmStream(filename);
            if (stream != null)
            {
                using (WaveStream alignedStream = new BlockAlignReductionStream(stream))
                {
                    return ReadAudioData(alignedStream);
                }
            }
            return new NullNAudioData();
        }

        /// <summary>
        /// Plays audio data and calls <paramref name="stopped"/> when playback ends.
        /// </summary>
        /// <returns>True if playback started, false otherwise.</returns>
        public bool PlayAudio(INAudioData data, Action stopped)
        {
            try
            {
                WaveStream stream = CreateRawStream(data);
                if (stream == null)
                {
                    return false;
                }
                stream = new BlockAlignReductionStream(stream);
                _dataWaveOut = new WaveOutEvent();
                _dataWaveOut.Init(stream);
                _dataWaveOut.Play();
                // Attached after Play, so a playback that ends at once could finish before the
                // handler is attached.
                _dataWaveOut.PlaybackStopped += (sender, e) => stopped?.Invoke();
                return true;
            }
            catch (MmException)
            {
                return false;
            }
            catch (DllNotFoundException)
            {
                // No winmm (Mono on Linux): playback fails quietly, as for a device error.
                return false;
            }
        }

        /// <summary>
        /// Writes 16 bit mono samples as a wave file to a stream.
        /// </summary>
        public void SaveAudioToWav(Stream stream, short[] data, int length, int sampleRate)
        {
            // Disposing the writer finalises the wave header and also disposes the stream, which
            // is why PlayAudio wraps it.
            using (WaveFileWriter writer = new WaveFileWriter(stream, new WaveFormat(sampleRate, 16, 1)))
            {
                writer.WriteSamples(data, 0, length);
            }
        }

        public void Dispose()
        {
            Stop();
        }

        /// <summary>
        /// Reads the whole stream into an audio data object.
        /// </summary>
        private static INAudioData ReadAudioData(WaveStream stream)
        {
            byte[] buffer = new byte[4096];
            // Samples of other bit depths are converted to 16 bit before they are read.
            IWaveProvider source = stream.WaveFormat.BitsPerSample == 16
                ? (IWaveProvider)stream
                : new SampleToWaveProvider16(stream.ToSampleProvider());
            INAudioData audioData;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                int bytesRead;
                // Reads to the end, so the whole file is held in memory before conversion.
                while ((bytesRead = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    memoryStream.Write(buffer, 0, bytesRead);
                }
                // The samples keep only the first channel, so the data is reported as mono.
                audioData = new NAudioData(ToSamples(memoryStream.ToArray(), stream.WaveFormat.Channels),
                    stream.WaveFormat.SampleRate, 1, stream.TotalTime);
            }
            return audioData;
        }

        /// <summary>
        /// Takes the first channel's 16 bit sample from every frame.
        /// </summary>
        private static short[] ToSamples(byte[] bytes, int channels)
        {
            // Two bytes per sample times channels; for stereo a frame is 4 bytes and only bytes 0
            // and 1 are kept.
            int frameSize = 2 * channels;
            short[] samples = new short[bytes.Length / frameSize];
            int sampleIndex = 0;
            for (int offset = 0; offset < bytes.Length; offset += frameSize)
            {
                // Little endian: low byte first, high byte shifted up.
                samples[sampleIndex] = (short)(bytes[offset + 1] << 8 | bytes[offset]);
                sampleIndex++;
            }
            return samples;
        }

        /// <summary>
        /// Opens a wave file, converting it to PCM if required.
        /// </summary>
        private static WaveStream OpenPcmStream(string fileName)
        {
            WaveStream stream = new WaveFileReader(fileName);
            if (stream.WaveFormat.Encoding != WaveFormatEncoding.Pcm)
            {
                // Non PCM files are converted so the reader always yields 16 bit sample bytes.
                stream = WaveFormatConversionStream.CreatePcmStream(stream);
            }
            return stream;
        }

        /// <summary>
        /// Creates a 16 bit stream from the samples of an audio data object.
        /// </summary>
        private static RawSourceWaveStream CreateRawStream(INAudioData data)
        {
            List<byte> bytes = new List<byte>();
            // Each sample becomes its bytes in platform order, little endian on Windows.
            foreach (byte[] sampleBytes in data.Data.Select<short, byte[]>(BitConverter.GetBytes))
            {
                bytes.AddRange(sampleBytes);
            }
            // The sample rate and channel count come from the data.
            return new RawSourceWaveStream(new MemoryStream(bytes.ToArray()), new WaveFormat(data.SampleRate, 16, data.Channels));
        }
    }
}
