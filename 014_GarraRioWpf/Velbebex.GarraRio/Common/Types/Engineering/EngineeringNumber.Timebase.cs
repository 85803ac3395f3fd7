using System;
using System.Collections.Generic;
using Velbebex.GarraRio.Reactive;

namespace Velbebex.Common.Types.Engineering
{
    /// <summary>The SI prefix a number is shown with: its thousands from the unit.</summary>
    public enum EngineeringMagnitude
    {
        Pico = -4,
        Nano = -3,
        Micro = -2,
        Milli = -1,
        Unit = 0,
        Kilo = 1,
        Mega = 2,
        Giga = 3
    }

    /// <summary>
    /// The magnitude of a number, by which the timebase's choices are grouped.
    /// </summary>
    public partial class EngineeringNumber
    {
        /// <summary>The prefix the number is shown with, e.g. <see cref="Engineering.EngineeringMagnitude.Micro"/> for 0.000005 s.</summary>
        public EngineeringMagnitude EngineeringMagnitude
        {
            get
            {
                if (Value == 0 || float.IsNaN(Value) || float.IsInfinity(Value) || !(Unit?.UsePrefixes ?? false))
                    return EngineeringMagnitude.Unit;
                // The tolerance keeps a float such as 1e-6 (9.99999997e-7) in its own thousand.
                var thousands = (int)Math.Floor(Math.Log10(Math.Abs(Value)) / 3 + 1e-6);
                return (EngineeringMagnitude)Math.Max(-4, Math.Min(3, thousands));
            }
        }
    }
}

namespace Velbebex.Helpers.Extensions.Engineering
{
    using Velbebex.Common.Types.Engineering;

    /// <summary>
    /// The timebase's choices as groups of one prefix: the group's unit, and where its first choice falls
    /// in the 1-2-5 series.
    /// </summary>
    public static class EngineeringMagnitudeExtension
    {
        /// <summary>The key of the number's prefix and unit among the program's strings, e.g. "Unit_MicroSeconds".</summary>
        public static string GetUnitResourceString(this EngineeringNumber number)
        {
            var magnitude = number.EngineeringMagnitude;
            return "Unit_" + (magnitude == EngineeringMagnitude.Unit ? string.Empty : magnitude.ToString()) + number.Unit?.Name;
        }

        /// <summary>
        /// The places before the first number of a group in its 1-2-5 decade: 0 when it is a 1, 1 for a 2 and 2
        /// for a 5 (0 for an empty group, or a number of no such series).
        /// </summary>
        public static int Return125Index(this IList<EngineeringNumber> numbers)
        {
            return numbers.Count == 0 ? 0 : Math.Max(0, Steps125.PlaceInDecade(Math.Abs(numbers[0].Value)));
        }
    }
}
