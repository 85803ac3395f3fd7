namespace QuavoRix.EventTypes
{
    /// <summary>
    /// Raised before a value changes; a handler may veto the change with CancelChange.
    /// </summary>
    public class ExtendedCancellableValueChangingEventArgs<T> : ExtendedValueChangedEventArgs<T>
    {
        public ExtendedCancellableValueChangingEventArgs(T oldValue, T newValue, ValueChangeSource valueChangeSource)
            : base(oldValue, newValue, valueChangeSource)
        {
        }

        public bool ChangeCancelled { get; private set; }

        public void CancelChange()
            => ChangeCancelled = true;
    }
}
