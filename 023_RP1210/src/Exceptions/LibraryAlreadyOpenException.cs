using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
    /// <summary>
    ///     Cannot open an already open library
    /// </summary>
    public class LibraryAlreadyOpenException : OpeningLibraryFailedException
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="LibraryAlreadyOpenException" /> class.
        /// </summary>
        public LibraryAlreadyOpenException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LibraryAlreadyOpenException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        public LibraryAlreadyOpenException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LibraryAlreadyOpenException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        /// <param name="inner">
        ///     The inner exception.
        /// </param>
        public LibraryAlreadyOpenException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the LibraryAlreadyOpenException class with serialized data, following the guidance at
        ///     http://msdn.microsoft.com/en-us/library/ea4bzedh(v=vs.110).aspx
        /// </summary>
        /// <param name="info">Object containing serialized exception data.</param>
        /// <param name="context">Information about the source.</param>
        protected LibraryAlreadyOpenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
