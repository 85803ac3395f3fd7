/*
 * Event data holding a value before and after a change; both are set once in the constructor and
 * cannot change afterwards.
 */
using System;

namespace QuavoRix.EventTypes
{
    public class ValueChangedEventArgs<T> : EventArgs
    {
        public ValueChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
