using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SerialDecodeHost;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins.Tests
{
    /// <summary>Builds a waveform sample by sample and hands it to the host as a samples file.</summary>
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

        /// <summary>The samples file text, as a user would write it.</summary>
        public string Text
        {
            get
            {
                var w = new StringWriter(CultureInfo.InvariantCulture);
                w.WriteLine("# generated test waveform");
                w.WriteLine("interval " + interval.ToString("R", CultureInfo.InvariantCulture));
                foreach (var row in rows) w.WriteLine(string.Join(" ", row.Select(v => v.ToString(CultureInfo.InvariantCulture))));
                return w.ToString();
            }
        }

        public List<DecodedPacket> Decode(IProtocolPlugin plugin, params string[] options)
        {
            var samples = Samples.Read(new StringReader(Text));
            var dict = options.Select(o => o.Split('=')).ToDictionary(o => o[0], o => o[1]);
            return new HostDecoder(plugin, dict).Decode(samples);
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
