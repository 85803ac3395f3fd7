/*
 * A Windows Forms control for choosing where the engine speed used in vibration analysis comes
 * from: a vehicle communications interface, an analogue square-wave channel, or a fixed typed-in
 * value. Two radio-button group managers turn the user's choices into a TachInputTypes value and a
 * protocol-or-vehicle mode, and push them to the attached ITachController. Callbacks from that
 * controller and its VciCommunicationHandler bring back connection status, VIN and RPM, which are
 * shown in labels. Most state changes end in UpdateProtocolAndVehicleTypeSelectionVisibility,
 * which rebuilds the visibility and enabled state of every control from the current state.
 * ReadConfiguration and WriteConfiguration save and restore the selection, pulses per revolution
 * and static RPM as XML nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

using Velbebex.Automotive;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using Velbebex.Automotive.VehicleTypeDefinitions;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Common;
using Velbebex.Common.Exceptions;

using QuavoRix;
using QuavoRix.EventTypes;
using QuavoRix.Windows.Forms;
using QuavoRix.Windows.Forms.RadioButtonHandling;

using MelnoZa.Common;
using MelnoZa.Common.Security;

using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;

using Global = QuavoRix.Global;
using Resources = NoiseVibrationHarshness.Properties.Resources;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    /// <summary>
    /// Implements the controller, handler and state-machine listener interfaces so the attached
    /// controller and communication handler can call back into it. The callbacks that change the
    /// screen go through ExecuteOnUiThread before they touch any control.
    /// </summary>
    public class TachSelector : UserControl, ITachControllerListener,
                                IVciCommunicationHandlerChangedListener, IVciCommunicationHandlerListener, ITachInputChangedListener,
                                IVciStateMachineStateListener
    {
        /// <summary>
        /// Holds the protocol and vehicle-type radio buttons. They are registered without values,
        /// so only which button is checked matters. That choice decides whether the protocol combo
        /// is enabled and whether Connect needs a vehicle type.
        /// </summary>
        private readonly RadioButtonGroupManager<int> _pidUserRatesRadioButtons;
        private readonly Color _vciConnectedColour;
        private readonly Color _vciDisconnectedColour;
        /// <summary>
        /// Maps the three source radio buttons to TachInputTypes. Its CurrentValue is the one
        /// record of the selected input; the visibility logic reads it and the configuration file
        /// stores it.
        /// </summary>
        private readonly RadioButtonGroupManager<TachInputTypes> _selectedRpmSourceRadioButtons;
        /// <summary>
        /// May be null until the TachController setter runs, so several uses check it or use the
        /// null-conditional operator first.
        /// </summary>
        private ITachController _tachController;
        private VciCommunicationHandler _vciCommunicationsHandler;
        /// <summary>
        /// Name reported through VciDeviceNameChanged; it is put in front of the "device found"
        /// status message.
        /// </summary>
        private string _vciDeviceName;
        /// <summary>
        /// Last state reported through VciStateMachineStateChanged.
        /// </summary>
        private VciStateMachineState _vciStateMachineState;
        /// <summary>
        /// Set when a controller is attached, so the next OnTachInputChanged callback is not
        /// recorded in usage statistics. OnTachInputChanged clears it again.
        /// </summary>
        private bool _beingUpdatedFromSettingsFile;
        /// <summary>
        /// Detected interfaces minus the excluded J2534 devices. This is the list bound to the
        /// interface combo box.
        /// </summary>
        private ReadOnlyCollection<VehicleCommunicationInterface> _vehicleCommunicationInterfaces;
        /// <summary>
        /// Set once by AdaptToRunningInContextOfWizard and never cleared. It hides Connect,
        /// Disconnect, pulses per revolution and the static RPM entry.
        /// </summary>
        private bool _usedInWizard;
        /// <summary>
        /// True only while SetVciProtocolAndVehicleTypeSelectionWithoutDisconnecting runs. While it
        /// is set, the combo-box change handlers do not disconnect the device or reset the vehicle
        /// type.
        /// </summary>
        private bool _testingFromWizard;
        private VehicleTypes _vehicleTypeDefinitions;
        /// <summary>
        /// Fallback source when the file has no TriggerSignalIndex node or the read values fail to
        /// apply.
        /// </summary>
        private const TachInputTypes DEFAULT_INPUT = TachInputTypes.OBDScan;
        /// <summary>
        /// Default pulses per revolution when the PPM node is missing.
        /// </summary>
        private const double MINIMUM_TACH_VALUE = 1;
        /// <summary>
        /// Default static RPM when the StaticRpm node is missing. It matches the initial value set
        /// on the numeric box in InitializeComponent.
        /// </summary>
        private const int DEFAULT_STATIC_RPM = 1000;

        /// <summary>
        /// Child controls created in InitializeComponent. components owns the tooltip and is
        /// disposed in Dispose.
        /// </summary>
        private IContainer components;
        private FlowLayoutPanel _flowLayoutPanel;
        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel _tableLayoutPanel2;
        private TableLayoutPanel _tableLayoutPanel3;
        private Label _lblAnalogSignalChannel;
        private RadioButton _analogSignalRadioButton;
        private Label label2;
        private RadioButton _staticRpmRadioButton;
        private NumericUpDown _staticRpmNumericUpDown;
        private RPMPulsesPerRev _pulsesPerRevolutionDisplay;
        private Label _vciLabel;
        private Label _serialDataLabel;
        private Label _noVciWarningLabel;
        private ComboBox _vciComboBox;
        private RadioButton _networkCommunicationsRadioButton;
        private Label _protocolLabel;
        private ComboBox _protocolComboBox;
        private Panel _rightHandFillPanel;
        private Button _connectButton;
        private FlowLayoutPanel _connectAndDisconnectButtonsPanel;
        private Button _disconnectButton;
        private Label _selectVehicleTypeLabel;
        private LinkLabel _selectVehicleTypeLinkLabel;
        private Label _selectedVehicleTypeLabel;
        private RadioButton _protocolSelectionRadioButton;
        private RadioButton _vehicleSelectionRadioButton;
        private ToolTip _tooltip;
        private Label _vciConnectedStateLabel;
        private Label _vehicleIdentificationNumberLabel;
        private VehicleRpmDisplay _tachPanel;

        /// <summary>
        /// Raised only in wizard mode, when the source changes to square-wave or static input.
        /// </summary>
        private event EventHandler _tachInputChanged;
        public event EventHandler TachInputChanged
        {
            add { _tachInputChanged += value; }
            remove { _tachInputChanged -= value; }
        }

        /// <summary>
        /// Raised from UpdateVciConnectedStateOnScreen with the status message, the detail text and
        /// their colours, so a host can mirror the status.
        /// </summary>
        private event EventHandler<VehicleCommunicationInterfaceStatusEventArgs> _vehicleCommunicationInterfaceStatusChanged;
        public event EventHandler<VehicleCommunicationInterfaceStatusEventArgs> VehicleCommunicationInterfaceStatusChanged
        {
            add { _vehicleCommunicationInterfaceStatusChanged += value; }
            remove { _vehicleCommunicationInterfaceStatusChanged -= value; }
        }
        /// <summary>
        /// Raised whenever the checked protocol-or-vehicle radio button changes.
        /// </summary>
        private event EventHandler _protocolOrVehicleTypeSelectionChanged;
        public event EventHandler ProtocolOrVehicleTypeSelectionChanged
        {
            add { _protocolOrVehicleTypeSelectionChanged += value; }
            remove { _protocolOrVehicleTypeSelectionChanged -= value; }
        }

        public TachSelector()
        {
            _pidUserRatesRadioButtons = new RadioButtonGroupManager<int>();
            _vciConnectedColour = Color.Green;
            _vciDisconnectedColour = Color.Red;
            _selectedRpmSourceRadioButtons = new RadioButtonGroupManager<TachInputTypes>();
            // The controls must exist before they are registered with the group managers and
            // before the warning label is moved below.
            InitializeComponent();

            // InitializeComponent adds the warning label to this control directly. Here it is
            // detached and placed in column 2, row 1 of the interface table, the same cell as the
            // interface combo box. Because the label and the combo have opposite visibility, the
            // label shows in place of the combo when no interfaces exist.
            _noVciWarningLabel.Parent = null;
            _tableLayoutPanel2.Controls.Add(_noVciWarningLabel, 2, 1);
            _tableLayoutPanel2.SetColumnSpan(_noVciWarningLabel, 1);
            _tableLayoutPanel2.SetRowSpan(_noVciWarningLabel, 1);
            _noVciWarningLabel.Dock = DockStyle.None;

            _noVciWarningLabel.Visible = false;
            _selectedRpmSourceRadioButtons.AddRadioButton(_networkCommunicationsRadioButton, TachInputTypes.OBDScan);
            _selectedRpmSourceRadioButtons.AddRadioButton(_analogSignalRadioButton, TachInputTypes.Square);
            _selectedRpmSourceRadioButtons.AddRadioButton(_staticRpmRadioButton, TachInputTypes.Static);
            // The Changing handler can cancel a change the user made; the Changed handler applies
            // the new source to the controller and the screen.
            _selectedRpmSourceRadioButtons.CheckedRadioButtonChanging += HandleSelectedRpmSourceRadioButtonsCheckedChanging;
            _selectedRpmSourceRadioButtons.CheckedRadioButtonChanged += HandleSelectedRpmSourceRadioButtonsCheckedChanged;

            _pidUserRatesRadioButtons.AddRadioButton(_protocolSelectionRadioButton);
            _pidUserRatesRadioButtons.AddRadioButton(_vehicleSelectionRadioButton);
            _pidUserRatesRadioButtons.CheckedRadioButtonChanged += HandlePidUserRatesRadioButtonsCheckedChanged;
            _vciConnectedStateLabel.ForeColor = _vciDisconnectedColour;
            _pulsesPerRevolutionDisplay.ValueChanged += PulsesPerRevolutionDisplayValueChanged;
            // Subscribes to a singleton's event; the matching unsubscribe is in Dispose.
            AdvancedConfigurationWatcher.Instance.Loaded += HandleApplicationSettingsChanged;

            // Called before VciDetector.VehicleCommunicationInterfaces is read, so the detection
            // enable flags are already set when the list is obtained.
            UpdateCustomVciDetectionInApplicationDataFolder();
            _vehicleCommunicationInterfaces = CreateVehicleCommunicationInterfaceCollectionAndFilterOutDevicesWhichShouldBeHiddenIfPresent(VciDetector.VehicleCommunicationInterfaces);

            foreach (var vci in _vehicleCommunicationInterfaces)
            {
                var message = $"Installed vehicle communications interface found: {vci}";

                Tracer.WriteLine(TraceLevel.Info, message);
            }
            
            // Binds the filtered list. Each entry's DisplayName is the text shown in the combo.
            _vciComboBox.DataSource = _vehicleCommunicationInterfaces;
            _vciComboBox.DisplayMember = "DisplayName";

            // Runs once with no definitions set, so vehicle-type selection is hidden. Setting
            // VehicleTypeDefinitions below runs the same update again with definitions in place.
            UpdateProtocolAndVehicleTypeSelectionVisibility();
            VehicleTypeSelectionVisible = false;
            VehicleTypeDefinitions = global::NoiseVibrationHarshness.VehicleTypeDefinitions.VehicleTypesDefinitions;
        }

        /// <summary>
        /// Each of the three detection families is enabled first. It is turned off only when its
        /// feature setting, after trimming, equals "false" in any letter case. For example, " FALSE
        /// " disables a family, while "no" or the empty default leaves it enabled.
        /// </summary>
        private static void UpdateCustomVciDetectionInApplicationDataFolder()
        {
            VciDetector.Rp1210VciDetectionEnabled = true;
            var customRp1210DetectionSetting = FeaturesLookup.GetFeatureUsingDefaultInstance("Rp1210VciDetectionEnabled", string.Empty);
            if (customRp1210DetectionSetting.Trim().Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                VciDetector.Rp1210VciDetectionEnabled = false;
            }

            VciDetector.J2534VciDetectionEnabled = true;
            var custom2534DetectionSetting = FeaturesLookup.GetFeatureUsingDefaultInstance("J2534VciDetectionEnabled", string.Empty);
            if (custom2534DetectionSetting.Trim().Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                VciDetector.J2534VciDetectionEnabled = false;
            }

            VciDetector.ElmVciDetectionEnabled = true;
            var customElmDetectionSetting = FeaturesLookup.GetFeatureUsingDefaultInstance("ElmVciDetectionEnabled", string.Empty);
            if (customElmDetectionSetting.Trim().Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                VciDetector.ElmVciDetectionEnabled = false;
            }
        }

        /// <summary>
        /// Copies the detected list and skips J2534 interfaces whose Name exactly matches an entry
        /// in the NonSupportedJ2534Devices feature list; other interface types are always kept.
        /// When no feature lookup instance exists, the exclusion list is empty and every interface
        /// is kept. The result is read-only, sized to the input count.
        /// </summary>
        private static ReadOnlyCollection<VehicleCommunicationInterface> CreateVehicleCommunicationInterfaceCollectionAndFilterOutDevicesWhichShouldBeHiddenIfPresent(ReadOnlyCollection<VehicleCommunicationInterface> vehicleCommunicationInterfaces)
        {
            var featuresLookup = FeaturesLookup.GetInstance();
            
            var nonSupportedJ2534Devices = featuresLookup != null ? FeaturesLookup.GetFeatureList("NonSupportedJ2534Devices", true) : Array.Empty<string>();

            var selectableInterfaceCollection = new List<VehicleCommunicationInterface>(vehicleCommunicationInterfaces.Count);
            foreach (var vehicleCommunicationInterface in vehicleCommunicationInterfaces)
            {
                var interfaceAsJ2534 = vehicleCommunicationInterface as J2534VehicleCommunicationInterface;
                if (interfaceAsJ2534 != null && nonSupportedJ2534Devices.Contains(interfaceAsJ2534.Name))
                {
                    //This item is in the banned list so don't add it.
                    continue;
                }
                selectableInterfaceCollection.Add(vehicleCommunicationInterface);
            }

            return selectableInterfaceCollection.AsReadOnly();
        }

        /// <summary>
        /// Recomputes which protocol controls are enabled for the new mode, then notifies
        /// listeners.
        /// </summary>
        private void HandlePidUserRatesRadioButtonsCheckedChanged(object sender, ExtendedValueChangedEventArgs<RadioButtonAndValue<int?>> e)
        {
            UpdateProtocolAndVehicleTypeSelectionVisibility();
            _protocolOrVehicleTypeSelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only changes that come from the user through the UI ask for confirmation; changes from
        /// other sources skip the prompt. If the user declines, the change is cancelled and the
        /// previous button stays checked.
        /// </summary>
        private void HandleSelectedRpmSourceRadioButtonsCheckedChanging(object sender, ExtendedCancellableValueChangingEventArgs<RadioButtonAndValue<TachInputTypes?>> e)
        {
            if (e.ValueChangeSource == ValueChangeSource.UserControlUi)
            {
                if (!VibrationAnalyser.WarnUserThatChangingASettingWillClearData(this))
                {
                    e.CancelChange();
                }
            }
        }

        /// <summary>
        /// Safe to call repeatedly, because it derives every value from current state instead of
        /// toggling. Example: OBD scan selected, interfaces present, not in wizard, controller
        /// disconnected, protocol radio checked. The result is that the interface combo is enabled,
        /// Connect is visible and enabled, and Disconnect is hidden.
        /// </summary>
        private void UpdateProtocolAndVehicleTypeSelectionVisibility()
        {
            var selectedInput = _selectedRpmSourceRadioButtons.CurrentValue;

            var notInWizard = !_usedInWizard;

            // The "no interface" warning and the interface label are shown in turn, never
            // together.
            _noVciWarningLabel.Visible = !VehicleCommunicationInterfacesAvailable;
            _vciLabel.Visible = VehicleCommunicationInterfacesAvailable;

            // The interface combo is enabled only when interfaces exist and the network source is
            // selected.
            var enabled = (_vehicleCommunicationInterfaces.Count > 0) && (_selectedRpmSourceRadioButtons.CurrentValue == TachInputTypes.OBDScan);

            _vciComboBox.Enabled = enabled;
            _vciComboBox.Visible = VehicleCommunicationInterfacesAvailable;

            _protocolLabel.Visible = VehicleCommunicationInterfacesAvailable;

            // The protocol combo follows the interface combo's enabled state and also needs
            // protocol mode. It is shown only when it has entries, so an empty protocol list hides
            // it.
            _protocolComboBox.Enabled = _vciComboBox.Enabled && _protocolSelectionRadioButton.Checked;
            _protocolComboBox.Visible = VehicleCommunicationInterfacesAvailable && (_protocolComboBox.Items.Count > 0);

            _connectButton.Visible = VehicleCommunicationInterfacesAvailable && (_selectedRpmSourceRadioButtons.CurrentValue == TachInputTypes.OBDScan) && notInWizard;
            // Connect needs an attached, disconnected controller outside the wizard, and either
            // protocol mode or vehicle mode with a vehicle type already chosen. Example: vehicle
            // radio checked but VehicleType null, so Connect stays disabled.
            _connectButton.Enabled = (_tachController != null) && (_tachController.VciConnectedState == VciConnectedState.Disconnected) && notInWizard
                                     && (_protocolSelectionRadioButton.Checked
                                         || (_vehicleSelectionRadioButton.Checked && _tachController.VehicleType != null));

            _vehicleIdentificationNumberLabel.Visible = (_selectedRpmSourceRadioButtons.CurrentValue == TachInputTypes.OBDScan);
            _vciConnectedStateLabel.Visible = (_selectedRpmSourceRadioButtons.CurrentValue == TachInputTypes.OBDScan);

            // Pulses per revolution belongs to square-wave input and the numeric RPM box to static
            // input. Both are hidden in the wizard.
            _pulsesPerRevolutionDisplay.Visible = notInWizard && (selectedInput == TachInputTypes.Square);
            _staticRpmNumericUpDown.Visible = notInWizard && (selectedInput == TachInputTypes.Static);

            // Disconnect appears while connected or connecting. While connecting,
            // UpdateVciConnectedStateOnScreen gives it the cancel caption.
            _disconnectButton.Visible = VehicleCommunicationInterfacesAvailable && (_selectedRpmSourceRadioButtons.CurrentValue == TachInputTypes.OBDScan) && notInWizard &&
                                        _tachController != null && (TachController.VciConnectedState == VciConnectedState.Connected ||
                                        TachController.VciConnectedState == VciConnectedState.Connecting);
            
            // Runs last because it may change VehicleTypeSelectionVisible, and hiding that
            // selection forces protocol mode.
            UpdateVehicleTypeSelectionVisibility();
        }

        private void HandleSelectedRpmSourceRadioButtonsCheckedChanged(object sender, ExtendedValueChangedEventArgs<RadioButtonAndValue<TachInputTypes?>> e)
        {
            // Value is nullable. A null input equals no enum value, so both mode radios are
            // disabled and the controller is not updated.
            var newInput = e.NewValue.Value;

            _protocolSelectionRadioButton.Enabled = (newInput == TachInputTypes.OBDScan);
            _vehicleSelectionRadioButton.Enabled = (newInput == TachInputTypes.OBDScan);

            if (newInput.HasValue && TachController != null)
            {
                // The controller gets the new type before the screen refresh, which reads the
                // controller's connection state.
                TachController.SetTachInputType(newInput.Value);
            }

            UpdateProtocolAndVehicleTypeSelectionVisibility();

            // In the wizard, choosing square-wave or static raises TachInputChanged. Outside it,
            // choosing static pushes the current box value to the controller, because the box
            // reports values itself only when its text changes.
            if (_usedInWizard && ((newInput == TachInputTypes.Square) || (newInput == TachInputTypes.Static)))
            {
                RaiseTachInputChangedNotification();
            }
            else if (newInput == TachInputTypes.Static)
            {
                StaticNumericUpDownValueChanged();
            }
        }

        public void SetSelectedRpmSource(TachInputTypes tachInputTypes)
        {
            // Runs on the UI thread. Setting CurrentValue goes through the group manager's
            // changing and changed events, so the usual handlers run.
            this.ExecuteOnUiThread(() => _selectedRpmSourceRadioButtons.CurrentValue = tachInputTypes);
        }
        /// <summary>
        /// Converts between double and the box's decimal. A value outside the box's Minimum–Maximum
        /// range (Maximum is 16000) makes the NumericUpDown throw. ReadConfiguration relies on
        /// catching that.
        /// </summary>
        public double StaticRpm
        {
            get
            {
                return (double)_staticRpmNumericUpDown.Value;
            }

            set
            {
                _staticRpmNumericUpDown.Value = (decimal)value;
            }
        }

        /// <summary>
        /// Enables or disables the square-wave radio only; it never changes the current selection.
        /// DetectAndHandleUnavailabilityOfSquareWaveTachometerInput does any reselection.
        /// </summary>
        public bool SquareWaveTachOptionAvailable
        {
            get
            {
                return _analogSignalRadioButton.Enabled;
            }

            set
            {
                _analogSignalRadioButton.Enabled = value;
            }
        }

        /// <summary>
        /// The label becomes the template text followed by the channel letter. When the resource
        /// string is missing or empty, the label keeps its previous text.
        /// </summary>
        public void UpdateSquareWaveChannelLabel(int channelIndex)
        {
            var labelTemplate = AppResources.GetString("Channel_String");

            if (!string.IsNullOrEmpty(labelTemplate))
            {
                _lblAnalogSignalChannel.Text = labelTemplate + ChannelConfigurationHelper.GetChannelLetter(channelIndex);
            }
        }

        public ITachController TachController
        {
            get
            {
                return _tachController;
            }

            // Listeners are removed from the old controller before the new one is stored, so a
            // replaced controller no longer calls back into this control.
            set
            {
                if (_tachController != null)
                {
                    _tachController.RemoveTachInputChangedListener(this);
                    _tachController.RemoveVciCommunicationHandlerChangedListener(this);
                    _tachController.RemoveEventListener(this);
                    _tachController.VciConnectedStateChanged -= HandleVciConnectedStateChanged;
                }

                _tachController = value;

                if (_tachController != null)
                {
                    _tachController.VciConnectedStateChanged += HandleVciConnectedStateChanged;
                    _tachController.AddTachInputChangedListener(this);
                    // Set before SetTachInputType below, so the input-changed callback that call
                    // may cause is not tracked as a user choice.
                    _beingUpdatedFromSettingsFile = true;
                    _tachController.AddVciCommunicationHandlerChangedListener(this);
                    _tachController.AddEventListener(this);
                    // Pushes the input already selected on screen, so the new controller starts
                    // with the same source.
                    if (_selectedRpmSourceRadioButtons.CurrentValue.HasValue)
                    {
                        _tachController.SetTachInputType(_selectedRpmSourceRadioButtons.CurrentValue.Value);
                    }
                }

                UpdateProtocolAndVehicleTypeSelectionVisibility();
            }
        }

        /// <summary>
        /// Null when the combo has no selection or no items.
        /// </summary>
        public VehicleCommunicationInterface SelectedVehicleCommunicationInterface
        {
            get
            {
                return _vciComboBox.SelectedItem as VehicleCommunicationInterface;
            }
        }

        /// <summary>
        /// The getter reports whether the mode radios are visible. Hiding the selection also forces
        /// protocol mode, so a vehicle-type mode can never stay active while hidden.
        /// </summary>
        public bool VehicleTypeSelectionVisible
        {
            get
            {
                return _vehicleSelectionRadioButton.Visible;
            }

            set
            {
                if (value)
                {
                    // In the wizard, a plain prompt label is shown instead of the link and the
                    // selected-type label.
                    var showVehicleTypeSelection = !_usedInWizard;
                    _vehicleSelectionRadioButton.Visible = true;
                    _protocolSelectionRadioButton.Visible = true;
                    // Reopens column 0, which holds the protocol and vehicle radios. Row 2 is made
                    // tall enough for the taller of the protocol radio and the protocol combo,
                    // which share that row.
                    _tableLayoutPanel3.ColumnStyles[0].Width = _networkCommunicationsRadioButton.Width + 6;
                    _tableLayoutPanel3.RowStyles[2].Height = Math.Max(_protocolSelectionRadioButton.Height, _protocolComboBox.Height);
                    _selectVehicleTypeLabel.Visible = _usedInWizard;
                    _selectVehicleTypeLinkLabel.Visible = showVehicleTypeSelection;
                    _selectedVehicleTypeLabel.Visible = showVehicleTypeSelection;
                }
                else
                {
                    _vehicleSelectionRadioButton.Visible = false;
                    _protocolSelectionRadioButton.Visible = false;
                    _pidUserRatesRadioButtons.SetToChecked(_protocolSelectionRadioButton);
                    // Collapses column 0 to zero width so the hidden radios take no space.
                    _tableLayoutPanel3.ColumnStyles[0].Width = 0;
                    _tableLayoutPanel3.RowStyles[2].Height = _protocolComboBox.Height;
                    _selectVehicleTypeLabel.Visible = false;
                    _selectVehicleTypeLinkLabel.Visible = false;
                    _selectedVehicleTypeLabel.Visible = false;
                }
            }
        }

        /// <summary>
        /// True only when the vehicle-type radio is the checked one.
        /// </summary>
        public bool VehicleTypeRadioButtonChecked
        {
            get
            {
                return _pidUserRatesRadioButtons.CurrentlyCheckedRadioButton == _vehicleSelectionRadioButton;
            }
        }

        public VehicleTypes VehicleTypeDefinitions
        {
            get
            {
                return _vehicleTypeDefinitions;
            }

            // Re-runs the visibility update, because vehicle-type selection depends on these
            // definitions.
            private set
            {
                _vehicleTypeDefinitions = value;
                UpdateProtocolAndVehicleTypeSelectionVisibility();
            }
        }

        /// <summary>
        /// Based on the combo's items, which come from the filtered interface list bound in the
        /// constructor.
        /// </summary>
        private bool VehicleCommunicationInterfacesAvailable
        {
            get
            {
                return _vciComboBox.Items.Count > 0;
            }
        }

        public void UpdateRpm(double rpm)
        {
            SetRpmSignalQuality(rpm);
        }
        /// <summary>
        /// Throws when no source is selected. WriteConfiguration depends on a selection existing.
        /// </summary>
        public TachInputTypes GetSelectedRpmInput()
        {
            if (_selectedRpmSourceRadioButtons.CurrentValue != null)
            {
                return _selectedRpmSourceRadioButtons.CurrentValue.Value;
            }
            throw new Exception("No RPM input has been selected");
        }

        public void SetNoOfPulsesPerRevolution(double pulsesPerRevolution)
        {
            _pulsesPerRevolutionDisplay.SetValue(pulsesPerRevolution);
        }

        public double GetPulsesPerRevolution()
        {
            return _pulsesPerRevolutionDisplay.GetValue();
        }

        /// <summary>
        /// Detaches from the old handler first, then shows whether a new handler exists, with the
        /// vehicle treated as not connected. It then clears the VIN and RPM display, hides
        /// Disconnect, and attaches to the new handler. A null handler leaves the control detached
        /// and shows "device not detected".
        /// </summary>
        public void OnVciCommunicationHandlerChanged(VciCommunicationHandler vciCommunicationsHandler)
        {
            if (_vciCommunicationsHandler != null)
            {
                _vciCommunicationsHandler.RemoveVciStatusListener(this);
                _vciCommunicationsHandler.RemoveEvents(this);
            }

            UpdateVciConnectedStateOnScreen(vciCommunicationsHandler != null, false);

            ResetSignalQuality();

            _disconnectButton.Hide();
            _vciCommunicationsHandler = vciCommunicationsHandler;

            if (_vciCommunicationsHandler != null)
            {
                _vciCommunicationsHandler.AddObdiiListener(this);
                _vciCommunicationsHandler.AddVciStatusListener(this);
            }
        }

        /// <summary>
        /// Example: VCI connected, vehicle not connected. The status shows the device name and
        /// "found" in green, the detail "vehicle not connected" in red, and Disconnect gets the
        /// cancel caption. The controller's RPM and road speed are set to zero whenever the vehicle
        /// is not connected.
        /// </summary>
        protected void UpdateVciConnectedStateOnScreen(bool vciConnected, bool vehicleConnected)
        {
            this.ExecuteOnUiThread(() =>
                               {
                                   var message = vciConnected ? _vciDeviceName + " " + Resources.DiagnosticDeviceFound : Resources.DiagnosticDeviceNotDetected;
                                   var messageDetail = string.Empty;

                                   if (vciConnected)
                                   {
                                       messageDetail = vehicleConnected ? Resources.DiagnosticDeviceVehicleConnected : Resources.DiagnosticDeviceVehicleNotConnected;
                                   }

                                   var messageColour = vciConnected ? _vciConnectedColour : _vciDisconnectedColour;
                                   var detailColor = vehicleConnected ? _vciConnectedColour : _vciDisconnectedColour;
                                   if (!vehicleConnected)
                                   {
                                       _tachController.SetRpmAndRoadSpeedToZero();
                                   }

                                   _vciConnectedStateLabel.ForeColor = messageColour;

                                   _vciConnectedStateLabel.Text = message;

                                   _disconnectButton.Text = vehicleConnected ? Resources.DisconnectButton : Resources.DisconnectCancelButton;

                                   _vehicleCommunicationInterfaceStatusChanged?.Invoke(this, new VehicleCommunicationInterfaceStatusEventArgs(message, messageColour, messageDetail, detailColor));

                                   UpdateProtocolAndVehicleTypeSelectionVisibility();
                               });
        }

        /// <summary>
        /// The controller's connection state feeds Connect and Disconnect, so only a refresh is
        /// needed.
        /// </summary>
        private void HandleVciConnectedStateChanged(object sender, ValueChangedEventArgs<VciConnectedState> e)
        {
            UpdateProtocolAndVehicleTypeSelectionVisibility();
        }
        protected void UpdateDisplayedVehicleIdentificationNumber(string vehicleIdentificationNumber)
        {
            // A null or empty VIN shows the "unable to acquire" text; otherwise the VIN is shown
            // with a "VIN: " prefix.
            this.ExecuteOnUiThread(() =>
                    _vehicleIdentificationNumberLabel.Text = StringTools.IsNullOrEmpty(vehicleIdentificationNumber) ? MelnoZa.Common.Properties.Resources.ChannelOptions_SetVin_Unable_to_acquire_VIN : "VIN: " + vehicleIdentificationNumber);
        }
        /// <summary>
        /// Only forwards the value to the RPM display.
        /// </summary>
        public void SetRpmSignalQuality(double rpm)
        {
            _tachPanel.UpdateDisplayedRpmValue(rpm);
        }

        /// <summary>
        /// Listener callbacks this control does not use are left empty.
        /// </summary>
        public void UpdateRoadSpeed(VehicleSpeed roadSpeed)
        {
        }

        public void NewPidValueReceived(IObdiiPidLowerRequest request)
        {
        }

        public void NewLiveEditingPidValueReceived(IObdiiPidLowerRequest aRequest)
        {
        }

        public void VehicleIdentificationNumberChanged(string vin)
        {
            UpdateDisplayedVehicleIdentificationNumber(vin);
        }

        public void VciDeviceNameChanged(string name)
        {
            _vciDeviceName = name;
        }

        public void UpdateGear(int gear)
        {
        }

        /// <summary>
        /// Derives both connection flags from the single state-machine value with static helpers.
        /// </summary>
        public void VciStateMachineStateChanged(VciStateMachineState newState)
        {
            _vciStateMachineState = newState;
            var vciConnected = VciCommunicationHandler.IsVciConnected(newState);
            var vehicleConnected = VciCommunicationHandler.IsVehicleConnected(newState);

            UpdateVciConnectedStateOnScreen(vciConnected, vehicleConnected);
        }

        public void CapturingListUpdated()
        {
        }

        /// <summary>
        /// An empty VIN shows the "unable to acquire" text, and the RPM display drops to zero.
        /// </summary>
        public void ResetSignalQuality()
        {
            UpdateDisplayedVehicleIdentificationNumber(string.Empty);
            SetRpmSignalQuality(0);
        }     

        /// <summary>
        /// One-way switch into wizard layout; nothing here restores the normal layout. It ends with
        /// the visibility update so the new flag takes effect at once.
        /// </summary>
        public void AdaptToRunningInContextOfWizard()
        {
            _usedInWizard = true;
            _tachPanel.Visible = false;
            _pulsesPerRevolutionDisplay.Visible = false;

            _flowLayoutPanel.FlowDirection = FlowDirection.TopDown;

            if (VehicleCommunicationInterfacesAvailable)
            {
                // With interfaces present, the two bottom rows of the interface table are removed.
                _tableLayoutPanel2.RowCount -= 2;
            }
            else
            {
                // Starts at index 2. Rows 0 and 1 hold the interface label, the serial-data label,
                // the network radio and the relocated warning label, so they stay visible while
                // every later row collapses to zero height.
                for (var index = 2; index < _tableLayoutPanel2.RowCount; index++)
                {
                    _tableLayoutPanel2.RowStyles[index].SizeType = SizeType.Absolute;
                    _tableLayoutPanel2.RowStyles[index].Height = 0;
                }

                _rightHandFillPanel.Visible = false;
            }

            tableLayoutPanel1.Margin = new Padding(82, 0, 0, 0);

            UpdateProtocolAndVehicleTypeSelectionVisibility();
        }

        /// <summary>
        /// Does nothing for null settings. If square-wave input is unavailable, is selected, and no
        /// file is being loaded, the source falls back to the network source. While a file is
        /// loading, the square-wave selection is kept. GetSelectedRpmInput is reached only when the
        /// option is unavailable.
        /// </summary>
        public void DetectAndHandleUnavailabilityOfSquareWaveTachometerInput(IVibrationSettings vibrationSettings)
        {
            if (vibrationSettings != null)
            {
                var squareWaveTachOptionAvailable = vibrationSettings.ChannelConfig.ConfigurationBehaviour.AScopeChannelIsAvailableForSquareWaveTachInput;
                SquareWaveTachOptionAvailable = squareWaveTachOptionAvailable;

                if (!squareWaveTachOptionAvailable && (GetSelectedRpmInput() == TachInputTypes.Square) && vibrationSettings.FileLoadingBehavior is NoFileLoadingBehaviour)
                {
                    SetSelectedRpmSource(TachInputTypes.OBDScan);
                }
            }
        }

        public void OnTachInputChanged(TachInputTypes tachInputType)
        {
            // The first callback after a controller is attached is skipped in usage tracking;
            // later ones record the enum name.
            Tracer.WriteLine(TraceLevel.Info, "Tach input changed.");

            if (_beingUpdatedFromSettingsFile)
            {
                _beingUpdatedFromSettingsFile = false;
            }
            else
            {
                MelnozaUsageStats.TrackTachUsed(tachInputType.ToString("F"));
            }

            // Any source other than the network source disconnects the interface.
            if (tachInputType != TachInputTypes.OBDScan)
            {
                DisconnectFromDevice();
            }
        }

        /// <summary>
        /// Stores the combo selections in the given controller only when Global.Assigned accepts
        /// the interface, the protocol and the controller. The return value says whether anything
        /// was stored.
        /// </summary>
        public bool StoreSelectedVciSettingsInTachController(ITachController tachController)
        {
            var vehicleCommunicationInterface = _vciComboBox.SelectedItem as VehicleCommunicationInterface;
            var protocol = _protocolComboBox.SelectedItem as string;
            var allAssigned = Global.Assigned(vehicleCommunicationInterface, protocol, tachController);
            if (allAssigned)
            {
                tachController.VciSettings = new VciAndProtocol(vehicleCommunicationInterface, protocol);
            }
            return allAssigned;
        }

        public void SetVciProtocolAndVehicleTypeSelectionWithoutDisconnecting(VciAndProtocol vciSettings, VehicleType vehicleType)
        {
            // The flag stops the combo handlers from disconnecting or clearing the vehicle type.
            // The finally block resets it even if applying the selection throws.
            _testingFromWizard = true;
            try
            {
                var vciIndex = _vciComboBox.Items.IndexOf(vciSettings.VehicleCommunicationInterface);
                if (vciIndex >= 0)
                {
                    _vciComboBox.SelectedIndex = vciIndex;
                    // Called directly because the interface-changed handler skips its own refresh
                    // while the flag is set. An interface not in the list leaves both combos
                    // unchanged.
                    RefreshProtocolList();
                    var protocolIndex = _protocolComboBox.Items.IndexOf(vciSettings.Protocol);
                    if (protocolIndex >= 0)
                    {
                        _protocolComboBox.SelectedIndex = protocolIndex;
                    }
                }

                UpdateProtocolAndVehicleTypeSelectionVisibility();

                // The vehicle type is applied only if the refreshed layout shows vehicle-type
                // selection for this interface.
                if (VehicleTypeSelectionVisible)
                {
                    UpdateSelectedVehicleType(vehicleType);
                }
            }
            finally
            {
                _testingFromWizard = false;
            }
        }

        /// <summary>
        /// Null clears the label and leaves the mode radios as they are. A non-null type shows its
        /// name and tooltip and switches to vehicle-type mode.
        /// </summary>
        public void UpdateSelectedVehicleType(VehicleType selectedVehicleType)
        {
            if (_tachController != null)
            {
                _tachController.VehicleType = selectedVehicleType;
            }

            if (selectedVehicleType != null)
            {
                _selectedVehicleTypeLabel.Text = Resources.TachSelectedVehicleType + " " + selectedVehicleType.Name;
                _tooltip.SetToolTip(_selectedVehicleTypeLabel, selectedVehicleType.Name);
                _pidUserRatesRadioButtons.SetToChecked(_vehicleSelectionRadioButton);
            }
            else
            {
                _selectedVehicleTypeLabel.Text = String.Empty;
            }

            UpdateProtocolAndVehicleTypeSelectionVisibility();
        }
        internal void ReadConfiguration(XmlNode rootNode)
        {
            // A missing node gives the default source. A value outside TachInputTypes throws
            // DamagedOrCorruptFileException, which is not caught below.
            var tachInputTypeAsInteger = XmlHelper.ReadNode(rootNode, "TriggerSignalIndex", (int)DEFAULT_INPUT);

            if (!EnumTools.CastsToValidEnumValue<TachInputTypes>(tachInputTypeAsInteger))
            {
                throw new DamagedOrCorruptFileException($"Invalid tach input type ({tachInputTypeAsInteger}) present in file.");
            }
            var tachInput = (TachInputTypes)tachInputTypeAsInteger;

            //Convert the old electric vehicle tach setting to the current tach setting
            if (tachInput == TachInputTypes.ElectricVehicleViaObd)
            {
                tachInput = TachInputTypes.OBDScan;
            }

            // A missing PPM node gives 1 pulse per revolution, and a missing StaticRpm node gives
            // 1000.
            var pulsesPerRevolution = XmlHelper.ReadNode(rootNode, "PPM", MINIMUM_TACH_VALUE);

            var staticRpm = XmlHelper.ReadNode(rootNode, "StaticRpm", DEFAULT_STATIC_RPM);

            var tachLoadedSuccessfully = false;
            // Any failure while applying is logged, and the source is reset to the default.
            // Example: a StaticRpm of 20000 exceeds the box's 16000 maximum and throws after the
            // source and pulses have been set, so the source ends up as the network source.
            try
            {
                SetSelectedRpmSource(tachInput);
                SetNoOfPulsesPerRevolution(pulsesPerRevolution);
                StaticRpm = staticRpm;
                tachLoadedSuccessfully = true;
            }
            catch (Exception exception)
            {
                Tracer.WriteException(exception);
            }

            if (!tachLoadedSuccessfully)
            {
                SetSelectedRpmSource(DEFAULT_INPUT);
            }
        }

        /// <summary>
        /// Writes the same node names ReadConfiguration reads. It throws if no source is selected.
        /// </summary>
        internal void WriteConfiguration(XmlWriter xmlSettingWriter)
        {
            var selectedRpmInput = GetSelectedRpmInput();
            var pulsesPerRevolution = GetPulsesPerRevolution();

            XmlHelper.WriteNode(xmlSettingWriter, "TriggerSignalIndex", (int)selectedRpmInput);
            XmlHelper.WriteNode(xmlSettingWriter, "PPM", pulsesPerRevolution);
            XmlHelper.WriteNode(xmlSettingWriter, "StaticRpm", StaticRpm);
        }

        private void HandleApplicationSettingsChanged(object sender, EventArgs e)
        {
            // Forwards the settings reload to the controller, if one is attached.
            _tachController?.AdvancedConfigurationFromApplicationDataFolderHasBeenUpdated();
        }

        private void PulsesPerRevolutionDisplayValueChanged(double aValue)
        {
            // Forwards each change of pulses per revolution to the controller.
            TachController.SetPulsesPerRevolution(aValue);
        }

        /// <summary>
        /// Wired to the box's TextChanged, so edits typed by the user reach the controller.
        /// </summary>
        private void StaticNumericUpDownValueChanged(object sender, EventArgs e)
        {
            StaticNumericUpDownValueChanged();
        }

        private void StaticNumericUpDownValueChanged()
        {
            // Safe with no controller attached.
            TachController?.SetStaticRpm(StaticRpm);
        }

        private void RaiseTachInputChangedNotification()
        {
            var currentInput = GetSelectedRpmInput();
            _tachInputChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A new interface disconnects any session, clears the vehicle type and reloads the
        /// protocol list for that interface. None of this happens while a wizard is applying
        /// settings.
        /// </summary>
        private void VehicleCommunicationInterfaceComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_testingFromWizard)
            {
                Tracer.WriteLine(TraceLevel.Info, "Selected VCI Changed");
                DisconnectFromDevice();
                UpdateSelectedVehicleType(null);
                RefreshProtocolList();
                UpdateProtocolAndVehicleTypeSelectionVisibility();
            }
        }

        /// <summary>
        /// Hidden when no definitions are set. Otherwise it is shown only when the definitions
        /// contain a vehicle that can connect through the selected interface.
        /// </summary>
        private void UpdateVehicleTypeSelectionVisibility()
        {
            bool isVisible = false;

            if (VehicleTypeDefinitions != null)
            {
                isVisible = VehicleTypeDefinitions.ContainsVciConnectableVehicle(SelectedVehicleCommunicationInterface, true);
            }
            
            VehicleTypeSelectionVisible = isVisible;
        }

        /// <summary>
        /// ELM interfaces get a single automatic-detection entry. Others list their
        /// SelectableProtocols. A null selection sets the data source to null, which empties the
        /// combo.
        /// </summary>
        private void RefreshProtocolList()
        {
            var selectedVci = SelectedVehicleCommunicationInterface;
            
            if (selectedVci is ElmVehicleCommunicationInterface)
            {
                _protocolComboBox.DataSource = new List<string> { MelnoZa.Common.Properties.Resources.ElmProtocolAutomaticDetectionText };
            }
            else
            {
                _protocolComboBox.DataSource = selectedVci?.SelectableProtocols;
            }
        }

        private void ConnectButtonClicked(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, "VCI connection requested by user.");
            ConnectToDevice();
        }

        /// <summary>
        /// Does nothing unless an interface and a protocol are both selected. Otherwise it
        /// disconnects first, stores the new settings, then connects, so a connection never runs
        /// with stale settings.
        /// </summary>
        private void ConnectToDevice()
        {
            var vehicleCommunicationInterface = _vciComboBox.SelectedItem as VehicleCommunicationInterface;
            var protocol = _protocolComboBox.SelectedItem as string;
            var assigned = Global.Assigned(vehicleCommunicationInterface, protocol);
            if (assigned)
            {
                _tachController.DisconnectVci();
                _tachController.VciSettings = new VciAndProtocol(vehicleCommunicationInterface, protocol);
                _tachController.ConnectVci();
            }
        }

        private void HandleProtocolComboBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, "Selected Protocol Changed");
            // Logging happens every time, but the device is disconnected only outside wizard
            // testing.
            if (!_testingFromWizard)
            {
                DisconnectFromDevice();
            }
        }

        private void DisconnectButtonClicked(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, "VCI disconnection requested by user.");
            DisconnectFromDevice();
        }

        /// <summary>
        /// Wired to the protocol combo's Click, so clicking the combo switches to protocol mode.
        /// </summary>
        private void HandleProtocolSelectionLabelClicked(object sender, EventArgs e)
        {
            _pidUserRatesRadioButtons.SetToChecked(_protocolSelectionRadioButton);
        }

        /// <summary>
        /// Wired to the prompt label's Click, so clicking it switches to vehicle-type mode.
        /// </summary>
        private void HandleVehicleSelectionLabelClicked(object sender, EventArgs e)
        {
            _pidUserRatesRadioButtons.SetToChecked(_vehicleSelectionRadioButton);
        }

        private void HandleSelectVehicleTypeLinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Definitions are invalidated so the wizard receives a freshly loaded set, limited to
            // the selected interface. On OK the vehicle mode is checked, the chosen type is
            // applied, and any active connection is dropped.
            global::NoiseVibrationHarshness.VehicleTypeDefinitions.InvalidateVehicleTypeDefinitions();
            var form = new VehicleTypeSelectionWizard(global::NoiseVibrationHarshness.VehicleTypeDefinitions.VehicleTypesDefinitions, SelectedVehicleCommunicationInterface);
            var dialogResult = form.ShowDialog();
            if (dialogResult == DialogResult.OK)
            {
                Tracer.WriteLine(TraceLevel.Info, "New vehicle selected.");
                _pidUserRatesRadioButtons.CurrentlyCheckedRadioButton = _vehicleSelectionRadioButton;
                var selectedVehicleType = form.VehicleType;

                UpdateSelectedVehicleType(selectedVehicleType);
                DisconnectFromDevice();
            }
        }

        /// <summary>
        /// Safe with no controller attached.
        /// </summary>
        private void DisconnectFromDevice()
        {
            _tachController?.DisconnectVci();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    // Removes the singleton subscription added in the constructor.
                    AdvancedConfigurationWatcher.Instance.Loaded -= HandleApplicationSettingsChanged;
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Several resource keys differ from the field names (for example, the
        /// interface combo uses "_vehicleCommunicationInterfaceComboBox"), so renaming a key loses
        /// its resources. The static RPM box gets Maximum 16000 and an initial Value of 1000. The
        /// warning label is added to this control here and moved into the interface table by the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(TachSelector));
            _flowLayoutPanel = new FlowLayoutPanel();
            _tableLayoutPanel2 = new TableLayoutPanel();
            _vciLabel = new Label();
            _serialDataLabel = new Label();
            _vciComboBox = new ComboBox();
            _networkCommunicationsRadioButton = new RadioButton();
            _tableLayoutPanel3 = new TableLayoutPanel();
            _protocolLabel = new Label();
            _protocolComboBox = new ComboBox();
            _selectVehicleTypeLabel = new Label();
            _selectVehicleTypeLinkLabel = new LinkLabel();
            _selectedVehicleTypeLabel = new Label();
            _protocolSelectionRadioButton = new RadioButton();
            _vehicleSelectionRadioButton = new RadioButton();
            _connectAndDisconnectButtonsPanel = new FlowLayoutPanel();
            _connectButton = new Button();
            _disconnectButton = new Button();
            _rightHandFillPanel = new Panel();
            tableLayoutPanel1 = new TableLayoutPanel();
            _vciConnectedStateLabel = new Label();
            _vehicleIdentificationNumberLabel = new Label();
            _lblAnalogSignalChannel = new Label();
            _analogSignalRadioButton = new RadioButton();
            _staticRpmNumericUpDown = new NumericUpDown();
            _staticRpmRadioButton = new RadioButton();
            label2 = new Label();
            _pulsesPerRevolutionDisplay = new RPMPulsesPerRev();
            _tachPanel = new VehicleRpmDisplay();
            _noVciWarningLabel = new Label();
            _tooltip = new ToolTip(components);
            _flowLayoutPanel.SuspendLayout();
            _tableLayoutPanel2.SuspendLayout();
            _tableLayoutPanel3.SuspendLayout();
            _connectAndDisconnectButtonsPanel.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)_staticRpmNumericUpDown).BeginInit();
            SuspendLayout();
            // 
            // _flowLayoutPanel
            // 
            resources.ApplyResources(_flowLayoutPanel, "_flowLayoutPanel");
            _flowLayoutPanel.Controls.Add(_tableLayoutPanel2);
            _flowLayoutPanel.Controls.Add(_rightHandFillPanel);
            _flowLayoutPanel.Controls.Add(tableLayoutPanel1);
            _flowLayoutPanel.Name = "_flowLayoutPanel";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(_tableLayoutPanel2, "tableLayoutPanel2");
            _tableLayoutPanel2.Controls.Add(_vciLabel, 2, 0);
            _tableLayoutPanel2.Controls.Add(_serialDataLabel, 0, 1);
            _tableLayoutPanel2.Controls.Add(_vciComboBox, 2, 1);
            _tableLayoutPanel2.Controls.Add(_networkCommunicationsRadioButton, 1, 1);
            _tableLayoutPanel2.Controls.Add(_tableLayoutPanel3, 2, 3);
            _tableLayoutPanel2.Controls.Add(_connectAndDisconnectButtonsPanel, 2, 7);
            _tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // _vehicleCommunicationInterfaceLabel
            // 
            resources.ApplyResources(_vciLabel, "_vehicleCommunicationInterfaceLabel");
            _vciLabel.Name = "_vehicleCommunicationInterfaceLabel";
            // 
            // _serialDataLabel
            // 
            resources.ApplyResources(_serialDataLabel, "_serialDataLabel");
            _serialDataLabel.Name = "_serialDataLabel";
            // 
            // _vehicleCommunicationInterfaceComboBox
            // 
            resources.ApplyResources(_vciComboBox, "_vehicleCommunicationInterfaceComboBox");
            _vciComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _vciComboBox.FormattingEnabled = true;
            _vciComboBox.Name = "_vehicleCommunicationInterfaceComboBox";
            _vciComboBox.SelectedIndexChanged += VehicleCommunicationInterfaceComboBoxSelectedIndexChanged;
            // 
            // _networkCommunicationsRadioButton
            // 
            resources.ApplyResources(_networkCommunicationsRadioButton, "_networkCommunicationsRadioButton");
            _networkCommunicationsRadioButton.Name = "_networkCommunicationsRadioButton";
            _networkCommunicationsRadioButton.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(_tableLayoutPanel3, "tableLayoutPanel3");
            _tableLayoutPanel3.Controls.Add(_protocolLabel, 1, 0);
            _tableLayoutPanel3.Controls.Add(_protocolComboBox, 1, 2);
            _tableLayoutPanel3.Controls.Add(_selectVehicleTypeLabel, 1, 4);
            _tableLayoutPanel3.Controls.Add(_selectVehicleTypeLinkLabel, 1, 4);
            _tableLayoutPanel3.Controls.Add(_selectedVehicleTypeLabel, 1, 5);
            _tableLayoutPanel3.Controls.Add(_protocolSelectionRadioButton, 0, 2);
            _tableLayoutPanel3.Controls.Add(_vehicleSelectionRadioButton, 0, 4);
            _tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _protocolLabel
            // 
            resources.ApplyResources(_protocolLabel, "_protocolLabel");
            _protocolLabel.Name = "_protocolLabel";
            // 
            // _protocolComboBox
            // 
            resources.ApplyResources(_protocolComboBox, "_protocolComboBox");
            _protocolComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _protocolComboBox.FormattingEnabled = true;
            _protocolComboBox.Name = "_protocolComboBox";
            _protocolComboBox.SelectedIndexChanged += HandleProtocolComboBoxSelectedIndexChanged;
            _protocolComboBox.Click += HandleProtocolSelectionLabelClicked;
            // 
            // _selectVehicleTypeLabel
            // 
            resources.ApplyResources(_selectVehicleTypeLabel, "_selectVehicleTypeLabel");
            _selectVehicleTypeLabel.BackColor = SystemColors.Control;
            _selectVehicleTypeLabel.Name = "_selectVehicleTypeLabel";
            _selectVehicleTypeLabel.Click += HandleVehicleSelectionLabelClicked;
            // 
            // _selectVehicleTypeLinkLabel
            // 
            resources.ApplyResources(_selectVehicleTypeLinkLabel, "_selectVehicleTypeLinkLabel");
            _selectVehicleTypeLinkLabel.Name = "_selectVehicleTypeLinkLabel";
            _selectVehicleTypeLinkLabel.TabStop = true;
            _selectVehicleTypeLinkLabel.LinkClicked += HandleSelectVehicleTypeLinkClicked;
            // 
            // _selectedVehicleTypeLabel
            // 
            resources.ApplyResources(_selectedVehicleTypeLabel, "_selectedVehicleTypeLabel");
            _selectedVehicleTypeLabel.Name = "_selectedVehicleTypeLabel";
            // 
            // _protocolSelectionRadioButton
            // 
            resources.ApplyResources(_protocolSelectionRadioButton, "_protocolSelectionRadioButton");
            _protocolSelectionRadioButton.BackColor = Color.Transparent;
            _protocolSelectionRadioButton.Checked = true;
            _protocolSelectionRadioButton.Name = "_protocolSelectionRadioButton";
            _protocolSelectionRadioButton.TabStop = true;
            _protocolSelectionRadioButton.UseVisualStyleBackColor = false;
            // 
            // _vehicleSelectionRadioButton
            // 
            resources.ApplyResources(_vehicleSelectionRadioButton, "_vehicleSelectionRadioButton");
            _vehicleSelectionRadioButton.BackColor = Color.Transparent;
            _vehicleSelectionRadioButton.Name = "_vehicleSelectionRadioButton";
            _vehicleSelectionRadioButton.UseVisualStyleBackColor = false;
            // 
            // _connectAndDisconnectButtonsPanel
            // 
            resources.ApplyResources(_connectAndDisconnectButtonsPanel, "_connectAndDisconnectButtonsPanel");
            _connectAndDisconnectButtonsPanel.Controls.Add(_connectButton);
            _connectAndDisconnectButtonsPanel.Controls.Add(_disconnectButton);
            _connectAndDisconnectButtonsPanel.Name = "_connectAndDisconnectButtonsPanel";
            // 
            // _connectButton
            // 
            resources.ApplyResources(_connectButton, "_connectButton");
            _connectButton.Name = "_connectButton";
            _connectButton.UseVisualStyleBackColor = true;
            _connectButton.Click += ConnectButtonClicked;
            // 
            // _disconnectButton
            // 
            resources.ApplyResources(_disconnectButton, "_disconnectButton");
            _disconnectButton.Name = "_disconnectButton";
            _disconnectButton.UseVisualStyleBackColor = true;
            _disconnectButton.Click += DisconnectButtonClicked;
            // 
            // _reassuringHorizontalGapPanel
            // 
            resources.ApplyResources(_rightHandFillPanel, "_reassuringHorizontalGapPanel");
            _rightHandFillPanel.Name = "_reassuringHorizontalGapPanel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_vciConnectedStateLabel, 1, 12);
            tableLayoutPanel1.Controls.Add(_vehicleIdentificationNumberLabel, 1, 13);
            tableLayoutPanel1.Controls.Add(_lblAnalogSignalChannel, 0, 5);
            tableLayoutPanel1.Controls.Add(_analogSignalRadioButton, 1, 5);
            tableLayoutPanel1.Controls.Add(_staticRpmNumericUpDown, 1, 11);
            tableLayoutPanel1.Controls.Add(_staticRpmRadioButton, 1, 10);
            tableLayoutPanel1.Controls.Add(label2, 0, 10);
            tableLayoutPanel1.Controls.Add(_pulsesPerRevolutionDisplay, 1, 7);
            tableLayoutPanel1.Controls.Add(_tachPanel, 1, 15);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _vciConnectedStateLabel
            // 
            resources.ApplyResources(_vciConnectedStateLabel, "_vciConnectedStateLabel");
            _vciConnectedStateLabel.Name = "_vciConnectedStateLabel";
            // 
            // _vehicleIdentificationNumberLabel
            // 
            resources.ApplyResources(_vehicleIdentificationNumberLabel, "_vehicleIdentificationNumberLabel");
            _vehicleIdentificationNumberLabel.Name = "_vehicleIdentificationNumberLabel";
            // 
            // lblChannel
            // 
            resources.ApplyResources(_lblAnalogSignalChannel, "lblChannel");
            _lblAnalogSignalChannel.Name = "lblChannel";
            // 
            // _analogSignalRadioButton
            // 
            resources.ApplyResources(_analogSignalRadioButton, "_analogSignalRadioButton");
            _analogSignalRadioButton.Name = "_analogSignalRadioButton";
            _analogSignalRadioButton.Tag = 4;
            _analogSignalRadioButton.UseVisualStyleBackColor = true;
            // 
            // _staticRpmNumericUpDown
            // 
            resources.ApplyResources(_staticRpmNumericUpDown, "_staticRpmNumericUpDown");
            _staticRpmNumericUpDown.Maximum = new decimal(new int[] { 16000, 0, 0, 0 });
            _staticRpmNumericUpDown.Name = "_staticRpmNumericUpDown";
            _staticRpmNumericUpDown.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            _staticRpmNumericUpDown.TextChanged += StaticNumericUpDownValueChanged;
            // 
            // _staticRpmRadioButton
            // 
            resources.ApplyResources(_staticRpmRadioButton, "_staticRpmRadioButton");
            _staticRpmRadioButton.Name = "_staticRpmRadioButton";
            _staticRpmRadioButton.Tag = 4;
            _staticRpmRadioButton.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // _pulsesPerRevolutionDisplay
            // 
            resources.ApplyResources(_pulsesPerRevolutionDisplay, "_pulsesPerRevolutionDisplay");
            _pulsesPerRevolutionDisplay.Name = "_pulsesPerRevolutionDisplay";
            // 
            // _vehicleRpmDisplay
            // 
            resources.ApplyResources(_tachPanel, "_vehicleRpmDisplay");
            _tachPanel.Name = "_vehicleRpmDisplay";
            // 
            // _noVehicleCommunicationInterfaceDetectedLabel
            // 
            resources.ApplyResources(_noVciWarningLabel, "_noVehicleCommunicationInterfaceDetectedLabel");
            _noVciWarningLabel.Name = "_noVehicleCommunicationInterfaceDetectedLabel";
            // 
            // TachSelector
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_flowLayoutPanel);
            Controls.Add(_noVciWarningLabel);
            Name = "TachSelector";
            _flowLayoutPanel.ResumeLayout(false);
            _flowLayoutPanel.PerformLayout();
            _tableLayoutPanel2.ResumeLayout(false);
            _tableLayoutPanel2.PerformLayout();
            _tableLayoutPanel3.ResumeLayout(false);
            _tableLayoutPanel3.PerformLayout();
            _connectAndDisconnectButtonsPanel.ResumeLayout(false);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)_staticRpmNumericUpDown).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
