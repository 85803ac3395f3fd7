using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace QuavoRix
{
    public static class ListTools
    {
        /// <summary>
        /// Removes the element at index and returns it.
        /// </summary>
        public static T ExtractAt<T>(this List<T> list, int index)
        {
            var item = list[index];
            list.RemoveAt(index);
            return item;
        }

        /// <summary>
        /// Adds the items in order to a Collection (e.g. an ObservableCollection, which raises one
        /// change per item).
        /// </summary>
        public static void AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
