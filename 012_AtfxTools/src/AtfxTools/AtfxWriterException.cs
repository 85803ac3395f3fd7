/*
 * Exception thrown by the conversion helpers when a data type has no counterpart in the other
 * enumeration. Its four constructors follow the standard .NET pattern, with the protected one
 * serving deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace AtfxTools
{
    [Serializable]
    public class AtfxWriterException : Exception
    {
        public AtfxWriterException()
        {
        }
        
        public AtfxWriterException(string message)
            : base(message)
        {
        }
        
        public AtfxWriterException(string message, Exception inner)
            : base(message, inner)
        {
        }
        
        protected AtfxWriterException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
