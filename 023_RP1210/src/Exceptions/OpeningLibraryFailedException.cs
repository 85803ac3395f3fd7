using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
	/// <summary>
	/// The RP1210 library failed to open
	/// Uses the "Standard Expection" design pattern
	/// </summary>
    public class OpeningLibraryFailedException : Rp1210LibraryException
    {
        /// <summary>
        /// Base for failures while opening the library, so one catch covers both a failed open and
        /// missing functions.
        /// </summary>
        public OpeningLibraryFailedException()
        {
        }

        public OpeningLibraryFailedException(string message) : base(message)
        {
        }

        public OpeningLibraryFailedException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Serialization constructor; it keeps only what the base class stores.
        /// </summary>
        protected OpeningLibraryFailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
