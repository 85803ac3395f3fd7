using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.GarraRio.Reactive.DigitalChannels
{
    /// <summary>How a digital group is drawn: a trace a pin, or the pins' value as one number.</summary>
    public enum DigitalGroupDrawStyle
    {
        Digital,
        Analog
    }

    /// <summary>
    /// A digital input (D0 to D15). Its name is the user's; its place is fixed by its port.
    /// </summary>
    public sealed class DigitalPin
    {
        internal DigitalPin(int index, DigitalPort port)
        {
            Index = index;
            Port = port;
            Name = "D" + index;
        }

        public int Index { get; }

        public DigitalPort Port { get; }

        public string Name { get; set; }
    }

    /// <summary>
    /// Eight digital inputs that share a threshold and hysteresis.
    /// </summary>
    public sealed class DigitalPort
    {
        internal DigitalPort(int index)
        {
            Index = index;
            Pins = Enumerable.Range(index * 8, 8).Select(i => new DigitalPin(i, this)).ToList().AsReadOnly();
        }

        public int Index { get; }

        public string Name => "Port " + Index;

        public IReadOnlyList<DigitalPin> Pins { get; }

        public bool Enabled { get; set; }

        /// <summary>Volts above which a pin reads high.</summary>
        public double Threshold { get; set; } = 1.5;

        /// <summary>Volts a pin must fall below the threshold to read low again.</summary>
        public double Hysteresis { get; set; } = 0.2;

        /// <summary>Height of the port's traces, in rows of the graph.</summary>
        public int DisplaySize { get; set; } = 1;
    }

    /// <summary>
    /// Digital inputs shown together under a name, in the order the user gives them.
    /// </summary>
    public sealed class DigitalGroup
    {
        internal DigitalGroup(string name, IEnumerable<DigitalPin> pins)
        {
            Name = name;
            Pins = new ObservableCollection<DigitalPin>(pins);
        }

        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        public DigitalGroupDrawStyle DrawStyle { get; set; }

        /// <summary>The group's pins, the first the group's least significant bit.</summary>
        public ObservableCollection<DigitalPin> Pins { get; }
    }

    /// <summary>
    /// The scope's digital inputs: two ports of eight pins and the groups the user makes of them. The ps4000a
    /// has no digital inputs, so they are settings only.
    /// </summary>
    public sealed class DigitalSettings
    {
        public DigitalSettings()
        {
            Ports = new[] { new DigitalPort(0), new DigitalPort(1) };
            Pins = Ports.SelectMany(port => port.Pins).ToList().AsReadOnly();
        }

        public IReadOnlyList<DigitalPort> Ports { get; }

        public IReadOnlyList<DigitalPin> Pins { get; }

        public ObservableCollection<DigitalGroup> Groups { get; } = new ObservableCollection<DigitalGroup>();

        /// <summary>
        /// Makes a group of the pins, in that order, and turns their ports on.
        /// </summary>
        /// <exception cref="ArgumentException">No pins, a pin named twice, or a name that another group has.</exception>
        public DigitalGroup CreateGroup(string name, IEnumerable<DigitalPin> pins)
        {
            var list = pins.ToList();
            if (string.IsNullOrWhiteSpace(name) || Groups.Any(group => group.Name == name))
                throw new ArgumentException("Each group needs a name of its own.", nameof(name));
            if (list.Count == 0 || list.Distinct().Count() != list.Count)
                throw new ArgumentException("A group takes one or more pins, each once.", nameof(pins));

            var created = new DigitalGroup(name, list);
            foreach (var port in list.Select(pin => pin.Port).Distinct())
                port.Enabled = true;
            Groups.Add(created);
            return created;
        }

        public void DeleteGroup(DigitalGroup group) => Groups.Remove(group);
    }
}
