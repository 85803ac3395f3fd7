using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
	/// <summary>
	/// Sending a command to the RP1210 library failed
	/// Uses the "Standard Expection" design pattern
	/// </summary>
	public class SendCommandFailedException : Rp1210ErrorCodeWrapperException
	{
		/// <summary>
		/// Leaves Rp1210ErrorCode at zero unless the code-taking constructors are used.
		/// </summary>
		public SendCommandFailedException()
		{
		}

		public SendCommandFailedException(string message) : base(message)
		{
		}

		/// <summary>
		/// Raw driver return value; the message comes from the converter.
		/// </summary>
		public SendCommandFailedException(int errorCode) : base(errorCode)
		{
		}


		public SendCommandFailedException(Rp1210ErrorCode errorCode) : base(errorCode)
		{
		}

		public SendCommandFailedException(string message, Exception inner) : base(message, inner)
		{
		}

		protected SendCommandFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
