using System;
using System.Runtime.Serialization;
using RP1210.DriverLocation;

namespace RP1210.Exceptions
{
	/// <summary>
	/// The base exception for wrapping RP1210 specific error codes. 
	/// Uses the "Standard Expection" design pattern
	/// </summary>
	public class Rp1210ErrorCodeWrapperException : Rp1210LibraryException
	{
		public Rp1210ErrorCodeWrapperException()
		{
		}

		public Rp1210ErrorCodeWrapperException(string message) : base(message)
		{
		}

		/// <summary>
		/// Casts the raw code to the enum only to look up the message; the raw value is kept as
		/// given, even if it has no named member.
		/// </summary>
		public Rp1210ErrorCodeWrapperException(int errorCode) : base(Rp1210ErrorCodeConverter.ConvertErrorCodeToMessage((Rp1210ErrorCode)errorCode))
		{
			this.Rp1210ErrorCode = errorCode;
		}

		public Rp1210ErrorCodeWrapperException(Rp1210ErrorCode errorCode) : base(Rp1210ErrorCodeConverter.ConvertErrorCodeToMessage(errorCode))
		{
			this.Rp1210ErrorCode = (int)errorCode;
		}

		/// <summary>
		/// The caller's text comes first, then the looked-up description, joined by one space.
		/// </summary>
		public Rp1210ErrorCodeWrapperException(string message, int errorCode) 
			: base(message + " " + Rp1210ErrorCodeConverter.ConvertErrorCodeToMessage((Rp1210ErrorCode)errorCode))
		{
			this.Rp1210ErrorCode = errorCode;
		}

		/// <summary>
		/// Leaves Rp1210ErrorCode at zero, which reads the same as NoErrors.
		/// </summary>
		public Rp1210ErrorCodeWrapperException(string message, Exception inner) : base(message, inner)
		{
		}

		protected Rp1210ErrorCodeWrapperException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// The RP1210 error code associated with this exception.
		/// </summary>
		public int Rp1210ErrorCode { get; internal set; }
	}
}
