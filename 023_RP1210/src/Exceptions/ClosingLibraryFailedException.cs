using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
    /// <summary>
    ///     The library must be open before it can be closed
    /// </summary>
    public class ClosingLibraryFailedException : OpeningLibraryFailedException
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClosingLibraryFailedException" /> class.
        /// </summary>
        public ClosingLibraryFailedException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClosingLibraryFailedException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        public ClosingLibraryFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClosingLibraryFailedException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        /// <param name="inner">
        ///     The inner exception.
        /// </param>
        public ClosingLibraryFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the ClosingLibraryFailedException class with serialized data, following the guidance at
        ///     http://msdn.microsoft.com/en-us/library/ea4bzedh(v=vs.110).aspx
        /// </summary>
        /// <param name="info">Object containing serialized exception data.</param>
        /// <param name="context">Information about the source.</param>
        protected ClosingLibraryFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
