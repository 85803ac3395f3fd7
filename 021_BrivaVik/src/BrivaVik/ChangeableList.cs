/*
 * Wraps a List<T> behind IList<T> and raises events for every element change: ItemAdded or
 * ItemRemoved carries the index and item, and Changed follows each of them. The OnItemAdded and
 * OnItemRemoved hooks are virtual, so a subclass such as ListOfChangeables can attach per-item
 * behaviour. Any exception thrown by a handler is caught and discarded, and the change to the list
 * itself stays in place.
 */
using System;
using System.Collections.Generic;

namespace BrivaVik
{
    /// <summary>
    /// Index is the item's position when the event fires. Remove(T) passes -1 because it does not
    /// know the position.
    /// </summary>
    public class ItemEventArgs<T> : EventArgs
    {
        public int Index;
        public T Item;

        public ItemEventArgs(int index, T item)
        {
            this.Index = index;
            this.Item = item;
        }
    }

    public class ChangeableList<T> : IList<T>, IChangeable
    {
        public event EventHandler Changed;
        public event ItemEventHandler<T> ItemAdded;
        public event ItemEventHandler<T> ItemRemoved;

        #region protected class variables
        /// <summary>
        /// Subclasses can reach this directly. Changes made through it raise no events.
        /// </summary>
        protected List<T> list = new List<T>();
        #endregion

        #region IList<T> Members

        public virtual T this[int index]
        {
            get
            {
                return list[index];
            }
            set
            {
                // A replacement is reported as a removal and then an add at the same index. The
                // old item is read before it is overwritten. An out-of-range index throws here,
                // before any event fires.
                OnItemRemoved(this, new ItemEventArgs<T>(index, list[index]));
                list[index] = value;
                OnItemAdded(this, new ItemEventArgs<T>(index, list[index]));
            }
        }

        #endregion

        #region ICollection<T> Members

        public virtual int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// List&lt;T&gt; seen as IList&lt;T&gt; reports false, so the wrapper is writable.
        /// </summary>
        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return ((IList<T>)list).IsReadOnly;
            }
        }

        #endregion

        #region IList<T> Members

        public virtual int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public virtual void Insert(int index, T item)
        {
            list.Insert(index, item);
            // Items after index shift up by one but get no events of their own.
            OnItemAdded(this, new ItemEventArgs<T>(index, list[index]));
        }

        public virtual void RemoveAt(int index)
        {
            // The item is captured first so the removal event can still carry it.
            T obj = list[index];
            list.RemoveAt(index);
            OnItemRemoved(this, new ItemEventArgs<T>(index, obj));
        }

        #endregion

        #region ICollection<T> Members

        public virtual void Add(T item)
        {
            list.Add(item);
            // After Add the new item is last, so its index is Count - 1, for example 3 when the
            // list grows to 4.
            OnItemAdded(this, new ItemEventArgs<T>(list.Count - 1, item));
        }

        /// <summary>
        /// Each item gets its own ItemAdded and Changed, in order. An empty collection raises
        /// nothing.
        /// </summary>
        public virtual void AddRange(IEnumerable<T> collection)
        {
            foreach (T item in collection)
            {
				list.Add(item);
                OnItemAdded(this, new ItemEventArgs<T>(list.Count - 1, item));
			}
        }

        public virtual void Clear()
        {
            // Items are removed one by one from the front, so each one gets its own ItemRemoved at
            // index 0. Subclasses that detach per item depend on this, and it costs quadratic
            // time.
            while (list.Count > 0)
            {
                T obj = list[0];
                list.RemoveAt(0);
                OnItemRemoved(this, new ItemEventArgs<T>(0, obj));
            }
        }

        public virtual bool Contains(T item)
        {
            return list.Contains(item);
        }

        public virtual void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public virtual bool Remove(T item)
        {
            bool b = list.Remove(item);
            // Only the first equal item is removed. The event fires only on success, with index
            // -1.
            if (b) OnItemRemoved(this, new ItemEventArgs<T>(-1, item));
            return b;
        }

        #endregion

        #region IEnumerable<T> Members

        /// <summary>
        /// This is the inner list's enumerator, so changing the list while enumerating throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return ((IEnumerable<T>)list).GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)list).GetEnumerator();
        }

        #endregion

        #region protected event fireing
        /// <summary>
        /// If a handler throws, the rest of that event's handlers and the following Changed call
        /// are skipped. Changed always gets null EventArgs.
        /// </summary>
        protected virtual void OnItemAdded(object sender, ItemEventArgs<T> args)
        {
            try
            {
                if (ItemAdded != null) ItemAdded(sender, args);
                if (Changed != null) Changed(sender, null);
            }
            catch (Exception)
			{
			}
		}
        protected virtual void OnItemRemoved(object sender, ItemEventArgs<T> args)
        {
            try
            {
                if (ItemRemoved != null) ItemRemoved(sender, args);
                if (Changed != null) Changed(sender, null);
            }
            catch (Exception)
			{
			}
		}
        /// <summary>
        /// This raises only Changed, with no item event; ListOfChangeables calls it after an item's
        /// own change.
        /// </summary>
        protected virtual void OnChanged(object sender, EventArgs args)
        {
            try
            {
                if (Changed != null) Changed(sender, null);
            }
            catch (Exception)
			{
			}
		}
        #endregion

    }
}
