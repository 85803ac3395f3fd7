/*
 * Turns a tachometer source into RPM, road speed and gear notifications for subscribed listeners.
 * The tach input type picks the path. A square-wave signal passed to Update is gathered in a
 * rolling capture buffer and its frequency turned into RPM. A static RPM is re-sent on each
 * Update. OBD and electric-vehicle-via-OBD inputs get RPM and speed pushed in by a vehicle
 * communication interface handler through PID and J1939 callbacks. Road speed is either worked out
 * from RPM and the current gear, or taken from the vehicle, in which case the gear is inferred
 * from RPM and speed. ConnectVci creates the handler; DisconnectVci, a change of VCI settings or a
 * change of tach input tears it down, and handler listeners are told on both creation and removal.
 */
using System;
using System.Diagnostics;
using System.Threading;
using TorleLia.BrivaVik.Core.Units;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Automotive.Signal_Measurements;
using Velbebex.Common;
using Velbebex.Devices;
using RP1210.J1939Messages.Received;
using RP1210.J1939Messages.Received.PreferredVehicleSpeed;
using BrivaVik.Signals;
using BrivaVik.Units;
using QuavoRix.EventTypes;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;
using RoadSpeed = TorleLia.BrivaVik.Core.Units.RoadSpeedUnits;

namespace NoiseVibrationHarshness.Tach
{
    public partial class TachController : IVciCommunicationHandlerListener, ITachController, IDisposable, IJ1939Listener
    {
        /// <summary>
        /// Besides holding the editor, the code mirrors the selected gear into it when it is an
        /// AdvancedPowertrainEditor, and subscribes it to tach input changes when it implements
        /// ITachInputChangedListener.
        /// </summary>
        private readonly IPowertrainEditor VehicleDatabaseControl;
        private readonly IVibrationSettings VibrationSettings;
        /// <summary>
        /// Assigned only when the features lookup behaviour is a FeaturesLookupBehaviour; otherwise
        /// it stays null for the life of the controller.
        /// </summary>
        private readonly J1939VehicleSpeedExtractor PreferredVehicleSpeedExtractor;
        private readonly IPowertrain Powertrain;

        private VciCommunicationHandler VciHandler;
        /// <summary>
        /// Guards CaptureBuffer between Update, which fills it, and SetTachInputType, which clears
        /// it.
        /// </summary>
        private readonly object CaptureLock = new object();
        /// <summary>
        /// Last RPM received from the vehicle interface, used with CurrentVehicleSpeed to infer the
        /// gear; the square and static paths raise RPM without storing it here.
        /// </summary>
        private double Rpm;
        private VehicleSpeed CurrentVehicleSpeed;
        /// <summary>
        /// Rolling window of square-wave samples; null means it is rebuilt on the next square-wave
        /// Update.
        /// </summary>
        private Signal CaptureBuffer;
        /// <summary>
        /// Divisor in the frequency-to-RPM conversion; starts at 1.0, so each pulse counts as one
        /// revolution until SetPulsesPerRevolution is called.
        /// </summary>
        private double PulsesPerRevolution;
        /// <summary>
        /// Reported as the RPM on every Update while the input type is Static.
        /// </summary>
        private double StaticRpm;

        private Action<VehicleSpeed> _roadSpeedChanged;
        private Action<double> _rpmChanged;
        private Action<int> _gearChanged;
        private Action<VciCommunicationHandler> _onVciCommunicationHandlerChanged;
        private Action<TachInputTypes> _onTachInputChanged;
        /// <summary>
        /// Remembers which J1939 speed message type was last traced, so the switch message is
        /// written once per change of type rather than per message.
        /// </summary>
        private string _previousMessageReceivedAcronym = string.Empty;
        private ValueChangedEventHandler<VciConnectedState> _vciConnectedStateChanged;
        private VciAndProtocol _vciSettings;
        private VciConnectedState _state;
        private VehicleType _vehicleType;
        private int _currentGear;
        /// <summary>
        /// Starts as Static; every listener added later is immediately handed the current value.
        /// </summary>
        private TachInputTypes _tachInput = TachInputTypes.Static;
        /// <summary>
        /// The tach input listeners are added last, and each one is called back at once with the
        /// current input type, so they start in sync.
        /// </summary>
        public TachController(IPowertrain powertrain, IPowertrainEditor vehicleDatabaseControl,
            IVibrationSettings vibrationSettings)
        {
            Powertrain = powertrain;
            VehicleDatabaseControl = vehicleDatabaseControl;
            PulsesPerRevolution = 1.0;
            VibrationSettings = vibrationSettings;
            // GetPreferredJ1939Acronyms gives null for an empty feature list, so the extractor is
            // then built with null rather than an empty array.
            if (vibrationSettings.FeaturesLookupBehavior is FeaturesLookupBehaviour)
            {
                var acronyms = GetPreferredJ1939Acronyms();
                PreferredVehicleSpeedExtractor = new J1939VehicleSpeedExtractor(acronyms);
            }

            if (Powertrain != null)
                Powertrain.PowertrainChanged += OnPowertrainChanged;

            // VibrationSettings is subscribed unconditionally; the editor only if it implements
            // the listener interface.
            AddTachInputChangedListener(VibrationSettings);

            if (VehicleDatabaseControl is ITachInputChangedListener tachController)
                AddTachInputChangedListener(tachController);
        }

        /// <summary>
        /// All six event accessors use the same lock-free pattern: read the current delegate, build
        /// the combined one, and swap it in only if the field still holds what was read, otherwise
        /// retry with the newer value, so concurrent subscriptions are not lost.
        /// </summary>
        public event Action<VehicleSpeed> RoadSpeedChanged
        {
            add
            {
                Action<VehicleSpeed> action = _roadSpeedChanged;
                Action<VehicleSpeed> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _roadSpeedChanged, (Action<VehicleSpeed>)Delegate.Combine(comparand, value), comparand);
                } while (action != comparand);
            }
            // Delegate.Remove drops the last matching invocation of value; removing a handler that
            // was never added leaves the list unchanged and the loop ends after one pass.
            remove
            {
                Action<VehicleSpeed> action = _roadSpeedChanged;
                Action<VehicleSpeed> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _roadSpeedChanged, (Action<VehicleSpeed>)Delegate.Remove(comparand, value), comparand);
                } while (action != comparand);
            }
        }
        public event Action<double> RpmChanged
        {
            add
            {
                Action<double> action = _rpmChanged;
                Action<double> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _rpmChanged, (Action<double>)Delegate.Combine(comparand, value), comparand);
                } while (action != comparand);
            }
            remove
            {
                Action<double> action = _rpmChanged;
                Action<double> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _rpmChanged, (Action<double>)Delegate.Remove(comparand, value), comparand);
                } while (action != comparand);
            }
        }
        public event Action<int> GearChanged
        {
            add
            {
                Action<int> action = _gearChanged;
                Action<int> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _gearChanged, (Action<int>)Delegate.Combine(comparand, value), comparand);
                } while (action != comparand);
            }
            remove
            {
                Action<int> action = _gearChanged;
                Action<int> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _gearChanged, (Action<int>)Delegate.Remove(comparand, value), comparand);
                } while (action != comparand);
            }
        }
        public event Action<VciCommunicationHandler> OnVciCommunicationHandlerChanged
        {
            add
            {
                Action<VciCommunicationHandler> action = _onVciCommunicationHandlerChanged;
                Action<VciCommunicationHandler> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _onVciCommunicationHandlerChanged, (Action<VciCommunicationHandler>)Delegate.Combine(comparand, value), comparand);
                } while (action != comparand);
            }
            remove
            {
                Action<VciCommunicationHandler> action = _onVciCommunicationHandlerChanged;
                Action<VciCommunicationHandler> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _onVciCommunicationHandlerChanged, (Action<VciCommunicationHandler>)Delegate.Remove(comparand, value), comparand);
                } while (action != comparand);
            }
        }
        public event Action<TachInputTypes> TachInputChanged
        {
            add
            {
                Action<TachInputTypes> action = _onTachInputChanged;
                Action<TachInputTypes> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _onTachInputChanged, (Action<TachInputTypes>)Delegate.Combine(comparand, value), comparand);
                } while (action != comparand);
            }
            remove
            {
                Action<TachInputTypes> action = _onTachInputChanged;
                Action<TachInputTypes> comparand;
                do
                {
                    comparand = action;
                    action = Interlocked.CompareExchange(ref _onTachInputChanged, (Action<TachInputTypes>)Delegate.Remove(comparand, value), comparand);
                } while (action != comparand);
            }
        }
        public event ValueChangedEventHandler<VciConnectedState> VciConnectedStateChanged
        {
            add
            {
                ValueChangedEventHandler<VciConnectedState> valueChangedEventHandler = _vciConnectedStateChanged;
                ValueChangedEventHandler<VciConnectedState> valueChangedEventHandler2;
                do
                {
                    valueChangedEventHandler2 = valueChangedEventHandler;
                    valueChangedEventHandler = Interlocked.CompareExchange(ref _vciConnectedStateChanged, (ValueChangedEventHandler<VciConnectedState>)Delegate.Combine(valueChangedEventHandler2, value), valueChangedEventHandler2);
                } while (valueChangedEventHandler != valueChangedEventHandler2);
            }
            remove
            {
                ValueChangedEventHandler<VciConnectedState> valueChangedEventHandler = _vciConnectedStateChanged;
                ValueChangedEventHandler<VciConnectedState> valueChangedEventHandler2;
                do
                {
                    valueChangedEventHandler2 = valueChangedEventHandler;
                    valueChangedEventHandler = Interlocked.CompareExchange(ref _vciConnectedStateChanged, (ValueChangedEventHandler<VciConnectedState>)Delegate.Remove(valueChangedEventHandler2, value), valueChangedEventHandler2);
                } while (valueChangedEventHandler != valueChangedEventHandler2);
            }
        }
        public int CurrentGear
        {
            get
            {
                return _currentGear;
            }
            set
            {
                // Values equal to the current gear, negative, or above the transmission's gear
                // count are ignored; 0 is accepted. For example, with GearCount 6, setting 7 is
                // dropped and setting 0 is kept. Powertrain is read here, so it must be non-null
                // whenever a different gear is set.
                if (_currentGear == value || value < 0 || value > Powertrain.Transmission.GearCount)
                    return;

                _currentGear = value;
                // Listeners hear the new gear before the advanced editor's selection is updated.
                _gearChanged?.Invoke(CurrentGear);
                if (VehicleDatabaseControl is AdvancedPowertrainEditor advancedEditor)
                    advancedEditor.SelectedGear = value;
            }
        }
        public VciAndProtocol VciSettings
        {
            get => _vciSettings;
            set
            {
                // Only a real change, as judged by VciAndProtocol.Compare, tears down the current
                // handler; the new settings take effect on the next ConnectVci, since the setter
                // does not reconnect.
                if (!VciAndProtocol.Compare(_vciSettings, value))
                {
                    Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info,"VCI Settings Applied.", true);
                    DisconnectVci();
                    _vciSettings = value;
                }
            }
        }
        public VehicleType VehicleType
        {
            get => _vehicleType;
            set => _vehicleType = value;
        }
        public VciConnectedState VciConnectedState
        {
            get => _state;
            // Raises VciConnectedStateChanged only on an actual change, carrying both the old and
            // the new state.
            private set
            {
                if (_state != value)
                {
                    VciConnectedState oldValue = _state;
                    _state = value;
                    OnVciConnectedStateChanged(new ValueChangedEventArgs<VciConnectedState>(oldValue, _state));
                }
            }
        }
        public RoadSpeedCalculator RoadSpeedCalculator { get; set; }
        public string DeviceName => VciHandler?.DeviceName ?? string.Empty;
        /// <summary>
        /// Resolved from the common options on each access, so it follows changes to the
        /// unit.roadspeed option without any cached copy.
        /// </summary>
        private static UnitBase RoadSpeedUnits =>
            ((Unit)SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed").Value).Base;
        /// <summary>
        /// True only for CVT or Hybrid transmissions and false when there is no powertrain; in that
        /// case road speed is not derived from RPM and the gear is not inferred.
        /// </summary>
        private bool UsingNonContinuousGearType =>
            Powertrain != null && (Powertrain.Transmission.GearType == TransmissionGearType.CVT ||
            Powertrain.Transmission.GearType == TransmissionGearType.Hybrid);
        /// <summary>
        /// True when the settings ask for road speed to be calculated and the transmission has
        /// discrete gears; vehicle-reported speed is then ignored.
        /// </summary>
        private bool WeAreCalculatingSpeedFromRpm =>
            VibrationSettings.CalculateRoadSpeed && !UsingNonContinuousGearType;
        /// <summary>
        /// Subscribes, then calls the listener right away with the current input type so it does
        /// not wait for the next change.
        /// </summary>
        public void AddTachInputChangedListener(ITachInputChangedListener listener)
        {
            TachInputChanged += listener.OnTachInputChanged;
            listener.OnTachInputChanged(_tachInput);
        }
        public void RemoveTachInputChangedListener(ITachInputChangedListener listener)
        {
            TachInputChanged -= listener.OnTachInputChanged;
        }
        /// <summary>
        /// The listener is told the current handler at once, which is null when none is connected.
        /// </summary>
        public void AddVciCommunicationHandlerChangedListener(IVciCommunicationHandlerChangedListener listener)
        {
            OnVciCommunicationHandlerChanged += listener.OnVciCommunicationHandlerChanged;
            listener.OnVciCommunicationHandlerChanged(VciHandler);
        }
        public void RemoveVciCommunicationHandlerChangedListener(IVciCommunicationHandlerChangedListener listener)
        {
            OnVciCommunicationHandlerChanged -= listener.OnVciCommunicationHandlerChanged;
        }
        public void AdvancedConfigurationFromApplicationDataFolderHasBeenUpdated()
        {
            RecreateVciCommunicationHandler();
        }
        /// <summary>
        /// Builds the handler again from the current settings (after the advanced configuration changed).
        /// </summary>
        public void RecreateVciCommunicationHandler()
        {
            // Only reconnects when a handler already exists; ConnectVci disposes it and builds a
            // new one from the current settings, and nothing happens while disconnected.
            if (VciHandler != null)
                ConnectVci();
        }
        public void SetTachInputType(TachInputTypes newType)
        {
            if (newType != _tachInput)
            {
                _tachInput = newType;
                UpdateTachInputSubscribers(newType);
                // Dropping the buffer under the lock makes the next square-wave Update start a
                // fresh capture instead of mixing in samples taken under the old input.
                lock (CaptureLock)
                    CaptureBuffer = null;

                // Any handler is torn down as in DisconnectVci, so handler listeners are told and
                // the connected state is reset.
                if (VciHandler != null)
                {
                    DisconnectVci();
                }
            }
        }
        /// <summary>
        /// Sets the state to Disconnected even when no handler existed, which raises the event only
        /// if the state was something else.
        /// </summary>
        public void DisconnectVci()
        {
            Tracer.WriteLine(TraceLevel.Info, "Invoke: DisconnectVci()", true);

            RemoveAndDisposeOfAnyVciCommunicationHandler();

            VciConnectedState = VciConnectedState.Disconnected;
        }

        public void ConnectVci()
        {
            Tracer.WriteLine(TraceLevel.Info, "Invoke: ConnectVci()", true);

            // Any existing handler is disposed first, so two handlers never coexist. A new one is
            // created only for inputs that use the vehicle interface, when the GUI is not
            // suppressed and settings are present; otherwise no handler is created and the state
            // is not changed further in this method.
            RemoveAndDisposeOfAnyVciCommunicationHandler();

            VciConnectedState = VciConnectedState.Connecting;

            if (_tachInput.UsesVehicleCommunicationInterface())
            {
                Tracer.WriteLine(TraceLevel.Info, "TachInputType.UsesVehicleCommunicationInterface: true", true);
                if (!ErrorMessageHandler.SuppressGraphicalUserInterface && VciSettings != null)
                {
                    CreateVciCommunicationHandler(VciSettings, VehicleType);
                }
            }
        }

        /// <summary>
        /// Dispatches on the current tach input type; OBD-based inputs get their values through the
        /// callbacks, so for them only the gear is re-raised here.
        /// </summary>
        public void Update(Signal optronicSignal)
        {
            if (_tachInput == TachInputTypes.Square)
            {
                if (optronicSignal == null || optronicSignal.Data == null)
                    return;

                double rpm;
                lock (CaptureLock)
                {
                    // A change of sample interval makes the existing buffer incompatible, so it is
                    // discarded and rebuilt.
                    if (CaptureBuffer != null && CaptureBuffer.ScaleX != optronicSignal.ScaleX)
                        CaptureBuffer = null;

                    if (CaptureBuffer == null)
                    {
                        // Capacity is 0.5 / ScaleX samples, truncated; for example, a ScaleX of
                        // 0.0001 gives 5000 samples.
                        var n = (int)(0.5 / optronicSignal.ScaleX);
                        CaptureBuffer = optronicSignal.CloneEmpty(n);
                        CaptureBuffer.Start = 0;
                        CaptureBuffer.Length = 0;
                    }

                    ((Signal1)CaptureBuffer).WriteC(optronicSignal.Data);
                    ((Signal1)CaptureBuffer).UnwrapC();

                    // When the captured Y range spans less than 0.5, the frequency is taken as 0
                    // instead of being measured, so a flat or low-amplitude capture reads 0 RPM.
                    double frequency = CaptureBuffer.RangeY.Length < 0.5 ? 0 :
                        Velbebex.Automotive.Signal_Measurements.Frequency.Measurement(SignalF.Convert(CaptureBuffer));

                    // Example: 50 Hz with 2 pulses per revolution gives 60 * 50 / 2 = 1500 RPM. A
                    // NaN result, such as 0 Hz with 0 pulses, is reported as 0.
                    rpm = 60 * frequency / PulsesPerRevolution;
                    if (double.IsNaN(rpm))
                        rpm = 0;

                    // RPM listeners run while CaptureLock is held.
                    RaiseRpmChanged(rpm);
                }

                // Road speed and gear are raised outside the lock, and only for transmissions with
                // discrete gears, using the RPM just computed and the current gear.
                if (!UsingNonContinuousGearType)
                {
                    RaiseRoadSpeedChanged(CalculateVehicleSpeedFromRpm(rpm));
                    UpdateGear(CurrentGear);
                }
            }
            else if (_tachInput == TachInputTypes.Static)
            {
                RaiseRpmChanged(StaticRpm);

                if (!UsingNonContinuousGearType)
                {
                    RaiseRoadSpeedChanged(CalculateVehicleSpeedFromRpm(StaticRpm));
                    UpdateGear(CurrentGear);
                }
            }
            else if (_tachInput.UsesVehicleCommunicationInterface() && VibrationSettings.CalculateRoadSpeed)
            {
                UpdateGear(CurrentGear);
            }
        }
        public void SetRoadSpeedUnits(UnitBase unitBase)
        {
            VciHandler?.SetRoadSpeedUnits(unitBase);
        }
        /// <summary>
        /// The zero speed is expressed in whatever unit the common options currently select.
        /// </summary>
        public void SetRpmAndRoadSpeedToZero()
        {
            RaiseRpmChanged(0);
            RaiseRoadSpeedChanged(new VehicleSpeed(0, RoadSpeedUnits));
        }
        /// <summary>
        /// Uses the last vehicle-reported RPM and speed. The gear changes only when the calculator
        /// reports a match, and the CurrentGear setter still applies its range check.
        /// </summary>
        public void UpdateGear()
        {
            if (RoadSpeedCalculator.GearRatio(Rpm, CurrentVehicleSpeed, out int gear))
                CurrentGear = gear;
        }
        /// <summary>
        /// Engine controller messages carry RPM. Every other J1939 message is offered to the
        /// preferred-speed extractor, which yields null for messages it does not take as speed.
        /// </summary>
        public void J1939MessageUpdate(ReceivedJ1939Message receivedJ1939Message)
        {
            if (receivedJ1939Message is ElectronicEngineController1Message electronicEngineController1Message)
            {
                UpdateRpm(electronicEngineController1Message.Rpm);
            }
            else
            {
                var currentRoadSpeedUnits = RoadSpeedUnits;
                // True only when the configured unit's name equals the Mph name; any other unit,
                // including km/h, gives false.
                var useMilesPerSecond =
                    currentRoadSpeedUnits.Name == RoadSpeed.Mph.Name;
                var speed = PreferredVehicleSpeedExtractor
                    .GetVehicleSpeedFromPreferredMessageType(receivedJ1939Message, useMilesPerSecond);
                if (speed != null)
                {
                    // Traces a switch only when OBD logging is on and the message acronym differs
                    // from the last one traced.
                    if (VibrationSettings.ObdLoggingEnabled &&
                        _previousMessageReceivedAcronym != receivedJ1939Message.Acronym)
                    {
                        Velbebex.Common.Tracer.WriteLine(System.Diagnostics.TraceLevel.Info,"Switched to consuming J1939 vehicle speed messages of type " +
                            receivedJ1939Message.FullName + ".", true);
                        _previousMessageReceivedAcronym = receivedJ1939Message.Acronym;
                    }

                    // The speed is passed on with the unit from the common options, matching the
                    // flag given to the extractor.
                    UpdateVehicleSpeed(speed.Value, currentRoadSpeedUnits);
                }
            }
        }
        /// <summary>
        /// The two checks are independent, so a request is tested as both an RPM request and a
        /// speed request.
        /// </summary>
        public void NewPidValueReceived(IObdiiPidLowerRequest request)
        {
            if (request is ObdiiRpm rpmRequest)
            {
                UpdateRpm(rpmRequest.Result);
            }
            if (request is ObdiiVehicleSpeed speedRequest)
            {
                UpdateVehicleSpeed(speedRequest.Result, speedRequest.Units);
            }
        }
        public void NewLiveEditingPidValueReceived(IObdiiPidLowerRequest aRequest)
        {
        }
        public void CapturingListUpdated()
        {
        }
        public void VehicleIdentificationNumberChanged(string vin)
        {
        }
        public void VciDeviceNameChanged(string name)
        {
        }
        public void Dispose()
        {
            Tracer.WriteLine(TraceLevel.Info, "TachController: Dispose()", true);

            // Standard dispose pattern: managed cleanup runs here, and finalization is suppressed
            // afterwards.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
        public void RemoveEventListener(ITachControllerListener listener)
        {
            RpmChanged -= listener.UpdateRpm;
            RoadSpeedChanged -= listener.UpdateRoadSpeed;
            GearChanged -= listener.UpdateGear;
        }

        public void AddEventListener(ITachControllerListener listener)
        {
            RpmChanged += listener.UpdateRpm;
            RoadSpeedChanged += listener.UpdateRoadSpeed;
            GearChanged += listener.UpdateGear;
        }

        public void SetPulsesPerRevolution(double value)
        {
            PulsesPerRevolution = value;
        }

        public void SetStaticRpm(double rpm)
        {
            StaticRpm = rpm;
        }

        internal void RaiseRpmChanged(double a)
        {
            _rpmChanged?.Invoke(a);
        }

        /// <summary>
        /// Speeds are converted to the unit chosen in the common options before any listener sees
        /// them, so callers may raise either mph or km/h.
        /// </summary>
        internal void RaiseRoadSpeedChanged(VehicleSpeed a)
        {
            a = MakeSpeedUnitsAlignWithCommonOptions(a);
            _roadSpeedChanged?.Invoke(a);
        }

        /// <summary>
        /// Unsubscribes from the powertrain and from the editor's tach input events, then disposes
        /// any handler; nothing is done for a finalizer call.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Powertrain != null)
                    Powertrain.PowertrainChanged -= OnPowertrainChanged;

                if (VehicleDatabaseControl is ITachInputChangedListener tachInputChangedListener)
                    RemoveTachInputChangedListener(tachInputChangedListener);

                RemoveAndDisposeOfAnyVciCommunicationHandler();
            }
        }

        /// <summary>
        /// Raises the state change with this controller as the sender.
        /// </summary>
        protected void OnVciConnectedStateChanged(ValueChangedEventArgs<VciConnectedState> valueChangedEventArgs)
        {
            if (_vciConnectedStateChanged != null)
            {
                _vciConnectedStateChanged(this, valueChangedEventArgs);
            }
        }
        /// <summary>
        /// Writes one trace line per capture flag, in the same order as the parameters, reporting
        /// either enabled or disabled.
        /// </summary>
        private static void EmitVinCaptureSettings(bool obdiiVinsEnabled, bool wwhObdVinsEnabled,
            bool j1939VinsEnabled, bool udsPinEnabled, bool kwp2000VinsEnabled)
        {
            if (obdiiVinsEnabled)
                Tracer.WriteLine(TraceLevel.Info, "OBDII VIN capture enabled (c7714c2c-14b1-4164-91fa-820ed8d2fd78)", true);
            else
                Tracer.WriteLine(TraceLevel.Info, "Disabled: c7714c2c-14b1-4164-91fa-820ed8d2fd78", true);

            if (wwhObdVinsEnabled)
                Tracer.WriteLine(TraceLevel.Info, "UDS on CAN VIN capture enabled (302090e5-fdbe-4a78-a4d2-490fa6420e0a)", true);
            else
                Tracer.WriteLine(TraceLevel.Info, "Disabled: 302090e5-fdbe-4a78-a4d2-490fa6420e0a", true);

            if (j1939VinsEnabled)
                Tracer.WriteLine(TraceLevel.Info, "J1939 VIN capture enabled (0a293036-438e-42c9-88e9-6a8f4c85242e)", true);
            else
                Tracer.WriteLine(TraceLevel.Info, "Disabled: 0a293036-438e-42c9-88e9-6a8f4c85242e", true);

            if (udsPinEnabled)
                Tracer.WriteLine(TraceLevel.Info, "UDS PIN On CAN capture enabled (c3d5ab53-06cb-4a4c-857b-ff459ce4f1dc)", true);
            else
                Tracer.WriteLine(TraceLevel.Info, "Disabled: c3d5ab53-06cb-4a4c-857b-ff459ce4f1dc", true);

            if (kwp2000VinsEnabled)
                Tracer.WriteLine(TraceLevel.Info, "KWP2000 PIN on ISO15765 enabled (a6b85db2-7444-4c17-89df-9fac39717be7)", true);
            else
                Tracer.WriteLine(TraceLevel.Info, "Disabled: a6b85db2-7444-4c17-89df-9fac39717be7", true);
        }
        /// <summary>
        /// Returns null instead of an empty array when the feature list has no entries.
        /// </summary>
        private static string[] GetPreferredJ1939Acronyms()
        {
            var acronyms = FeaturesLookup.GetFeatureList("J1939PreferredMessageTypes", false);
            if (acronyms.Length == 0)
                acronyms = null;
            return acronyms;
        }
        /// <summary>
        /// Converts only between km/h and mph, and only when the option selects the other of the
        /// two; for example, 100 km/h with mph selected becomes about 62.1 mph. Any other pairing
        /// is returned unchanged.
        /// </summary>
        private static VehicleSpeed MakeSpeedUnitsAlignWithCommonOptions(VehicleSpeed a)
        {
            var roadSpeedOption =
             SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed");
            var isMph = roadSpeedOption.Value is RoadSpeedMph;
            var isKph = roadSpeedOption.Value is RoadSpeedKph;
            if (a.UnitsAreKilometersPerHour && isMph)
                a = a.AsMilesPerHour;

            if (a.UnitsAreMilesPerHour && isKph)
                a = a.AsKilometersPerHour;
            return a;
        }
        /// <summary>
        /// A new powertrain resets the gear to 0 and reports zero speed, because the old gear and
        /// speed no longer apply to it.
        /// </summary>
        private void OnPowertrainChanged(object sender, EventArgs e)
        {
            CurrentGear = 0;
            var speed = new VehicleSpeed(0, RoadSpeedUnits);
            RaiseRoadSpeedChanged(speed);
        }
        private void UpdateTachInputSubscribers(TachInputTypes tachInputType)
        {
            Tracer.WriteLine(TraceLevel.Info, $"Tach Input Changed To: {tachInputType:F}", true);
            _onTachInputChanged?.Invoke(tachInputType);
        }
        /// <summary>
        /// Reads capture flags and the throttle rate from the features lookup, traces them, picks
        /// an advanced configuration, builds the handler, and then announces it.
        /// </summary>
        private void CreateVciCommunicationHandler(VciAndProtocol vciSettings, VehicleType vehicleType)
        {
            var lookup = FeaturesLookup.GetInstance();
            var obdiiVinCaptureEnabled = lookup.GetFeatureBool("ObdiiVinCaptureEnabled", true);
            var wwhObdVinCaptureEnabled = lookup.GetFeatureBool("WwhObdVinCaptureEnabled", true);
            var j1939VinCaptureEnabled = lookup.GetFeatureBool("J1939VinCaptureEnabled", true);
            // Defaults when the feature is absent: OBDII, WWH-OBD, J1939 and UDS-on-CAN VIN
            // capture on; KWP2000 PIN and UDS PIN off; 40 outgoing J2534 requests per second.
            var kwp2000PinOnIso15765Enabled = lookup.GetFeatureBool("Kwp2000PinOnIso15765Enabled", false);
            var numberOfOutgoingRequestsAllowedPerSecondForJ2534 =
                lookup.GetFeatureDouble("NumberOfOutgoingRequestsAllowedPerSecondForJ2534", 40.0);
            var udsOnCanVinCaptureEnabled = lookup.GetFeatureBool("UdsOnCanVinCaptureEnabled", true);
            var udsPinEnabled = lookup.GetFeatureBool("UdsPinOnCanCaptureEnabled", false);
            EmitVinCaptureSettings(obdiiVinCaptureEnabled, udsOnCanVinCaptureEnabled, j1939VinCaptureEnabled,
                udsPinEnabled, kwp2000PinOnIso15765Enabled);
            var oemType = lookup.GetFeature("OemType");
            Tracer.WriteLine(TraceLevel.Info, $"OemType: {oemType}", true);
            // An unrecognised OemType leaves the default enum value, so it is never treated as the
            // Valvivel version.
            Enum.TryParse(oemType, out OemType oemTypeConstant);
            var valvivelVersion = oemTypeConstant == OemType.ValvivelVersion;

            // Fallback order: the watched configuration file, then the OEM settings, then the
            // built-in default, so a configuration is always provided as long as the default is
            // non-null.
            var advancedConfiguration = AdvancedConfigurationWatcher.Instance.GetConfiguration() ??
                AdvancedDiagnosticsToolOemSettings.OemSettings ??
                AdvancedConfiguration.GetDefaultNvhPlugInConfiguration();

            Tracer.WriteLine(TraceLevel.Info, "Configurations for Iso15765:", true);
            foreach (var configuration in advancedConfiguration.Iso15765Configurations)
            {
                Tracer.WriteLine(TraceLevel.Info, $"  {configuration.Name} - is EV:{configuration.UseForElectricVehicles} - No. of Accepted messages:{configuration.AcceptedMessages.Count}", true);
            }

            Tracer.WriteLine(TraceLevel.Info, "Configurations for WWH-OBD:", true);
            foreach (var configuration in advancedConfiguration.WwhObdIso15765Configurations)
            {
                Tracer.WriteLine(TraceLevel.Info, $"  {configuration.Name} - is EV:{configuration.UseForElectricVehicles}", true);
            }

            var vciCommunicationHandlerConstructorArguments = new VciCommunicationHandlerConstructorArguments
            {
                GetObdLoggingEnabledFunction = GetObdLoggingEnabled,
                CustomObdiiStoringClass = VibrationSettings.CustomObdiiStoringClass,
                RunningValvivelOemVersionOfApplication = valvivelVersion,
                AdvancedConfiguration = advancedConfiguration,

                ObdiiVinCaptureEnabled = obdiiVinCaptureEnabled,
                WwhObdVinCaptureEnabled = wwhObdVinCaptureEnabled,
                UdsOnCanVinCaptureEnabled = udsOnCanVinCaptureEnabled,
                J1939VinCaptureEnabled = j1939VinCaptureEnabled,
                UdsPinOnCanCaptureEnabled = udsPinEnabled,
                Kwp2000PinOnIso15765Enabled = kwp2000PinOnIso15765Enabled,
                MessageSendingThrottle =
                    new J2534MessageSendingThrottle(numberOfOutgoingRequestsAllowedPerSecondForJ2534),
                UserSelectedVciAndProtocol = vciSettings,
                VehicleType = vehicleType
            };

            // Units and both listener registrations are set before the handler is enabled, and
            // listeners are told about it only once it is fully set up.
            VciHandler = new VciCommunicationHandler(vciCommunicationHandlerConstructorArguments);

            VciHandler.SetRoadSpeedUnits(RoadSpeedUnits);
            VciHandler.AddObdiiListener(this);
            VciHandler.AddJ1939Listener(this);
            VciHandler.Enabled = true;

            _onVciCommunicationHandlerChanged?.Invoke(VciHandler);
        }

        /// <summary>
        /// Only raises GearChanged with the given value; it does not change CurrentGear.
        /// </summary>
        private void UpdateGear(int a)
        {
            _gearChanged?.Invoke(a);
        }

        /// <summary>
        /// Method that will convert RPM to MPH then to VehicleSpeed
        /// </summary>
        private VehicleSpeed CalculateVehicleSpeedFromRpm(double rpm)
        {
            var mph = RoadSpeedCalculator.CalculateRoadSpeedInMph(rpm, CurrentGear);
            var roadSpeed = new VehicleSpeed(mph, RoadSpeed.Mph);
            if (RoadSpeedUnits.AreKilometersPerHour())
                roadSpeed = roadSpeed.AsKilometersPerHour;

            return roadSpeed;
        }

        /// <summary>
        /// This will reset RPM if it has changed, update the road speed since it relies on RPM, and update the
        /// RPM on the user-interface if that is desired.
        /// </summary>
        private void UpdateRpm(double newRpm)
        {
            // Listeners are notified even when the value is unchanged, so repeated identical
            // readings still refresh them.
            if (Rpm.CompareTo(newRpm) != 0)
                Rpm = newRpm;

            RaiseRpmChanged(Rpm);

            if (WeAreCalculatingSpeedFromRpm)
                RaiseRoadSpeedChanged(CalculateVehicleSpeedFromRpm(Rpm));
        }

        /// <summary>
        /// This will update Speed, as well as update the gear if that is desired
        /// </summary>
        private void UpdateVehicleSpeed(double speedValue, UnitBase units)
        {
            // Vehicle-reported speed is ignored entirely while speed is derived from RPM, so the
            // two sources never both reach listeners.
            if (!WeAreCalculatingSpeedFromRpm)
            {
                var vehicleSpeed = new VehicleSpeed(speedValue, units);
                RaiseRoadSpeedChanged(vehicleSpeed);
                // The speed is raised before it is stored, and gear inference then uses the stored
                // speed together with the last RPM.
                if (CurrentVehicleSpeed.Value.CompareTo(speedValue) != 0)
                    CurrentVehicleSpeed = vehicleSpeed;

                if (!UsingNonContinuousGearType)
                    UpdateGear();
            }
        }
        /// <summary>
        /// Listeners are told null before disposal so they stop using the handler first; the field
        /// is cleared last, which also makes a repeated call do nothing.
        /// </summary>
        private void RemoveAndDisposeOfAnyVciCommunicationHandler()
        {
            if (VciHandler != null)
            {
                Tracer.WriteLine(TraceLevel.Info, "Invoke: RemoveAndDisposeOfAnyVciCommunicationHandler", true);

                _onVciCommunicationHandlerChanged?.Invoke(null);

                VciHandler.RemoveEvents(this);
                VciHandler.RemoveJ1939Listener(this);
                VciHandler.Dispose();
                VciHandler = null;
            }
        }
        /// <summary>
        /// Passed to the handler as a delegate, so it reads the current setting on every call
        /// rather than the value at creation.
        /// </summary>
        private bool GetObdLoggingEnabled()
        {
            return VibrationSettings.ObdLoggingEnabled;
        }
    }
}
