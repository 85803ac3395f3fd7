/*
 * A WinForms setup wizard that builds a fresh set of step controls each time LoadSteps fires,
 * wires their events to its own handlers, and re-raises them as its own events for connection
 * state, RPM level and frequency, tab requests, tach input and VCI configuration. Settings,
 * powertrain editor, analyser and vehicle types come from WizardArguments. The converter, VCI
 * handler and tach controller arrive later through internal setters, and the tach controller must
 * be set before the steps load because loading subscribes stages to it. Changes made in the
 * interface selection stage rewrite the sensor setup held in the shared vibration settings. Exit
 * cleanup runs at most once per load of the steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QuavoRix;
using QuavoRix.EventTypes;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Properties;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using Velbebex;
using Velbebex.Common;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.VehicleTypeDefinitions;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Devices;
using BrivaVik.Ranges;
using TSWizards;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.ChannelSetup;

/// <summary>Launch the NVH Setup Wizard GUI</summary>
internal partial class VibrationWizard : BaseWizard, IVehicleTypeHolder
{
    #region Fields and constructors

    /// <summary>
    /// Shared with the tach, sensor selection, accelerometer and placement stages; the wizard also
    /// writes its sensor setup and per-box sensors directly.
    /// </summary>
    private readonly IVibrationSettings vibrationSettings;
    private readonly IPowertrainEditor powertrainEditor;

    /// <summary>
    /// Filled at the end of step loading with the steps that implement ITachInputSelector,
    /// powertrain editor stages included; each one is told the chosen tach input.
    /// </summary>
    private readonly List<ITachInputSelector> wizardSteps;

    /// <summary>
    /// Invoked during step loading to preset the RPM source shown by the tach selection stage.
    /// </summary>
    private readonly Func<TachInputTypes> getInitialTachInputTypeFromConfiguration;
    private readonly VibrationAnalyser vibrationAnalyser;
    private readonly VehicleTypes vehicleTypes;

    /// <summary>
    /// These step fields stay null until LoadSteps fires, which is why the public setters below
    /// check for null before forwarding.
    /// </summary>
    private ConverterCheckStep converterCheckStep;
    private PSConnectStage psConnectStep;
    private NvhInterfaceSelectionStage interfaceSelectionStage;
    private SummaryStep summaryStep;
    private DiagnosticConnectStage diagnosticConnectStage;
    private TachSelectionStage tachSelectionStage;
    private StaticRpmStage staticRpmStage;
    private SquareWaveRpmStage squareWaveRpmStage;
    private SensorSelectionStage sensorSelectionStage;
    private SensorPlacementStage sensorPlacementStage;
    /// <summary>
    /// Kept so that steps created later in LoadSteps start with the converter given to SetConverter
    /// before they existed.
    /// </summary>
    private IConverter converter;
    private VciCommunicationHandler vciCommunicationHandler;
    private ConnectAccelerometerStage connectAccelerometerStage;
    private ITachController tachController;
    /// <summary>
    /// Stored so the accelerometer stage, created at load time, still receives a range set before
    /// it existed.
    /// </summary>
    private RangeD sensorRange;
    private VehicleType vehicleType;
    /// <summary>
    /// Guards OnWizardExited against a second run; step loading resets it to false.
    /// </summary>
    private bool exited;

    /// <summary>
    /// Chains to the protected constructor first, so the designer layout and the step list exist
    /// before the arguments are stored.
    /// </summary>
    public VibrationWizard(WizardArguments args) : this()
    {
        this.vibrationSettings = args.VibrationSettings;
        this.powertrainEditor = args.PowertrainEditor;
        this.getInitialTachInputTypeFromConfiguration = args.TachInputSource;
        this.vibrationAnalyser = args.VibrationAnalyser;
        this.vehicleTypes = args.VehicleTypes;
    }
    
    protected VibrationWizard()
    {
        InitializeComponent();

        this.IsComplete = false;
        
        this.Logo = AppResources.GetImage("wizard");

        this.wizardSteps = new List<ITachInputSelector>();
    }

    #endregion
    #region Event - Wizard Closed
    
    public delegate void ClosedHandler(bool success);

    /// <summary>
    /// Backing delegate for WizardClosed, raised only from OnWizardExited with its success flag.
    /// </summary>
    private event ClosedHandler wizardClosed;

    public event ClosedHandler WizardClosed
    {
        add { wizardClosed += value; }
        remove { wizardClosed -= value; }
    }

    #endregion
    #region Event - Wizard Steps

    public event Action<bool> ConnectionStateChanged;

    public event Action<double> LevelChangedEvent;

    public event Action TachStepCompleted;

    public event Action<double> FrequencyChangedEvent;

    public event Action ConnectionReset;

    public event Action<NVHTab> TabRequested;

    #endregion
    #region Event - Tach Input

    public event Action<TachInputTypes> TachInputChangedEvent;

    #endregion
    #region Event - Vci Configuration Changed

    public event EventHandler VciConfigurationChanged;

    #endregion
    #region Event - Vehicle Type Changed

    public event ValueChangedEventHandler<VehicleType> VehicleTypeChanged;

    #endregion
    #region Properties

    /// <summary>
    /// Starts false. It becomes true when a tach input is chosen or the wizard exits, and false
    /// again when the diagnostic stage asks for a UI refresh.
    /// </summary>
    public bool IsComplete { get; private set; }

    public VehicleTypes SupportedVehicleTypes
    {
        get { return this.vehicleTypes; }
    }

    /// <summary>
    /// Raises VehicleTypeChanged only on a real change; setting the same type twice raises it once.
    /// </summary>
    public VehicleType VehicleType
    {
        get { return this.vehicleType; }
        set
        {
            if (this.vehicleType != value)
            {
                var oldValue = this.vehicleType;
                this.vehicleType = value;
                this.OnVehicleTypeChanged(new ValueChangedEventArgs<VehicleType>(oldValue, value));
            }
        }
    }

    #endregion
    #region Methods - Public

    public ITachController GetTachController()
    {
        return this.tachController;
    }

    /// <summary>
    /// Forwarded to the accelerometer stage; before the steps load the stage is null and the value
    /// is dropped.
    /// </summary>
    public void SetThreshold(double value)
    {
        connectAccelerometerStage?.SetSignalValue(value);
    }

    /// <summary>
    /// The range is stored as well as forwarded, so that step loading can apply it to a stage
    /// created later.
    /// </summary>
    public void SetSensorRange(RangeD range)
    {
        sensorRange = range;
        connectAccelerometerStage?.SetSignalRange(sensorRange);
    }

    public void ResetAnalyser()
    {
        connectAccelerometerStage?.ResetSignalHistory();
    }

    /// <summary>
    /// The current step is the first BaseStep among the step panel's child controls, or null if the
    /// panel holds none.
    /// </summary>
    public BaseStep GetCurrentStep()
    {
        return PanelStep.Controls.OfType<BaseStep>().FirstOrDefault();
    }

    /// <summary>
    /// Asks for a refresh only while the sensor selection stage is the step on display.
    /// </summary>
    public void RefreshSensorStep()
    {
        if (sensorSelectionStage != null && GetCurrentStep() == sensorSelectionStage)
        {
            sensorSelectionStage.RequestRefresh();
        }
    }

    /// <summary>
    /// The interface stage is enabled only when a converter is present. Off the UI thread the
    /// change is posted with BeginInvoke, while the other assignments run directly on the calling
    /// thread.
    /// </summary>
    internal void SetConverter(IConverter converter)
    {
        bool enabled = converter != null;
        if (interfaceSelectionStage != null)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new MethodInvoker(() => interfaceSelectionStage.Enabled = enabled));
            }
            else
            {
                interfaceSelectionStage.Enabled = enabled;
            }
        }
        if (psConnectStep != null)
        {
            psConnectStep.Converter = converter;
        }
        converterCheckStep?.SetConverterPresent(enabled);
        this.converter = converter;
    }

    internal void SetVciHandler(VciCommunicationHandler handler)
    {
        this.vciCommunicationHandler = handler;
    }

    /// <summary>
    /// Must be called before the steps load, since loading registers and subscribes stages to this
    /// controller.
    /// </summary>
    internal void SetTachController(ITachController controller)
    {
        this.tachController = controller;
    }

    #endregion
    #region Method - OnClosed, OnVehicleTypeChanged

    /// <summary>
    /// A plain close reports failure; if a Finished handler has already exited, the exited flag
    /// makes this call do nothing.
    /// </summary>
    protected override void OnClosed(EventArgs args)
    {
        base.OnClosed(args);
        this.OnWizardExited(false);
    }

    protected virtual void OnVehicleTypeChanged(ValueChangedEventArgs<VehicleType> args)
    {
        if (VehicleTypeChanged != null)
        {
            VehicleTypeChanged(this, args);
        }
    }
    
    #endregion
    #region SomethingChanged() methods ~ ConnectionStateChanged, TabRequested

    private void OnConnectionStateChanged(bool connected) { this.ConnectionStateChanged?.Invoke(connected); }
    private void OnMoveToTab(NVHTab tab) { TabRequested?.Invoke(tab);} 
    #endregion
    #region Method - VibrationWizard_VibrationWizardLoadSteps

    /// <summary>
    /// Every load builds new step objects, so state from an earlier run of the wizard is not
    /// reused.
    /// </summary>
    private void VibrationWizard_VibrationWizardLoadSteps(object sender, EventArgs e)
    {
        this.exited = false;
        converterCheckStep = new ConverterCheckStep();
        converterCheckStep.SetConverterPresent(converter != null);

        psConnectStep = new PSConnectStage("NVH");

        interfaceSelectionStage = new NvhInterfaceSelectionStage();
        interfaceSelectionStage.NotifyChanged += interfaceSelectionStage_NotifyChanged;

        psConnectStep.Converter = converter;

        tachSelectionStage = new TachSelectionStage();
        // Reads the configured tach input type once per load.
        tachSelectionStage.SetRpmSource(getInitialTachInputTypeFromConfiguration());
        tachSelectionStage.SetVibrationSettings(vibrationSettings);
        tachSelectionStage.StepShown += tachSelectionStage_StepShown;
        tachSelectionStage.TachInputChosen += tachSelectionStage_TachInputChosen;

        diagnosticConnectStage = new DiagnosticConnectStage();
        // Registration is undone in OnWizardExited, which removes the same stage as a listener.
        tachController.AddVciCommunicationHandlerChangedListener(diagnosticConnectStage);
        diagnosticConnectStage.StepShown += diagnosticConnectStage_StepShown;
        diagnosticConnectStage.UiRefreshRequested += diagnosticConnectStage_UiRefreshRequested;
        diagnosticConnectStage.ConnectionStateChanged += OnConnectionStateChanged;
        diagnosticConnectStage.ConnectRequested += diagnosticConnectStage_ConnectRequested;

        squareWaveRpmStage = new SquareWaveRpmStage();
        squareWaveRpmStage.RpmValueChanged += squareWaveRpmStage_RpmValueChanged;
        squareWaveRpmStage.Subscribe(tachController);

        staticRpmStage = new StaticRpmStage();
        staticRpmStage.RpmValueChanged += staticRpmStage_RpmValueChanged;
        staticRpmStage.Subscribe(tachController);

        sensorSelectionStage = new SensorSelectionStage();
        sensorSelectionStage.SetVibrationSettings(vibrationSettings);
        sensorSelectionStage.SensorSelected += sensorSelectionStage_SensorSelected;

        connectAccelerometerStage = new ConnectAccelerometerStage();
        connectAccelerometerStage.SetVibrationSettings(vibrationSettings);
        // Applies any range stored by SetSensorRange before this stage existed.
        connectAccelerometerStage.SetSignalRange(sensorRange);

        sensorPlacementStage = new SensorPlacementStage();
        sensorPlacementStage.SetVibrationSettings(vibrationSettings);

        summaryStep = new SummaryStep();

        // Tab requests from these steps all end in TabRequested; the PS connect and tach selection
        // stages are not wired here.
        converterCheckStep.MoveToTab += OnMoveToTab;
        diagnosticConnectStage.MoveToTab += OnMoveToTab;
        squareWaveRpmStage.MoveToTab += OnMoveToTab;
        staticRpmStage.MoveToTab += OnMoveToTab;
        sensorSelectionStage.MoveToTab += OnMoveToTab;
        interfaceSelectionStage.MoveToTab += OnMoveToTab;
        connectAccelerometerStage.MoveToTab += OnMoveToTab;
        sensorPlacementStage.MoveToTab += OnMoveToTab;
        summaryStep.MoveToTab += OnMoveToTab;

        converterCheckStep.HelpName = summaryStep.Name;
        converterCheckStep.Finished += converterCheckStep_Finished;

        // The list order is the order handed to InitializeWizardSteps: the converter check and
        // connection steps, then the RPM sources.
        var stepsToSort = new List<BaseStep>
        {
            converterCheckStep,
            psConnectStep,
            tachSelectionStage,
            diagnosticConnectStage,
            squareWaveRpmStage,
            staticRpmStage
        };

        // Powertrain editor stages go between the RPM stages and the sensor steps and get the same
        // tab callback and tach controller.
        stepsToSort.AddRange(powertrainEditor.GetWizardStages(this.OnMoveToTab, this.tachController));

        stepsToSort.AddRange(
            new BaseStep[]
            {
                interfaceSelectionStage,
                sensorSelectionStage,
                connectAccelerometerStage,
                sensorPlacementStage,
                summaryStep
            }
        );
        this.InitializeWizardSteps(stepsToSort, Resources.VibrationWizard_VibrationWizardLoadSteps_GarraRio_NVH_Analyzer_Setup_Wizard);

        this.summaryStep.NextStep = "FINISHED";
        this.summaryStep.Finished += summaryStep_Finished;

        // Collected after InitializeWizardSteps, so the list of tach-aware steps covers the whole
        // ordered list.
        this.wizardSteps.AddRange(stepsToSort.OfType<ITachInputSelector>());
    }

    #endregion
    #region Event handlers

    private void diagnosticConnectStage_ConnectRequested(object sender, EventArgs e)
    {
        VciConfigurationChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The sensor stage is flagged for refresh first. With a two-channel converter the new setup
    /// comes from the current setup, the tach input and the flag; otherwise true maps directly to
    /// Multiple and false to Single.
    /// </summary>
    private void interfaceSelectionStage_NotifyChanged(bool obj)
    {
        sensorSelectionStage.RefreshRequested = true;
        if (vibrationSettings.Converter != null &&
            vibrationSettings.Converter.Channel.Count == 2)
        {
            onlyVibrationSensorEnabled(obj);
        }
        else
        {
            vibrationSettings.NvhHardwareConfiguration.SensorSetup = obj ? SensorSetup.Multiple : SensorSetup.Single;
        }
    }

    private void onlyVibrationSensorEnabled(bool enabled)
    {
        var sensorSetup = vibrationSettings.NvhHardwareConfiguration.SensorSetup;
        // The tach input is read from the analyser's channel options panel, not from the wizard's
        // own tach stage.
        var tachinput = vibrationAnalyser.ChannelOptionsPanel.TachSelector.GetSelectedRpmInput();
        updateConfiguration(sensorSetup, tachinput, enabled);
    }

    /// <summary>
    /// A decision table: serial means a VCI-based or Static input and pulse means Square. For
    /// example, Single setup, Square input and enabled=true picks no setup but forces three-axis
    /// mode. Multiple or ThreeAxis with Square, or any input that is neither serial nor pulse,
    /// matches no row and leaves everything unchanged.
    /// </summary>
    private void updateConfiguration(SensorSetup sensorSetup, TachInputTypes newInput, bool enabled)
    {
        bool single = sensorSetup == SensorSetup.Single;
        bool multiple = sensorSetup == SensorSetup.Multiple;
        bool threeAxis = sensorSetup == SensorSetup.ThreeAxis;
        bool serial = newInput.UsesVehicleCommunicationInterface() || newInput == TachInputTypes.Static;
        bool pulse = newInput == TachInputTypes.Square;
        bool multipleSensors = enabled;
        bool singleSensor = !multipleSensors;

        SensorSetup? setup = null;
        bool forceVibrationMode = false;


        if (single && serial && singleSensor)
        {
            setup = SensorSetup.Single;
        }
        if (single && pulse && singleSensor)
        {
            setup = SensorSetup.Single;
        }
        if (single && serial && multipleSensors)
        {
            setup = SensorSetup.ThreeAxis;
        }
        if (single && pulse && multipleSensors)
        {
            forceVibrationMode = true;
        }
        if (multiple && serial && singleSensor)
        {
            setup = SensorSetup.Single;
        }
        if (multiple && serial && multipleSensors)
        {
            setup = SensorSetup.ThreeAxis;
        }
        if (threeAxis && serial && singleSensor)
        {
            setup = SensorSetup.Single;
        }
        if (threeAxis && serial && multipleSensors)
        {
            setup = SensorSetup.ThreeAxis;
        }
        // When the chosen setup already matches, Configure is called explicitly; otherwise
        // assigning the new setup is the only step taken here.
        if (setup.HasValue)
        {
            if (vibrationSettings.NvhHardwareConfiguration.SensorSetup == setup.Value)
            {
                vibrationSettings.NvhHardwareConfiguration.Configure();
            }
            else
            {
                vibrationSettings.NvhHardwareConfiguration.SensorSetup = setup.Value;
            }
        }
        if (forceVibrationMode)
        {
            sensorForceEnabled();
        }
    }

    /// <summary>
    /// Needs at least one box configuration. It applies the first ThreeAxis-mode interface with
    /// three hardware outputs, then replaces the first box's sensor with the first three-axis
    /// sensor, unless that sensor is already three-axis.
    /// </summary>
    private void sensorForceEnabled()
    {
        if (vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Count > 0)
        {
            var sensorInterfaceManager = vibrationSettings.ChannelConfig.ConfigurationBehaviour.SensorInterfaceManager;
            var interfaces = sensorInterfaceManager.GetAvailableInterfaces(NvhBoxMode.ThreeAxis).FirstOrDefault(i => i.HardwareOutputCount == 3);
            if (interfaces != null)
            {
                setNvhBox3AxisInterface(interfaces);
                var sensors = sensorInterfaceManager.GetAvailableSensors(NvhBoxMode.ThreeAxis, false).FirstOrDefault(i => i.ThreeAxis);
                if (sensors != null)
                {
                    if (!vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[0].Sensor.ThreeAxis)
                    {
                        vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[0].Sensor = sensors;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The interface is set only when exactly one NVHBox is found; none or several leaves every box
    /// unchanged.
    /// </summary>
    private void setNvhBox3AxisInterface(Interface axisInterface)
    {
        var nvhBoxes = getNvhBoxes();
        if (nvhBoxes.Count == 1)
        {
            nvhBoxes[0].Interface = axisInterface;
        }
    }
    
    /// <summary>
    /// Searches the analyser's control tree recursively for the box container, then for its NVHBox
    /// descendants, with matching on inherited types as well; an empty list means no container was
    /// found.
    /// </summary>
    private List<NVHBox> getNvhBoxes()
    {
        var nvhBox = ControlSearching.FindChildControlOfType<NVHBoxContainer>(this.vibrationAnalyser, ControlSearching.SearchDepth.Recursive, ControlSearching.TypeMatching.Inherited);
        if (nvhBox != null)
        {
            return ControlSearching.FindChildControlsOfType<NVHBox>(nvhBox, ControlSearching.SearchDepth.Recursive, ControlSearching.TypeMatching.Inherited, null);
        }
        return new List<NVHBox>();
    }

    private void sensorSelectionStage_SensorSelected(int boxIndex, SensorInput sensorSelection)
    {
        // boxIndex indexes NvhBoxConfigurations directly. An index outside its range throws.
        vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[boxIndex].Sensor = sensorSelection;
    }

    private void squareWaveRpmStage_RpmValueChanged(double obj) { LevelChangedEvent?.Invoke(obj); }

    private void tachSelectionStage_StepShown()
    {
        TachStepCompleted?.Invoke();
    }

    private void diagnosticConnectStage_StepShown()
    {
        diagnosticConnectStage.EnableVci();
    }

    private void staticRpmStage_RpmValueChanged(double obj)
    {
        FrequencyChangedEvent?.Invoke(obj);
    }

    /// <summary>
    /// Marks the wizard complete, tells the VCI handler whether the chosen input uses the vehicle
    /// communication interface, pushes the input to every tach-aware step, and only then raises
    /// TachInputChangedEvent.
    /// </summary>
    private void tachSelectionStage_TachInputChosen(TachInputTypes sender)
    {
        this.IsComplete = true;
        
        if (vciCommunicationHandler != null )
        {
            var showvci = sender.UsesVehicleCommunicationInterface();
            vciCommunicationHandler.SetWizardComplete(showvci);
        }

        foreach (var step in wizardSteps)
        {
            step.SetInputType(sender);
        }

        TachInputChangedEvent?.Invoke(sender);
    }

    private void diagnosticConnectStage_UiRefreshRequested()
    {
        // A refresh request from the diagnostic stage marks the wizard incomplete again before
        // ConnectionReset is raised.
        this.IsComplete = false;
        ConnectionReset?.Invoke();
    }

    /// <summary>
    /// Only the converter check step exits with success set to true. The summary step finishing,
    /// and closing the form without either, both report false.
    /// </summary>
    private void converterCheckStep_Finished()
    {
        OnWizardExited(true);
    }

    private void summaryStep_Finished(object sender, EventArgs e)
    {
        OnWizardExited(false);
    }

    /// <summary>
    /// Runs once per loading of the steps: when Finished is followed by OnClosed, the close
    /// neither repeats the cleanup nor raises WizardClosed again. It assumes the steps were loaded,
    /// because psConnectStep and diagnosticConnectStage are dereferenced without checks.
    /// </summary>
    private void OnWizardExited(bool success)
    {
        if (this.exited)
        {
            return;
        }
        this.exited = true;

        // Teardown releases the powertrain stages and unregisters the diagnostic stage from the
        // tach controller before the connection steps are hidden.
        powertrainEditor.DisposeWizardStages();
        tachController.RemoveVciCommunicationHandlerChangedListener(diagnosticConnectStage);

        this.psConnectStep.IsVisible = false;
        diagnosticConnectStage.IsVisible = false;
        // Set on every exit, whether or not it succeeded, and before listeners learn the result.
        this.IsComplete = true;

        wizardClosed?.Invoke(success);
    }
    
    /// <summary>
    /// Disposes the designer's component container only on explicit disposal, then lets the base
    /// form release its own resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion
}
