/*
 * Finds the vehicle communication interfaces on the machine, with each kind gated by a static
 * switch: RP1210 devices from vendor files, J2534 devices from the registry, and serial ports as
 * possible ELM interfaces. Results are appended in that order to one read-only list. The first
 * read of VehicleCommunicationInterfaces runs detection and keeps the list, so the switches must
 * be set before that read. Later switch changes only affect direct calls to
 * DetectVehicleCommunicationInterfaces.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Numerics;
using QuavoRix;
using RP1210.DriverLocation;
using RP1210.VendorIniFiles;

namespace Velbebex.Automotive.VehicleCommunicationInterfaceDetection
{
	public static class VciDetector
	{
		private static ReadOnlyCollection<VehicleCommunicationInterface> vehicleCommunicationInterfaces;

		public static ReadOnlyCollection<VehicleCommunicationInterface> VehicleCommunicationInterfaces
		{
			get
			{
				// The field is assigned only here, so the cached list never reflects later
				// hardware or switch changes.
				if (vehicleCommunicationInterfaces == null)
				{
					vehicleCommunicationInterfaces = DetectVehicleCommunicationInterfaces();
				}
				return vehicleCommunicationInterfaces;
			}
		}

		private static bool rp1210VciDetectionEnabled = true;

		public static bool Rp1210VciDetectionEnabled
		{
			get { return rp1210VciDetectionEnabled; }
			set { rp1210VciDetectionEnabled = value; }
		}

		private static bool j2534VciDetectionEnabled = true;

		public static bool J2534VciDetectionEnabled
		{
			get { return j2534VciDetectionEnabled; }
			set { j2534VciDetectionEnabled = value; }
		}

		private static bool elmVciDetectionEnabled = true;

		public static bool ElmVciDetectionEnabled
		{
			get { return elmVciDetectionEnabled; }
			set { elmVciDetectionEnabled = value; }
		}

		public static ReadOnlyCollection<VehicleCommunicationInterface> DetectVehicleCommunicationInterfaces()
		{
			var list = new List<VehicleCommunicationInterface>();
			if (Rp1210VciDetectionEnabled) {
				DetectRp1210VehicleCommunicationInterfaces(list);
			}
			if (J2534VciDetectionEnabled) {
				DetectJ2534VehicleCommunicationInterfaces(list);
			}
			if (ElmVciDetectionEnabled) {
				DetectElmVehicleCommunicationInterfaces(list);
			}
			return list.AsReadOnly();
		}

		private static void DetectElmVehicleCommunicationInterfaces(List<VehicleCommunicationInterface> list)
		{
			var vcis = SerialPort.GetPortNames().Select(x => new ElmVehicleCommunicationInterface(x))
				.OrderBy(x => x.SerialPortLeftmostPart)
				.ThenBy(x => x.SerialPortNumericPart ?? int.MinValue)
				.ToArray();
			list.AddRange(vcis);
		}

		private static void DetectRp1210VehicleCommunicationInterfaces(List<VehicleCommunicationInterface> list)
		{
			var array = Rp1210DriverInformationLocator.FindVendorFiles();
			for (int i = 0; i < array.Length; i++)
			{
				var vendorInfo = array[i];
				// Keeps only devices whose device id is present and matches their ini section and
				// that support J1939, so every RP1210 entry produced here offers J1939.
				var vcis = vendorInfo.VendorInformation.Devices.Where(x => x.DeviceId != null && x.DeviceIdMatchesIdInIniSection && x.SupportsJ1939Protocol)
					.Select(x => new Rp1210VehicleCommunicationInterface(vendorInfo, x));
				list.AddRange(vcis);
			}
		}

		private static void DetectJ2534VehicleCommunicationInterfaces(List<VehicleCommunicationInterface> list)
		{
			using (var localMachine = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE")) {
				if (localMachine != null) {
					ReadRegistry(list, localMachine, false);
					// A 64-bit process also reads the WOW6432Node branch and marks those entries
					// as 32-bit on 64-bit, which makes them require out-of-process COM.
					if (Environment.Is64BitProcess) {
						using (var wow64 = localMachine.OpenSubKey("WOW6432Node")) {
							if (wow64 != null) {
								ReadRegistry(list, wow64, true);
							}
						}
					}
				}
			}
		}

		private static void ReadRegistry(List<VehicleCommunicationInterface> list, Microsoft.Win32.RegistryKey localMachineOrWow64Node, bool is32on64)
		{
			using (var passThruSupport0404 = localMachineOrWow64Node.OpenSubKey("PassThruSupport.04.04")) {
				if (passThruSupport0404 != null) {
					foreach (var subkeyName in passThruSupport0404.GetSubKeyNames()) {
						using (var vciInformation = passThruSupport0404.OpenSubKey(subkeyName)) {
							if (vciInformation != null) {
								// Convert.ToString turns a missing value into an empty string
								// rather than null.
								string name = Convert.ToString(vciInformation.GetValue("Name"));
								string vendor = Convert.ToString(vciInformation.GetValue("Vendor"));
								string functionLibrary = Convert.ToString(vciInformation.GetValue("FunctionLibrary"));
								string configApplication = Convert.ToString(vciInformation.GetValue("ConfigApplication"));
								var vci = new J2534VehicleCommunicationInterface(subkeyName, name, vendor, functionLibrary, configApplication, is32on64);
								list.Add(vci);
							}
						}
					}
				}
			}
		}
	}
}
