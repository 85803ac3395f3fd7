using System.Collections.Generic;
using System.Linq;

namespace QuavoRix
{
    public static class SimpleTools
    {
        /// <summary>
        /// True when the value equals one of the candidates.
        /// </summary>
        public static bool In<T>(this T value, params T[] candidates)
            => candidates.Contains(value, EqualityComparer<T>.Default);
    }
}
