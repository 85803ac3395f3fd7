using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
    /// <summary>
    ///     Thrown if an indication that a RP1210 device is unable to communicate with the truck has been received.
    /// </summary>
    public class GetHardwareStatusFailedException : Rp1210ErrorCodeWrapperException
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetHardwareStatusFailedException" /> class.
        /// </summary>
        public GetHardwareStatusFailedException()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetHardwareStatusFailedException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        public GetHardwareStatusFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetHardwareStatusFailedException" /> class.
        /// </summary>
        /// <param name="errorCode">
        ///     The error code.
        /// </param>
        public GetHardwareStatusFailedException(int errorCode)
            : base(errorCode)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetHardwareStatusFailedException" /> class.
        /// </summary>
        /// <param name="errorCode">
        ///     The error code.
        /// </param>
        public GetHardwareStatusFailedException(Rp1210ErrorCode errorCode)
            : base(errorCode)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="GetHardwareStatusFailedException" /> class.
        /// </summary>
        /// <param name="message">
        ///     The message.
        /// </param>
        /// <param name="inner">
        ///     The inner exception.
        /// </param>
        public GetHardwareStatusFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the GetHardwareStatusFailedException class with serialized data, following the guidance at
        ///     http://msdn.microsoft.com/en-us/library/ea4bzedh(v=vs.110).aspx
        /// </summary>
        /// <param name="info">Object containing serialized exception data.</param>
        /// <param name="context">Information about the source.</param>
        protected GetHardwareStatusFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
