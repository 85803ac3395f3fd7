using System;
using System.Collections.Generic;

namespace MelnoZa.Common
{
    /// <summary>
    /// When this is used as a source for a list supplying a display value
    /// </summary>
    public class ListItem<T> : IEquatable<ListItem<T>>, IEquatable<T>
    {
        readonly string oldString;

        public ListItem(T value, string text)
        {
            Value = value;
            oldString = text;
        }

        /// <summary>
        /// The value used internally.
        /// </summary>
        public T Value { get; }

        // NOTE: Need to define Equals relative to the windows forms Binding mechanism.
        // For instance, in a combo multiple ListItem<T> instances may refer to the same
        // underlying value. In that case, equals should return true as we just want to
        // set the combo's current index based on matching on the value.

        public bool Equals(ListItem<T> other)
        {
            // Only the values are compared and the display text is ignored. Throws
            // NullReferenceException when other is null.
            return EqualityComparer<T>.Default.Equals(Value, other.Value);
        }

        public bool Equals(T other)
        {
            return EqualityComparer<T>.Default.Equals(Value, other);
        }

        public override bool Equals(object obj)
        {
            ListItem<T> other = obj as ListItem<T>;
            if (other != null)
            {
                return Equals(other);
            }
            // Lets a bare T compare equal to an item, so a combo can select an item by its value.
            if (obj is T)
            {
                T val = (T)obj;
                return Equals(val);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash uses only the value, matching Equals, so items with the same value but
            // different text hash alike.
            return Value == null ? base.GetHashCode() : Value.GetHashCode();
        }

        public override string ToString()
        {
            // The display text comes first, then the value's text.
            return oldString ?? (Value == null ? base.ToString() : Value.ToString());
        }
    }
}
