using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins.Tests
{
    /// <summary>Builds a waveform sample by sample and hands it to the decode engine, one array a channel.</summary>
    class Wave
    {
        readonly double interval;
        readonly List<double[]> rows = new List<double[]>();

        public Wave(double interval) { this.interval = interval; }

        /// <summary>Holds the channel voltages for a number of samples.</summary>
        public Wave Hold(int samples, params double[] volts)
        {
            for (int i = 0; i < samples; i++) rows.Add(volts);
            return this;
        }

        public double[] Last { get { return rows[rows.Count - 1]; } }

        /// <summary>The samples of one channel.</summary>
        public double[] Samples(int channel) { return rows.Select(r => r[channel]).ToArray(); }

        public List<DecodedPacket> Decode(IProtocolPlugin plugin, params string[] options)
        {
            var channels = Enumerable.Range(0, rows.Min(r => r.Length)).Select(Samples).ToArray();
            var dict = options.Select(o => o.Split('=')).ToDictionary(o => o[0], o => o[1]);
            return new SerialDecodingEngine(plugin, dict).Decode(channels, interval);
        }

        /// <summary>Bits of a value, most significant first.</summary>
        public static string Bits(long value, int count)
        {
            return new string(Enumerable.Range(0, count).Select(i => ((value >> (count - 1 - i)) & 1) == 1 ? '1' : '0').ToArray());
        }

        /// <summary>Bits of a value, least significant first.</summary>
        public static string Lsb(long value, int count)
        {
            return new string(Bits(value, count).Reverse().ToArray());
        }
    }
}
