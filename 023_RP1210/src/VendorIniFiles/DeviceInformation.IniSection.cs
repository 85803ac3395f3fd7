/*
 * Holds one device entry read from a DeviceInformationN section of a vendor INI, and finds which
 * of the vendor's protocols refer to it. LoadFromIniFile must be called to fill the properties. It
 * finds the section by name without regard to case or surrounding whitespace, parses the numeric
 * keys into nullable ints, and splits the description at its first comma. AssociatedProtocols is
 * computed on first read from VendorInformation.Protocols and then cached, so the protocols must
 * be loaded before it is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RP1210.VendorIniFiles
{
    public class DeviceInformation
    {
        internal DeviceInformation(VendorInformation vendorInformation)
        {
            VendorInformation = vendorInformation;
        }

        public ProtocolInformation[] AssociatedProtocols
        {
			get {
				// The result is cached after the first read, so protocols added to the vendor
				// later are not picked up.
				if (mAssociatedProtocols == null) {
					List<ProtocolInformation> lProtocolInformations = new List<ProtocolInformation>(VendorInformation.Protocols.Length);
					foreach (ProtocolInformation protocolInformation in VendorInformation.Protocols) {
						// Contains compares references because the class does not override Equals,
						// so a protocol matches only if it holds this same instance.
						if (protocolInformation.AssociatedDevices.Contains (this)) {
							lProtocolInformations.Add (protocolInformation);
						}
					}
					mAssociatedProtocols = lProtocolInformations.ToArray ();
				}
				return mAssociatedProtocols;
			}
        }

        public bool SupportsJ1939Protocol
        {
            get
            {
                // Compares ProtocolString with "J1939" exactly and with case, so "j1939" does not
                // count.
                return AssociatedProtocols.Any(x => x.ProtocolString == "J1939");
            }
        }

        public string DeviceDescription { get; private set; } = string.Empty;

        public string DeviceDescriptionPort { get; private set; } = string.Empty;

        public int? DeviceId { get; private set; }

        public bool DeviceIdMatchesIdInIniSection { get; private set; }

        public string DeviceName { get; private set; }

        public string DeviceParams { get; private set; }

        public int? MultiCanChannels { get; private set; }

        public int? MultiIesCanChannels { get; private set; }

        public int? MultiIso15765Channels { get; private set; }

        public int? MultiJ1939Channels { get; private set; }

        public int? MultiJ2284Channels { get; private set; }

        public VendorInformation VendorInformation { get; }

        public override string ToString()
        {
            return DeviceDescription;
        }

        internal bool LoadFromIniFile(Ini iniFile, int index)
        {
            // The section is found whether or not its name has different case or padding; without
            // a match nothing is read and the method returns false.
            string section =
                iniFile.GetSections().FirstOrDefault(t => t.Trim().Equals($"DeviceInformation{index}", StringComparison.OrdinalIgnoreCase));
            if (section == null)
            { return false; }

            var deviceId = iniFile.GetValue("DeviceID", section, string.Empty);
            DeviceId = IniValueParser.ParseInt(deviceId);
            // A lifted comparison of nullable and int: a null DeviceId gives false, and
            // [DeviceInformation2] with DeviceID=5 also gives false.
            DeviceIdMatchesIdInIniSection = DeviceId == index;

            var deviceDescription = iniFile.GetValue("DeviceDescription", section, string.Empty);
            SetDescriptions(deviceDescription);

            DeviceName = iniFile.GetValue("DeviceName", section, string.Empty);
            DeviceParams = iniFile.GetValue("DeviceParams", section, string.Empty);

            var multiCANChannels = iniFile.GetValue("MultiCANChannels", section, string.Empty);
            MultiCanChannels = IniValueParser.ParseInt(multiCANChannels);

            var multiJ1939Channels = iniFile.GetValue("MultiJ1939Channels", section, string.Empty);
            MultiJ1939Channels = IniValueParser.ParseInt(multiJ1939Channels);

            var multiISO15765Channels = iniFile.GetValue("MultiISO15765Channels", section, string.Empty);
            MultiIso15765Channels = IniValueParser.ParseInt(multiISO15765Channels);

            var multiJ2284Channels = iniFile.GetValue("MultiJ2284Channels", section, string.Empty);
            MultiJ2284Channels = IniValueParser.ParseInt(multiJ2284Channels);

            var multiIESCANChannels = iniFile.GetValue("MultiIESCANChannels", section, string.Empty);
            MultiIesCanChannels = IniValueParser.ParseInt(multiIESCANChannels);

            return true;
        }

        private void SetDescriptions(string deviceDescription)
        {
            // Splits at the first comma only: "Adapter, USB" gives "Adapter" and "USB", while an
            // empty value leaves both properties empty.
            var firstCommaIndex = deviceDescription.IndexOf(',');
            if (firstCommaIndex < 0)
            {
                DeviceDescription = deviceDescription.Trim();
                DeviceDescriptionPort = string.Empty;
                return;
            }

            DeviceDescription = deviceDescription.Substring(0, firstCommaIndex).Trim();

            // Any later commas stay in the port part, so "A, B, C" gives a port of "B, C".
            DeviceDescriptionPort = deviceDescription.Substring(firstCommaIndex + 1).Trim();
        }

        /// <summary>
        /// Backing cache for AssociatedProtocols; null means the list has not been computed yet.
        /// </summary>
        private ProtocolInformation[] mAssociatedProtocols;
    }
}
