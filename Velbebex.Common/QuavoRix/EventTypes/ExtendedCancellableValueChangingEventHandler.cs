/*
 * Handler type for cancellable value-changing events that carry
 * ExtendedCancellableValueChangingEventArgs<T>.
 */
namespace QuavoRix.EventTypes
{
    public delegate void ExtendedCancellableValueChangingEventHandler<T>(object sender, ExtendedCancellableValueChangingEventArgs<T> e);
}
