using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A list that tells its views of each change (a source of collection events for an items control);
    /// <see cref="Current"/> is its content now. Each change is told as a reset, which every view takes.
    /// </summary>
    public class EventSourceCollection<T> : IEnumerable<T>, INotifyCollectionChanged
    {
        private readonly List<T> _items = new List<T>();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>The items now, as a copy.</summary>
        public IReadOnlyList<T> Current => _items.ToArray();

        public void AddRange(IEnumerable<T> items)
        {
            _items.AddRange(items);
            OnChanged();
        }

        public void RemoveRange(int index, int count)
        {
            _items.RemoveRange(index, count);
            OnChanged();
        }

        public void Clear()
        {
            _items.Clear();
            OnChanged();
        }

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private void OnChanged()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
