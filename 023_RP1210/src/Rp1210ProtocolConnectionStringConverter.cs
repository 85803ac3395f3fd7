/*
 * Maps protocol enum values to the protocol names sent to the adapter, and builds an optional
 * ":Baud=Auto" suffix from vendor INI data. The suffix is returned only when the vendor lists
 * J1939 format 1 as supported.
 */
using System;
using System.Linq;
using RP1210.VendorIniFiles;

namespace RP1210
{
    public static class Rp1210ProtocolConnectionStringConverter
    {
        public static string Convert(Rp1210ProtocolConnection protocol)
        {
            // Each listed member maps to a string spelled exactly like its name.
            switch (protocol)
            {
                case Rp1210ProtocolConnection.CAN:
                    return "CAN";
                case Rp1210ProtocolConnection.ISO15765:
                    return "ISO15765";
                case Rp1210ProtocolConnection.ISO9141:
                    return "ISO9141";
                case Rp1210ProtocolConnection.J1708:
                    return "J1708";
                case Rp1210ProtocolConnection.J1850_104k:
                    return "J1850_104k";
                case Rp1210ProtocolConnection.J1850_416k:
                    return "J1850_416k";
                case Rp1210ProtocolConnection.J1939:
                    return "J1939";
                case Rp1210ProtocolConnection.J2284:
                    return "J2284";
                case Rp1210ProtocolConnection.KWP2000:
                    return "KWP2000";
                case Rp1210ProtocolConnection.PLC:
                    return "PLC";
                default:
                    // Any value outside the ten listed members, such as an integer cast to the
                    // enum, throws instead of producing a name.
                    throw new ArgumentOutOfRangeException(nameof(protocol), protocol, null);
            }
        }

        public static string CreateAutoFormatIfSupported(VendorInformation vendorInformation)
        {
            // Returns the suffix only when format 1 is listed; for example "J1939" plus the result
            // gives "J1939:Baud=Auto", and an empty result leaves the string unchanged.
            if (vendorInformation.J1939FormatsSupported.Contains(1))
            {
                return ":Baud=Auto";
            }

            return string.Empty;
        }
    }
}
