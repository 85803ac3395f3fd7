/*
 * Appends a sequence to any IList<T> one item at a time, in the sequence's order, through the
 * list's own Add.
 */
using System.Collections.Generic;

namespace QuavoRix
{
    public static class IListTools
    {
        public static void AddRange<T>(IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
                list.Add(item);
        }
    }
}
