/*
 * Fixed-message exception thrown when a J1939 read gets nothing and the link is down.
 */
using System;

namespace Velbebex.Automotive.RP1210
{
    public class J1939DeviceDisconnectedException : Exception
    {
        public J1939DeviceDisconnectedException() : base("The J1939 device has been disconnected.")
        {
        }
    }
}
