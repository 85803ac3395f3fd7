/*
 * Decodes a hardware status block from the device. Bytes 0 and 2 are bit fields, and the low four
 * bits of each become one boolean. Bytes 1 and 3 are taken whole as client counts. Higher bits of
 * bytes 0 and 2, and every byte after index 3, are ignored.
 */
using System.Collections.Generic;

namespace RP1210
{
    public class ClientInfo
    {
        /// <summary>
        /// The list must hold at least four entries or indexing throws. GetHardwareStatus in
        /// J1939Connection passes its whole 64-byte buffer, and only these four bytes of it are
        /// read.
        /// </summary>
        internal ClientInfo(IReadOnlyList<byte> hardwareDeviceStatus)
        {
            HardwareDeviceHasBeenLocated = (hardwareDeviceStatus[0] & 0b00000001) != 0;
            LocatedHardwareIsAnInternalDevice = (hardwareDeviceStatus[0] & 0b00000010) != 0;
            LocatedHardwareIsAnExternalDevice = (hardwareDeviceStatus[0] & 0b00000100) != 0;
            Reserved0 = (hardwareDeviceStatus[0] & 0b00001000) != 0;
            NoOfClientsConnectedToThisDevice = hardwareDeviceStatus[1];
            J1939LinkHasBeenActivated = (hardwareDeviceStatus[2] & 0b00000001) != 0;
            TrafficHasBeenDetectedOnThisLinkInTheLastSecond = (hardwareDeviceStatus[2] & 0b00000010) != 0;
            CanControllerSupportsBusOffStatus = (hardwareDeviceStatus[2] & 0b00000100) != 0;
            Reserved1 = (hardwareDeviceStatus[2] & 0b00001000) != 0;
            NoOfClientsConnectedToJ1939Link = hardwareDeviceStatus[3];
        }

        public int NoOfClientsConnectedToJ1939Link { get; set; }
        public int NoOfClientsConnectedToThisDevice { get; set; }
        public bool Reserved1 { get; set; }
        public bool CanControllerSupportsBusOffStatus { get; set; }
        public bool TrafficHasBeenDetectedOnThisLinkInTheLastSecond { get; set; }
        public bool J1939LinkHasBeenActivated { get; set; }
        public bool Reserved0 { get; set; }
        public bool LocatedHardwareIsAnExternalDevice { get; set; }
        public bool LocatedHardwareIsAnInternalDevice { get; set; }
        public bool HardwareDeviceHasBeenLocated { get; set; }
    }
}
