using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BrivaVik.Ranges;
using NorleFen.Probes;

namespace Velbebex.GarraRio.Reactive.Probes
{
    /// <summary>
    /// The probes a channel can take: the plain x1 input, the built-in probes (a x10 divider and 015's current
    /// clamps, <see cref="Velbebex.Devices.Probes"/>) and the custom probes the user makes.
    /// </summary>
    public sealed class ProbeLibrary
    {
        private readonly ObservableCollection<ProbeDefinition> _custom = new ObservableCollection<ProbeDefinition>();

        public ProbeLibrary()
        {
            BuiltIn = new[]
            {
                new ProbeDefinition("x10", "V", ProbeGroup.BuiltIn, 10),
                FromDevice(Velbebex.Devices.Probes.CurrentClamp600A, "A"),
                FromDevice(Velbebex.Devices.Probes.CurrentClamp2000A, "A"),
            };
            Custom = new ReadOnlyObservableCollection<ProbeDefinition>(_custom);
        }

        /// <summary>The scope's input without a probe: volts as they are.</summary>
        public ProbeDefinition X1 { get; } = new ProbeDefinition("x1", "V", ProbeGroup.X1, 1);

        public IReadOnlyList<ProbeDefinition> BuiltIn { get; }

        public ReadOnlyObservableCollection<ProbeDefinition> Custom { get; }

        public IEnumerable<ProbeDefinition> All => new[] { X1 }.Concat(BuiltIn).Concat(Custom);

        /// <summary>The probe of that name, or null.</summary>
        public ProbeDefinition Find(string name) => All.FirstOrDefault(probe => probe.Name == name);

        /// <summary>
        /// Adds a custom probe, or puts it in the place of the custom probe of the same name.
        /// </summary>
        public void SaveCustom(ProbeDefinition probe)
        {
            if (probe.Group != ProbeGroup.Custom)
                throw new ArgumentException("Only custom probes are saved.", nameof(probe));
            if (X1.Name == probe.Name || BuiltIn.Any(p => p.Name == probe.Name))
                throw new ArgumentException("A built-in probe has that name.", nameof(probe));
            var index = _custom.ToList().FindIndex(p => p.Name == probe.Name);
            if (index < 0)
                _custom.Add(probe);
            else
                _custom[index] = probe;
        }

        public bool DeleteCustom(ProbeDefinition probe) => _custom.Remove(probe);

        /// <summary>
        /// A probe of 015's device classes: its scaling is what it makes of the input's ±1 V.
        /// </summary>
        private static ProbeDefinition FromDevice(Velbebex.Devices.IProbe probe, string unit)
        {
            return new ProbeDefinition(probe.Name, unit, ProbeGroup.BuiltIn, probe.Convert(new RangeD(-1, 1)).High);
        }
    }
}
