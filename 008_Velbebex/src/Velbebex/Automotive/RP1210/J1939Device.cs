/*
 * Wraps an RP1210 J1939 connection as a ConnectedVciDevice. The connection is created and filtered
 * in the constructor, so a failure to connect surfaces as an exception from new. The status
 * properties and TestVehicleConnection read the hardware status, with looser rules for the
 * affected NexIQ USB-Link 3 driver. AcquireVin sends the first VIN request, and repeated calls to
 * RetrySendingRequestForVinIfNeeded resend it after failures, sharing the timestamp and retry
 * fields.
 */
using System;
using QuavoRix;
using RP1210.Exceptions;
using RP1210.J1939Messages.Received;
using RP1210.VendorIniFiles;
using Velbebex.Automotive.OBD;

namespace Velbebex.Automotive.RP1210
{
	public sealed class J1939Device : ConnectedVciDevice
	{
		public J1939Device(Func<bool> getObdLoggingEnabledFunction, string pathToRp1210DriverDll, DeviceInformation deviceInformation)
		{
			_pathToRp1210DriverDll = pathToRp1210DriverDll;
			DeviceInformation = deviceInformation;
			// Without device information, the device ID is 1 and the name is the fixed default.
			var deviceId = deviceInformation != null ? deviceInformation.DeviceId.Value : 1; // Default to vehicle 1.
			_name = deviceInformation != null ? deviceInformation.DeviceDescription : "DrewLinQ";
			_getObdLoggingEnabledFunction = getObdLoggingEnabledFunction;
			_connection = global::RP1210.J1939Connection.CreateConnection(pathToRp1210DriverDll, deviceId, deviceInformation);
			_connection.SetFiltersToAllowRpmVehicleSpeedAndVinMessagesToBeReceived();
		}

		public override string Name => _name;

		// If the VIN isn't yet instantiated or hasn't been found yet, this will return string.Empty.
		public override string VehicleIdentificationNumber => string.Empty;

		public string DriverPath => _pathToRp1210DriverDll;

		public DeviceInformation DeviceInformation { get; }

		public TimeSpan TimeSinceDeviceConnectionEstablished => _connection.TimeSinceDeviceConnectionEstablished;

		public bool IsConnected
		{
			get
			{
				var clientInfo = _connection.GetHardwareStatus();
				// This check is looser than IsCommunicating: any single positive indicator counts
				// as connected.
				var deviceIsConnected = clientInfo.HardwareDeviceHasBeenLocated || clientInfo.J1939LinkHasBeenActivated;
				var clientIsConnected = clientInfo.NoOfClientsConnectedToJ1939Link > 0;

				return deviceIsConnected || clientIsConnected;
			}
		}

		public bool IsCommunicating
		{
			get
			{
				// For the NexIQ USB-Link 3 3.1.0.12, it always returns zero in clientInfo.TrafficHasBeenDetectedOnThisLinkInTheLastSecond.
				// Therefore, workaround for this issue and always return true if RequiresNexIqUsbLink3BugWorkaround is true.
				if (RequiresNexIqUsbLink3BugWorkaround) return true;

				var clientInfo = _connection.GetHardwareStatus();
				// A connection less than one second old counts as communicating, because no
				// traffic window has elapsed yet.
				var isCommunicating = clientInfo.TrafficHasBeenDetectedOnThisLinkInTheLastSecond || _connection.TimeSinceDeviceConnectionEstablished < TimeSpan.FromSeconds(1);
				var linkIsOpen = clientInfo.HardwareDeviceHasBeenLocated && clientInfo.J1939LinkHasBeenActivated && clientInfo.NoOfClientsConnectedToJ1939Link > 0;

				return linkIsOpen && isCommunicating;
			}
		}

		public bool RequiresNexIqUsbLink3BugWorkaround
		{
			get
			{
				// Computed on first access and cached in the nullable field for the lifetime of
				// the device.
				if (_requiresNexIqUsbLink3BugWorkaround == null)
				{
					const string requiredVersion = "3.1.0.12";
					var vendorInfo = DeviceInformation?.VendorInformation;

					// Matches the vendor name together with either the INI version or the driver
					// DLL's file version. When there is no vendor information, the result is
					// false.
					_requiresNexIqUsbLink3BugWorkaround = vendorInfo != null && vendorInfo.Name == "NEXIQ Technologies USB-Link 3" && (vendorInfo.Version == requiredVersion || FileTools.GetFileVersionOrDefault(DriverPath) == requiredVersion);
				}

				return _requiresNexIqUsbLink3BugWorkaround.Value;
			}
		}

		public override void Dispose()
		{
			_connection?.Dispose();
		}

		public override void AcquireVin(VinAcquisitionMethods enabledVinAcquisitionMethods, bool alsoRequestPinIfSupported)
		{
			if (enabledVinAcquisitionMethods.HasFlag(VinAcquisitionMethods.J1939))
			{
				var vinAndPinRequestTimeStamp = DateTimeOffset.UtcNow;

				var vinRequestWasSuccessfullyQueued = _connection.SendVinAndOptionallyPinRequest(alsoRequestPinIfSupported);
				if (vinRequestWasSuccessfullyQueued)
				{
					_vinResponseEmpty = false;
				}
				else
				{
					// A failed first send sets up up to four retries for
					// RetrySendingRequestForVinIfNeeded.
					_vinResponseEmpty = true;
					_retryCount = MaximumNumberOfRetries;
				}

				// The timestamp is stored whether or not the send succeeded. It is the starting
				// point of the 20-second wait before a retry.
				_vinAndPinRequestTimeStamp = vinAndPinRequestTimeStamp;
			}
		}

		public override bool TestVehicleConnection() =>
			RequiresNexIqUsbLink3BugWorkaround ? TestVehicleConnectionForNexIqUsbLink3() : TestVehicleConnectionDefault();

		public ReceivedJ1939Message ReadJ1939Message()
		{
			var message = _connection.ReadMessage();
			
			// A null read means the device is disconnected only when the link is not
			// communicating. Otherwise it just means no message is waiting.
			if (message == null && !IsCommunicating) throw new J1939DeviceDisconnectedException();
			if (message == null) return null;

			if (_getObdLoggingEnabledFunction())
			{
				TraceLog.LogJ1939Message(message);
			}

			return message;
		}

		public void RetrySendingRequestForVinIfNeeded(bool alsoRequestPin)
		{
			if (!_vinResponseEmpty) return;
			// Returns without doing anything unless the last send failed and retries remain.
			if (_retryCount <= 0) return;

			var requestTimeStamp = DateTimeOffset.UtcNow;

			var shouldRetryVinAndPinRequest = true;
			if (_vinAndPinRequestTimeStamp != null)
			{
				// Only AcquireVin sets this timestamp. If AcquireVin failed at t0, any call from
				// t0+20 s onward sends again, until four sends have failed or one succeeds.
				shouldRetryVinAndPinRequest = requestTimeStamp - _vinAndPinRequestTimeStamp.Value >= _vinCanRequestTimeOut;
			}

			if (!shouldRetryVinAndPinRequest) return;

			var vinRequestWasSuccessfullyQueued = _connection.SendVinAndOptionallyPinRequest(alsoRequestPin);
			if (vinRequestWasSuccessfullyQueued)
			{
				_vinResponseEmpty = false;
				return;
			}

			_vinResponseEmpty = true;
			_retryCount--;
		}

		#region Private methods

		private bool TestVehicleConnectionDefault()
		{
			var clientInfo = _connection.GetHardwareStatus();
			var isCommunicating = clientInfo.TrafficHasBeenDetectedOnThisLinkInTheLastSecond;
			var linkIsOpen = clientInfo.HardwareDeviceHasBeenLocated && clientInfo.J1939LinkHasBeenActivated && clientInfo.NoOfClientsConnectedToJ1939Link > 0;

			return linkIsOpen && isCommunicating;
		}

		private bool TestVehicleConnectionForNexIqUsbLink3()
		{
			var clientInfo = _connection.GetHardwareStatus();
			// Unlike the default test, this ignores traffic and link activation, because the
			// affected driver reports no traffic.
			var linkIsOpen = clientInfo.HardwareDeviceHasBeenLocated && clientInfo.NoOfClientsConnectedToJ1939Link > 0;
			
			return linkIsOpen;
		}

		#endregion

		#region Private fields

		private const int MaximumNumberOfRetries = 4;

		private readonly string _pathToRp1210DriverDll;
		private readonly Func<bool> _getObdLoggingEnabledFunction;
		private readonly global::RP1210.J1939Connection _connection;
		private readonly TimeSpan _vinCanRequestTimeOut = TimeSpan.FromSeconds(20);
		private bool _vinResponseEmpty;
		private DateTimeOffset? _vinAndPinRequestTimeStamp;
		private int _retryCount;
		private bool? _requiresNexIqUsbLink3BugWorkaround;

		private readonly string _name;

		#endregion
	}
}
