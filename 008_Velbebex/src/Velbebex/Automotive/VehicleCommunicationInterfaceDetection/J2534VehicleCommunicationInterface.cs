/*
 * Describes a J2534 pass-thru interface built from registry values: the subkey name, name, vendor,
 * driver library and configuration program. The is32on64 flag both tags the display name as 32-bit
 * and marks the interface as needing out-of-process COM. The six selectable protocols are the same
 * for every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceDetection
{
	public class J2534VehicleCommunicationInterface : VehicleCommunicationInterface
	{
		private readonly string displayName;

		private readonly string name;

		private readonly string vendor;

		private readonly string driverDllFilename;

		private readonly string configurationApplicationExecutableFilename;

		private readonly string passthruSupportSubkeyName;

		private readonly bool requiresOutOfProcessCom;

		private readonly ReadOnlyCollection<string> selectableProtocols = new string[] {
			"OBD",
			"WWH-OBD",
			"ISO 9141",
			"J1850 PWM",
			"J1850 VPW",
			"ISO 14230"
		}.ToList().AsReadOnly();

		public J2534VehicleCommunicationInterface(string passthruSupportSubkeyName, string name, string vendor, string driverDllFilename, string configurationApplicationExecutableFilename, bool is32on64)
		{
			this.passthruSupportSubkeyName = passthruSupportSubkeyName;
			this.name = name;
			this.vendor = vendor;
			this.driverDllFilename = driverDllFilename;
			this.configurationApplicationExecutableFilename = configurationApplicationExecutableFilename;
			// Name reads the field set above, so that assignment must come first; a name "X" with
			// is32on64 true gives "X (J2534 Pass-Thru 32-bit)".
			this.displayName = is32on64 ? Name + " (J2534 Pass-Thru 32-bit)" : Name + " (J2534 Pass-Thru)";
			this.requiresOutOfProcessCom = is32on64;
		}

		public override string DisplayName
		{
			get { return displayName; }
		}

		public string Name
		{
			get { return name; }
		}

		public string Vendor
		{
			get { return vendor; }
		}

		public string DriverDllFilename
		{
			get { return driverDllFilename; }
		}

		public string ConfigurationApplicationExecutableFilename
		{
			get { return configurationApplicationExecutableFilename; }
		}

		public string PassthruSupportSubkeyName
		{
			get { return passthruSupportSubkeyName; }
		}

		public bool RequiresOutOfProcessCom
		{
			get { return requiresOutOfProcessCom; }
		}

		public override ReadOnlyCollection<string> SelectableProtocols
		{
			get { return selectableProtocols; }
		}

		public override string ToString()
		{
			// Reports 64-bit only for a 64-bit process with an interface not flagged is32on64; a
			// 32-bit process, or any flagged interface, reports 32-bit.
			string architecture = Environment.Is64BitProcess && !RequiresOutOfProcessCom ? "64-bit" : "32-bit";
			return "Display name - \"" + DisplayName + "\".  " + architecture + " J2534/PassThru VCI, driver implemented in \"" + DriverDllFilename + "\".  User selectable protocols: " + ProtocolsAvailableForSelection + ".";
		}
	}
}
