using System;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace QuavoRix
{
    public static class StringTools
    {
        public static bool IndexIsInRange(string text, int index)
            => index >= 0 && index < text.Length;

        /// <summary>
        /// True for null or "".
        /// </summary>
        public static bool IsEmpty(string text)
            => string.IsNullOrEmpty(text);

        public static bool IsNotEmpty(this string text)
            => !string.IsNullOrEmpty(text);

        public static bool IsNullOrEmpty(string text)
            => string.IsNullOrEmpty(text);

        public static bool IsNotNullOrEmpty(string text)
            => !string.IsNullOrEmpty(text);

        /// <summary>
        /// The text without any white-space characters; null gives null.
        /// </summary>
        public static string RemoveWhitespace(this string text)
            => text?.RemoveAllWhere(char.IsWhiteSpace);

        public static string RemoveAllWhere(this string text, Func<char, bool> predicate)
            => new string(text.Where(c => !predicate(c)).ToArray());

        /// <summary>
        /// Removes the trailing characters that match the predicate.
        /// </summary>
        public static string TrimEnd(this string text, Func<char, bool> predicate)
        {
            var end = text.Length;
            while (end > 0 && predicate(text[end - 1]))
                end--;
            return text.Substring(0, end);
        }

        /// <summary>
        /// The only character of a one-character string; any other length throws FormatException.
        /// </summary>
        public static char ToChar(this string text)
            => char.Parse(text);

        /// <summary>
        /// The text with the character at index replaced.
        /// </summary>
        public static string Replace(string text, int index, char newCharacter)
        {
            var characters = text.ToCharArray();
            characters[index] = newCharacter;
            return new string(characters);
        }

        /// <summary>
        /// Splits off the trailing decimal digits: "COM12" gives ("COM", 12), "ttyUSB0" gives
        /// ("ttyUSB", 0), and a name without trailing digits gives (name, null).
        /// </summary>
        public static (string, BigInteger?) SplitFromPositiveIntegerSuffix(string text)
        {
            var start = text.Length;
            while (start > 0 && text[start - 1] >= '0' && text[start - 1] <= '9')
                start--;

            if (start == text.Length)
                return (text, null);

            return (text.Substring(0, start), BigInteger.Parse(text.Substring(start), CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Parses "0x"-prefixed hexadecimal (e.g. "0x7DF") or plain decimal (e.g. "2015"), with
        /// surrounding white space allowed. Returns false for anything else or for a number
        /// outside the Int32 range.
        /// </summary>
        public static bool TryParseHexOrDecimal(this string text, out int value)
        {
            value = 0;
            if (text is null)
                return false;

            var trimmed = text.Trim();
            if (trimmed.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                if (!uint.TryParse(trimmed.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out var hexValue)
                    || hexValue > int.MaxValue)
                    return false;
                value = (int)hexValue;
                return true;
            }

            return int.TryParse(trimmed, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value);
        }
    }
}
