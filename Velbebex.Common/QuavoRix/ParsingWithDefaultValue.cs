/*
 * Wraps several parsers so that text which does not parse yields the caller's default value
 * instead.
 */
using System.Globalization;

namespace QuavoRix
{
    /// <summary>
    /// Parsers that give the caller's default instead of failing.
    /// </summary>
    public static class ParsingWithDefaultValue
    {
        /// <summary>
        /// Hex or decimal parsing is left to the TryParseHexOrDecimal string extension; whatever it
        /// rejects gives defaultValue, which may itself be null.
        /// </summary>
        public static int? FromHexOrDecimalToIn32OrDefault(string text, int? defaultValue)
            => text.TryParseHexOrDecimal(out var value) ? value : defaultValue;

        public static bool ToBooleanOrDefault(string text, bool defaultValue)
            => BooleanTools.TryParseAsBoolean(text, out var value) ? value : defaultValue;

        /// <summary>
        /// NumberStyles.None allows digits only, so the text is trimmed first; signs, separators,
        /// values above uint.MaxValue and null all give defaultValue.
        /// </summary>
        public static uint? ToNullableUInt32OrDefault(string text, uint? defaultValue)
            => uint.TryParse(text?.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;
    }
}
