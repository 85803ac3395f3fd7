using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.Reactive;

namespace NorleFen.Probes
{
    /// <summary>
    /// Where a probe sits in the channel's probe list.
    /// </summary>
    public enum ProbeGroup
    {
        /// <summary>A probe the program does not know, e.g. named by a loaded file.</summary>
        Unknown,
        X1,
        BuiltIn,
        Intelligent,
        Custom
    }

    /// <summary>
    /// A point of a custom probe's scaling table: the volts at the scope's input and the probe's reading.
    /// </summary>
    public struct ProbeScalingPoint
    {
        public ProbeScalingPoint(double input, double output)
        {
            Input = input;
            Output = output;
        }

        public double Input { get; }

        public double Output { get; }
    }

    /// <summary>
    /// A probe: its name and unit, how volts at the scope's input become its readings (a gradient and offset,
    /// or a table of points joined by straight lines) and the input ranges it offers, in its unit.
    /// </summary>
    public sealed class ProbeDefinition
    {
        /// <summary>The largest input range of the scope, in volts.</summary>
        public const double MaximumInputVolts = 100;

        public ProbeDefinition(string name, string unit, ProbeGroup group, double gradient, double offset = 0,
            IReadOnlyList<ProbeScalingPoint> table = null, IReadOnlyList<double> ranges = null)
        {
            if (table != null)
                CheckTable(table);
            else if (gradient <= 0 || double.IsNaN(gradient) || double.IsInfinity(gradient))
                throw new ArgumentOutOfRangeException(nameof(gradient), "The scaling must rise with the input.");

            Name = name;
            Unit = unit;
            Group = group;
            Gradient = gradient;
            Offset = offset;
            Table = table;
            Ranges = ranges ?? DefaultRanges();
        }

        public string Name { get; }

        public string Unit { get; }

        public ProbeGroup Group { get; }

        /// <summary>Probe units a volt (the equation's m); unused when the probe has a table.</summary>
        public double Gradient { get; }

        /// <summary>The reading at 0 V (the equation's c); unused when the probe has a table.</summary>
        public double Offset { get; }

        /// <summary>The scaling table; null when the equation scales.</summary>
        public IReadOnlyList<ProbeScalingPoint> Table { get; }

        /// <summary>The ranges the probe offers, each from -range to +range in its unit.</summary>
        public IReadOnlyList<double> Ranges { get; }

        /// <summary>
        /// Refuses a scaling table that cannot be read both ways: fewer than two points, or an input or a
        /// reading that does not rise from each point to the next.
        /// </summary>
        /// <exception cref="ArgumentException">The table is not such.</exception>
        public static void CheckTable(IReadOnlyList<ProbeScalingPoint> table)
        {
            if (table.Count < 2 || table.Zip(table.Skip(1), (a, b) => b.Input <= a.Input || b.Output <= a.Output).Any(wrong => wrong))
                throw new ArgumentException("A scaling table needs two or more points, its inputs and its readings each rising.", nameof(table));
        }

        /// <summary>The reading for <paramref name="volts"/> at the scope's input.</summary>
        public double ToProbeUnits(double volts)
        {
            if (Table == null)
                return Gradient * volts + Offset;
            return Interpolate(Table.Select(p => p.Input).ToList(), Table.Select(p => p.Output).ToList(), volts);
        }

        /// <summary>The volts at the scope's input that give <paramref name="reading"/>.</summary>
        public double ToVolts(double reading)
        {
            if (Table == null)
                return (reading - Offset) / Gradient;
            return Interpolate(Table.Select(p => p.Output).ToList(), Table.Select(p => p.Input).ToList(), reading);
        }

        /// <summary>
        /// The largest volts at the scope's input that the range from -<paramref name="range"/> to
        /// +<paramref name="range"/> needs.
        /// </summary>
        public double InputVolts(double range)
        {
            return Math.Max(Math.Abs(ToVolts(range)), Math.Abs(ToVolts(-range)));
        }

        /// <summary>
        /// True when the scope's input ranges reach the whole range; a range that needs more than the largest
        /// input range is not.
        /// </summary>
        public bool CanReach(double range)
        {
            return InputVolts(range) <= MaximumInputVolts * (1 + 1e-9);
        }

        /// <summary>
        /// The ranges of the 1-2-5 series the scope's input ranges (±50 mV to ±100 V) give through the probe.
        /// </summary>
        private IReadOnlyList<double> DefaultRanges()
        {
            var smallest = Math.Abs(ToProbeUnits(0.05) - ToProbeUnits(0));
            var largest = Math.Min(Math.Abs(ToProbeUnits(MaximumInputVolts)), Math.Abs(ToProbeUnits(-MaximumInputVolts)));
            return Steps125.Between(smallest, largest).Where(CanReach).ToList();
        }

        private static double Interpolate(IList<double> from, IList<double> to, double value)
        {
            // Past either end the nearest segment goes on straight.
            var i = 1;
            while (i < from.Count - 1 && value > from[i])
                i++;
            return to[i - 1] + (value - from[i - 1]) * (to[i] - to[i - 1]) / (from[i] - from[i - 1]);
        }
    }
}
