/*
 * Wraps a J2534 pass-through interface as an OBD-II device. The static Open loads the driver
 * library through an in-process or COM wrapper, opens the device, and builds an instance that
 * takes over the resulting API and device id. No vehicle protocol is chosen at construction: the
 * first PID request or connection test calls SetUpConnection. That method asks ProtocolRegistry
 * for one standard, creates its connection, and keeps it in _protocol only after a type-specific
 * check (WWH-OBD ECU detection, a UDS DID read or OBD-II PID requests) gets an answer. A failed
 * PID send disposes and clears _protocol so the next request reconnects, while Dispose sets a
 * one-way closed flag and releases protocol, device and API in that order; open failures are
 * logged once per distinct vendor, name, driver path and error code through a static list shared
 * by every instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

using QuavoRix;

using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Automotive.Properties;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;
using Velbebex.Automotive.Vin;
using Velbebex.Common;

///////////////////////////////////////////////////////////////////////

internal class J2534ObdiiDevice 
	: Velbebex.Automotive.OBD.ObdiiDevice, ISupportsShouldSkipVehicleBatteryCheck
{
	public const uint SupportedPidsTimeoutInMilliseconds = 500u;

	/// <summary>
	/// Owned by this instance from construction: Close disposes it, and every protocol created in
	/// SetUpConnection talks to the interface through it together with _deviceId.
	/// </summary>
	private readonly IPassThruApi _passThruApi;
	private readonly uint _deviceId;
	/// <summary>
	/// Passed unchanged to each protocol creator in SetUpConnection; nothing else in this class
	/// reads it.
	/// </summary>
	private readonly bool _allowAllMessages;
	private readonly Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration _advancedConfiguration;
	private readonly J2534MessageSendingThrottle _messageSendingThrottle;
	private readonly VciAndProtocol _vciAndProtocol;
	private readonly Velbebex.Automotive.VehicleTypeDefinitions.General.Connection _vehicleConnection;
	/// <summary>
	/// One-way closed flag set only by Close. Once it is true, LastError returns null,
	/// BatteryVoltage returns -1, SendPidRequest returns null and SetUpConnection stops before
	/// selecting a standard.
	/// </summary>
	private bool _protocolDisposed;
	/// <summary>
	/// Null until a connection check succeeds. Only the verification helpers assign it, and
	/// SendPidRequest clears it after a failed send so that the next request reconnects.
	/// </summary>
	private J2534Protocol _protocol;

	/// <summary>
	/// Static, so it is shared by all instances and every Open attempt. RecordOnce adds each
	/// distinct failure once, so a repeat with the same vendor, name, driver path and error code is
	/// not logged again while the process runs.
	/// </summary>
	private static readonly List<DeviceOpenFailure> PassThruApiFailureMessageOnlyOnceList = new List<DeviceOpenFailure>();

	#region Constructor and Destructor

	private J2534ObdiiDevice(
		string deviceName,
		string deviceVendor,
		IPassThruApi passThruApi,
		uint deviceId, 
		Func<bool> isObdLoggingEnabled,
		bool allowAllMessages,
		Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration advancedConfiguration,
		J2534MessageSendingThrottle messageSendingThrottle,
		VciAndProtocol vciAndProtocol,
		Velbebex.Automotive.VehicleTypeDefinitions.General.Connection vehicleConnection
		)
	: base(isObdLoggingEnabled)
	{
		//--------------
		//	Note: IsObdLoggingEnabled is managed in the base constructor.
		//--------------

		ObdiiDeviceName = deviceName;
		_allowAllMessages = allowAllMessages;
		_advancedConfiguration = advancedConfiguration;
		_messageSendingThrottle = messageSendingThrottle;
		// Only this argument is null-checked here; SetUpConnection passes it to ProtocolRegistry
		// and to every protocol creator.
		_vciAndProtocol = vciAndProtocol ?? throw new ArgumentNullException(nameof(vciAndProtocol), "vciAndProtocol is null.");
		_vehicleConnection = vehicleConnection;

		_passThruApi = passThruApi;
		_deviceId = deviceId;

		// GetVersion fills these buffers, sized to the 80 characters J2534 uses for version
		// strings, and the three strings are logged below.
		var firmwareVersion = new StringBuilder(80);
		var dllVersion = new StringBuilder(80);
		var apiVersion = new StringBuilder(80);
		passThruApi.GetVersion.Invoke(_deviceId, firmwareVersion, dllVersion, apiVersion);

		var firmwareVersionString = firmwareVersion.ToString();
		var dllVersionString = dllVersion.ToString();
		var apiVersionString = apiVersion.ToString();

		var message = 
			"Found " + deviceName + 
			" FW Version: " + firmwareVersionString + 
			" DLL Version: " + dllVersionString + 
			" API Version: " + apiVersionString;

		Tracer.WriteLine(TraceLevel.Info, message);

		Tracer.WriteLine(TraceLevel.Info, "J2534Device instance created");
	}

	///////////////////////////////////////////////////////////////////

	#endregion

	//=================================================================//

	#region Properties and Methods

	public string LastError
	{
		get
		{
			// After Close the API may already be disposed, so no error text is read from it then.
			if (!_protocolDisposed)
			{
				return _passThruApi.GetLastError();
			}

			return null;
		}
	}

	#region J2534 Device Properties

	/// <summary>
	/// True only when the device name is exactly "MDI"; string equality here is ordinal and
	/// case-sensitive.
	/// </summary>
	public bool ShouldSkipVehicleBatteryCheck => ObdiiDeviceName == "MDI";

	///////////////////////////////////////////////////////////////////

	/// <summary>
	/// Gathered by querying the underlying J2534 DLL/API.  The value 
	/// is not guaranteed to be accurate because it varies by device.
	/// </summary>
	public override ObdiiProtocol ObdiiProtocol => _protocol.ObdiiProtocol;

	/// <summary>
	/// False while no protocol is set, because the type test fails on null; the same holds for
	/// IsWwhObdProtocol below.
	/// </summary>
	public bool IsUdsProtocol => _protocol is UdsIso15765;

	/// <summary>
	/// Null when no protocol is set or the active one is not WWH-OBD, which makes
	/// AdvanceWwhObdDetection and DetectMoreSupportedPids do nothing.
	/// </summary>
	public EcuDetector WwhObdDetector => (_protocol as WwhObdProtocol)?.EcuDetector;

	public WwhObdSupportedDids SupportedDids => (_protocol as WwhObdProtocol)?.SupportedDidMap;

	public bool IsWwhObdProtocol => _protocol is WwhObdProtocol;

	protected override float BatteryVoltage
	{
		get
		{
			//---------------
			//	-1 is returned once the device has been closed.
			//---------------
			if(_protocolDisposed)
			{
				return -1;
			}

			// ReadVbatt reports the voltage in millivolts, so a reading of 12600 is returned as
			// 12.6 volts.
			var ioctlResult = 
				_passThruApi.IoctlUint.Invoke(_deviceId, IoCtlId.ReadVbatt, IntPtr.Zero, out var voltage);

			// Only these two results throw; any other result falls through and the out value is
			// converted as it stands.
			if(
				ioctlResult == PassThruError.DeviceNotConnected ||
				ioctlResult == PassThruError.DeviceInUse
				)
			{
				throw new CommunicationInterfaceException(ioctlResult);
			}

			return voltage / 1000f;	
		}
	}

	/// <summary>
	/// True once a verification helper has stored a protocol and no failed send has cleared it
	/// since.
	/// </summary>
	private bool ConnectionIsOpen => _protocol != null;

	///////////////////////////////////////////////////////////////////

	#endregion
	#region Device Methods

	public static J2534ObdiiDevice Open(
		VciAndProtocol vciAndProtocol,
		Func<bool> isObdLoggingEnabled,
		bool allowAllMessages,
		Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration advancedConfiguration,
		J2534MessageSendingThrottle messageSendingThrottle,
		Velbebex.Automotive.VehicleTypeDefinitions.General.Connection vehicleConnection
		)
	{
		J2534ObdiiDevice createdDevice = null;

		// A VCI of any other type skips loading and opening entirely, and null is returned.
		if(vciAndProtocol.VehicleCommunicationInterface is J2534VehicleCommunicationInterface j2534Vci)
		{
			var driverDllFilename = j2534Vci.DriverDllFilename;
			var vciName = j2534Vci.Name;
			var vciVendor = j2534Vci.Vendor;

			IPassThruApi passThruApi;

			// Drivers that need an out-of-process COM host get the COM32 wrapper; both wrappers
			// are used through the same IPassThruApi calls.
			if(j2534Vci.RequiresOutOfProcessCom)
			{
				passThruApi = new PassThruApiCom32(vciName);
			}
			else
			{
				passThruApi = new PassThruApi(vciName);
			}

			// A load failure is logged once through the shared failure list and yields null
			// without trying to open the device.
			if(!passThruApi.Load(driverDllFilename))
			{
				ReportPassThruApiPathError(vciVendor, vciName, driverDllFilename);

				return null;
			}

			PassThruError openResult;
			uint deviceId;

			// TryOpenDevice logs and disposes the API before rethrowing, so here the exception
			// only needs to become a null result.
			try
			{
				openResult = TryOpenDevice(passThruApi, vciVendor, vciName, driverDllFilename, out deviceId);
			}
			catch
			{
				//-----------------
				//	TryOpenDevice already did the error reporting.
				//-----------------
				return null;
			}

			// On success the new instance takes over passThruApi and deviceId. On any other result
			// ReportPassThruApiOpenError logs and disposes the API, and null is returned.
			if (openResult == PassThruError.NoError)
			{
				Tracer.WriteLine(TraceLevel.Info, $"PassThruApi Open Success DeviceId: {deviceId}");
				createdDevice = new J2534ObdiiDevice(vciName, vciVendor, passThruApi, deviceId, isObdLoggingEnabled, allowAllMessages, advancedConfiguration, messageSendingThrottle, vciAndProtocol, vehicleConnection);
			}
			else
			{
				ReportPassThruApiOpenError(passThruApi, deviceId, vciVendor, vciName, driverDllFilename, openResult);
			}
		}

		return createdDevice;
	}

	///////////////////////////////////////////////////////////////////

	public sealed override byte[] SendPidRequest(IObdiiPidLowerRequest pidLowerRequest)
	{
		// A closed device answers every request with null instead of reconnecting.
		if(_protocolDisposed)
		{
			return null;
		}

		byte[] response = null;

		// Creates and verifies a protocol when none is stored. SetUpConnection throws when no
		// connection can be made, and those exceptions reach the caller.
		TestVehicleConnection_PassThru(); //recreates _protocol if appropriate

		// WWH-OBD and UDS data are read through GetWwhObdResponses and GetUdsDidResponses rather
		// than PID requests, so null is returned here.
		if(IsWwhObdProtocol || IsUdsProtocol)
		{
			return null;
		}

		base.SendPidRequest(pidLowerRequest);

		try
		{
			if(_protocol != null)
			{
				// A request for PID 0x02 that takes parameters is given the active ObdiiProtocol
				// before the timeout is worked out.
				if(pidLowerRequest is IParameterizable request && pidLowerRequest.Pid == 0x02)
				{
					//This request needs additional parameters to be set.
					request.SetParameters(new object[] { ObdiiProtocol });
				}

				//-------------
				//	The timeout value specified for the read handler call is how long 
				//	we wait for J2534 to respond with the response.
				//-------------
				var timeout = DetermineTimeout(pidLowerRequest, _protocol, ObdiiDeviceName);

				// Unlike the send made during verification, this one clears messages already
				// waiting in the receive queue before sending.
				response = _protocol.SendPidRequest(pidLowerRequest, timeout, ObdLoggingEnabled, clearMessagesFromReceiveQueueBeforeSending: true);
			}
		}
		catch(Exception)
		{
			// Any failure drops the protocol so that the next SendPidRequest goes through
			// SetUpConnection again; the exception is still rethrown.
			if(_protocol != null)
			{
				Tracer.WriteLine(TraceLevel.Info, "J2534Device.cs: Disposing of _protocol");
				_protocol.Dispose();
				_protocol = null;
			}

			throw;
		}

		return response;
	}

	///////////////////////////////////////////////////////////////////

	private static void ReportPassThruApiPathError(string vendor, string name, string driverDllFilename)
	{
		//This method is called from a background producer thread.

		var error = new DeviceOpenFailure(vendor, name, driverDllFilename, PassThruError.FunctionLibraryNotFound);

		// RecordOnce returns true when this failure was already recorded, so the message is
		// written only the first time.
		if(!error.RecordOnce(PassThruApiFailureMessageOnlyOnceList))
		{
			//The API could not be loaded.
			var apiError = PassThruApi.GetLibraryLoadError();
			var message = $"{name} API error while loading {apiError}, check path in registry: {driverDllFilename}";
			Tracer.WriteLine(TraceLevel.Info, message);
		}
	}

	///////////////////////////////////////////////////////////////////

	private static void ReportPassThruApiOpenError(
		IPassThruApi api,
		uint deviceId,
		string vendor, 
		string name, 
		string driverDllFilename, 
		PassThruError openResult
		)
	{
		//This method is called from a background producer thread.

		var firmwareVersion = new StringBuilder(80);
		var dllVersion = new StringBuilder(80);
		var apiVersion = new StringBuilder(80);

		// The failure recorded below is keyed on this GetVersion result plus vendor, name and
		// driver path; openResult only appears in the log text.
		var getVersionResult = 
			api.GetVersion.Invoke(
				deviceId, 
				firmwareVersion, 
				dllVersion, 
				apiVersion
				);

		var error = new DeviceOpenFailure(vendor, name, driverDllFilename, getVersionResult);

		if (!error.RecordOnce(PassThruApiFailureMessageOnlyOnceList))
		{
			var versionMessage =
				$"Failed to Open {name}. Firmware version: {firmwareVersion} DLL version: {dllVersion} API version: {apiVersion}";
			Tracer.WriteLine(TraceLevel.Info, versionMessage);
			var message =
				$"PassThruApi Open Failed Error: {openResult} DeviceId: {deviceId} GetVersion Error:{getVersionResult}";
			Tracer.WriteLine(TraceLevel.Info, message);
			var openErrorDescription = api.GetLastError();
			Tracer.WriteLine(TraceLevel.Info, openErrorDescription);
		}

		// The API is disposed whether or not the failure was logged, since no device instance will
		// own it.
		api.Dispose();
	}

	/// <summary>
	/// Passes null as the device name. On a thrown exception it records and logs the failure,
	/// disposes the API and rethrows, so the caller must not use the API afterwards; deviceId is
	/// only meaningful for NoError.
	/// </summary>
	private static PassThruError TryOpenDevice(
		IPassThruApi api,
		string vendor, 
		string name, 
		string driverDllFilename, 
		out uint deviceId
		)
	{
		PassThruError result;

		try
		{
			result = api.Open.Invoke(null, out deviceId);
		}
		catch(Exception e)
		{
			var error = new DeviceOpenFailure(vendor, name, driverDllFilename, PassThruError.ApiOpenDeviceCallFailed);

			if (!error.RecordOnce(PassThruApiFailureMessageOnlyOnceList))
			{
				Tracer.WriteLine(TraceLevel.Error, "PassThruApi Open Failed Exception: " + e.Message + " " + e.StackTrace);
			}

			api.Dispose();
			throw;
		}

		if(result != PassThruError.NoError)
		{
			// Any result other than success logs the driver's last error text before the result is
			// returned.
			var message = api.GetLastError();
			Tracer.WriteLine(TraceLevel.Info, message);
		}

		// For DeviceNotConnected the returned id is closed here; Open still passes that id on to
		// ReportPassThruApiOpenError.
		if (result == PassThruError.DeviceNotConnected)
		{
			api.Close.Invoke(deviceId);
		}

		return result;
	}

	private void TestVehicleConnection_PassThru()
	{
		// Setup runs only when no protocol is stored; an existing protocol is reused without being
		// tested again.
		if(!ConnectionIsOpen)
		{
			SetUpConnection();
		}
	}

	/// <summary>
	/// Tries the single standard chosen by ProtocolRegistry. It returns normally only when that
	/// connection was verified and stored in _protocol, or when the device is closed; every other
	/// outcome ends in an exception, ObdiiDeviceException when nothing more specific was thrown.
	/// </summary>
	private void SetUpConnection()
	{
		_protocol?.Dispose();

		// After Close no new protocol is created, and the method returns without throwing.
		if (_protocolDisposed)
		{
			return;
		}

		// SelectConnector yields a labelled protocol creator; a null result or a null creator
		// drops straight to the exception at the end.
		var standardMatchingResult =
			ProtocolRegistry.SelectConnector(_vciAndProtocol, _vehicleConnection);

		if (standardMatchingResult != null)
		{
			var standardName = standardMatchingResult.Label;
			var protocolCreator = standardMatchingResult.Value;

			if (protocolCreator != null)
			{
				Tracer.WriteLine(TraceLevel.Info, "Attempting to connect to Vehicle Communication Interface using standard: " + standardName );
				var protocolConnection = 
					protocolCreator.Invoke(_passThruApi, _deviceId, _allowAllMessages, _advancedConfiguration, _messageSendingThrottle, _vciAndProtocol, _vehicleConnection);

				// A disconnected interface is reported as CommunicationInterfaceException rather
				// than as the generic connection failure.
				if(protocolConnection?.Error == PassThruError.DeviceNotConnected)
				{
					throw new CommunicationInterfaceException(PassThruError.DeviceNotConnected);
				}

				if(protocolConnection?.Protocol != null)
				{
					if(protocolConnection.Error == PassThruError.NoError)
					{
						// On success the verifier has already stored the protocol in _protocol, so
						// nothing more is needed here.
						if(VehicleConnectionVerified(protocolConnection, standardName))
						{
							Tracer.WriteLine(TraceLevel.Info, $"Connection to vehicle verified.");
							return;
						}
						else
						{
							Tracer.WriteLine(TraceLevel.Info, $"Connection to vehicle could not be verified.");

							// An unverified protocol is disposed, and for the ISO 15765 family
							// LastConfigurationFailed is also called; the generic exception at the
							// end follows.
							protocolConnection.Protocol.Dispose();
							if(protocolConnection.Protocol is Iso15765Base)
							{
								Iso15765Base.LastConfigurationFailed();
							}
						}
					}
					else
					{
						//----
						//	Something unexpected is going on.
						//----
						protocolConnection.Protocol.Dispose();
						if (protocolConnection.Protocol is Iso15765Base)
						{
							Iso15765Base.LastConfigurationFailed();
						}

						// ThrowOnError turns the error into an exception; if it returns instead,
						// the generic exception at the end is thrown.
						PassThruApi.ThrowOnError(protocolConnection.Error);
					}
				}
				else
				{
					var protocolConnectionError = 
						"Unable to communicate using this protocol";
					var apiError = _passThruApi.GetLastError();

					if(protocolConnection != null)
					{
						protocolConnectionError = protocolConnection.Error.ToString();

						// With no protocol object to test, the ISO 15765 case is recognised by the
						// standard's label instead.
						if (standardName == "ISO15765")
						{
							Iso15765Base.LastConfigurationFailed();
						}

					}

					var failureReason = 
						"Failed to connect to vehicle using this standard: " + standardName + 
						". Protocol Error: " + protocolConnectionError + 
						". PassThruApiError: " + apiError;

					Tracer.WriteLine(TraceLevel.Info, failureReason);
				}
			}
		}

		throw new ObdiiDeviceException("No vehicle connection could be established.");
	}

	///////////////////////////////////////////////////////////////////

	private bool VehicleConnectionVerified(
		J2534VciProtocolConnection protocolConnection, 
		string standardName
		)
	{
		// Connection types are tested in this order and the first match decides which check runs.
		if (protocolConnection is WwhObdProtocolConnection wwh)
		{
			return CheckForWwhObdViaProtocolConnection(wwh);
		}

		if(protocolConnection is UdsIso15765Connection udsConnection)
		{
			return CheckForUdsViaProtocolConnection(udsConnection);
		}

		if(protocolConnection is Iso15765ProtocolConnection iso15765Connection)
		{
			return CheckForStandardObdiiPidViaProtocolConnection(iso15765Connection, protocolConnection, standardName);
		}

		// Any other connection is checked with a single PID 0x00 supported-PIDs request, and any
		// response counts as a working link.
		var obdServicedataRequest = new ObdiiPidsSupportedRequest((byte)0x00);

		return CheckForStandardObdiiPidViaProtocolConnection(obdServicedataRequest, protocolConnection, standardName);
	}

	///////////////////////////////////////////////////////////////////

	private bool CheckForStandardObdiiPidViaProtocolConnection(Iso15765ProtocolConnection iso15765Connection, J2534VciProtocolConnection protocolConnection, string standardName)
	{
		// Requests are tried in list order and the first one that gets a response wins; an empty
		// list gives false.
		var confirmConnectionRequests = GenerateObdiiPidRequestsToConfirmConnection(iso15765Connection);

		foreach (var confirmConnectionRequest in confirmConnectionRequests)
		{
			var vehicleConnectionTested =
				CheckForStandardObdiiPidViaProtocolConnection(confirmConnectionRequest, protocolConnection, standardName);

			if (vehicleConnectionTested)
			{
				return true;
			}
		}

		return false;
	}

	///////////////////////////////////////////////////////////////////

	private bool CheckForUdsViaProtocolConnection(UdsIso15765Connection udsConnection)
	{
		//----
		//	This method iterates over the DIDs and uses the first DID returned 
		//	in the response.
		//----

		var applicableDidDefinitions = GetDidDefinitionAppliesToConfirmingVehicleConnection(udsConnection);

		foreach (var did in applicableDidDefinitions)
		{
			if (CheckForUdsViaProtocolConnection(udsConnection, did))
			{
				// The first DID with a non-null response confirms the link and stores the UDS
				// protocol; with no applicable DIDs the result is false.
				_protocol = udsConnection.Protocol;
				return true;
			}
		}

		return false;
	}

	///////////////////////////////////////////////////////////////////

	private bool CheckForUdsViaProtocolConnection(
		UdsIso15765Connection udsConnection,
		DidDefinition didDefinition
		)
	{
		var response = udsConnection.UdsProtocol.SendDidRequest(didDefinition, ObdLoggingEnabled);

		// Any non-null response counts, whatever its content.
		var protocolWorks = response != null;

		return protocolWorks;
	}

	///////////////////////////////////////////////////////////////////

	private bool CheckForWwhObdViaProtocolConnection(WwhObdProtocolConnection wwhObdConnection)
	{
		Tracer.WriteLine(TraceLevel.Info, "Attempting to confirm WWH-OBD vehicle connection by detecting a WWH-OBD compliant ECU.");

		var ecuDetector = wwhObdConnection.WwhObdProtocol.EcuDetector;

		//----------
		//	Any messaging error during detection means that the 
		//	connection is not possible.
		//----------
		var detectionError = false;
		try
		{
			// The loop has no body: each condition test runs one detection step, and stepping
			// stops once TryDetectMoreEcus returns false or a compliant ECU has been found.
			do
			{
			} while (ecuDetector.TryDetectMoreEcus() && !ecuDetector.AnyWwhObdCompliant);
		}
		catch(PassThruException)
		{
			// Only PassThruException marks the test as failed; other exceptions leave this method.
			detectionError = true;
		}

		// Success needs both a run without messaging errors and at least one compliant ECU.
		var supportedPidDetectionCompleted = !detectionError && ecuDetector.AnyWwhObdCompliant;

		if (supportedPidDetectionCompleted)
		{
			// The protocol is stored first because ApplyStandardObdiiAdvancedConfigurationSettings
			// reads _protocol.
			_protocol = wwhObdConnection.Protocol;
			ApplyStandardObdiiAdvancedConfigurationSettings();
			Tracer.WriteLine(TraceLevel.Info, $"Vehicle connection test successful: A WWH-OBD compliant ECU was detected.");
			return supportedPidDetectionCompleted;
		}
		else
		{
			if (detectionError)
			{
				Tracer.WriteLine(TraceLevel.Info, $"Vehicle connection test failed: No WWH-OBD compliant ECU was detected.  A messaging error was detected.");
				return supportedPidDetectionCompleted;
			}
			else
			{
				Tracer.WriteLine(TraceLevel.Info, $"Vehicle connection test failed: No WWH-OBD compliant ECU was detected.");
				return supportedPidDetectionCompleted;
			}
		}
	}

	///////////////////////////////////////////////////////////////////

	private bool CheckForStandardObdiiPidViaProtocolConnection(
		IObdiiPidLowerRequest pidLowerRequest,
		J2534VciProtocolConnection protocolConnection,
		string standardName
	)
	{
		var protocolWorks = false;
		// This only changes the log wording; the send and the success test are the same for both
		// kinds of request.
		var supportedPidCheck = pidLowerRequest is ObdiiPidsSupportedRequest;

		string message = "";

		try
		{
			var timeout = DetermineTimeout(pidLowerRequest, protocolConnection.Protocol, ObdiiDeviceName);
			// The receive queue is not cleared before this send, unlike in SendPidRequest.
			var byteArray = protocolConnection.Protocol.SendPidRequest(pidLowerRequest, timeout, ObdLoggingEnabled, clearMessagesFromReceiveQueueBeforeSending: false);

			if (byteArray != null)
			{
				_protocol = protocolConnection.Protocol;
				ApplyStandardObdiiAdvancedConfigurationSettings();
				message = supportedPidCheck ? "Success getting supported PIDs using this standard during connection testing: " + standardName : "Success testing connection using PID request and this standard: " + standardName;
				Tracer.WriteLine(TraceLevel.Info, message);

				protocolWorks = true;
			}
			else
			{
				message = supportedPidCheck ? "Failed to get supported PIDs using this standard: " + standardName : "Failed to confirm connection using PID request and this standard: " + standardName;
				Tracer.WriteLine(TraceLevel.Info, message);
			}
		}
		catch(Exception e)
		{
			// Any exception, not only a PassThru error, makes this standard count as not working;
			// it is logged at error level and swallowed.
			message = supportedPidCheck ? "Failed to get supported PIDs using this standard: " + standardName + ". Exception: " + e.Message + " " + e.StackTrace : "Failed to confirm connection using PID request and this standard: " + standardName + ". Exception: " + e.Message + " " + e.StackTrace;
			Tracer.WriteLine(TraceLevel.Error, message);
		}

		return protocolWorks;
	}

	///////////////////////////////////////////////////////////////////

	private void ApplyStandardObdiiAdvancedConfigurationSettings()
	{
		if(_protocol != null)
		{
			if(!string.IsNullOrEmpty(_protocol.Name))
			{
				// The name is persisted only when Close calls Settings.Default.Save; a null or
				// empty name leaves the earlier value in place.
				Settings.Default.LastProtocol = _protocol.Name;
			}
		}
	}

	///////////////////////////////////////////////////////////////////

	private void Close(bool applicationShutdown)
	{
		// The flag is set before any cleanup, so later calls return at once even if a step below
		// throws.
		if(_protocolDisposed)
		{
			return;
		}

		_protocolDisposed = true;

		// With false only the flag is set, and protocol, device and API stay open; Dispose passes
		// true.
		if (applicationShutdown)
		{
			if (_protocol != null)
			{
				//----------
				//	Disposing of the protocol.
				//----------
				_protocol.Dispose();

				Tracer.WriteLine(
					TraceLevel.Info, "Done Disposing protocol " +
					_protocol.Name + "");
			}

			//----------
			//	Close the device.
			//----------
			Tracer.WriteLine(TraceLevel.Info, "J2534Device.cs: Attempting to close device");
			var deviceName = ObdiiDeviceName;
			// The protocol is disposed first, then the device is closed through the API, and only
			// after that is the API itself disposed.
			_passThruApi.Close.Invoke(_deviceId);

			Tracer.WriteLine(
				TraceLevel.Info, "Done Closing API for device " + deviceName + " DeviceId: " + _deviceId + "");

			//----------
			//	Clean up the device.
			//----------
			Tracer.WriteLine(TraceLevel.Info, "J2534Device.cs: Disposing of API");
			_passThruApi.Dispose();

			// Persists the LastProtocol value stored during connection verification.
			Settings.Default.Save();
		}
	}

	///////////////////////////////////////////////////////////////////

	public override void Dispose()
	{
		Tracer.WriteLine(TraceLevel.Info, "J2534Device.cs: Dispose()");
		Close(applicationShutdown: true);

		GC.SuppressFinalize(this);
	}

	///////////////////////////////////////////////////////////////////

	internal bool AdvanceWwhObdDetection()
	{
		// Returns true while more ECUs remain to be found, so callers can keep calling it; it
		// returns false once detection is complete or when no WWH-OBD protocol is active.
		var ecuDetector = WwhObdDetector;

		if (ecuDetector != null)
		{
			if (!ecuDetector.IsDetectionComplete)
			{
				ecuDetector.TryDetectMoreEcus();
				if (ecuDetector.IsDetectionComplete)
				{
					// The detected ECUs are logged only on the call that completes detection.
					ecuDetector.LogDetectedEcus();
				}
			}

			return !ecuDetector.IsDetectionComplete;
		}

		return false;
	}

	///////////////////////////////////////////////////////////////////

	internal bool DetectMoreSupportedPids()
	{
		var success = false;

		var supportedDids = SupportedDids;
		var ecuDetector = WwhObdDetector;

		if (supportedDids != null && ecuDetector != null)
		{
			supportedDids.PidSupportDetector.DetectMoreSupportedPids(ecuDetector.DetectedEcus, ObdLoggingEnabled);
			var setupCompleted = supportedDids.PidSupportDetector.PidDetectionComplete;
			// True means more PIDs remain to be detected; once detection is complete the result is
			// false and the DID details are written on each such call.
			success = !setupCompleted;

			if (setupCompleted)
			{
				supportedDids.WriteDetailsToTracer();
			}
		}

		return success;
	}

	///////////////////////////////////////////////////////////////////

	internal IEnumerable<ObdiiBase<double>> GetUdsDidResponses(bool obdLoggingEnabled, out string failureMessage)
	{
		// Valid only with an active UDS protocol; a null or different protocol throws
		// InternalImplementationError.
		if(_protocol is UdsIso15765 udsIso15765)
		{
			return udsIso15765.SendAnyDidRequests(obdLoggingEnabled, out failureMessage);
		}
		else
		{
			throw new InternalImplementationError("UDS protocol expected in J2534 Device.  Unexpected protocol present.");
		}
	}

	///////////////////////////////////////////////////////////////////

	internal IEnumerable<ObdiiBase<double>> GetWwhObdResponses(bool obdLoggingEnabled, out string failureMessage)
	{
		// Same rule as for UDS: only an active WWH-OBD protocol is accepted.
		if (_protocol is WwhObdProtocol wwhObd)
		{
			return wwhObd.ReadDataIdentifiers(obdLoggingEnabled, out failureMessage);
		}
		else
		{
			throw new InternalImplementationError("WWH OBD protocol expected in J2534 Device.  Unexpected protocol present.");
		}
	}

	///////////////////////////////////////////////////////////////////

	#region Acquire VIN

	public override void AcquireVin(VinAcquisitionMethods vinAcquisitionMethods, bool vinRePollingInvokedByUser)
	{
		// Set by whichever method first yields a VIN; each later method checks it and is skipped.
		var vinAcquired = false;

		// The OBD-II PID path runs only for protocols other than UDS and WWH-OBD, and
		// SendPidRequest may first set up a connection.
		if(vinAcquisitionMethods.HasFlag(VinAcquisitionMethods.Obdii) && !IsUdsProtocol)
		{
			if(!IsWwhObdProtocol)
			{
				try
				{
					var vinRequest = new ObdiiVin();

					//This is done on the worker thread which this method is already called on.
					var reqData = SendPidRequest(vinRequest);

					if (reqData != null)
					{
						vinRequest.InterpretRawResponseData(reqData);
						VehicleId = vinRequest.Result;
						// ValidateVin only logs length or character problems, and the VIN is kept
						// either way.
						ValidateVin(VehicleId);
						vinAcquired = true;

						Tracer.WriteLine(TraceLevel.Info, $"VIN acquired via ODBII: {vinRequest.Result}");
					}
					else
					{
						Tracer.WriteLine(TraceLevel.Info, $"Unable to gather VIN via ODBII from the vehicle using the J2534 {Name} device.");
					}
				}
				catch(Exception e)
				{
					// Failures are logged and swallowed so that the later methods can still try.
					Tracer.WriteLine(TraceLevel.Info, $"Unable to gather VIN via ODBII from the vehicle using the J2534 {Name} device. Message: {e.Message} {e.StackTrace}");
				}
			}
		}

		// An active UDS protocol takes this branch even when the UdsOnCan flag is not set. With the
		// flag set, other protocols try it too (ISO 15765 reads DID F190; the others give null).
		if ((vinAcquisitionMethods.HasFlag(VinAcquisitionMethods.WwhObd) && IsWwhObdProtocol) || (vinAcquisitionMethods.HasFlag(VinAcquisitionMethods.UdsOnCan) || IsUdsProtocol))
		{
			var usesWwhObd = IsWwhObdProtocol;
			// Only chooses the label used in the log lines.
			var method = usesWwhObd ? "WWH-OBD" : "UDS on CAN";

			//Only try to get the VIN with WWH-OBD or UDS if we didn't succeed using the previous method(s).
			if (!vinAcquired)
			{
				// _protocol can be null here if the earlier reconnect failed.
				var vinResult = _protocol?.AcquireVin();

				// A null result, including one from a missing protocol, leaves vinAcquired false
				// for the PIN methods below.
				if (vinResult != null)
				{
					VehicleId = vinResult;
					ValidateVin(VehicleId);
					vinAcquired = true;

					Tracer.WriteLine(TraceLevel.Info, $"Identification number acquired using {method} VIN acquisition method.");
				}
			}
			else
			{
				Tracer.WriteLine(TraceLevel.Info, $"{method} VIN acquisition method skipped - identification number already acquired by other means.");
			}
		}

		// PIN methods are offered only to protocols other than UDS and WWH-OBD, and only if no VIN
		// has been found yet.
		if (vinAcquisitionMethods.HasFlag(VinAcquisitionMethods.UdsPinOnCan) && !IsUdsProtocol && !IsWwhObdProtocol)
		{
			//Only try to get the VIN if we didn't succeed using the previous method(s).
			if (!vinAcquired)
			{
				var udsPinResult = _protocol?.AcquireValvivelPinViaUds();

				if (udsPinResult != null)
				{
					VehicleId = udsPinResult;
					ValidateVin(VehicleId);
					vinAcquired = true;

					Tracer.WriteLine(TraceLevel.Info, "Identification number acquired using UDS PIN on CAN acquisition method.");
				}
			}
			else
			{
				Tracer.WriteLine(TraceLevel.Info, "UDS PIN on CAN acquisition method skipped - identification number already acquired by other means.");
			}
		}

		if (vinAcquisitionMethods.HasFlag(VinAcquisitionMethods.Kwp2000PinOnIso15765) && !IsUdsProtocol && !IsWwhObdProtocol)
		{
			//Only try to get the VIN if we didn't succeed using the previous method(s).
			if (!vinAcquired)
			{
				var kwpPinResult = _protocol?.AcquireValvivelPinViaKwp2000();

				if (kwpPinResult != null)
				{
					VehicleId = kwpPinResult;
					ValidateVin(VehicleId);
					vinAcquired = true;

					Tracer.WriteLine(TraceLevel.Info, "Identification number acquired using KWP2000 PIN on ISO15765 acquisition method.");
				}
			}
			else
			{
				Tracer.WriteLine(TraceLevel.Info, "KWP2000 PIN on ISO15765 acquisition method skipped - identification number already acquired by other means.");
			}
		}

		if (!vinAcquired)
		{
			Tracer.WriteLine(TraceLevel.Info, "J2534 device: Identification number not acquired.");
		}
	}

	///////////////////////////////////////////////////////////////////

	private static void ValidateVin(string vin)
	{
		// Null is ignored; a non-null VIN is checked for length and allowed characters, and
		// problems are only logged.
		if(vin != null)
		{
			var vinValidator = new VinValidator(vin);
			if(vinValidator.HasIncorrectLength)
			{
				Tracer.WriteLine(TraceLevel.Info, "Obtained VIN had an unexpected length.");
			}
			if(vinValidator.ContainsDisallowedCharacters)
			{
				Tracer.WriteLine(TraceLevel.Info, "Obtained VIN contains disallowed characters.");
			}
		}
	}

	#endregion

	///////////////////////////////////////////////////////////////////

	public override bool TestVehicleConnection()
	{
		// Setup exceptions reach the caller; the return value only reports whether a protocol is
		// stored afterwards.
		TestVehicleConnection_PassThru();

		return ConnectionIsOpen;
	}

	private static uint DetermineTimeout(IObdiiPidLowerRequest pidLowerRequest, J2534Protocol protocol, string deviceName)
	{
		// Starts from the request's own timeout and then overrides it by PID, protocol and device.
		var timeout = pidLowerRequest.TimeoutInMilliseconds;
		var mode = pidLowerRequest.Pid;

		// PIDs 0x00 and 0x02 get 500 ms on ISO 9141 and keep the request's timeout elsewhere. For
		// other PIDs the "OTC VIM" device gets at least 150 ms, and ISO 9141 gets exactly 300 ms,
		// replacing that floor. Example: a 100 ms request on "OTC VIM" becomes 150 ms on another
		// protocol but 300 ms on ISO 9141.
		if (mode == 0 || mode == 2)
		{
			if (protocol is Iso9141Protocol)
			{
				timeout = 500;
			}
		}
		else
		{
			if (deviceName == "OTC VIM")
			{
				if (timeout < 150) timeout = 150;
			}

			if (protocol is Iso9141Protocol)
			{
				timeout = 300;
			}
		}

		return timeout;
	}

	#region Generate DID Requests

	private static DidDefinition[] GetDidDefinitionAppliesToConfirmingVehicleConnection(UdsIso15765Connection udsConnection)
	{
		var didDefinitions = udsConnection?.UdsConfiguration?.UdsProtocol.DidDefinitions;

		DidDefinition[] didWhenConnectionConfirmationIsToBePerformedDefinitions = null;

		if (didDefinitions != null)
		{
			// DIDs flagged for connection confirmation are preferred; only when none are flagged
			// are periodic DIDs used instead.
			didWhenConnectionConfirmationIsToBePerformedDefinitions =
				didDefinitions.Where(d => d.WhenToSendDidRequest.HasFlag(WhenToSendDidRequest.ToConfirmVehicleConnection)).ToArray();

			if(didWhenConnectionConfirmationIsToBePerformedDefinitions.Length == 0)
			{
				//---------
				//	If none are set to be performed at this time look for 
				//	ones to be performed periodically as these requests should 
				//	still work when confirming the vehicle connection:
				//---------
				didWhenConnectionConfirmationIsToBePerformedDefinitions =
					didDefinitions.Where(d => d.WhenToSendDidRequest.HasFlag(WhenToSendDidRequest.Periodically)).ToArray();
			}
		}

		// A missing connection, configuration or DID list gives an empty array, so the caller's
		// loop finds nothing and verification fails.
		if(didWhenConnectionConfirmationIsToBePerformedDefinitions == null)
		{
			didWhenConnectionConfirmationIsToBePerformedDefinitions = Array.Empty<DidDefinition>();
		}

		return didWhenConnectionConfirmationIsToBePerformedDefinitions;
	}

	/// <summary>
	/// Builds, from the advanced configuration that established the ISO 15765 connection, the
	/// ordered PID requests used to confirm it.
	/// </summary>
	private static List<IObdiiPidLowerRequest> GenerateObdiiPidRequestsToConfirmConnection(Iso15765ProtocolConnection connection)
	{
		var availableRequests = connection.Iso15765AdvancedConfigurationUsedToEstablishConnection;
		
		var requests = availableRequests.OtherRequestsToConfirmVehicleConnection;
		var obdiiPidsRequests = new List<IObdiiPidLowerRequest>(requests.Count + 1);

		// When enabled, the PID 0x00 supported-PIDs request goes first so it is tried before the
		// configured requests; the capacity of Count + 1 leaves room for it.
		if(availableRequests.ConfirmVehicleConnectionByCheckingService01PidSupport)
		{
			obdiiPidsRequests.Add(new ObdiiPidsSupportedRequest((byte)0x00));
		}

		foreach(var request in requests)
		{
			// Each configured request keeps its own broadcast address, and the PID is narrowed to
			// a byte.
			var obdiiPidRequest = new ObdiiLowerPidRequest((byte)request.Pid, request.BroadcastAddress);
			obdiiPidsRequests.Add(obdiiPidRequest);
		}

		return obdiiPidsRequests;
	}

	#endregion

	#endregion

	#endregion
}

///////////////////////////////////////////////////////////////////////

internal class DeviceOpenFailure
{
	private readonly string _vendor;
	private readonly string _name;
	private readonly PassThruError _error;
	private readonly string _driverDllFilename;

	internal DeviceOpenFailure(string vendor, string name, string driverDllFilename, PassThruError error)
	{
		_vendor = vendor;
		_name = name;
		_driverDllFilename = driverDllFilename;
		_error = error;
	}

	/// <summary>
	/// Two failures match when vendor, name, error code and driver path are all equal, with ordinal
	/// string comparison.
	/// </summary>
	internal bool IsSameFailure(DeviceOpenFailure other)
	{
		return other._vendor == _vendor
			&& other._name == _name
			&& other._error == _error
			&& other._driverDllFilename == _driverDllFilename;
	}

	/// <summary>
	/// Returns true when a matching failure is already in the list, and adds this one otherwise;
	/// callers log only when it returns false.
	/// </summary>
	internal bool RecordOnce(List<DeviceOpenFailure> failures)
	{
		var alreadyRecorded = failures.Exists(IsSameFailure);

		if (!alreadyRecorded)
		{
			failures.Add(this);
		}

		return alreadyRecorded;
	}
}
