using System;
using IntelIpp;

namespace Velbebex.Performance.IPP
{
    /// <summary>
    /// Raised whenever a native call returns an error status. The message carries only the status
    /// code, while the calling method's description is kept in Location.
    /// </summary>
    public class IppException : Exception
    {
        public IppException(IppStatus statusCode, string location)
            : base(string.Format("IPPException with status code {0}", statusCode))
        {
            this.location = location;
            this.statusCode = statusCode;
        }

        readonly IppStatus statusCode;
        readonly string location = string.Empty;

        public IppStatus StatusCode
        {
            get { return statusCode; }
        }

        public string Location
        {
            get { return location; }
        }

        /// <summary>
        /// Throws unless the call succeeded.
        /// </summary>
        internal static void Check(IppStatus status, string location)
        {
            if (status != IppStatus.ippStsNoErr)
                throw new IppException(status, location);
        }

        /// <summary>
        /// The range [start, start + length) must lie inside an array of arrayLength values, so the
        /// native code never reads or writes past its end.
        /// </summary>
        internal static void CheckRange(System.Array array, int start, int length)
        {
            if (array == null)
                throw new ArgumentNullException("array");
            if (start < 0 || start > array.Length)
                throw new ArgumentOutOfRangeException("start");
            if (length < 0 || start + length > array.Length)
                throw new ArgumentOutOfRangeException("length");
        }
    }
}
