using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
    /// <summary>
    ///     The library must be open before it can be closed
    /// </summary>
    public class LibraryNotOpenException : OpeningLibraryFailedException
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="LibraryNotOpenException" /> class.
        /// </summary>
        public LibraryNotOpenException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LibraryNotOpenException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        public LibraryNotOpenException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LibraryNotOpenException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        /// <param name="inner">
        ///     The inner exception.
        /// </param>
        public LibraryNotOpenException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the LibraryNotOpenException class with serialized data, following the guidance at
        ///     http://msdn.microsoft.com/en-us/library/ea4bzedh(v=vs.110).aspx
        /// </summary>
        /// <param name="info">Object containing serialized exception data.</param>
        /// <param name="context">Information about the source.</param>
        protected LibraryNotOpenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
