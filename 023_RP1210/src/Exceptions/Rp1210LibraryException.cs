using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
	/// <summary>
	/// A general exception to wrap any RP1210 library exceptions.
	/// This allows the program to have a general "catch all".
	/// Uses the "Standard Expection" design pattern
	/// </summary>
	[Serializable]
	public class Rp1210LibraryException : Exception
	{
		/// <summary>
		/// Root of every exception in this library, so a single catch of this type covers all of
		/// them.
		/// </summary>
		public Rp1210LibraryException()
		{
		}

		public Rp1210LibraryException(string message) : base(message)
		{
		}

		public Rp1210LibraryException(string message, Exception inner) : base(message, inner)
		{
		}

		/// <summary>
		/// Protected so derived types can chain to it during deserialization.
		/// </summary>
		protected Rp1210LibraryException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
