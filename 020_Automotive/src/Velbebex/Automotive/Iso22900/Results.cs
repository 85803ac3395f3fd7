using System;
using System.Runtime.InteropServices;
using QuavoRix;
using Velbebex.Automotive.Iso22900.Data;
using Velbebex.Automotive.Iso22900.Types;

namespace Velbebex.Automotive.Iso22900
{
    /// <summary>
    /// Immutable snapshot of a module entry. Handle is the native id that every module call uses.
    /// </summary>
    public readonly struct ModuleInformation
    {
        private readonly uint moduleType;
        private readonly string vendorModuleName;
        private readonly string vendorAdditionalInfo;
        private readonly Guid apiId;
        private readonly uint vendorModuleId;

        /// <summary>
        /// Type identifier of the module.
        /// </summary>
        public uint ModuleTypeId => moduleType;

        /// <summary>
        /// Name of the vendor of this module.
        /// </summary>
        public string VendorModuleName => vendorModuleName;

        /// <summary>
        /// Additional information about the module.
        /// </summary>
        public string VendorAdditionalInfo => vendorAdditionalInfo;

        /// <summary>
        /// Unique identifier of this module reference.
        /// </summary>
        public Guid ApiId => apiId;

        /// <summary>
        /// Unique identifier of the module itself.
        /// </summary>
        internal uint Handle => vendorModuleId;

        /// <summary>
        /// The api's Id is stored with each entry, so ApiId names the API instance that produced
        /// this entry.
        /// </summary>
        internal ModuleInformation(ModuleInfoNative data, Iso22900Api api)
        {
            vendorModuleId = data.VModuleId;
            moduleType = data.ModuleTypeId;
            vendorModuleName = data.PVendorModuleName;
            vendorAdditionalInfo = data.PVendorAdditionalInfo;
            // ApiId therefore matches for all modules that came from the same api instance.
            apiId = api.Id;
        }
    }

    /// <summary>
    /// Immutable status snapshot built from the out values of PDUGetStatus.
    /// </summary>
    public readonly struct ObjectStatus
    {
        private readonly PduStatus status;
        private readonly uint timestamp;
        private readonly uint extraInfo;

        /// <summary>
        /// Gets an indicator for the status of the object.
        /// </summary>
        public PduStatus Status => status;

        /// <summary>
        /// Gets the timestamp of this status.
        /// </summary>
        public uint Timestamp => timestamp;

        /// <summary>
        /// Gets extra information about the error reasons.
        /// </summary>
        public uint ExtraInfo => extraInfo;

        internal ObjectStatus(PduStatus status, uint timestamp, uint extraInfo)
        {
            this.status = status;
            this.timestamp = timestamp;
            this.extraInfo = extraInfo;
        }

        /// <summary>
        /// See <see cref="System.Object.ToString" />.
        /// </summary>
        public override string ToString()
        {
            return "Status: " + $"{Status}" + "\n  Timestamp: " + $"{Timestamp}" + "\n  ExtraInfo: " + $"{ExtraInfo}";
        }
    }


    /// <summary>
    /// Filled by native marshaling, so the field order and the 64-character ByValTStr sizes make up
    /// the layout and must not be reordered.
    /// </summary>
    public readonly struct VersionInformation
    {
        private readonly uint swStdPart1Version;
        private readonly uint swStdPart2Version;
        private readonly uint hwSerialNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        private readonly string hwName;
        private readonly uint hwVersion;
        private readonly uint hwDate;
        private readonly uint hwIf;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        private readonly string fwName;
        private readonly uint fwVersion;
        private readonly uint fwDate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        private readonly string vendorName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        private readonly string swName;
        private readonly uint swVersion;
        private readonly uint swDate;

        /// <summary>
        /// Gets the SwStdPart1Vr property.
        /// </summary>
        public Version Part1StandardVersion => VersionCodec.FromPackedVersion(swStdPart1Version);

        /// <summary>
        /// Gets the SwStdPart2Vr property.
        /// </summary>
        public Version Part2StandardVersion => VersionCodec.FromPackedVersion(swStdPart2Version);

        /// <summary>
        /// Gets the HwSerialNr property.
        /// </summary>
        public uint HardwareSerialNumber => hwSerialNumber;

        /// <summary>
        /// Gets the HwName property.
        /// </summary>
        public string HardwareName => hwName;

        /// <summary>
        /// Gets the HwVr property.
        /// </summary>
        public Version HardwareVersion => VersionCodec.FromPackedVersion(hwVersion);

        /// <summary>
        /// Gets the HwDate property.
        /// </summary>
        public DateTime HardwareDate => VersionCodec.FromPackedDate(hwDate);

        /// <summary>
        /// Gets the HwIf property.
        /// </summary>
        public uint HardwareInterface => hwIf;

        /// <summary>
        /// Gets the FwName property.
        /// </summary>
        public string FirmwareName => fwName;

        /// <summary>
        /// Gets the FwVr property.
        /// </summary>
        public Version FirmwareVersion => VersionCodec.FromPackedVersion(fwVersion);

        /// <summary>
        /// Gets the FwDate property.
        /// </summary>
        public DateTime FirmwareDate => VersionCodec.FromPackedDate(fwDate);

        /// <summary>
        /// Gets the VendorName property.
        /// </summary>
        public string VendorName => vendorName;

        /// <summary>
        /// Gets the SwName property.
        /// </summary>
        public string ApiSoftwareName => swName;

        /// <summary>
        /// Gets the SwVr property.
        /// </summary>
        public Version ApiSoftwareVersion => VersionCodec.FromPackedVersion(swVersion);

        /// <summary>
        /// Gets the SwDate property.
        /// </summary>
        public DateTime ApiSoftwareDate => VersionCodec.FromPackedDate(swDate);

        /// <summary>
        /// See <see cref="System.Object.ToString" />.
        /// </summary>
        public override string ToString()
        {
            return $"Vendor Name: {VendorName}\nMVCI Standard:\n  Part 1: {Part1StandardVersion}\n  Part 2: {Part2StandardVersion}\n" + $"Hardware:\n  Serial Number: {HardwareSerialNumber}\n  Name: {HardwareName}\n  Version: {HardwareVersion}\n" + $"  Date: {HardwareDate}\n  Interface: {HardwareInterface}\nFirmware:\n  Name: {FirmwareName}\n" + $"  Version: {FirmwareVersion}\n  Date: {FirmwareDate}\nAPI:\n  Name: {ApiSoftwareName}\n  Version: {ApiSoftwareVersion}\n" + $"  Date: {ApiSoftwareDate}";
        }
    }

    /// <summary>
    /// Field order and widths mirror the native struct layout, so the timing values are read
    /// straight from native memory.
    /// </summary>
    public readonly struct StructFieldSessionTiming : IStructField
    {
        private readonly ushort sessionType;
        private readonly byte p2HighTimeOut;
        private readonly byte p2LowTimeout;
        private readonly byte p2StarHighTimeOut;
        private readonly byte p2StarLowTimeOut;

        /// <summary>
        /// Gets the session type.
        /// </summary>
        public ushort Session => sessionType;

        /// <summary>
        /// Gets the high value of the P2Max timing.
        /// </summary>
        public byte P2MaxHigh => p2HighTimeOut;

        /// <summary>
        /// Gets the low value of the P2Max timing.
        /// </summary>
        public byte P2MaxLow => p2LowTimeout;

        /// <summary>
        /// Gets the high value of the P2Star timing.
        /// </summary>
        public byte P2StarHigh => p2StarHighTimeOut;

        /// <summary>
        /// Gets the low value of the P2Star timing.
        /// </summary>
        public byte P2StarLow => p2StarLowTimeOut;
    }

    /// <summary>
    /// The ciphers array is a managed reference. Whether it is filled depends on how this struct
    /// gets marshaled, and entryCount gives the number of valid entries.
    /// </summary>
    public readonly struct StructFieldTlsVersionAndCipher : IStructField
    {
        private readonly byte majorVersion;
        private readonly byte minorVersion;
        private readonly byte entryCount;
        private readonly ushort[] ciphers;

        /// <summary>
        /// Gets the major part of the TLS version.
        /// </summary>
        public byte MajorVersion => majorVersion;

        /// <summary>
        /// Gets the minor part of the TLS version.
        /// </summary>
        public byte MinorVersion => minorVersion;

        /// <summary>
        /// Gets the number of cipher elements in the field.
        /// </summary>
        public byte CipherActEntries => entryCount;

        /// <summary>
        /// Gets the list of enabled TLS cipher elements.
        /// </summary>
        public ushort[] CipherList => ciphers;
    }

    /// <summary>
    /// Six consecutive byte fields that mirror the native timing struct in order.
    /// </summary>
    public readonly struct StructFieldAccessTiming : IStructField
    {
        private readonly byte p2Min;
        private readonly byte p2Max;
        private readonly byte p3Min;
        private readonly byte p3Max;
        private readonly byte p4Min;
        private readonly byte timingSetSelect;

        /// <summary>
        /// Gets the minimum P2 time value.
        /// </summary>
        public byte P2Min => p2Min;

        /// <summary>
        /// Gets the maximum P2 time value.
        /// </summary>
        public byte P2Max => p2Max;

        /// <summary>
        /// Gets the minimum P3 time value.
        /// </summary>
        public byte P3Min => p3Min;

        /// <summary>
        /// Gets the maximum P3 time value.
        /// </summary>
        public byte P3Max => p3Max;

        /// <summary>
        /// Gets the minimum P4 time value.
        /// </summary>
        public byte P4Min => p4Min;

        /// <summary>
        /// Gets the type of timing values.
        /// </summary>
        public byte TimingSet => timingSetSelect;
    }
}
