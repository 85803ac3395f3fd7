/*
 * Carries the result of a protocol Connect call: the protocol, which may be null, and the
 * pass-thru error, which can be non-success even when a protocol is present.
 */
using System.Diagnostics;
using Velbebex.Common;

namespace Velbebex.Automotive.OBD.J2534.Protocols
{
    public class J2534VciProtocolConnection
    {
        /// <summary>
        /// Traces which protocol was connected, or that none was.
        /// </summary>
        public J2534VciProtocolConnection(J2534Protocol protocol, PassThruError error)
        {
            if (protocol != null)
            {
                Tracer.WriteLine(TraceLevel.Info, "J2534VciProtocolConnection protocol name: " + protocol.Name, true);
            }
            else
            {
                Tracer.WriteLine(TraceLevel.Info, "J2534VciProtocolConnection protocol = null", true);
            }
            Protocol = protocol;
            Error = error;
        }

        public J2534Protocol Protocol { get; }

        public PassThruError Error { get; }
    }
}
