/*
 * Fills a vendor description from an INI file by reading keys from its "VendorInformation" section
 * and converting them with the IniValueParser extensions. Properties keep their defaults until
 * ParseIniText runs, and each call reassigns every property. Devices are loaded before protocols
 * because protocol loading receives the device array. Each DeviceInformation and
 * ProtocolInformation is given this instance and kept only if its LoadFromIniFile returns true.
 */
using System.Linq;
using RP1210;
using RP1210.VendorIniFiles;

namespace RP1210.VendorIniFiles
{
    public class VendorInformation
    {
        /// <summary>
        /// Unlike the other format lists, this one is exposed as a read-only collection. After
        /// parsing it is empty rather than null when the key is missing.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<int> Iso15765FormatsSupported
        {
            get;
            private set;
        }

        public string Address1
        {
            get;
            private set;
        }

        public string Address2
        {
            get;
            private set;
        }

        /// <summary>
        /// This is null when the key is missing or empty. It is false for any value other than
        /// "yes".
        /// </summary>
        public bool? AutoDetectCapable
        {
            get;
            private set;
        }

        /// <summary>
        /// This is not nullable: a missing, empty or non-"true" value becomes false.
        /// </summary>
        public bool CanAutoBaud
        {
            get;
            private set;
        }

        public int[] CanFormatsSupported
        {
            get;
            private set;
        }

        public string City
        {
            get;
            private set;
        }

        public string Country
        {
            get;
            private set;
        }

        public string DebugFile
        {
            get;
            private set;
        }

        public int? DebugFileSize
        {
            get;
            private set;
        }

        /// <summary>
        /// This is null when the value is missing, not an integer, or outside -1 through 4.
        /// </summary>
        public Rp1210DebugLevel? DebugLevel
        {
            get;
            private set;
        }

        /// <summary>
        /// This is null unless the value parses to exactly 0 or 1.
        /// </summary>
        public Rp1210DebugMode? DebugMode
        {
            get;
            private set;
        }

        public DeviceInformation[] Devices
        {
            get;
            private set;
        }

        public string ErrorString
        {
            get;
            private set;
        }

        public string Fax
        {
            get;
            private set;
        }

        public int[] J1708FormatsSupported
        {
            get;
            private set;
        }

        /// <summary>
        /// This falls back to 1 when the value is missing or not an integer.
        /// </summary>
        public int J1939Addresses
        {
            get;
            private set;
        }

        public int[] J1939FormatsSupported
        {
            get;
            private set;
        }

        public string MessageString
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public int? NumberOfRtsCtsSessions
        {
            get;
            private set;
        }

        public string Postal
        {
            get;
            private set;
        }

        public ProtocolInformation[] Protocols
        {
            get;
            private set;
        }

        public string Rp1210
        {
            get;
            private set;
        }

        public string State
        {
            get;
            private set;
        }

        public string Telephone
        {
            get;
            private set;
        }

        public string TimestampWeight
        {
            get;
            private set;
        }

        public string VendorUrl
        {
            get;
            private set;
        }

        public string Version
        {
            get;
            private set;
        }

        /// <summary>
        /// Each value is read with an empty-string default, so string properties hold "" rather
        /// than null for absent keys. The parsers treat "" as "not set".
        /// </summary>
        internal void ParseIniText(string vendorIniFilePath)
        {
            var iniFile = new Ini(vendorIniFilePath);

            Name = iniFile.GetValue("Name", "VendorInformation", string.Empty);
            Address1 = iniFile.GetValue("Address1", "VendorInformation", string.Empty);
            Address2 = iniFile.GetValue("Address2", "VendorInformation", string.Empty);
            City = iniFile.GetValue("City", "VendorInformation", string.Empty);
            State = iniFile.GetValue("State", "VendorInformation", string.Empty);
            Country = iniFile.GetValue("Country", "VendorInformation", string.Empty);
            Postal = iniFile.GetValue("Postal", "VendorInformation", string.Empty);
            Telephone = iniFile.GetValue("Telephone", "VendorInformation", string.Empty);
            Fax = iniFile.GetValue("Fax", "VendorInformation", string.Empty);
            VendorUrl = iniFile.GetValue("VendorURL", "VendorInformation", string.Empty);
            MessageString = iniFile.GetValue("MessageString", "VendorInformation", string.Empty);
            ErrorString = iniFile.GetValue("ErrorString", "VendorInformation", string.Empty);
            TimestampWeight = iniFile.GetValue("TimestampWeight", "VendorInformation", string.Empty);

            var autoDetectCapableValue = iniFile.GetValue("AutoDetectCapable", "VendorInformation", string.Empty);
            // ParseYesNo leaves "" as null, so an absent key stays distinguishable from an
            // explicit "no".
            AutoDetectCapable = autoDetectCapableValue.ParseYesNo();

            Version = iniFile.GetValue("Version", "VendorInformation", string.Empty);
            Rp1210 = iniFile.GetValue("RP1210", "VendorInformation", string.Empty);

            var debugLevelValue = iniFile.GetValue("DebugLevel", "VendorInformation", string.Empty);
            DebugLevel = debugLevelValue.ParseDebugLevel();

            DebugFile = iniFile.GetValue("DebugFile", "VendorInformation", string.Empty);

            var debugModeValue = iniFile.GetValue("DebugMode", "VendorInformation", string.Empty);
            DebugMode = debugModeValue.ParseDebugMode();

            var debugFileSize = iniFile.GetValue("DebugFileSize", "VendorInformation", string.Empty);
            DebugFileSize = debugFileSize.ParseInt();

            var numberOfRtsCtsSessionsValue =
                iniFile.GetValue("NumberOfRTSCTSSessions", "VendorInformation", string.Empty);
            NumberOfRtsCtsSessions = numberOfRtsCtsSessionsValue.ParseInt();

            var canFormatsSupportedValue =
                iniFile.GetValue("CANFormatsSupported", "VendorInformation", string.Empty);
            // Each list property ends up as an array, empty when the key is missing, with
            // non-integer entries dropped.
            CanFormatsSupported = canFormatsSupportedValue.ParseIntList();

            var j1939FormatsSupportedValue =
                iniFile.GetValue("J1939FormatsSupported", "VendorInformation", string.Empty);
            J1939FormatsSupported = j1939FormatsSupportedValue.ParseIntList();

            var j1939AddressesValue = iniFile.GetValue("J1939Addresses", "VendorInformation", string.Empty);
            // The "??" turns a missing or unparsable value into 1. For example, "" goes through
            // ParseInt to null and then to 1.
            J1939Addresses = j1939AddressesValue.ParseInt() ?? 1;

            var canAutoBaud = iniFile.GetValue("CANAutoBaud", "VendorInformation", string.Empty);
            // ParseTrueFalse matches only "true", so a value of "yes" here gives false.
            CanAutoBaud = canAutoBaud.ParseTrueFalse() ?? false;

            var j1708FormatsSupportedValue =
                iniFile.GetValue("J1708FormatsSupported", "VendorInformation", string.Empty);
            J1708FormatsSupported = j1708FormatsSupportedValue.ParseIntList();

            var iso15765FormatsSupportedValue =
                iniFile.GetValue("ISO15765FormatsSupported", "VendorInformation", string.Empty);
            var isoFormatsArray = iso15765FormatsSupportedValue.ParseIntList();
            // The parsed array is copied into a list and wrapped, so callers cannot modify the
            // stored collection.
            Iso15765FormatsSupported = isoFormatsArray.ToList().AsReadOnly();

            var devicesValue = iniFile.GetValue("Devices", "VendorInformation", string.Empty);
            // The device id list drives which device entries are loaded. For example, "1,2" makes
            // LoadDevices attempt ids 1 and then 2.
            var devicesArray = devicesValue.ParseIntList();
            Devices = LoadDevices(iniFile, devicesArray);

            var protocolsValue = iniFile.GetValue("Protocols", "VendorInformation", string.Empty);
            var protocolsArray = protocolsValue.ParseIntList();
            // Devices must already be assigned here because LoadProtocols receives that array.
            Protocols = LoadProtocols(iniFile, protocolsArray, Devices);
        }

        /// <summary>
        /// Builds one DeviceInformation per listed id, in list order, each owned by this vendor.
        /// Ids whose LoadFromIniFile returns false are left out, so the result can be shorter than
        /// the id list. A repeated id is attempted each time it appears.
        /// </summary>
        private DeviceInformation[] LoadDevices(Ini iniFile, int[] devicesArray)
        {
            var returnedDevices = new System.Collections.Generic.List<DeviceInformation>(devicesArray.Length);

            foreach (var tempIndex in devicesArray)
            {
                var tempDevice = new DeviceInformation(this);
                var loadResult = tempDevice.LoadFromIniFile(iniFile, tempIndex);
                if (loadResult)
                    returnedDevices.Add(tempDevice);
            }

            return returnedDevices.ToArray();
        }

        /// <summary>
        /// Works the same way as LoadDevices for protocol ids. It also hands every protocol the
        /// already-loaded device array, so protocols depend on devices having been loaded first.
        /// </summary>
        private ProtocolInformation[] LoadProtocols(Ini iniFile, int[] protocolsArray, DeviceInformation[] devices)
        {
            var returnedProtocols =
                new System.Collections.Generic.List<ProtocolInformation>(protocolsArray.Length);

            foreach (var tempIndex in protocolsArray)
            {
                var tempProtocol = new ProtocolInformation(this);
                var loadResult = tempProtocol.LoadFromIniFile(iniFile, tempIndex, devices);
                if (loadResult)
                    returnedProtocols.Add(tempProtocol);
            }

            return returnedProtocols.ToArray();
        }
    }
}
