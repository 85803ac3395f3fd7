/*
 * Wraps one value-type value in a class so that several holders can share and update the same
 * value by reference.
 */
namespace Velbebex.Automotive.OBD
{
    public class ValueReference<T>
        where T : struct
    {
        private T value;

        public ValueReference(T initialValue = default(T))
        {
            Value = initialValue;
        }

        public T Value
        {
            get => value;
            set => this.value = value;
        }
    }
}
