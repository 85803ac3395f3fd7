using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A list that a view shows, changed in ranges: each range change is told once, as a reset,
    /// rather than item by item.
    /// </summary>
    public class EventSourceCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// The items now.
        /// </summary>
        public IReadOnlyList<T> Current => this;

        /// <summary>
        /// Adds <paramref name="items"/> at the end.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            CheckReentrancy();
            foreach (T item in items)
            {
                Items.Add(item);
            }

            OnReset();
        }

        /// <summary>
        /// Removes <paramref name="count"/> items from <paramref name="index"/> on.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            CheckReentrancy();
            for (int i = 0; i < count; i++)
            {
                Items.RemoveAt(index);
            }

            OnReset();
        }

        private void OnReset()
        {
            OnPropertyChanged(new PropertyChangedEventArgs(nameof(Count)));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
