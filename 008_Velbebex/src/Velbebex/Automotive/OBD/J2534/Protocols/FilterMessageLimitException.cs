/*
 * Exception carrying only a text message; the protected SerializationInfo constructor supports
 * deserialization of this Serializable type.
 */
using System;
using System.Runtime.Serialization;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    [Serializable]
    public class FilterMessageLimitException : Exception
    {
        public FilterMessageLimitException(string message) : base(message) { }
        protected FilterMessageLimitException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
