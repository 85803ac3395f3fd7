/*
 * Read-only pairing of a radio button with its associated value, handed to the group manager's
 * change events to describe the old and the new selection.
 */
using System.Windows.Forms;

namespace QuavoRix.Windows.Forms.RadioButtonHandling
{
    public class RadioButtonAndValue<T>
    {
        private readonly RadioButton _radioButton;
        private readonly T _value;

        public RadioButtonAndValue(RadioButton radioButton, T value)
        {
            _value = value;
            _radioButton = radioButton;
        }

        public RadioButton RadioButton
            => _radioButton;

        public T Value
            => _value;
    }
}
