/*
 * Handler type for events whose data is ValueChangedEventArgs<T>, the old and new value.
 */
namespace QuavoRix.EventTypes
{
    public delegate void ValueChangedEventHandler<T>(object sender, ValueChangedEventArgs<T> e);
}
