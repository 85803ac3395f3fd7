using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
    /// <summary>
    ///     Many RP1210 errors occur
    /// </summary>
    public class J1939AddressClaimFailedException : Rp1210LibraryException
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="J1939AddressClaimFailedException" /> class.
        /// </summary>
        public J1939AddressClaimFailedException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="J1939AddressClaimFailedException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        public J1939AddressClaimFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="J1939AddressClaimFailedException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        /// <param name="inner">
        ///     The inner exception.
        /// </param>
        public J1939AddressClaimFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the J1939AddressClaimFailedException class with serialized data, following the guidance at
        ///     http://msdn.microsoft.com/en-us/library/ea4bzedh(v=vs.110).aspx
        /// </summary>
        /// <param name="info">Object containing serialized exception data.</param>
        /// <param name="context">Information about the source.</param>
        protected J1939AddressClaimFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
