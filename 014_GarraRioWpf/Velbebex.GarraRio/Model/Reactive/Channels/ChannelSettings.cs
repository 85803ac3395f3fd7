using NorleFen.Probes;
using Velbebex.Devices;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.Probes;

namespace Velbebex.GarraRio.Reactive.Channels
{
    /// <summary>
    /// The settings of one input channel of the scope.
    /// </summary>
    public sealed partial class ChannelSettings
    {
        public ChannelSettings(string name)
        {
            Name = name;
        }

        /// <summary>The channel's letter: A, B, C or D.</summary>
        public string Name { get; }

        public bool Enabled { get; set; }

        /// <summary>
        /// The input range in the probe's unit: the channel reads from -Range to +Range. The device takes the
        /// smallest of its ranges that holds Range divided by <see cref="ProbeScaling"/>.
        /// </summary>
        public double Range { get; set; } = 5;

        public ChannelCouplings Coupling { get; set; } = ChannelCouplings.DC;

        /// <summary>
        /// The analogue offset in the probe's unit, added to each of the channel's samples (<see cref="Process"/>),
        /// so the trace moves by it. The device classes set a channel's offset only when they make it, so it is
        /// sent to no device.
        /// </summary>
        public double Offset { get; set; }

        public string ProbeName { get; set; } = "x1";

        /// <summary>Probe units a volt at the scope's input: 10 for a x10 probe.</summary>
        public double ProbeScaling { get; set; } = 1;

        public string ProbeUnit { get; set; } = "V";

        internal void Write(FileSettings settings)
        {
            var prefix = "Channel." + Name + ".";
            settings.Set(prefix + "Enabled", Enabled);
            settings.Set(prefix + "Range", Range);
            settings.Set(prefix + "Coupling", Coupling);
            settings.Set(prefix + "Offset", Offset);
            settings.Set(prefix + "ProbeName", ProbeName);
            settings.Set(prefix + "ProbeScaling", ProbeScaling);
            settings.Set(prefix + "ProbeUnit", ProbeUnit);
            settings.Set(prefix + "Invert", Invert);
            settings.Set(prefix + "BandwidthLimit", BandwidthLimit);
            settings.Set(prefix + "LowPassFilter", LowPassFilter);
            settings.Set(prefix + "LowPassFilterFrequency", LowPassFilterFrequency);
            settings.Set(prefix + "ResolutionEnhancement", ResolutionEnhancement);
        }

        /// <summary>
        /// Takes the channel's settings from a file's header; its probe is the one of <paramref name="probes"/>
        /// the header names, or, when it names none of them, a probe of the header's name, unit and scaling.
        /// </summary>
        internal void Read(FileSettings settings, ProbeLibrary probes)
        {
            var prefix = "Channel." + Name + ".";
            Enabled = settings.GetBool(prefix + "Enabled", Enabled);
            Range = settings.GetDouble(prefix + "Range", Range);
            Coupling = settings.GetEnum(prefix + "Coupling", Coupling);
            Offset = settings.GetDouble(prefix + "Offset", Offset);
            ProbeName = settings.GetString(prefix + "ProbeName", ProbeName);
            ProbeScaling = settings.GetDouble(prefix + "ProbeScaling", ProbeScaling);
            ProbeUnit = settings.GetString(prefix + "ProbeUnit", ProbeUnit);
            Probe = probes.Find(ProbeName) ?? new ProbeDefinition(ProbeName, ProbeUnit, ProbeGroup.Unknown, ProbeScaling);
            Invert = settings.GetBool(prefix + "Invert", Invert);
            BandwidthLimit = settings.GetBool(prefix + "BandwidthLimit", BandwidthLimit);
            LowPassFilter = settings.GetBool(prefix + "LowPassFilter", LowPassFilter);
            LowPassFilterFrequency = settings.GetDouble(prefix + "LowPassFilterFrequency", LowPassFilterFrequency);
            ResolutionEnhancement = settings.GetDouble(prefix + "ResolutionEnhancement", ResolutionEnhancement);
        }
    }
}
