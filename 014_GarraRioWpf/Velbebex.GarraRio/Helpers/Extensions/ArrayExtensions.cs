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
    }
}
