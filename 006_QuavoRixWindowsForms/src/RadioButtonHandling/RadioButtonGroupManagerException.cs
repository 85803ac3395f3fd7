/*
 * Exception raised by RadioButtonGroupManager when a Changing handler tries to change the checked
 * button; the protected constructor supports serialization-based deserialization for the
 * Serializable type.
 */
using System;
using System.Runtime.Serialization;

namespace QuavoRix.Windows.Forms.RadioButtonHandling
{
    [Serializable]
    public class RadioButtonGroupManagerException : Exception
    {
        public RadioButtonGroupManagerException() { }

        public RadioButtonGroupManagerException(string message) : base(message) { }

        public RadioButtonGroupManagerException(string message, Exception inner) : base(message, inner) { }

        protected RadioButtonGroupManagerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
