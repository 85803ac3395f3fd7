namespace QuavoRix.EventTypes
{
    /// <summary>
    /// A value change that also says whether code or the user made it.
    /// </summary>
    public class ExtendedValueChangedEventArgs<T> : ValueChangedEventArgs<T>
    {
        public ExtendedValueChangedEventArgs(T oldValue, T newValue, ValueChangeSource valueChangeSource)
            : base(oldValue, newValue)
        {
            ValueChangeSource = valueChangeSource;
        }

        public ValueChangeSource ValueChangeSource { get; }
    }
}
