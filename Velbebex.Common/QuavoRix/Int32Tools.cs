using System.Globalization;

namespace QuavoRix
{
    public static class Int32Tools
    {
        /// <summary>
        /// Upper-case hexadecimal without prefix or padding, e.g. 2024 gives "7E8".
        /// </summary>
        public static string ToUppercaseHex(this int value)
            => value.ToString("X", CultureInfo.InvariantCulture);

        public static string ToUppercaseHex(this uint value)
            => value.ToString("X", CultureInfo.InvariantCulture);

        /// <summary>
        /// Parses a decimal integer with the invariant culture, allowing surrounding white space
        /// and a sign.
        /// </summary>
        public static bool TryParseAsInt32(string text, out int value)
            => int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

        /// <summary>
        /// True when the value is below minimum or above maximum (both bounds included in the
        /// range).
        /// </summary>
        public static bool IsNotWithinRange(this int value, int minimum, int maximum)
            => value < minimum || value > maximum;

        public static int Clamp(this int value, int minimum, int maximum)
            => value < minimum ? minimum : value > maximum ? maximum : value;

        public static int ClampToMaximumValue(this int value, int maximum)
            => value > maximum ? maximum : value;

        /// <summary>
        /// 0 gives 'A', 25 gives 'Z'.
        /// </summary>
        public static char UppercaseLetterFromZeroBasedIndex(this int index)
        {
            if (index < 0 || index > 25)
                throw new System.ArgumentOutOfRangeException(nameof(index), index, "The index must be between 0 and 25.");
            return (char)('A' + index);
        }
    }
}
