using System;
using System.Globalization;
using System.Linq;

using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering
{
    /// <summary>
    /// Reads engineering numbers as the user types them: a number, an optional SI prefix and the
    /// unit's symbol, e.g. "12.5 mV", "3k" or "0.2".
    /// </summary>
    public static class EngineeringParser
    {
        private static readonly (string Prefix, double Factor)[] Prefixes =
        {
            ("p", 1e-12), ("n", 1e-9), ("\u00B5", 1e-6), ("u", 1e-6), ("m", 1e-3), ("k", 1e3), ("M", 1e6), ("G", 1e9),
        };

        /// <summary>
        /// Reads <paramref name="text"/> as a number in <paramref name="unit"/>; false when it is no number.
        /// </summary>
        public static bool TryParseString(string text, Velbebex.Common.EngineeringUnit unit, out EngineeringNumber number)
        {
            number = null;
            string rest = (text ?? string.Empty).Trim();
            if (unit != null && rest.EndsWith(unit.Symbol, StringComparison.Ordinal))
            {
                rest = rest.Substring(0, rest.Length - unit.Symbol.Length).TrimEnd();
            }

            double factor = 1;
            var prefix = Prefixes.FirstOrDefault(p => rest.Length > p.Prefix.Length && rest.EndsWith(p.Prefix, StringComparison.Ordinal));
            if (prefix.Prefix != null)
            {
                factor = prefix.Factor;
                rest = rest.Substring(0, rest.Length - prefix.Prefix.Length).TrimEnd();
            }

            if (!double.TryParse(rest, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out double value))
            {
                return false;
            }

            number = new EngineeringNumber((float)(value * factor), unit);
            return true;
        }
    }
}
