/*
 * Handler type for value-changed events that carry ExtendedValueChangedEventArgs<T>.
 */
namespace QuavoRix.EventTypes
{
    public delegate void ExtendedValueChangedEventHandler<T>(object sender, ExtendedValueChangedEventArgs<T> e);
}
