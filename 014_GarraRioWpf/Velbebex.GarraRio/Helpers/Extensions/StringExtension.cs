using System;
using Velbebex.Helpers.Extensions.Ellipsis;

namespace Velbebex.Helpers.Extensions
{
    /// <summary>
    /// Shortens texts to fit the room a view gives them.
    /// </summary>
    public static class StringExtension
    {
        private const string Ellipsis = "...";

        /// <summary>
        /// <paramref name="text"/> without <paramref name="count"/> characters taken where an
        /// ellipsis at <paramref name="position"/> stands: at the start, in the middle or at the end.
        /// </summary>
        public static string RemoveCharsFromString(string text, EllipsisPosition position, int count)
        {
            if (text == null)
            {
                return null;
            }

            count = Math.Min(count, text.Length);
            switch (position)
            {
                case EllipsisPosition.TopLeft:
                    return text.Substring(count);
                case EllipsisPosition.MiddleCenter:
                    return text.Remove((text.Length - count) / 2, count);
                default:
                    return text.Substring(0, text.Length - count);
            }
        }

        /// <summary>
        /// <paramref name="text"/> as it fits <paramref name="width"/> with <paramref name="buffer"/> to
        /// spare, measured by <paramref name="measureWidth"/>: whole when it fits, else shortened at
        /// <paramref name="position"/> one character at a time, with an ellipsis there, until it fits
        /// (at worst the ellipsis alone). <paramref name="measureHeight"/> measures a line's height.
        /// </summary>
        public static string GenericFitString(this string text, float width, Func<string, float> measureWidth, float buffer,
            Func<string, float> measureHeight, EllipsisPosition position)
        {
            if (string.IsNullOrEmpty(text) || measureWidth(text) + buffer <= width)
            {
                return text;
            }

            string remaining = text;
            string fitted;
            do
            {
                remaining = RemoveCharsFromString(remaining, position, 1);
                fitted = WithEllipsis(remaining, position);
            }
            while (remaining.Length > 0 && measureWidth(fitted) + buffer > width);

            return fitted;
        }

        private static string WithEllipsis(string text, EllipsisPosition position)
        {
            switch (position)
            {
                case EllipsisPosition.TopLeft:
                    return Ellipsis + text;
                case EllipsisPosition.MiddleCenter:
                    return text.Insert(text.Length / 2, Ellipsis);
                default:
                    return text + Ellipsis;
            }
        }
    }
}
