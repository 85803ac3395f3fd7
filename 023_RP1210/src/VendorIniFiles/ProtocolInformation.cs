/*
 * Represents one ProtocolInformationN section of a vendor INI and links it to already loaded
 * DeviceInformation objects by device ID. LoadFromIniFile reads the text keys, trims each entry of
 * the speed list, parses the Devices key into IDs and resolves each ID against the device array it
 * is given. Because links are made to those same instances, DeviceInformation.AssociatedProtocols
 * can find this protocol again by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RP1210.VendorIniFiles
{
    public class ProtocolInformation
    {
        public ProtocolInformation(VendorInformation vendorInformation)
        {
            VendorInformation = vendorInformation;
        }

        public DeviceInformation[] AssociatedDevices { get; private set; }

        public string[] AvailableSpeeds { get; private set; }

        public string ProtocolDescription { get; private set; }

        public int ProtocolId { get; private set; }

        public string ProtocolParams { get; private set; }

        public string ProtocolString { get; private set; }

        public VendorInformation VendorInformation { get; }

        public bool LoadFromIniFile(Ini iniFile, int protocolId, DeviceInformation[] deviceInformation)
        {
            // Set before the section lookup, so ProtocolId holds the requested ID even when the
            // method returns false.
            ProtocolId = protocolId;

            string section =
                iniFile.GetSections().FirstOrDefault(t => t.Trim().Equals($"ProtocolInformation{protocolId}", StringComparison.OrdinalIgnoreCase));
            if (section == null)
            { return false; }

            ProtocolDescription = iniFile.GetValue("ProtocolDescription", section, string.Empty);

            var protocolSpeed = iniFile.GetValue("ProtocolSpeed", section, string.Empty);
            // Each speed entry is trimmed, so padding around items in the INI value does not end
            // up in AvailableSpeeds.
            AvailableSpeeds = IniValueParser.SplitList(protocolSpeed).Select(x => x.Trim()).ToArray();

            ProtocolString = iniFile.GetValue("ProtocolString", section, string.Empty);
            ProtocolParams = iniFile.GetValue("ProtocolParams", section, string.Empty);

            var deviceString = iniFile.GetValue("Devices", section, string.Empty);
            var associatedDeviceIds = IniValueParser.ParseIntList(deviceString).ToArray();
            // The devices must already be loaded with their DeviceId values, or no IDs will
            // resolve.
            AssociatedDevices = GetAssociatedDevices(associatedDeviceIds, deviceInformation);

            return true;
        }

        public override string ToString()
        {
            return ProtocolDescription;
        }

        private static DeviceInformation[] GetAssociatedDevices(int[] associatedDeviceIds, DeviceInformation[] vendorDevices)
        {
            var result = new List<DeviceInformation>(associatedDeviceIds.Length);

            foreach (var id in associatedDeviceIds)
            {
                // The first device with a matching ID wins; a device whose DeviceId is null never
                // matches.
                var device = vendorDevices.FirstOrDefault(x => x.DeviceId == id);
                // IDs with no loaded device are dropped: with Devices giving [1, 3] and only
                // device 1 loaded, the result has one entry, and a repeated ID adds the same
                // device twice.
                if (device != null)
                {
                    result.Add(device);
                }
            }

            return result.ToArray();
        }
    }
}
