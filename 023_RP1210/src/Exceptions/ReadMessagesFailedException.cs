/*
 * Signals a failed message read. The int and Rp1210ErrorCode constructors hand the code to the
 * base wrapper, which builds the message from it and stores it as an int. The other constructors
 * leave Rp1210ErrorCode at zero.
 */
using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
	/// <summary>
	/// Reading a message(s) from the RP1210 library failed
	/// Uses the "Standard Expection" design pattern
	/// </summary>
    public class ReadMessagesFailedException : Rp1210ErrorCodeWrapperException
    {
        public ReadMessagesFailedException()
        {
        }

        public ReadMessagesFailedException(string message) : base(message)
        {
        }

		public ReadMessagesFailedException(int errorCode) : base(errorCode)
		{
		}

		public ReadMessagesFailedException(Rp1210ErrorCode errorCode) : base(errorCode)
		{
		}

		public ReadMessagesFailedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected ReadMessagesFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
