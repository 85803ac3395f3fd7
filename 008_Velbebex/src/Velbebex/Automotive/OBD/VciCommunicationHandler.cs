/*
 * Runs a background thread that drives a vehicle communication interface (VCI) through a state
 * machine. The machine connects to the interface, then to the vehicle, then detects ECUs or PIDs
 * and acquires the VIN. After that it keeps polling PIDs or reading J1939, WWH-OBD or UDS
 * responses, and passes each result to registered listeners. Three manual-reset events gate the
 * loop, and the thread blocks until all of them are set. Callers and the thread share
 * ComputationState under _computationStateLock. A road-speed unit change parks the machine in
 * UpdateRoadSpeedUnits and records the state to resume. Device exceptions are mapped to
 * disconnected states and traced, and the loop then goes on. Dispose stops the thread and disposes
 * the device.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using QuavoRix;
using Velbebex.Automotive;
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.ELM327;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.Properties;
using Velbebex.Automotive.RP1210;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Common;
using RP1210.J1939Messages.Received;
using BrivaVik.Units;

namespace Velbebex.Automotive.OBD
{
    public sealed class VciCommunicationHandler : IDisposable
    {
        // Private Objects
        private readonly Func<bool> _getObdLoggingEnabledFunction;
        /// <summary>
        /// Holds the active command list and the PID library; the constructor subscribes to its
        /// CapturingListUpdated event so its own changes reach the listeners here.
        /// </summary>
        private readonly CustomObdiiStoringClass _customObdiiStoringClass;
        /// <summary>
        /// Passed to VIN acquisition and to J1939 VIN retries; it also decides whether a J1939
        /// product identification number is reported as the VIN.
        /// </summary>
        private readonly bool _runningValvivelOemVersionOfApplication;
        /// <summary>
        /// A DeepClone copy taken in the constructor and passed to every interface connection
        /// attempt.
        /// </summary>
        private readonly AdvancedConfiguration.AdvancedConfiguration _advancedConfiguration;
        private readonly J2534MessageSendingThrottle _messageSendingThrottle;
        /// <summary>
        /// Supplies the interface display name for tracing and creates the connected device through
        /// ConnectToVehicleCommunicationInterface.
        /// </summary>
        private readonly VciAndProtocol _userSelectedVciAndProtocol;
        /// <summary>
        /// Each listener list has its own lock, and listeners are called while that lock is held,
        /// so adding or removing a listener waits until any raise in progress finishes.
        /// </summary>
        private readonly List<IVciStateMachineStateListener> _vciStateMachineStateListeners = new List<IVciStateMachineStateListener>();
        private readonly List<IVciCommunicationHandlerListener> _vciCommunicationHandlerListeners = new List<IVciCommunicationHandlerListener>();
        private readonly List<IJ1939Listener> _j1939Listeners = new List<IJ1939Listener>();
        /// <summary>
        /// Read only during shutdown, to choose between waiting longer for the thread and aborting
        /// it.
        /// </summary>
        private readonly ValueReference<bool> _checkSupportedPids = new ValueReference<bool>(false);
        
        // Private Variables
        private volatile bool _activeObdiiCommandsUpdated;
        private Thread _communicationHandlerThread;
        /// <summary>
        /// Cleared only by StopDecoderStateMachine; the loop and the J1939 and polling inner loops
        /// check it between steps so they can exit.
        /// </summary>
        private bool _executeComputationThread;
        /// <summary>
        /// Replaced in the constructor by the flags built from the constructor arguments.
        /// </summary>
        private VinAcquisitionMethods _vinAcquisitionMethods = VinAcquisitionMethods.Default;
        /// <summary>
        /// Separate locks keep listener lists, command lists, the PID library, J1939 listeners and
        /// the state fields independent, so a slow listener callback does not block state updates.
        /// </summary>
        private readonly object _vciStateMachineStateLock = new object();
        private readonly object _obdiiVciCommunicationHandlerLock = new object();
        private readonly object _activeObdiiCommandsLock = new object();
        private readonly object _obdiiLibraryLock = new object();
        private readonly object _j1939MessageLock = new object();
        private readonly object _computationStateLock = new object();

        /// <summary>
        /// All three events start unset, so the thread blocks at its first wait until the host sets
        /// every one of them.
        /// </summary>
        private readonly ManualResetEvent _wizardCompleteEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent _garraRioOpenEvent = new ManualResetEvent(false);
        private readonly ManualResetEvent _vciEvent = new ManualResetEvent(false);

        /// <summary>
        /// Most writes go through ComputationState; SetRoadSpeedUnits and the unit-update step
        /// write it directly under _computationStateLock, bypassing the setter's redirect.
        /// </summary>
        private VciStateMachineState _computationState;
        /// <summary>
        /// A clone of the most recent units; its reference identity tells the unit-update step
        /// whether a newer change arrived while it was applying the old one.
        /// </summary>
        private UnitBase _updatedRoadSpeedUnits;
        /// <summary>
        /// The state the machine returns to once a pending road-speed unit update has been applied.
        /// </summary>
        private VciStateMachineState _resumeComputationStateMachineState;
        /// <summary>
        /// Index into VehicleType.Connections; it advances after every interface connection
        /// attempt, so successive attempts cycle through the connections.
        /// </summary>
        private int _vehicleTypeConnectionIndex;
        private ConnectedVciDevice _device;
        private readonly VehicleType _vehicleType;
        /// <summary>
        /// Requested once at the start of every polling pass, and its result goes to the
        /// live-editing listener callback.
        /// </summary>
        private IObdiiPidLowerRequest _liveTestingObdiiCommand;
        /// <summary>
        /// The typed views below are written only by the Device setter, so they always match
        /// _device.
        /// </summary>
        private J2534ObdiiDevice _j2534ObdiiDevice;
        private J1939Device _j1939Device;

        public VehicleType VehicleType => _vehicleType;

        /// <summary>
        /// False only for a J1939 device; true when no device is connected.
        /// </summary>
        public bool SupportsCustomPids => !(_device is J1939Device);

        /// <summary>
        /// Empty string while no device is connected.
        /// </summary>
        public string DeviceName => _device?.Name ?? string.Empty;

        /// <summary>
        /// This <see cref="Connection"/> can be used to help connect to the vehicle. I.e. if there are
        /// two connections defined, this method will only return the next connection at the appropriate
        /// times, allowing us to cycle through connection as needed.
        /// </summary>
        public Connection NextVehicleTypeConnectionToTry
        {
            // Returns null when there is no vehicle type or the index is past the list, for
            // example when Connections is empty.
            get
            {
                Connection connectionToUse = null;
                if (VehicleType != null)
                {
                    if (_vehicleTypeConnectionIndex < VehicleType.Connections.Count)
                    {
                        connectionToUse = VehicleType.Connections[_vehicleTypeConnectionIndex];
                    }
                }
                return connectionToUse;
            }
        }

        public IObdiiPidLowerRequest LiveTestingObdiiCommand
        {
            get { return _liveTestingObdiiCommand; }
            set { _liveTestingObdiiCommand = value; }
        }

        /// <summary>
        /// The main flag that turns communication on and off in the main thread.
        /// </summary>
        public bool Enabled
        {
            // WaitOne(0) tests the event without blocking.
            get { return _vciEvent.WaitOne(0); }
            set
            {
                // Setting the event lets the thread pass its wait. Resetting it makes the thread
                // block at its next wait. If the reset falls between that wait and the gate check,
                // the state drops back to ConnectingToVehicle.
                if (value)
                {
                    _vciEvent.Set();
                }
                else
                {
                    _vciEvent.Reset();
                }
            }
        }

        /// <summary>
        /// True only when the J1939 flag was enabled in the constructor arguments.
        /// </summary>
        private bool VinAcquisitionWithJ1939MethodsEnabled => _vinAcquisitionMethods.HasFlag(VinAcquisitionMethods.J1939);

        /// <summary>
        /// A zero timeout makes this a non-blocking check that all three gates are currently set.
        /// </summary>
        private bool AllAllowReadingPulsesEventsAreSet =>
            WaitHandle.WaitAll(new WaitHandle[] { _garraRioOpenEvent, _wizardCompleteEvent, _vciEvent }, 0);

        private ConnectedVciDevice Device
        {
            get { return _device; }
            // Deriving both typed views here keeps them in step with _device; the as casts leave a
            // view null unless the device is of that type.
            set
            {
                _device = value;
                ConnectedJ2534ObdiiDevice = value as J2534ObdiiDevice;
                ConnectedJ1939Device = value as J1939Device;
            }
        }

        private J2534ObdiiDevice ConnectedJ2534ObdiiDevice
        {
            get { return _j2534ObdiiDevice; }
            set { _j2534ObdiiDevice = value; }
        }

        /// <summary>
        /// False whenever no J2534 device is connected, so the protocol flags are not read on null.
        /// </summary>
        private bool IsWwhObdConnection => J2534ObdiiDeviceExists && ConnectedJ2534ObdiiDevice.IsWwhObdProtocol;

        private bool IsUdsConnection => J2534ObdiiDeviceExists && ConnectedJ2534ObdiiDevice.IsUdsProtocol;

        private bool J2534ObdiiDeviceExists => ConnectedJ2534ObdiiDevice != null;

        private J1939Device ConnectedJ1939Device
        {
            get { return _j1939Device; }
            set { _j1939Device = value; }
        }

        /// <summary>
        /// True whenever the connected device is a J1939Device; the VIN acquisition flags are not
        /// consulted here.
        /// </summary>
        private bool J1939AcquisitionMethodEnabledAndSupportedByAdapter => ConnectedJ1939Device != null;

        private VciStateMachineState ComputationState
        {
            get { return _computationState; }
            // Listeners are notified outside the lock and only when the value actually changes.
            set
            {
                bool stateChanged;
                lock (_computationStateLock)
                {
                    // While a unit update is pending, a new state is kept as the state to resume
                    // into, so the pending update is not lost.
                    if (_computationState == VciStateMachineState.UpdateRoadSpeedUnits && value != VciStateMachineState.UpdateRoadSpeedUnits)
                    {
                        _resumeComputationStateMachineState = value;
                        return;
                    }
                    // For example, if the state is Connected and the setter is asked for
                    // Connected, nothing is raised. If it is asked for VehicleDisconnected,
                    // listeners get that new state.
                    stateChanged = _computationState != value;
                    _computationState = value;
                }
                if (stateChanged)
                {
                    RaiseVciStateMachineStateListenerEvents(value);
                }
            }
        }

        /// <summary>
        /// Writes the exception to the trace at Info level.
        /// </summary>
        public static void TraceException(string line, Exception exception)
        {
            Tracer.WriteException(TraceLevel.Info, line, exception, true);
        }

        /// <summary>
        /// Every state from ConnectingToVehicle through Connected counts as VCI-connected.
        /// ConnectingToVehicleCommunicationInterface, UpdateRoadSpeedUnits and both disconnected
        /// states do not.
        /// </summary>
        public static bool IsVciConnected(VciStateMachineState stateMachineState)
        {
            return SimpleTools.In(stateMachineState, VciStateMachineState.ConnectingToVehicle,
                VciStateMachineState.DetectingAvailablePids, VciStateMachineState.DetectingAvailableEcus,
                VciStateMachineState.QuerySupportedPids, VciStateMachineState.AcquireVin,
                VciStateMachineState.Connected);
        }

        /// <summary>
        /// Only once the machine has reached AcquireVin or Connected is the vehicle treated as
        /// connected.
        /// </summary>
        public static bool IsVehicleConnected(VciStateMachineState stateMachineState)
        {
            return SimpleTools.In(stateMachineState, VciStateMachineState.AcquireVin, VciStateMachineState.Connected);
        }

        /// <summary>
        /// A null state gives UnableToRetrieveData. Error and ArithmeticError pass the caller's
        /// message through. Success gives an empty string unless ignoreSuccess is false. Any state
        /// not listed falls to UnableToRetrieveData.
        /// </summary>
        public static string GetErrorMessageForResultState(ObdiiCustomResultState? errorState, string errorMessage, bool ignoreSuccess = true)
        {
            var returnMessage = string.Empty;
            if (errorState != null)
            {
                switch (errorState)
                {
                    case ObdiiCustomResultState.Error:
                    case ObdiiCustomResultState.ArithmeticError:
                        returnMessage = errorMessage;
                        break;
                    case ObdiiCustomResultState.TooFewBytesInResponse:
                        returnMessage = Resources.TooFewBytesReturned;
                        break;
                    case ObdiiCustomResultState.PidNotSupportedByDevice:
                        returnMessage = Resources.PidIsNotSupported;
                        break;
                    case ObdiiCustomResultState.ValueRetrievedSuccessfully:
                        if (!ignoreSuccess)
                        {
                            returnMessage = Resources.ObdiiDecoderSuccessMessage;
                        }
                        break;
                    default:
                        returnMessage = Resources.UnableToRetrieveData;
                        break;
                }
            }
            else
            {
                returnMessage = Resources.UnableToRetrieveData;
            }

            return returnMessage;
        }

        /// <summary>
        /// Wraps around. With three connections, index 2 becomes 0. With no connections the index
        /// is left unchanged, which avoids a modulo by zero.
        /// </summary>
        public void MoveToNextVehicleTypeConnection()
        {
            if (VehicleType != null)
            {
                if (VehicleType.Connections.Count > 0)
                {
                    _vehicleTypeConnectionIndex = (_vehicleTypeConnectionIndex + 1) % VehicleType.Connections.Count;
                }
            }
        }

        /// <summary>
        /// Fields are assigned first and the thread is started last, so the loop never runs against
        /// unassigned fields.
        /// </summary>
        public VciCommunicationHandler(VciCommunicationHandlerConstructorArguments arguments)
        {
            _customObdiiStoringClass = arguments.CustomObdiiStoringClass;
            _customObdiiStoringClass.CapturingListUpdated += _customObdiiStoringClassOnCapturingListUpdated;
            _computationState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
            // The resume state starts equal to the current state; SetRoadSpeedUnits replaces it
            // before any unit update is processed.
            _resumeComputationStateMachineState = _computationState;
            _getObdLoggingEnabledFunction = arguments.GetObdLoggingEnabledFunction;
            _runningValvivelOemVersionOfApplication = arguments.RunningValvivelOemVersionOfApplication;
            _messageSendingThrottle = arguments.MessageSendingThrottle;
            _userSelectedVciAndProtocol = arguments.UserSelectedVciAndProtocol;
            _vehicleType = arguments.VehicleType;

            // Must run before the trace line and the thread start, because the loop reads
            // _vinAcquisitionMethods.
            SetVinAcquisitionMethodsValue(arguments);
            
            Tracer.WriteLine(TraceLevel.Info, GetInitialInformationLine(), true);

            _advancedConfiguration = arguments.AdvancedConfiguration.DeepClone();

            if (_runningValvivelOemVersionOfApplication)
            {
                Tracer.WriteLine(TraceLevel.Info, "VALVIVEL OEM detected.", true);
            }

            StartDecoderStateMachine();
        }

        public ObdiiCommandList GetActiveObdiiCommands()
        {
            ObdiiCommandList activeCommandList;
            // Shares its lock with SetActiveCommandList and the unit-update step, so a reader
            // never sees a list partway through a swap.
            lock (_activeObdiiCommandsLock)
            {
                activeCommandList = _customObdiiStoringClass.GetActiveCommandList();
            }
            return activeCommandList;
        }

        public void SetActiveCommandList(ObdiiCommandList newCommandList)
        {
            lock (_activeObdiiCommandsLock)
            {
                // The raise that follows also sets the update flag, so the polling loop picks up
                // the new list at its next check between requests.
                _activeObdiiCommandsUpdated = _customObdiiStoringClass.SetActiveCommandList(newCommandList);
            }
            RaiseObdiiCommunicationHandlerListenerEvents();
        }

        public ObdiiCommandList GetPidLibrary()
        {
            ObdiiCommandList library;
            lock (_obdiiLibraryLock)
            {
                library = _customObdiiStoringClass.GetPidLibrary();
            }
            return library;
        }

        public void SetPidLibrary(ObdiiCommandList value)
        {
            // Uses the library lock, which SetRoadSpeedUnits also takes when it updates library
            // objects.
            lock (_obdiiLibraryLock)
            {
                _customObdiiStoringClass.SetPidLibrary(value);
            }
        }

        /// <summary>
        /// One of the three gates; while it is reset, the thread stays blocked and no reading
        /// happens.
        /// </summary>
        public void SetWizardComplete(bool value)
        {
            if (value)
            {
                _wizardCompleteEvent.Set();
            }
            else
            {
                _wizardCompleteEvent.Reset();
            }
        }

        /// <summary>
        /// Another of the three gates, handled the same way as the wizard and Enabled events.
        /// </summary>
        public void UpdateGarraRioOpen(bool value)
        {
            if (value)
            { 
                _garraRioOpenEvent.Set();
            }
            else
            {
                _garraRioOpenEvent.Reset();
            }
        }

        public void AddVciStatusListener(IVciStateMachineStateListener listener)
        {
            // The new listener gets the current state at once, so it does not have to wait for the
            // next change.
            lock (_vciStateMachineStateLock)
            {
                _vciStateMachineStateListeners.Add(listener);
                listener.VciStateMachineStateChanged(_computationState);
            }
        }

        public void AddObdiiListener(IVciCommunicationHandlerListener listener)
        {
            // Calls CapturingListUpdated right away so the new listener can load the current
            // capturing list.
            lock (_obdiiVciCommunicationHandlerLock)
            {
                _vciCommunicationHandlerListeners.Add(listener);
                listener.CapturingListUpdated();
            }
        }

        public void AddJ1939Listener(IJ1939Listener listener)
        {
            // Unlike the other Add methods, this one makes no initial callback.
            lock (_j1939MessageLock)
            {
                _j1939Listeners.Add(listener);
            }
        }

        public void RemoveEvents(IVciCommunicationHandlerListener listener)
        {
            // Removes only the OBD listener; state and J1939 listeners are removed by their own
            // methods.
            lock (_obdiiVciCommunicationHandlerLock)
            {
                _vciCommunicationHandlerListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Library objects are updated first. The resume state is recorded only if no update is
        /// already pending, so two quick calls keep the first resume state. The state is written
        /// directly because the setter would divert it. For example, from Connected, two calls give
        /// resume Connected, the second call's units, and one event.
        /// </summary>
        public void SetRoadSpeedUnits(UnitBase unitBase)
        {
            lock (_obdiiLibraryLock)
            {
                _customObdiiStoringClass.SetRoadSpeedUnitsForAllLibraryObjects(unitBase);
            }
            bool stateChanged;
            lock (_computationStateLock)
            {
                stateChanged = _computationState != VciStateMachineState.UpdateRoadSpeedUnits;
                if (stateChanged)
                {
                    _resumeComputationStateMachineState = _computationState;
                }
                // Cloned so that later changes to the caller's object do not change the pending
                // units, and so the update step can compare references.
                _updatedRoadSpeedUnits = (UnitBase)unitBase.Clone();
                _computationState = VciStateMachineState.UpdateRoadSpeedUnits;
            }
            if (stateChanged)
            {
                RaiseVciStateMachineStateListenerEvents(VciStateMachineState.UpdateRoadSpeedUnits);
            }
        }

        public void ResetVisibility()
        {
            // Passed straight to the storing class without taking a lock.
            _customObdiiStoringClass.ResetVisibility();
        }
        
        public void RemoveVciStatusListener(IVciStateMachineStateListener listener)
        {
            lock (_vciStateMachineStateLock)
            {
                _vciStateMachineStateListeners.Remove(listener);
            }
        }

        public void RemoveJ1939Listener(IJ1939Listener listener)
        {
            lock (_j1939MessageLock)
            {
                _j1939Listeners.Remove(listener);
            }
        }

        public void Dispose()
        {
            // Stops the thread before disposing the device, so the device is not torn down while
            // the loop is still using it.
            Trace.WriteLine("Disposing of VCI Communication Handler.");

            StopDecoderStateMachine();

            Trace.WriteLine("Disposing of VCI Communication Handler complete.");
        }

        private string GetInitialInformationLine()
        {
            string initialInformationLine;
            if (VehicleType != null)
            {
                // With a vehicle type, the trace names it; without one, it names the user-selected
                // protocol.
                initialInformationLine = "Creating VCI communication handler using " + _userSelectedVciAndProtocol.VehicleCommunicationInterface.DisplayName + " and the " + VehicleType.Name +
                                         " vehicle type.";
            }
            else
            {
                initialInformationLine = "Creating VCI communication handler using " + _userSelectedVciAndProtocol.VehicleCommunicationInterface.DisplayName + " and the " + _userSelectedVciAndProtocol.Protocol +
                                         " protocol.";
            }
            return initialInformationLine;
        }
        
        /// <summary>
        /// Combines one flag per enabled argument; when none are enabled, the result is None and no
        /// VIN method is selected.
        /// </summary>
        private void SetVinAcquisitionMethodsValue(VciCommunicationHandlerConstructorArguments arguments)
        {
            var methods = VinAcquisitionMethods.None;

            if (arguments.ObdiiVinCaptureEnabled)
            {
                methods |= VinAcquisitionMethods.Obdii;
            }

            if (arguments.WwhObdVinCaptureEnabled)
            {
                methods |= VinAcquisitionMethods.WwhObd;
            }

            if (arguments.UdsOnCanVinCaptureEnabled)
            {
                methods |= VinAcquisitionMethods.UdsOnCan;
            }

            if (arguments.J1939VinCaptureEnabled)
            {
                methods |= VinAcquisitionMethods.J1939;
            }

            if (arguments.UdsPinOnCanCaptureEnabled)
            {
                methods |= VinAcquisitionMethods.UdsPinOnCan;
            }

            if (arguments.Kwp2000PinOnIso15765Enabled)
            {
                methods |= VinAcquisitionMethods.Kwp2000PinOnIso15765;
            }

            _vinAcquisitionMethods = methods;
        }

        /// <summary>
        /// Forwards store-side list changes to listeners; this also sets the update flag for the
        /// polling loop.
        /// </summary>
        private void _customObdiiStoringClassOnCapturingListUpdated()
        {
            RaiseObdiiCommunicationHandlerListenerEvents();
        }

        private ObdiiCommandList GetNewActiveCommandListIfUpdated()
        {
            ObdiiCommandList newList = null;
            // The flag is read and cleared under the same lock the setter uses. Calling
            // GetActiveObdiiCommands inside it is fine because Monitor locks are re-entrant on the
            // same thread. Returns null when nothing changed.
            lock (_activeObdiiCommandsLock)
            {
                if (_activeObdiiCommandsUpdated)
                {
                    newList = GetActiveObdiiCommands();
                    _activeObdiiCommandsUpdated = false;
                }
            }
            return newList;
        }

        private void RaiseObdiiCommunicationHandlerListenerEvents()
        {
            // Set before listeners are called, so the loop can switch lists even if a listener
            // throws.
            _activeObdiiCommandsUpdated = true;
            lock (_obdiiVciCommunicationHandlerLock)
            {
                foreach (var listener in _vciCommunicationHandlerListeners)
                {
                    listener.CapturingListUpdated();
                }
            }
        }

        private void RaiseVciDeviceNameChangedEvent(string value)
        {
            // Device name changes go to both the OBD listeners and the J1939 listeners.
            lock (_obdiiVciCommunicationHandlerLock)
            {
                foreach (var listener in _vciCommunicationHandlerListeners)
                {
                    listener.VciDeviceNameChanged(value);
                }
            }

            lock (_j1939MessageLock)
            {
                foreach (var listener in _j1939Listeners)
                {
                    listener.VciDeviceNameChanged(value);
                }
            }
        }

        private void RaiseVehicleIdentificationNumberChangedEvent(string value)
        {
            // VIN changes go to both listener groups; an empty string is raised when the interface
            // disconnects.
            lock (_obdiiVciCommunicationHandlerLock)
            {
                foreach (var listener in _vciCommunicationHandlerListeners)
                {
                    listener.VehicleIdentificationNumberChanged(value);
                }
            }

            lock (_j1939MessageLock)
            {
                foreach (var listener in _j1939Listeners)
                {
                    listener.VehicleIdentificationNumberChanged(value);
                }
            }
        }

        private void RaiseNewPidValueReceivedEvent(IObdiiPidLowerRequest obdiiPidLowerRequest)
        {
            // Called once for every decoded request, from both PID polling and WWH-OBD or UDS
            // responses.
            lock (_obdiiVciCommunicationHandlerLock)
            {
                foreach (var listener in _vciCommunicationHandlerListeners)
                {
                    listener.NewPidValueReceived(obdiiPidLowerRequest);
                }
            }
        }

        private void RaiseNewLiveEditingPidValueReceivedEvent(IObdiiPidLowerRequest obdiiPidLowerRequest)
        {
            // Called only for the live-testing request sent at the start of each polling pass.
            lock (_obdiiVciCommunicationHandlerLock)
            {
                foreach (var listener in _vciCommunicationHandlerListeners)
                {
                    listener.NewLiveEditingPidValueReceived(obdiiPidLowerRequest);
                }
            }
        }

        private void RaiseVciStateMachineStateListenerEvents(VciStateMachineState vciStateMachineState)
        {
            lock (_vciStateMachineStateLock)
            {
                foreach (var listener in _vciStateMachineStateListeners)
                {
                    listener.VciStateMachineStateChanged(vciStateMachineState);
                }
            }

            // The state is traced only when OBD logging is enabled at the time of the change.
            if (_getObdLoggingEnabledFunction.Invoke())
            {
                Tracer.WriteLine(TraceLevel.Info, $"--------------- VCI communication handler state is {vciStateMachineState}", true);
            }
        }

        private void StartDecoderStateMachine()
        {
            _executeComputationThread = true;
            // The loop runs on its own thread until _executeComputationThread is cleared.
            _communicationHandlerThread = new Thread(CommunicationHandlerLoop);
            _communicationHandlerThread.Start();
        }

        private void CommunicationHandlerLoop()
        {
            Tracer.WriteLine(TraceLevel.Info, "VCI Communication Handler Started", true);

            // The first list is taken once here. After that, ExecuteStateMachineEvent replaces it
            // through the ref parameter when the active list changes.
            var obdiiCommands = GetActiveObdiiCommands();

            while (_executeComputationThread)
            {
                ExecuteStateMachineEvent(ref obdiiCommands);
            }
        }

        /// <summary>
        /// The inner catches map each exception type to a state and rethrow. The outer catch traces
        /// it and zeroes failed-response counts, so no exception ends the loop. Device exceptions
        /// and ConnectionException lead to VehicleDisconnected; interface, no-data and
        /// J1939-disconnect exceptions lead to interface disconnected. While a unit update is
        /// pending, the setter records these as the resume state.
        /// </summary>
        private void ExecuteStateMachineEvent(ref ObdiiCommandList obdiiCommands)
        {
            try
            {
                try
                {
                    // Blocks until all three gates are set; StopDecoderStateMachine sets them to
                    // wake the thread for shutdown.
                    WaitForAllAllowReadingPulsesEvents();

                    // Reached after a shutdown wake-up, so the pass ends before any device work.
                    if (!_executeComputationThread)
                    {
                        return;
                    }

                    // Applies any pending unit change before the switch. While an update stays
                    // pending, the switch finds no matching case and does nothing.
                    ExecuteStateMachineEventToUpdateRoadSpeedUnits(obdiiCommands);

                    // If a gate was reset after the wait, the machine falls back to reconnecting
                    // to the vehicle, except while it is still connecting to the interface.
                    if (ComputationState != VciStateMachineState.ConnectingToVehicleCommunicationInterface)
                    {
                        if (!_garraRioOpenEvent.WaitOne(0) || !_wizardCompleteEvent.WaitOne(0) || !_vciEvent.WaitOne(0))
                        {
                            ComputationState = VciStateMachineState.ConnectingToVehicle;
                        }
                    }

                    // With no device, every pass reconnects the interface, whatever state was set
                    // before.
                    if (Device == null)
                    {
                        ComputationState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
                    }

                    switch (ComputationState)
                    {
                        case VciStateMachineState.ConnectingToVehicleCommunicationInterface:
                            ExecuteStateMachineEventConnectingToVehicleCommunicationInterface();
                            break;
                        case VciStateMachineState.ConnectingToVehicle:
                            ExecuteStateMachineEventConnectingToVehicle();
                            break;
                        case VciStateMachineState.QuerySupportedPids:
                            ExecuteStateMachineEventQuerySupportedPids();
                            break;
                        case VciStateMachineState.DetectingAvailableEcus:
                            ExecuteStateMachineEventDetectingAvailableEcus();
                            break;
                        case VciStateMachineState.DetectingAvailablePids:
                            ExecuteStateMachineEventDetectingAvailablePids();
                            break;
                        case VciStateMachineState.AcquireVin:
                            ExecuteStateMachineEventAcquireVin();
                            // The machine moves to Connected after a VIN attempt whether or not a
                            // VIN was read.
                            ComputationState = VciStateMachineState.Connected;
                            break;
                        case VciStateMachineState.Connected:
                            // The gates are checked again because they may have been reset since
                            // the wait at the top of the pass.
                            if (_executeComputationThread && AllAllowReadingPulsesEventsAreSet)
                            {
                                ExecuteStateMachineEventConnected(ref obdiiCommands);
                            }
                            break;
                        case VciStateMachineState.VehicleDisconnected:
                            ExecuteStateMachineEventVehicleDisconnected();
                            // A vehicle disconnect keeps the device and only retries the vehicle
                            // connection.
                            ComputationState = VciStateMachineState.ConnectingToVehicle;
                            break;
                        case VciStateMachineState.VehicleCommunicationInterfaceDisconnected:
                            ExecuteStateMachineEventVehicleCommunicationInterfaceDisconnected();
                            // An interface disconnect has just disposed the device, so the next
                            // pass opens a new one.
                            ComputationState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
                            break;
                    }
                }
                catch (ObdiiDeviceException)
                {
                    ComputationState = VciStateMachineState.VehicleDisconnected;
                    throw;
                }
                catch (CommunicationInterfaceException)
                {
                    ComputationState = VciStateMachineState.VehicleCommunicationInterfaceDisconnected;
                    throw;
                }
                catch (NoDataException)
                {
                    ComputationState = VciStateMachineState.VehicleCommunicationInterfaceDisconnected;
                    throw;
                }
                catch (J1939DeviceDisconnectedException)
                {
                    ComputationState = VciStateMachineState.VehicleCommunicationInterfaceDisconnected;
                    throw;
                }
                catch (ConnectionException)
                {
                    ComputationState = VciStateMachineState.VehicleDisconnected;
                    throw;
                }
            }
            catch (Exception ex)
            {
                TraceException(ex.Message, ex);
                obdiiCommands.SetFailedResponsesPropertyToZeroForAllCommandObjects();
            }
        }

        private void ExecuteStateMachineEventVehicleCommunicationInterfaceDisconnected()
        {
            // An empty VIN tells listeners the previous vehicle identity no longer applies.
            RaiseVehicleIdentificationNumberChangedEvent(string.Empty);

            var device = Device as ObdiiDevice;
            device?.ResetPidSupport();
            // Clears Device so the next pass reconnects from scratch.
            DisposeOfDeviceIfNecessary();
        }

        private void ExecuteStateMachineEventVehicleDisconnected()
        {
            // Only PID support is reset; the device stays connected for the retry.
            var device = Device as ObdiiDevice;
            device?.ResetPidSupport();
        }

        private void ExecuteStateMachineEventConnected(ref ObdiiCommandList obdiiCommands)
        {
            // Order matters: a J1939 device takes precedence, then WWH-OBD, then UDS, and any
            // other device falls to general PID polling.
            if (J1939AcquisitionMethodEnabledAndSupportedByAdapter)
            {
                ExecuteStateMachineEventConnectedJ1939();
            }
            else if (IsWwhObdConnection)
            {
                ExecuteStateMachineEventConnectedWwhObd();
            }
            else if (IsUdsConnection)
            {
                ExecuteStateMachineEventConnectedUds();
            }
            else
            {
                ExecuteStateMachineEventConnectedGeneral(ref obdiiCommands);
            }
        }

        private void ExecuteStateMachineEventConnectedGeneral(ref ObdiiCommandList obdiiCommands)
        {
            // May return a different list when the active list changed during the pass.
            obdiiCommands = ProcessObdiiCommandsAndAllowQuickStart(obdiiCommands);
        }

        private void ExecuteStateMachineEventConnectedUds()
        {
            ProcessUdsDidResponses(ConnectedJ2534ObdiiDevice);
        }

        private void ExecuteStateMachineEventConnectedWwhObd()
        {
            ProcessWwhObdResponses(ConnectedJ2534ObdiiDevice);
        }

        private void ExecuteStateMachineEventConnectedJ1939()
        {
            // Drains every queued J1939 message first; the VIN request retry runs only when J1939
            // VIN capture is enabled.
            GetReceiveProcessJ1939Message(ConnectedJ1939Device);

            if (!VinAcquisitionWithJ1939MethodsEnabled)
            {
                return;
            }
            ConnectedJ1939Device.RetrySendingRequestForVinIfNeeded(_runningValvivelOemVersionOfApplication);
        }

        private void ExecuteStateMachineEventAcquireVin()
        {
            // No device means no VIN attempt; the caller still moves to Connected.
            if (Device == null)
            {
                return;
            }

            // A J1939 device with J1939 VIN capture disabled skips acquisition entirely, so no VIN
            // event is raised.
            if (J1939AcquisitionMethodEnabledAndSupportedByAdapter && VinAcquisitionWithJ1939MethodsEnabled == false)
            {
                return;
            }

            Device.AcquireVin(_vinAcquisitionMethods, _runningValvivelOemVersionOfApplication);
            // The device's VIN is raised even when the attempt produced none.
            RaiseVehicleIdentificationNumberChangedEvent(Device.VehicleIdentificationNumber);
        }

        private void ExecuteStateMachineEventDetectingAvailablePids()
        {
            // The state is kept while DetectMoreSupportedPids returns true, so detection advances
            // one step per pass and gates, shutdown and unit updates can interleave with it.
            // Non-J2534 devices go straight to AcquireVin.
            var moveToNextState = true;
            var j2534ObdiiDevice = Device as J2534ObdiiDevice;
            if (j2534ObdiiDevice != null)
            {
                if (j2534ObdiiDevice.DetectMoreSupportedPids())
                {
                    moveToNextState = false;
                }
            }

            if (moveToNextState)
            {
                ComputationState = VciStateMachineState.AcquireVin;
            }
        }

        private void ExecuteStateMachineEventDetectingAvailableEcus()
        {
            var moveToNextState = true;
            // UDS connections also pass through here, and detection advances one step per pass
            // until AdvanceWwhObdDetection returns false.
            if (J2534ObdiiDeviceExists && ConnectedJ2534ObdiiDevice.AdvanceWwhObdDetection())
            {
                moveToNextState = false;
            }

            if (moveToNextState)
            {
                ComputationState = VciStateMachineState.DetectingAvailablePids;
            }
        }

        private void ExecuteStateMachineEventQuerySupportedPids()
        {
            // One round of support checks runs per pass until AllPidSupportChecksAreComplete;
            // devices that are not ObdiiDevice skip straight to AcquireVin.
            var obdDevice = Device as ObdiiDevice;
            if (obdDevice != null)
            {
                obdDevice.CheckSupportForMorePids();
                if (obdDevice.AllPidSupportChecksAreComplete)
                {
                    ComputationState = VciStateMachineState.AcquireVin;
                }
            }
            else
            {
                ComputationState = VciStateMachineState.AcquireVin;
            }
        }

        private void ExecuteStateMachineEventConnectingToVehicle()
        {
            try
            {
                // When there is no device or the vehicle test fails, a J1939 device younger than
                // ten seconds is given more time. For example, a device 4 s old sleeps 250 ms and
                // retries next pass, while one 12 s old throws. The throw is not caught here, so
                // ExecuteStateMachineEvent moves to interface disconnected.
                if ((Device == null || Device.TestVehicleConnection() == false))
                {
                    if (J1939AcquisitionMethodEnabledAndSupportedByAdapter &&
                        ConnectedJ1939Device.TimeSinceDeviceConnectionEstablished < TimeSpan.FromSeconds(10))
                    {
                        Thread.Sleep(250);
                        return;
                    }

                    var deviceExistsString = Device != null ? "is not" : "is";
                    Tracer.WriteLine(TraceLevel.Info, "In DecoderStateMachineState.ConnectingToVehicle, about to throw an exception : _device " + deviceExistsString + " null", true);
                    throw new CommunicationInterfaceException();
                }

                // We are connected to a vehicle. We can move to a new state.
                if (J1939AcquisitionMethodEnabledAndSupportedByAdapter)
                {
                    // We are connected to VCI with support for J1939. Go to AcquireVin state, ignoring DetectingAvailablePids and DetectingAvailableEcus
                    ComputationState = VciStateMachineState.AcquireVin;
                }
                else if (IsWwhObdConnection)
                {
                    // we are connected to a VCI that supports detecting ECUs
                    ComputationState = VciStateMachineState.DetectingAvailableEcus;
                    Tracer.WriteLine(TraceLevel.Info, "WWH-OBD ECU detection beginning shortly.", true);
                }
                else if (IsUdsConnection)
                {
                    ComputationState = VciStateMachineState.DetectingAvailableEcus;
                }
                else
                {
                    // we are connected to a VCI that does not need ECU detection, move to querying supported pids
                    ComputationState = VciStateMachineState.QuerySupportedPids;
                }
            }
            catch (ObdiiDeviceException)
            {
                // Only device exceptions try the next vehicle-type connection; a
                // ConnectionException is ignored and the same state is retried on the next pass.
                TryGoToNextState();
            }
            catch (ConnectionException)
            {
            }
        }

        private void ExecuteStateMachineEventConnectingToVehicleCommunicationInterface()
        {
            // Nothing is attempted unless all gates are set.
            if (AllAllowReadingPulsesEventsAreSet)
            {
                var timeStopwatch = Stopwatch.StartNew();
                Device = GetVciDevice();
                
                if (Device != null)
                {
                    RaiseVciDeviceNameChangedEvent(Device.Name);
                    ComputationState = VciStateMachineState.ConnectingToVehicle;
                }
                else
                {
                    // A failed attempt that returns quickly sleeps a full 200 ms to avoid a tight
                    // retry loop. For example, failing after 50 ms waits about 250 ms in total,
                    // while failing after 300 ms adds no sleep.
                    if (timeStopwatch.ElapsedMilliseconds < 200)
                    {
                        Thread.Sleep(200);
                    }
                }
            }
        }

        private void TryGoToNextState()
        {
            // Only with more than one connection. GetVciDevice has already advanced the index, so
            // reconnecting the interface uses the next connection. With one connection or no
            // vehicle type, the state is left as it is.
            if (VehicleType != null)
            {
                if (VehicleType.Connections.Count > 1)
                {
                    Tracer.WriteLine(TraceLevel.Info, "Connection to vehicle could not be confirmed, moving on to the next connection defined in the vehicle type definition", true);
                    DisposeOfDeviceIfNecessary();
                    ComputationState = VciStateMachineState.ConnectingToVehicleCommunicationInterface;
                }
            }
        }

        private void ProcessWwhObdResponses(J2534ObdiiDevice j2534ObdiiDevice)
        {
            // The logging setting is read once per poll and passed to the device.
            var loggingEnabled = _getObdLoggingEnabledFunction.Invoke();
            var commandList = j2534ObdiiDevice.GetWwhObdResponses(loggingEnabled, out var vinAcquired);

            // A VIN found in the responses is reported only when it is non-empty.
            if (StringTools.IsNotNullOrEmpty(vinAcquired))
            {
                RaiseVehicleIdentificationNumberChangedEvent(vinAcquired);
            }

            foreach (var obdiiBase in commandList)
            {
                RaiseNewPidValueReceivedEvent(obdiiBase);
            }
        }

        private void ProcessUdsDidResponses(J2534ObdiiDevice j2534ObdiiDevice)
        {
            var loggingEnabled = _getObdLoggingEnabledFunction.Invoke();
            // Same flow as the WWH-OBD responses, but through the device's UDS DID responses.
            var commandList = j2534ObdiiDevice.GetUdsDidResponses(loggingEnabled, out var vinAcquired);

            if (StringTools.IsNotNullOrEmpty(vinAcquired))
            {
                RaiseVehicleIdentificationNumberChangedEvent(vinAcquired);
            }

            foreach (var obdiiBase in commandList)
            {
                RaiseNewPidValueReceivedEvent(obdiiBase);
            }
        }

        private void GetReceiveProcessJ1939Message(J1939Device j1939Device)
        {
            // Reads until the queue is empty (null) or shutdown begins, so each pass handles every
            // buffered message.
            while (_executeComputationThread)
            {
                var j1939Message = j1939Device.ReadJ1939Message();
                if (j1939Message == null)
                {
                    break;
                }

                // Messages that fail either validation are dropped and reach no listener.
                if (j1939Message.CommonMessageFieldsAreValid && ReceivedJ1939MessageValidator.MainMessageFieldsValid(j1939Message))
                {
                    RaiseJ1939MessageToJ1939Listeners(j1939Message);

                    if (VinAcquisitionWithJ1939MethodsEnabled)
                    {
                        if (j1939Message is VehicleIdentificationMessage vin)
                        {
                            Tracer.WriteLine(TraceLevel.Info, "VIN received over J1939: " + vin.VehicleIdentificationNumber, true);
                            RaiseVehicleIdentificationNumberChangedEvent(vin.VehicleIdentificationNumber);
                        }

                        // A product identification number is reported as the VIN only in the OEM
                        // version and only when it is non-empty.
                        if (_runningValvivelOemVersionOfApplication &&
                            j1939Message is ProductIdentificationMessage productIdentification &&
                            !string.IsNullOrEmpty(productIdentification.ProductIdentificationNumber))
                        {
                            Tracer.WriteLine(TraceLevel.Info, "PIN received over J1939: " + productIdentification.ProductIdentificationNumber, true);
                            RaiseVehicleIdentificationNumberChangedEvent(productIdentification.ProductIdentificationNumber);
                        }
                    }
                }
            }
        }

        private void RaiseJ1939MessageToJ1939Listeners(ReceivedJ1939Message receivedJ1939Message)
        {
            // Listeners are called under the J1939 lock, so removals wait until delivery finishes.
            lock (_j1939MessageLock)
            {
                foreach (var listener in _j1939Listeners)
                {
                    listener.J1939MessageUpdate(receivedJ1939Message);
                }
            }
        }

        private ObdiiCommandList ProcessObdiiCommandsAndAllowQuickStart(ObdiiCommandList obdiiCommands)
        {
            // The live-testing request is sent before the list, on every pass; it is skipped
            // inside when no live command is set.
            SendReceiveProcessRequestMessage(LiveTestingObdiiCommand, ObdiiDataRequestType.LiveFeedbackDuringEditing);

            foreach (var obdiiPidLowerRequest in obdiiCommands)
            {
                if (!_executeComputationThread)
                {
                    // Then the VCI is not supposed to be communicating, exit this method.
                    return obdiiCommands;
                }

                // A reset gate stops the pass early; the list comes back unchanged.
                if (!AllAllowReadingPulsesEventsAreSet)
                {
                    break;
                }

                // A changed list ends the pass early. For example, with 10 commands and a change
                // seen before the 4th, three are requested and the new list is returned for the
                // next pass.
                var newCommandList = GetNewActiveCommandListIfUpdated();
                if (newCommandList != null)
                {
                    obdiiCommands = newCommandList;
                    break;
                }

                SendReceiveProcessRequestMessage(obdiiPidLowerRequest, ObdiiDataRequestType.Normal);
            }

            return obdiiCommands;
        }

        private void WaitForAllAllowReadingPulsesEvents()
        {
            // Blocks without a timeout until all three events are set.
            WaitHandle.WaitAll(new WaitHandle[] { _garraRioOpenEvent, _wizardCompleteEvent, _vciEvent });
        }

        private void SendReceiveProcessRequestMessage(IObdiiPidLowerRequest obdiiPidLowerRequest, ObdiiDataRequestType obdiiDataRequestType)
        {
            var obdiiDevice = Device as ObdiiDevice;
            // Proceeds only when Global.Assigned accepts both the request and the ObdiiDevice;
            // otherwise nothing is sent or raised.
            if (Global.Assigned(obdiiPidLowerRequest, obdiiDevice))
            {
                // The parameterizable request with Pid 0x00000002 receives the device's protocol
                // before it is sent.
                if (obdiiPidLowerRequest is IParameterizable requestNeedsCustomConfiguration && obdiiPidLowerRequest.Pid == 0x00000002)
                {
                    requestNeedsCustomConfiguration.SetParameters(new object[] { obdiiDevice.ObdiiProtocol });
                }
                var pidSupportStatus = obdiiDevice.PidSupport.GetPidSupportStatus((int)obdiiPidLowerRequest.Pid);
                var customObdiiPidLowerRequest = obdiiPidLowerRequest as ObdiiCustom;
                // Non-custom requests are always sent; custom ones are sent only when the device
                // reports the PID as Supported, and otherwise they are marked not supported.
                if (customObdiiPidLowerRequest == null || pidSupportStatus == PidSupportStatus.Supported)
                {
                    var rawResponse = obdiiDevice.PidRequest(obdiiPidLowerRequest, true);
                    // rawResponse will be null if it was a custom PID
                    if (rawResponse != null)
                    {
                        obdiiPidLowerRequest.InterpretRawResponseData(rawResponse);
                    }
                }
                else
                {
                    customObdiiPidLowerRequest.SetPidNotSupportedByDeviceState();
                }
                // The result is raised whether the request was sent, skipped or marked
                // unsupported.
                ReceiveProcessCommandObjectFinal(obdiiPidLowerRequest, obdiiDataRequestType);
            }
        }

        private void ReceiveProcessCommandObjectFinal(IObdiiPidLowerRequest obdiiPidLowerRequest, ObdiiDataRequestType obdiiDataRequestType)
        {
            // Normal requests go to the value callback, and live-editing requests go to the
            // live-editing callback.
            if (obdiiDataRequestType == ObdiiDataRequestType.Normal)
            {
                RaiseNewPidValueReceivedEvent(obdiiPidLowerRequest);
            }
            if (obdiiDataRequestType == ObdiiDataRequestType.LiveFeedbackDuringEditing)
            {
                RaiseNewLiveEditingPidValueReceivedEvent(obdiiPidLowerRequest);
            }
        }

        private void ExecuteStateMachineEventToUpdateRoadSpeedUnits(ObdiiCommandList obdiiCommands)
        {
            // The units are read under the lock and applied to both the local list and the stored
            // active list. The resume state is restored only if no newer units arrived. For
            // example, if SetRoadSpeedUnits(B) lands while A is applied, the references differ and
            // B is applied on the next pass.
            if (_computationState == VciStateMachineState.UpdateRoadSpeedUnits)
            {
                UnitBase units;
                lock (_computationStateLock)
                {
                    units = _updatedRoadSpeedUnits;
                }
                obdiiCommands.SetRoadSpeedUnitsForAllCommandObjects(units);
                lock (_activeObdiiCommandsLock)
                {
                    _customObdiiStoringClass.SetRoadSpeedUnitsForAllCommandObjects(units);
                }
                VciStateMachineState resumeState;
                lock (_computationStateLock)
                {
                    // A newer unit change arrived meanwhile; it is applied on the next pass.
                    if (!ReferenceEquals(units, _updatedRoadSpeedUnits))
                    {
                        return;
                    }
                    if (_resumeComputationStateMachineState == _computationState)
                    {
                        // The outer handler in ExecuteStateMachineEvent catches this like any
                        // other exception, and the state stays UpdateRoadSpeedUnits.
                        throw new Exception("OBD Decoder resume state was set incorrectly.");
                    }
                    resumeState = _resumeComputationStateMachineState;
                    _computationState = resumeState;
                }
                // Listeners are told about the resumed state outside the lock.
                RaiseVciStateMachineStateListenerEvents(resumeState);
            }
        }

        private ConnectedVciDevice GetVciDevice()
        {
            // Uses the current vehicle-type connection, or null when none applies.
            var connectedDevice = _userSelectedVciAndProtocol.ConnectToVehicleCommunicationInterface(_getObdLoggingEnabledFunction, _advancedConfiguration, _messageSendingThrottle, NextVehicleTypeConnectionToTry);
            // The index advances after every attempt, successful or not. With two connections, the
            // first attempt uses index 0 and the next one uses index 1.
            MoveToNextVehicleTypeConnection();

            return connectedDevice;
        }

        private void StopDecoderStateMachine()
        {
            // Cancel any active ELM327 communications.
            ElmDevice.CancellationSource.Cancel();

            // Cancels ELM327 work and clears the run flag. It then sets all three gates so a
            // blocked wait returns, and joins for 3 s. A thread still alive gets more time if an
            // ELM method is running or the supported-PID flag is set; otherwise it is aborted.
            if (_communicationHandlerThread != null)
            {
                // Give the thread ample opportunity to wind-down, 
                // but then stop the thread forcefully if it is taking too long.
                if (_communicationHandlerThread.IsAlive)
                {
                    _executeComputationThread = false;
                    // These gates stay set after shutdown.
                    _garraRioOpenEvent.Set();
                    _wizardCompleteEvent.Set();
                    _vciEvent.Set();

                    var sendReceiveTimeout = TimeSpan.FromSeconds(3);
                    _communicationHandlerThread.Join(sendReceiveTimeout);
                    if (_communicationHandlerThread.IsAlive)
                    {
                        if (ElmDevice.MethodExecuting || _checkSupportedPids.Value)
                        {
                            WaitForCommunicationDecoderStateMachineToClose();
                        }
                        else
                        {
                            Tracer.WriteLine(TraceLevel.Warning, "OBD decoder took too long to close, forcibly stopping it.", true);
                            _communicationHandlerThread.Abort();
                        }
                    }
                }
            }
            // Runs even when no thread was started, so a connected device is always released.
            DisposeOfDeviceIfNecessary();
        }

        private void WaitForCommunicationDecoderStateMachineToClose()
        {
            // Waits up to 3 more seconds, then traces and flushes a warning, then joins with no
            // time limit.
            var oneFourthWaitTime = TimeSpan.FromSeconds(3);
            _communicationHandlerThread.Join(oneFourthWaitTime);
            if (_communicationHandlerThread.IsAlive)
            {
                Tracer.WriteLine(TraceLevel.Warning, "Abnormal amount of time expended waiting for OBD Decoder to close down.", true);
                Tracer.Flush();
                _communicationHandlerThread.Join(); // Now wait as long as it takes to complete
                Tracer.WriteLine(TraceLevel.Warning, "OBD Decoder closed down successfully.", true);
            }
        }

        private void DisposeOfDeviceIfNecessary()
        {
            // The device is captured first. Device is cleared in finally even if Dispose throws,
            // so the typed views are cleared too.
            var device = Device;
            try
            {
                if (device == null)
                {
                    return;
                }
                device.Dispose();
            }
            finally
            {
                Device = null;
            }
        }
    }
}
