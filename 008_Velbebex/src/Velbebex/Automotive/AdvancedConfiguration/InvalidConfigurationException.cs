/*
 * Exception type for invalid configuration, offering the usual set of Exception constructors, each
 * of which forwards to the base class.
 */
using System;
using System.Runtime.Serialization;

namespace Velbebex.Automotive.AdvancedConfiguration
{
    /// <summary>
    /// Together with the protected SerializationInfo constructor, this attribute lets the exception
    /// be binary-serialized.
    /// </summary>
    [Serializable]
    public class InvalidConfigurationException : Exception
    {
        // Constructors to match the base class
        public InvalidConfigurationException() { }

        public InvalidConfigurationException(string message)
            : base(message) { }

        public InvalidConfigurationException(string message, Exception inner)
            : base(message, inner) { }

        // Constructor for binary serialization support
        protected InvalidConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
