namespace Velbebex.Common
{
    /// <summary>A unit an <see cref="EngineeringNumber"/> is shown in, with or without SI prefixes.</summary>
    public class EngineeringUnit
    {
        public static readonly EngineeringUnit Volts = new EngineeringUnit("V", "Volts", true);
        public static readonly EngineeringUnit Amps = new EngineeringUnit("A", "Amps", true);
        public static readonly EngineeringUnit Ohms = new EngineeringUnit("\u03A9", "Ohms", true);
        public static readonly EngineeringUnit Hertz = new EngineeringUnit("Hz", "Hertz", true);
        public static readonly EngineeringUnit Seconds = new EngineeringUnit("s", "Seconds", true);

        /// <param name="symbol">Shown after the number, e.g. "V".</param>
        /// <param name="name">The unit's name, e.g. "Volts".</param>
        /// <param name="usePrefixes">Scale the number to an SI prefix (e.g. 0.05 V as 50 mV).</param>
        public EngineeringUnit(string symbol, string name, bool usePrefixes)
        {
            Symbol = symbol;
            Name = name;
            UsePrefixes = usePrefixes;
        }

        public string Symbol { get; }
        public string Name { get; }
        public bool UsePrefixes { get; }
    }
}
