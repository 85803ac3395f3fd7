using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Helpers.Extensions.Enumerable
{
    /// <summary>
    /// Comparing sequences.
    /// </summary>
    public static class SequenceExtensions
    {
        /// <summary>
        /// Whether <paramref name="current"/> differs from <paramref name="other"/>: another count, or another
        /// item at some place.
        /// </summary>
        public static bool HasChangedFrom<T>(this IEnumerable<T> current, IEnumerable<T> other)
        {
            return !current.SequenceEqual(other);
        }
    }

    /// <summary>
    /// Searching arrays.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>The index of the first <paramref name="value"/> in <paramref name="array"/>; -1 when it holds none.</summary>
        public static int IndexOf<T>(this T[] array, T value)
        {
            return System.Array.IndexOf(array, value);
        }
    }
}
