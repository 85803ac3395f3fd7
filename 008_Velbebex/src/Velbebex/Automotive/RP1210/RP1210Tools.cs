/*
 * Opens a J1939Device for a selected interface and protocol pair. A device is returned only when
 * the interface is RP1210, J1939 is selectable and chosen, and the device ID exists, matches the
 * INI section and supports J1939. It is also returned only if the new device reports IsConnected.
 * Every other case, including any exception, ends in null.
 */
using System.Diagnostics;
using Velbebex.Common;
using RP1210;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using RP1210.Exceptions;
using System;
using Velbebex.Automotive.OBD;

namespace Velbebex.Automotive.RP1210
{
	public static class RP1210Tools
	{
		public static bool RP1210SearchingEnabled { get; set; } = true;

		#region VehicleCommunicationsInterface related methods

		// ReSharper disable once RedundantAssignment
		public static ConnectedVciDevice ConnectToVehicleCommunicationInterface(VciAndProtocol vciAndProtocol, Func<bool> getObdLoggingEnabledFunction)
		{
			var vci = vciAndProtocol.VehicleCommunicationInterface as Rp1210VehicleCommunicationInterface;
			var protocol = vciAndProtocol.Protocol;

			if (vci != null)
			{
				if (vciAndProtocol.VciListsProtocolAsSelectable && protocol == "J1939")
				{
					var deviceInformation = vci.DeviceInformation;
					var deviceId = deviceInformation.DeviceId;
					var pathToRp1210DriverDll = vci.VendorFiles.DriverDllFilename;
					if ((deviceId != null) && deviceInformation.DeviceIdMatchesIdInIniSection && vci.SupportsJ1939)
					{
						try
						{
							var j1939Device = new J1939Device(getObdLoggingEnabledFunction, pathToRp1210DriverDll,
								deviceInformation);
							if (j1939Device.IsConnected)
							{
								Tracer.WriteLine(TraceLevel.Info, $"Connected to {pathToRp1210DriverDll}" +
								           $"   device ID: {deviceId.Value} ({deviceInformation.DeviceDescription}).");
								
								return j1939Device;
							}

							// A device that was constructed but is not connected is disposed so
							// that its connection is released before null is returned.
							j1939Device.Dispose();
						}
						catch (ClientConnectFailedException)
						{
							Tracer.WriteLine(TraceLevel.Info, "J1939 device (" + vci.DisplayName + ") connection failed - device may not be plugged in.");
						}
						catch (Exception ex)
						{
							// Any other failure is logged and swallowed, so callers get null
							// instead of an exception.
							Tracer.WriteException(ex);
						}
					}
				}
			}

			return null;
		}

		#endregion
	}
}
