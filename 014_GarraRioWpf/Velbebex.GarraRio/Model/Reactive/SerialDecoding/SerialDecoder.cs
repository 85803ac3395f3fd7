using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;

namespace Velbebex.GarraRio.Reactive.SerialDecoding
{
    /// <summary>
    /// A decoder in use: a plug-in of its own, set up by its settings, decoding the buffers of the scope's
    /// captures through the decode engine.
    /// </summary>
    public sealed partial class SerialDecoder
    {
        public SerialDecoder(IProtocolPlugin plugin, SerialDecoderSettings settings)
        {
            Plugin = plugin;
            Settings = settings;
        }

        /// <summary>The decoder's identity (its table's backend is found by it).</summary>
        public Guid Id { get; } = Guid.NewGuid();

        public IProtocolPlugin Plugin { get; }

        public SerialDecoderSettings Settings { get; }

        /// <summary>
        /// Decodes the packets of a buffer from the channels the inputs read, the times counted from the trigger.
        /// An optional input left without a channel ends the inputs given to the engine.
        /// </summary>
        /// <exception cref="InvalidOperationException">An input reads a channel the buffer does not hold, or an input
        /// that is not optional reads none.</exception>
        public List<DecodedPacket> Decode(WaveformBuffer buffer)
        {
            var samples = new List<double[]>();
            foreach (var input in Plugin.ChannelDetails.OrderBy(input => input.Key))
            {
                if (!Settings.Sources.TryGetValue(input.Key, out string source) && input.Value.IsOptional)
                    break;
                var channel = buffer.Channels.FirstOrDefault(c => c.Name == source)
                              ?? throw new InvalidOperationException(source == null ? input.Value.DisplayName + " reads no channel." : "Channel " + source + " is not in the capture.");
                samples.Add(channel.Samples);
            }

            var packets = new SerialDecodingEngine(Plugin, Settings.Options).Decode(samples, buffer.SampleInterval);
            foreach (var packet in packets)
                packet.Time -= buffer.TriggerIndex * buffer.SampleInterval;
            return packets;
        }
    }
}
