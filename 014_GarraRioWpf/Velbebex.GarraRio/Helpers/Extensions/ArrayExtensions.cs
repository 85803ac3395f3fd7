using System;

namespace Velbebex.Helpers.Extensions.Enumerable
{
    /// <summary>
    /// Searches in arrays.
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// The index of the first <paramref name="value"/> in <paramref name="array"/>; -1 when it holds none.
        /// </summary>
        public static int IndexOf<T>(T[] array, T value) => Array.IndexOf(array, value);

        /// <summary>
        /// True when <paramref name="other"/> holds other items than <paramref name="array"/>, or in another order.
        /// </summary>
        public static bool HasChangedFrom<T>(this T[] array, T[] other) => !System.Linq.Enumerable.SequenceEqual(array, other);
    }
}
