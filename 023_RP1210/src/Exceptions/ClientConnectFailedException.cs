using System;
using System.Runtime.Serialization;

namespace RP1210.Exceptions
{
    /// <summary>
    ///     The RP1210 DLL returned a value indicating that creating a client connection failed.
    /// </summary>
    public class ClientConnectFailedException : Rp1210ErrorCodeWrapperException
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="ClientConnectFailedException" /> class.
        /// </summary>
        public ClientConnectFailedException(short clientConnectResult)
            : base("Creating RP1210 connection failed.", clientConnectResult)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the ClientConnectFailedException class with serialized data, following the guidance at
        ///     http://msdn.microsoft.com/en-us/library/ea4bzedh(v=vs.110).aspx
        /// </summary>
        /// <param name="info">Object containing serialized exception data.</param>
        /// <param name="context">Information about the source.</param>
        protected ClientConnectFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        #endregion
    }
}
