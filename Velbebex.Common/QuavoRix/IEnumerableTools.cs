using System;
using System.Collections.Generic;
using System.Linq;

namespace QuavoRix
{
    public static class IEnumerableTools
    {
        /// <summary>
        /// The elements that are not null; a null sequence gives an empty one.
        /// </summary>
        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> source)
            => source?.Where(item => item != null) ?? Enumerable.Empty<T>();

        /// <summary>
        /// The first element with the largest key; throws InvalidOperationException for an empty
        /// sequence.
        /// </summary>
        public static T ElementAtMax<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
            => ElementAtExtreme(source, keySelector, 1);

        /// <summary>
        /// The first element with the smallest key; throws InvalidOperationException for an empty
        /// sequence.
        /// </summary>
        public static T ElementAtMin<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
            => ElementAtExtreme(source, keySelector, -1);

        private static T ElementAtExtreme<T, TKey>(IEnumerable<T> source, Func<T, TKey> keySelector, int sign)
        {
            var comparer = Comparer<TKey>.Default;
            using (var enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    throw new InvalidOperationException("The sequence contains no elements.");

                var best = enumerator.Current;
                var bestKey = keySelector(best);
                while (enumerator.MoveNext())
                {
                    var key = keySelector(enumerator.Current);
                    if (sign * comparer.Compare(key, bestKey) > 0)
                    {
                        best = enumerator.Current;
                        bestKey = key;
                    }
                }
                return best;
            }
        }

        /// <summary>
        /// Zips any number of sequences: the n-th result holds the n-th element of each sequence,
        /// and the results stop with the shortest sequence. No sequences give no results.
        /// </summary>
        public static IEnumerable<IEnumerable<T>> ZipMany<T>(this IEnumerable<IEnumerable<T>> sources)
        {
            var enumerators = sources.Select(s => s.GetEnumerator()).ToList();
            try
            {
                if (enumerators.Count == 0)
                    yield break;

                while (enumerators.All(e => e.MoveNext()))
                    yield return enumerators.Select(e => e.Current).ToArray();
            }
            finally
            {
                foreach (var enumerator in enumerators)
                    enumerator.Dispose();
            }
        }

        public static IEnumerable<T> AsSingleItemEnumerable<T>(this T item)
        {
            yield return item;
        }

        public static string Join(this IEnumerable<string> source, string separator)
            => string.Join(separator, source);

        /// <summary>
        /// Enumerates the source and skips each element whose production throws, handing the
        /// exception to the handler and going on with the next element. (Rx's Catch ends the
        /// sequence at the first exception instead.)
        /// </summary>
        public static IEnumerable<T> Catch<T>(this IEnumerable<T> source, Action<Exception> exceptionHandler)
        {
            using (var enumerator = source.GetEnumerator())
            {
                while (true)
                {
                    T current;
                    try
                    {
                        if (!enumerator.MoveNext())
                            yield break;
                        current = enumerator.Current;
                    }
                    catch (Exception ex)
                    {
                        exceptionHandler(ex);
                        continue;
                    }
                    yield return current;
                }
            }
        }
    }
}
