/*
 * Flags selecting VIN acquisition methods; Default (0x27) leaves out both PIN methods, which only
 * All (0x3F) includes.
 */
using System;

namespace Velbebex.Automotive.OBD
{
    [Flags]
    public enum VinAcquisitionMethods
    {
        None = 0x00000000,
        Obdii = 0x00000001,
        UdsOnCan = 0x00000002,
        J1939 = 0x00000004,
        UdsPinOnCan = 0x00000008,
        Kwp2000PinOnIso15765 = 0x00000010,
        WwhObd = 0x00000020,
        Default = Obdii | UdsOnCan | J1939 | WwhObd,
        All = Obdii | UdsOnCan | J1939 | UdsPinOnCan | Kwp2000PinOnIso15765 | WwhObd,
    }
}
