// The host of GarraRio's decode engine here, where GarraRio itself (WPF) does not run: pick a decoder
// plug-in from those the engine finds, decode a waveform read from a plain-text samples file, print one line a packet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;

namespace SerialDecodeHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: SerialDecodeHost.exe <decoder> <samples file> [name=value ...]");
                Console.Error.WriteLine("options: invert=on|off, order=msb|lsb, threshold=<volts>, baud=<bits/s>, bits=<packet bits>,");
                Console.Error.WriteLine("         <field>=<bits> for fields with an advanced setting, <setting>=<value> for the plug-in's own settings");
                return 2;
            }
            var options = args.Skip(2).Select(a => a.Split(new[] { '=' }, 2))
                .ToDictionary(a => a[0], a => a.Length > 1 ? a[1] : "on", StringComparer.OrdinalIgnoreCase);
            IProtocolPlugin plugin = FindPlugin(args[0], AppDomain.CurrentDomain.BaseDirectory);
            if (plugin == null)
            {
                Console.Error.WriteLine("no decoder plug-in named " + args[0] + " in " + AppDomain.CurrentDomain.BaseDirectory);
                return 2;
            }
            Samples samples;
            using (var reader = File.OpenText(args[1]))
                samples = Samples.Read(reader);
            var decoder = new SerialDecodingEngine(plugin, options);
            foreach (DecodedPacket packet in decoder.Decode(samples.Channels, samples.Interval))
                Console.WriteLine(packet);
            return 0;
        }

        /// <summary>The decoder plug-in of a DLL given by path, or the one found in the folder by its class or DLL name.</summary>
        static IProtocolPlugin FindPlugin(string name, string folder)
        {
            if (File.Exists(name))
                return ProtocolPluginDiscovery.Load(name).FirstOrDefault();
            if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                name = name.Substring(0, name.Length - 4);
            return ProtocolPluginDiscovery.Discover(folder).FirstOrDefault(p => p.GetType().Name == name || p.GetType().Assembly.GetName().Name == name);
        }
    }

    /// <summary>
    /// A samples file: a line "interval &lt;seconds&gt;", then one line a sample with one column a channel
    /// (volts, in the order of the decoder's channel numbers), separated by spaces, tabs or commas. '#' starts a comment.
    /// </summary>
    public class Samples
    {
        public double Interval;
        public List<double[]> Channels = new List<double[]>();

        public static Samples Read(TextReader reader)
        {
            var result = new Samples();
            var rows = new List<double[]>();
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int hash = line.IndexOf('#');
                string[] parts = (hash >= 0 ? line.Substring(0, hash) : line).Split(new[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                if (parts[0].Equals("interval", StringComparison.OrdinalIgnoreCase))
                    result.Interval = double.Parse(parts[1], CultureInfo.InvariantCulture);
                else
                    rows.Add(parts.Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray());
            }
            if (result.Interval <= 0)
                throw new InvalidDataException("The samples file needs a line 'interval <seconds>'.");
            int columns = rows.Count == 0 ? 0 : rows.Min(r => r.Length);
            for (int c = 0; c < columns; c++)
                result.Channels.Add(rows.Select(r => r[c]).ToArray());
            return result;
        }
    }
}
