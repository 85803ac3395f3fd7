/*
 * Describes an RP1210 device found in a vendor's files. Its display name comes from the device
 * description and its driver file name from the vendor files. The protocols it offers depend on
 * whether the device reports J1939 support.
 */
using RP1210.DriverLocation;
using RP1210.VendorIniFiles;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceDetection
{
	public class Rp1210VehicleCommunicationInterface : VehicleCommunicationInterface
	{
		private readonly string displayName;

		private readonly DeviceInformation deviceInformation;

		private readonly VendorFiles vendorFiles;

		private readonly ReadOnlyCollection<string> selectableProtocols = new List<string>() {
			"J1939"
		}.AsReadOnly();

		/// <summary>
		/// Returned in place of the J1939 list when the device lacks J1939 support, so callers get
		/// an empty list rather than null.
		/// </summary>
		private readonly ReadOnlyCollection<string> unsupportedProtocols = new List<string>().AsReadOnly();

		internal Rp1210VehicleCommunicationInterface(VendorFiles vendorFiles, DeviceInformation deviceInformation)
		{
			this.deviceInformation = deviceInformation;
			this.displayName = deviceInformation.DeviceDescription + " (RP1210)";
			this.vendorFiles = vendorFiles;
		}

		public override string DisplayName
		{
			get { return displayName; }
		}

		public string DriverDllFilename
		{
			get { return VendorFiles.DriverDllFilename; }
		}

		public bool SupportsJ1939
		{
			get { return DeviceInformation.SupportsJ1939Protocol; }
		}

		public override ReadOnlyCollection<string> SelectableProtocols
		{
			get { return SupportsJ1939 ? selectableProtocols : unsupportedProtocols; }
		}

		public DeviceInformation DeviceInformation
		{
			get { return deviceInformation; }
		}

		public VendorFiles VendorFiles
		{
			get { return vendorFiles; }
		}

		public override string ToString()
		{
			// Adds the J1939 note only when supported; otherwise the text runs straight from the
			// driver name into the protocol sentence.
			string supported = SupportsJ1939 ? "  J1939 supported." : string.Empty;
			return "Display name - \"" + DisplayName + "\".  RP1210 VCI, driver implemented in \"" + DriverDllFilename + "\"." + supported + ".  User selectable protocols: " + ProtocolsAvailableForSelection + ".";
		}
	}
}
