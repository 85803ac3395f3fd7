/*
 * Hosts a Windows Forms plugin control that captures vibration signals from a connected converter,
 * tracks engine and road speed through a tach controller, and shows frequency analysis on setup,
 * vehicle-information and analyse tabs. The constructor builds the tab layout, powertrain editor,
 * tach controller, signal view and interface manager in a fixed order, then wires settings and
 * unit events. Captured blocks reach OnDataSectionComplete and are appended to the shared signal
 * history while capturing, and a 125 ms timer asks for analysis of that history, which ReturnData
 * computes on a pool thread through the analyser cache. Settings round-trip as a CustomSettings
 * XML element written to a user settings file and embedded in saved data files, while loading
 * reads a versioned binary stream behind a modal progress form. Abort releases listeners and
 * controllers and marks the instance closed so later calls return at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using QuavoRix;
using QuavoRix.EventTypes;
using MelnoZa.Common;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Licence;
using MelnoZa.Common.Loading;
using MelnoZa.Common.Security;
using NAudio;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.CaptureController;
using NoiseVibrationHarshness.DeviceConfig;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls;
using NoiseVibrationHarshness.Gui.FrequencyTrackerBasic;
using NoiseVibrationHarshness.Gui.FunctionGenerator;
using NoiseVibrationHarshness.Help;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using Resources = NoiseVibrationHarshness.Properties.Resources;
using Timer = System.Windows.Forms.Timer;

namespace NoiseVibrationHarshness;

public partial class VibrationAnalyser : MelnoZaPlugin, IVibrationAnalyserPlugin, IVciCommunicationHandlerListener, IVciCommunicationHandlerChangedListener, ITachInputChangedListener
{
    /// <summary>
    /// Matches the signature of ReturnData, which is the callback handed to the signal view's
    /// RequestData calls: a request plus the delegate that receives the analysis result.
    /// </summary>
    public delegate void RequestDataDelegate(Request request, DataResultDelegate callback);

    private const string BaseUnits = "1.0";

    /// <summary>
    /// Written as the Version element at the start of every CustomSettings block that
    /// SaveVibrationSettingsSeparateFromSavablePdDataFile produces.
    /// </summary>
    private const string NewBaseUnits = "2.0";

    /// <summary>
    ///     CustomSettings
    /// </summary>
    private const string CustomSettingsNode = "CustomSettings";

    /// <summary>
    ///     Version
    /// </summary>
    private const string VersionNode = "Version";

    /// <summary>
    ///     BasicMode
    /// </summary>
    private const string BasicModeNode = "BasicMode";

    /// <summary>
    ///     EnableNvhWizard
    /// </summary>
    private const string EnableNvhWizardNode = "EnableNvhWizard";

    /// <summary>
    ///     CalculateRoadSpeed
    /// </summary>
    private const string CalculateRoadSpeedNode = "CalculateRoadSpeed";

    /// <summary>
    ///     EnableObdLogging
    /// </summary>
    private const string EnableObdLoggingNode = "EnableObdLogging";

    /// <summary>
    /// Static, so it is shared by every instance: it starts true and the first constructor to
    /// finish sets it false, which means CreateStartupConfigurationFiles writes its example JSON
    /// files only during the first construction in the process.
    /// </summary>
    private static bool isInitialisingControl = true;
    /// <summary>
    /// The one powertrain the editor works on; the tach controller and the vibration controller are
    /// handed this same object, while SelectedPowertrain wraps it in a new Powertrain on each read.
    /// </summary>
    private readonly IPowertrain _basePowertrain;
    private readonly IPowertrainEditor _basePowertrainEditor;
    /// <summary>
    /// Assigned only in the advanced-editor branch of the constructor, so it stays null with the
    /// basic editor; every use below is guarded with a null check or a null-conditional call for
    /// that reason.
    /// </summary>
    private readonly PowertrainCollection _basePowertrainPreferences;
    private readonly CommandLineParser _commandLineParser;
    /// <summary>
    /// Holds the live device in its Converter property; DeviceIsConnected, StartCapture, UpdateGui
    /// and the data path all read the device from here, and its block callback is bound to
    /// OnDataSectionComplete when constructed.
    /// </summary>
    private readonly CaptureControl _converterController;
    /// <summary>
    /// The constructor adds Stop as the only handler, so invoking this with false, as the file-load
    /// path does, stops capture without snapping the selected region.
    /// </summary>
    private readonly Action<bool> _enableGui;
    /// <summary>
    /// Fires OnUpdateTachCalcsActiveTimerOnTick every 125 ms, eight times a second; StartCapture
    /// starts it and Stop stops it.
    /// </summary>
    private readonly Timer _updateTachCalcsActiveTimer;
    /// <summary>
    /// The previous real converter, remembered by the Converter setter when it is replaced; a later
    /// converter that Equals it skips reloading the settings file and the reset that a new device
    /// triggers.
    /// </summary>
    private IConverter _disconnectedConverter;
    /// <summary>
    /// Buffering form shown by ShowBufferingIndicator; OnDataSectionComplete and StopCollecting
    /// close it once data arrives or capture stops.
    /// </summary>
    private IndicatorForm _indicatorForm;
    private FunctionGeneratorForm _functionGeneratorForm;
    private Gui.FunctionGenerator.FunctionGenerator _functionGenerator;
    private VibrationWizard _wizard;
    private VciCommunicationHandler _vciCommunicationHandler;
    private CalibrationWizard _calibrationWizard;
    /// <summary>
    /// Set by configuration changes and MarkResetRequired; StartCapture resets the horizontal range
    /// when it is set and clears it after starting.
    /// </summary>
    private bool _rpmOrPowertrainChanged;
    /// <summary>
    /// Set when the next StartCapture must clear captured data first; UpdateGui also passes it to
    /// the playback buttons, and StartCapture clears it after starting.
    /// </summary>
    private bool _resetRequired;
    /// <summary>
    /// Set as the last step of Abort; Abort returns at once when it is true and
    /// VibrationAnalyzer_FinalSetup then skips showing the wizard.
    /// </summary>
    private bool _closing;
    /// <summary>
    /// Holds ResetCaptureController and is invoked by Reset. ResetCaptureController and
    /// LoadVersion4 set it to null while they run and put it back afterwards, so a Reset triggered
    /// inside them does not start the configuration reset again.
    /// </summary>
    private Action _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile;
    /// <summary>
    /// When set by InvokeSelectedRegionSaveFile, SaveToBinaryWriter saves the history this returns
    /// instead of the whole signal history; SaveCompleted sets it back to null.
    /// </summary>
    private Func<ISignalHistorySavable> _selectedRegionSignalHistoryFunction;
    /// <summary>
    /// These menu items are created in SetupToolbars; UpdateGui returns early while the audio and
    /// calibrate items are still null.
    /// </summary>
    private ToolStripMenuItem _loadAudioFilesMenuItem;
    private ToolStripMenuItem _functionGeneratorMenuItem;
    private ToolStripMenuItem _calibrateMenuItem;

    /// <summary>
    ///     Invoked when it is time to save data
    /// </summary>
    public event SaveFileEvent SaveFile;

    /// <summary>
    ///     Invoked by this melnoza plugin to tell the application to load something (assumes that data has been loaded into
    ///     AppendedFileDataReader).
    /// </summary>
    public event LoadFileEvent OnLoadFile;

    /// <summary>
    ///     Invoked when it is time to prepare this melnoza plugin for print preview
    /// </summary>
    public event PrintPreviewDataEvent OnPrintPreviewData;

    /// <summary>
    ///     Invoked when it is time to display the details of the history
    /// </summary>
    public event ShowDetailsEvent OnShowDetails;

    /// <summary>
    ///     Invoked when it is time to obtain the last directory used.
    /// </summary>
    public event Func<string> LastDirectory;

    /// <summary>
    ///     Invoked when the VehicleCommunicationInterface status changes.
    /// </summary>
    public event EventHandler<VehicleCommunicationInterfaceStatusEventArgs> VehicleCommunicationInterfaceStatusChanged;

    /// <summary>
    ///     Invoked when the user asks us to print data.
    /// </summary>
    public event PrintDataEvent OnPrintData;

    /// <summary>
    /// Backing field for ChannelOptionsPanel; the constructor assigns it before BuildImpl places
    /// the panel on the setup tab.
    /// </summary>
    private ChannelOptions _channelOptions;

    /// <summary>
    /// Export support built with this instance; LoadingComplete uses it for command-line ATFX
    /// conversion.
    /// </summary>
    private readonly FileExportSupport _customPlugInFileExportSupport;
    /// <summary>
    /// Assigned late in the constructor, after SetupToolbars, which is why several members read
    /// InterfaceManager through null checks.
    /// </summary>
    private readonly InterfaceManager _interfaceManager;
    private readonly IVibrationSettings _vibrationSettings;
    private string _vin;

    /// <summary>
    /// Container created in BuildImpl and disposed in Dispose(bool) when disposing is true.
    /// </summary>
    private IContainer _componentContainer;

    /// <summary>
    /// Created in BuildImpl with InvokeSelectedRegionSaveFile as its save callback, so any
    /// constructor step that touches the view must run after BuildImpl.
    /// </summary>
    private FrequencyTrackerUserInterface _signalView;
    private TabControl _tabControl;
    private TabPage _tabPageAnalyze;
    private TabPage _tabPageSetup;
    private Panel _vehicleInformationPanel;
    private TabPage _tabPageVehicleInformation;

    private ToolStrip _toolStrip;

    /// <summary>
    /// Taken only by UpdateVibrationControllerPowertrain, so the powertrain assignment and the new
    /// road speed calculator are applied as one step.
    /// </summary>
    private readonly object _vibrationControllerLock;
    private readonly VibrationController _vibrationController;
    private readonly VibrationAnalyserCache _vibrationAnalyserCache;
    /// <summary>
    /// Counts captured blocks through RecordCycle and accepted view requests through RecordFrame;
    /// the timer tick logs its text on each tick that has data.
    /// </summary>
    private readonly RateCounter _rateCounter;

    /// <summary>
    ///     Static Initialiser to ensure that the base units classes are initialised before others
    /// </summary>
    static VibrationAnalyser()
    {
        // A static constructor runs once, before the first instance is created or any static
        // member of this class is used.
        UnitBaseFileSafeIdentifiers.ForceInitialization();
    }

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="descriptor"></param>
    /// <param name="parser"></param>
    public VibrationAnalyser(IMelnoZaPluginDescriptor descriptor, CommandLineParser parser) : base(descriptor)
    {
        // The lock and controller are created first because ActiveVibrationController is read by
        // the editor and the cache constructed further down.
        _vibrationControllerLock = new object();
        _vibrationController = new VibrationController();
        _rateCounter = new RateCounter();

        // On disposal OnDisposed releases the function generator objects and the tach controller.
        Disposed += OnDisposed;

        // The panel must exist before BuildImpl, which adds it to the setup tab and sets its
        // TachController to null until SetupForCapture assigns a real one.
        ChannelOptionsPanel = new ChannelOptions();

        _vibrationSettings =
            new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new FeaturesLookupBehaviour());

        // Built from the settings' tire correction factor lookup, so the settings object has to be
        // created first.
        _basePowertrain = new Powertrain(_vibrationSettings.TireCorrectionFactorLookup);

        // Every channel starts with no probe allowed.
        AllowedIntelligentProbes = new AllowedIntelligentProbes();
        AllowedIntelligentProbes.SetAllowedProbeForAllChannelsToNoProbe();

        // UseAdvancedPowertrainEditor is false when the features lookup is missing or requests the
        // basic control, and either case takes this PowertrainEditorView branch.
        if (!UseAdvancedPowertrainEditor)
        {
            var powertrainEditorViewModel = new PowertrainEditorViewModel(_basePowertrain, _vibrationSettings);
            _basePowertrainEditor = new PowertrainEditorView(
                powertrainEditorViewModel,
                ActiveVibrationController);
        }
        else
        {
            // Force en-us culture for BasePowertrainPreferences, as the millimeter value doesn't get read from the xml files properly
            //    if the culture convention for using "," instead of "." for decimal seperator is included.
            var origionalCulture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "DatabaseUserControl::LoadDatabase()::Start()");

            // Loaded while the invariant culture is active so stored decimal values parse with a
            // dot separator, as the comment above describes.
            _basePowertrainPreferences = new PowertrainCollection();
            _basePowertrainPreferences.Load(_vibrationSettings.TireCorrectionFactorLookup);

            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "DatabaseUserControl::LoadDatabase()::Complete()");

            // Restore culture info
            Thread.CurrentThread.CurrentCulture = origionalCulture;

            var viewModel = new VehicleSelectionViewModel(_basePowertrainPreferences, _basePowertrain, _vibrationSettings);

            _basePowertrainEditor = new AdvancedPowertrainEditor(viewModel);

            // With the advanced editor the static gear limit drops from its default 50 to 8; being
            // static, the change applies to every instance.
            MaximumNumberOfGearsSupported = 8;
        }

        // Creates the tabs, panels and _signalView; every later step that touches _signalView,
        // _tabControl or _vehicleInformationPanel depends on this running first.
        BuildImpl();

        _customPlugInFileExportSupport = new AtfxFileExporter(this);

        // Reset invokes this field, so a data reset also resets the channel configuration when
        // required.
        _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile = ResetCaptureController;

        // Stop has the Action<bool> shape, and invoking _enableGui calls it with the passed flag.
        _enableGui += Stop;

        _updateTachCalcsActiveTimer = new Timer { Interval = 125 };
        _updateTachCalcsActiveTimer.Tick += OnUpdateTachCalcsActiveTimerOnTick;

        _commandLineParser = parser;

        ChannelOptionsPanel.ApplyVibrationSettings(_vibrationSettings);
        // Device resets from the panel run the configuration refresh, and a clear-data request
        // runs ResetButton.
        ChannelOptionsPanel.ResetDevice += OnResetDevice;
        ChannelOptionsPanel.ClearData += ResetButton;
        ChannelOptionsPanel.TachSelector.VehicleCommunicationInterfaceStatusChanged += UpdateVehicleCommunicationInterfaceStatus;

        // Right-clicking a marker and choosing edit reaches OnMnuEditClick through this listener.
        _signalView.ApplySettings(_vibrationSettings);
        _signalView.AddMarkerListener(OnMnuEditClick);

        _converterController =
            new CaptureControl(OnDataSectionComplete);

        // Each powertrain change switches the view's continuous gear mode to the transmission's
        // gear type.
        _basePowertrain.PowertrainChanged += OnPowerTrainChanged;

        // The editor is added as a Control, so any IPowertrainEditor chosen above must also derive
        // from Control or this cast throws.
        _vehicleInformationPanel.Controls.Add((Control)_basePowertrainEditor);

        // Creates the tach controller; SetupToolbars below subscribes to its GearChanged event, so
        // this must come first.
        SetupForCapture();

        _vibrationAnalyserCache = new VibrationAnalyserCache(ActiveVibrationController, _vibrationSettings);

        SetupToolbars();

        // Only now does InterfaceManager exist, which is why Stop, UpdateGui and several
        // properties check it for null.
        _interfaceManager = new InterfaceManager(
            ChannelOptionsPanel,
            _signalView,
            _vibrationSettings);

        _signalView.Initialize(InterfaceManager, this);
        InterfaceManager.SignalHistoryPlaybackEvent += OnPlaySignalHistoryEvent;

        // Applies the powertrain to the vibration controller and copies the history's maximum
        // signal time to the panel.
        InitializeVibrationsInContainer();

        _vibrationSettings.AddAdvancedModeListener(ActivateAdvancedModeGui);
        _vibrationSettings.AdvancedOptions.AdvancedOptionsChanged += ActionAdvancedOptionsValueChanged;
        _vibrationSettings.CalculateRoadSpeedChanged += OnCalculateRoadSpeedChanged;

        EnableDefaultVibrations();

        _signalView.SetVibrationController(ActiveVibrationController);
        _signalView.SetTachController(ChannelOptionsPanel.TachSelector.TachController);
        // A provisional saved range from zero to the smaller of the frequency of interest and the
        // sensor limit, for example 0 to 200 with 200 and 1000; ActionAdvancedOptionsValueChanged
        // below sets it again through HzToRpm.
        _signalView.SetSavedRange(new RangeD(0,
            Math.Min(_vibrationSettings.AdvancedOptions.MaxFrequencyOfInterest.Frequency, _vibrationSettings.NvhHardwareConfiguration.MaxSensorFrequencyResponse)));

        _signalView.ApplyRoadSpeedUnitsSettingToAnalyzer();
        // Runs the setter with no device: settings enter the disconnected state, the configuration
        // listener is removed, and the panel and toolbar refresh before the wizard exists.
        Converter = null;

        // Abort removes this handler again, so the shared option does not keep calling a closed
        // plugin.
        SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed").Changed += UnitChanged;

        // Creates the wizard and its event wiring when the setting enables it; PostSetupFinalize
        // later decides whether to show it.
        EnableWizardAndDefaults();
        ActionAdvancedOptionsValueChanged(_vibrationSettings.AdvancedOptions);
        // Must run while isInitialisingControl is still true, or no example files are written.
        CreateStartupConfigurationFiles();

        isInitialisingControl = false;
    }

    private static void CreateStartupConfigurationFiles()
    {
        // True only during the first construction; later instances skip writing the example files.
        if (isInitialisingControl)
        {
            // SaveAdvancedConfigurationJson catches its own errors, so this catch only sees
            // failures raised while building the two configurations.
            try
            {
                var advancedConfiguration = AdvancedConfiguration.GetExampleConfiguration();
                SaveAdvancedConfigurationJson("Advanced diagnostic tool settings - example.json", advancedConfiguration);

                advancedConfiguration = AdvancedConfiguration.GetStandardConfiguration();
                SaveAdvancedConfigurationJson("Advanced diagnostic tool settings - simple example.json", advancedConfiguration);
            }
            catch (Exception)
            {
                System.Diagnostics.Trace.WriteLine("Failed to save advanced diagnostic tools settings example files");
            }
        }
    }

    private static void SaveAdvancedConfigurationJson(string filename, AdvancedConfiguration exampleConfiguration)
    {
        // Starts as the bare name so the trace message still names a file if the folder lookup or
        // creation fails before the full path is built.
        var configFilename = filename;

        try
        {
            // Check that the folder exists.
            var directory = Velbebex.Common.Preferences.ApplicationPaths.LocalUserData;
            // CreateDirectory does nothing when the folder already exists, so this call is safe to
            // repeat.
            Directory.CreateDirectory(directory);

            // Combine the folder and the filename.
            configFilename = Path.Combine(directory, filename);

            // Save to disk.
            exampleConfiguration.Save(configFilename);
        }
        catch (Exception e)
        {
            // Only the exception type is traced and the exception is not rethrown, so a failed
            // write leaves no file and no error for the caller.
            System.Diagnostics.Trace.WriteLine($"Failed to save file \"{configFilename}\": {e.GetType()}");
        }
    }

    /// <summary>
    ///     Maximum number of gears supported
    /// </summary>
    public static int MaximumNumberOfGearsSupported { get; private set; } = 50;

    /// <summary>
    ///     True unless the basic powertrain editor has been requested by the features lookup.
    /// </summary>
    public static bool UseAdvancedPowertrainEditor
    {
        get
        {
            // Read afresh on every access: a missing lookup gives false, and the feature flag set
            // to true also gives false.
            var featuresLookup = FeaturesLookup.GetInstance();
            return featuresLookup is not null && !featuresLookup.GetFeatureBool("BasicDatabaseUserControl", false);
        }
    }

    /// <summary>
    ///     The App Generic Control interface
    /// </summary>
    public override Control Control => this;

    /// <summary>
    ///     Flags to those using this interface that this device supports conversion. When true the State property must be
    ///     implemented.
    ///     When false the state property must be set to null.
    /// </summary>
    public override bool ConverterSupported => true;

    /// <summary>
    ///     Returns true to tell the application that the save and load controls should be enabled.
    /// </summary>
    public override bool LoadSaveSupported => true;

    /// <summary>
    ///     Returns true to tell the application that printing is supported.
    /// </summary>
    public override bool PrintingSupported => true;

    /// <summary>
    ///     True when the recorded data was read from a file.
    /// </summary>
    public bool RecordedDataOriginatedWithAFileLoadOperation { get; set; }

    /// <summary>
    ///     True if there is data
    /// </summary>
    public override bool HasData
    {
        get
        {
            // InterfaceManager is not null-checked here, so HasData must not be read before the
            // constructor assigns it; data exists when NotNull over the history's signals yields
            // any element.
            IEnumerable<Signal> synchronizedRecordedData =
                InterfaceManager.SignalHistory.Signal.NotNull();

            Signal channelA = synchronizedRecordedData.FirstOrDefault();
            return channelA is not null;
        }
    }

    /// <summary>
    ///     Gets our signal history
    /// </summary>
    public ISignalHistory SignalHistory => InterfaceManager?.SignalHistory;

    /// <summary>
    ///     Gets the help menu for this control.
    /// </summary>
    public override ToolStripMenuItem[] HelpItems
    {
        get
        {
            // ShortcutKeyDisplayString only shows the F1 label on the menu item; the key itself is
            // handled in HandleKeyUp.
            var mnuHelpContents =
                new ToolStripMenuItem(Resources.OptionsMenuShowHelp, null, OnMnuHelpContentsClick) { ShortcutKeyDisplayString = "F1" };

            return new[] { mnuHelpContents };
        }
    }

    /// <summary>
    ///     Gets whether our device is connected or not
    /// </summary>
    public bool DeviceIsConnected => _converterController.Converter is not null && _converterController.Converter.IsConnected;

    /// <summary>
    ///     Gets the Chartable Options Panel for this control
    /// </summary>
    public ChannelOptions ChannelOptionsPanel
    {
        get => _channelOptions;

        set => _channelOptions = value;
    }

    /// <summary>
    ///     GetCustomPlugInFileExportSupport
    /// </summary>
    public override FileExportSupport FileExportSupport => _customPlugInFileExportSupport;

    /// <summary>
    ///     Gets a reference to the interface manager for the vibration analyser
    /// </summary>
    public InterfaceManager InterfaceManager => _interfaceManager;

    /// <summary>
    ///     Gets our tachometer source
    /// </summary>
    public string TachControllerName => ChannelOptionsPanel.TachSelector.TachController.DeviceName;

    /// <summary>
    ///     Return true if this melnoza plugin support atfx conversion.
    /// </summary>
    public override bool AtfxConversionSupported => true;

    /// <summary>
    ///     Create a print document
    /// </summary>
    public override MelnoZaPrintDocument PrintDocument
    {
        get
        {
            // A new document is built on each read, adding the rev-count page, the speed page and
            // page one in that order and skipping any page that is null.
            PrintablesDocument printDocument = new();
            IPrintable customRegionSelectionPrintControlInstance = _signalView.RevCountFrequencyTrackerPage;

            if (customRegionSelectionPrintControlInstance is not null)
            {
                printDocument.AddPrintable(customRegionSelectionPrintControlInstance);
            }

            customRegionSelectionPrintControlInstance = _signalView.SpeedFrequencyTrackerPage;

            if (customRegionSelectionPrintControlInstance is not null)
            {
                printDocument.AddPrintable(customRegionSelectionPrintControlInstance);
            }

            customRegionSelectionPrintControlInstance = _signalView.FrequencyTrackerPageOne;

            if (customRegionSelectionPrintControlInstance is not null)
            {
                printDocument.AddPrintable(customRegionSelectionPrintControlInstance);
            }

            return printDocument;
        }
    }

    /// <summary>
    ///     The converter to use
    /// </summary>
    public override IConverter Converter
    {
        set
        {
            // Handlers are detached from the old device only when settings and capture control
            // both hold a converter and it is not a test converter; that device is remembered in
            // _disconnectedConverter.
            if (_vibrationSettings.Converter is not null
                && _converterController.Converter is not null
                && _vibrationSettings.Converter is not ITestConverter)
            {
                _disconnectedConverter = _vibrationSettings.Converter;

                _converterController.Converter.OverRange -= _signalView.HandleOverVoltage;
                _converterController.Converter.Disconnected -= EnsureStopOnConverterDisconnect;
            }

            _converterController.Converter = value;
            _vibrationSettings.Converter = value;
            // Any converter change drops file-loading behaviour; LoadVersion4 installs a
            // FileLoadingBehaviour again when a file is read.
            _vibrationSettings.FileLoadingBehavior = new NoFileLoadingBehaviour();

            // The label update is marshalled with BeginInvoke when the setter runs off the UI
            // thread, as it can from a disconnect event.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateSquareWaveSignalChannelLabel));
            }
            else
            {
                UpdateSquareWaveSignalChannelLabel();
            }

            ChannelOptionsPanel.ResetSignalQuality();

            // The wizard gets the new device and resets its analyser, whether the device is real,
            // a test converter or null.
            if (_wizard is not null)
            {
                _wizard.SetConverter(value);
                _wizard.ResetAnalyser();
            }

            // Test converters skip licensing, event wiring and the settings reload entirely.
            if (_converterController.Converter is not ITestConverter)
            {
                // The licence check runs only for a non-null converter; a null or unlicensed one
                // falls to the else branch, which stops configuration changes from refreshing the
                // wizard and device setup.
                if (_converterController.Converter is not null && Licensing.CheckLicence(this, value, "NVH", FeaturesLookup.GetInstance()))
                {
                    EnsureStopOnConverterConnected();
                    _converterController.Converter.Disconnected += EnsureStopOnConverterDisconnect;
                    _converterController.Converter.OverRange += _signalView.HandleOverVoltage;
                    // A converter that does not Equal the remembered one loads the user settings
                    // file, falling back to defaults, and marks a full reset; replugging a
                    // converter that Equals it keeps the current configuration.
                    if (!(_vibrationSettings.Converter).Equals(_disconnectedConverter))
                    {
                        if (!LoadVibrationSettingsFromFileIfItExists())
                        {
                            _vibrationSettings.SetDefaultConfiguration();
                        }

                        MarkResetRequired();
                        ChannelOptionsPanel.ResetIsLessThanThreeChannels();

                        UpdateGui();
                    }

                    // ResetCaptureController resets the channel configuration if required before
                    // configuration changes are listened to again.
                    ResetCaptureController();
                    _vibrationSettings.AddConfigurationListener(UpdateWizardWithDataFromGui);
                }
                else
                {
                    _vibrationSettings.RemoveConfigurationListener(UpdateWizardWithDataFromGui);
                }
            }

            // Refreshes the channel panel's sensor mode list and ranges for the new converter,
            // including none.
            MinimalActionsForSaveLoadProcess();

            // UpdateGui is posted to the UI thread when called off it with a handle created,
            // otherwise it runs directly when no invoke is needed.
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(UpdateGui));
            }
            else if (!InvokeRequired)
            {
                UpdateGui();
            }
        }
    }

    /// <summary>
    ///     Gets the function generator, which is a sine wave generator aimed at assisting in the diagnosis of an issue
    ///     and the selection of a suitable vibration filter.
    /// </summary>
    public Gui.FunctionGenerator.FunctionGenerator FunctionGenerator
    {
        get
        {
            // Created on first read and subscribed so mute and active changes are stored in
            // settings; DisposeFunctionGeneratorResources sets the field to null so the next read
            // builds a fresh one.
            if (_functionGenerator is null)
            {
                _functionGenerator = new Gui.FunctionGenerator.FunctionGenerator(ChannelOptionsPanel.TachSelector.TachController);
                _functionGenerator.MutedStateChanged += OnFunctionGeneratorStateChanged;
                _functionGenerator.ActiveChanged += OnFunctionGeneratorStateChanged;
            }

            return _functionGenerator;
        }
    }

    /// <summary>
    ///     Gets the settings object for this control
    /// </summary>
    public IVibrationSettings VibrationSettings => _vibrationSettings;

    /// <summary>
    ///     Gets/Sets the current gear
    /// </summary>
    public int CurrentGear
    {
        // Forwards to the tach controller; the arrow and page keys change it by one, and any
        // limits are the tach controller's own.
        get => ChannelOptionsPanel.TachSelector.TachController.CurrentGear;
        set => ChannelOptionsPanel.TachSelector.TachController.CurrentGear = value;
    }

    /// <summary>
    ///     Gets the currently selected powertrain.
    /// </summary>
    public IPowertrain SelectedPowertrain => new Powertrain(_basePowertrain);

    /// <summary>
    ///     Gets the drive type currently being used
    /// </summary>
    public TransmissionDriveType PowerTrainType => _basePowertrain.Transmission.DriveType;

    /// <summary>
    ///     Gets/sets the VIN.
    /// </summary>
    public string Vin
    {
        get => _vin;
        private set => _vin = value;
    }

    /// <summary>
    ///     Gets a bool value indicating whether Vin is specified or not.
    /// </summary>
    public bool HasVin => !string.IsNullOrEmpty(Vin);

    private static Preferences Preferences => Preferences.Instance;

    private static bool ShouldAskUserConfirmationWhenChaningSettingsWillClearData
    {
        // A missing or empty preference counts as true; only a stored value equal to false,
        // ignoring case and surrounding spaces, turns the warning off. Example: " FALSE " gives
        // false, "no" gives true.
        get => !(Preferences.GetValue("plugins.nvh.showchangingsettingsclearsdatatwarnings__dnsad", null) ?? string.Empty).Trim().Equals("false", StringComparison.InvariantCultureIgnoreCase);

        // Stores the literal strings true or false, which the getter reads back with the rule
        // above.
        set => Preferences ["plugins.nvh.showchangingsettingsclearsdatatwarnings__dnsad"] = value ? "true" : "false";
    }

    private static bool ShouldConfirmResettingCapture
    {
        // Same rule as the settings warning, with its own preference key for the capture-reset
        // confirmation.
        get => !(Preferences.GetValue("plugins.nvh.showconfirmationdialogwhenresettingcapture__dnsad", null) ?? string.Empty).Trim().Equals("false", StringComparison.InvariantCultureIgnoreCase);

        set => Preferences ["plugins.nvh.showconfirmationdialogwhenresettingcapture__dnsad"] = value ? "true" : "false";
    }

    private FunctionGeneratorForm FunctionGeneratorGui
    {
        get
        {
            // Building the form reads FunctionGenerator, so the first access also creates the
            // generator itself.
            if (_functionGeneratorForm is null)
            {
                _functionGeneratorForm = new FunctionGeneratorForm(FunctionGenerator, ActiveVibrationController);
            }

            return _functionGeneratorForm;
        }
    }

    private bool RecordedDataIsAvailableForDisplay
    {
        get
        {
            // Requires the history range's High to be above 1, so a range ending at 0.5 does not
            // count; UpdateGui instead only checks that Range is not null.
            var d = InterfaceManager?.SignalHistory.Range;
            return d != null && d.High > 1;
        }
    }

    /// <summary>
    ///     This allows our child classes to find us
    /// </summary>
    /// <param name="control"></param>
    /// <returns></returns>
    public static VibrationAnalyser FindVibrationAnalyzerInstance(Control control)
    {
        // Walks up the Parent chain starting with the control itself and returns the first
        // VibrationAnalyser found, or null once the top is passed or the input is null.
        while (true)
        {
            var vibrationAnalyser = control as VibrationAnalyser;

            if (vibrationAnalyser is not null || control is null)
            {
                return vibrationAnalyser;
            }

            control = control.Parent;
        }
    }

    /// <summary>
    ///     This wil leverage the vibration analyzer instance if available to ensure correct action
    /// </summary>
    /// <param name="childControl"></param>
    /// <returns></returns>
    public static bool WarnUserThatChangingASettingWillClearData(Control childControl)
    {
        VibrationAnalyser vibrationAnalyser = FindVibrationAnalyzerInstance(childControl);

        // With no enclosing analyser the change is allowed by returning true, so controls not
        // hosted under one never prompt.
        if (vibrationAnalyser is not null)
        {
            return vibrationAnalyser.WarnUserThatChangingASettingWillClearData();
        }

        return true;
    }

    /// <summary>
    ///     Loading complete
    /// </summary>
    /// <param name="commandLineParser"></param>
    /// <param name="appendedFileDataReader"></param>
    public override void LoadingComplete(CommandLineParser commandLineParser, AppendedFileDataReader appendedFileDataReader)
    {
        base.LoadingComplete(commandLineParser, appendedFileDataReader);

        // A command-line ATFX conversion exports with the first format whose extension is ATFX
        // ignoring case, then exits the application; if no such format exists the export is
        // skipped but the application still exits.
        if (commandLineParser?.AtfxConversionRequested ?? false)
        {
            var filename = commandLineParser.OutputFilename;
            var exportFormat =
                FileExportSupport.GetFileExportFormats()
                    .FirstOrDefault(x => string.Compare(x.FileFormatExtension, "ATFX", StringComparison.OrdinalIgnoreCase)
                                         == 0);
            if (exportFormat is not null)
            {
                FileExportSupport.Export(filename, exportFormat, true);
            }

            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Command line operation complete.");

            Application.Exit();
        }
    }

    public override string GetIntelligentProbeErrorMessage(IDeviceProbeStatus[] channelProbeStatuses, string descriptorTitle, IConverter converter)
    {
        var message = base.GetIntelligentProbeErrorMessage(channelProbeStatuses, descriptorTitle, converter);

        // If there are no errors, we need to update the data transfer protocol if required.
        if (string.IsNullOrWhiteSpace(message))
        {
            UpdateDataTransferProtocol();
        }

        return message;
    }

    /// <summary>
    ///     Load from a data file
    /// </summary>
    /// <param name="br">here our BinaryReader</param>
    /// <param name="fileVersion"></param>
    /// <param name="appendedFileDataReader"></param>
    /// <param name="filename"></param>
    /// <param name="loadingProgressWindowsRequirements"></param>
    public override void LoadFromBinaryReader(BinaryReader br, Version fileVersion, AppendedFileDataReader appendedFileDataReader, string filename, LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
    {
        // Invokes Stop with false, ending any capture before the load starts.
        _enableGui?.Invoke(false);
        // Now actually try to load the file
        var indicatorForm = new IndicatorForm();

        try
        {
            // setup up our loading status form
            if (loadingProgressWindowsRequirements is LoadingProgressWindowsRequirements.DoNotRequireProgressWindows)
            {
                indicatorForm.KeepHidden();
            }

            Exception loadingException = null;
            // The worker thread reads nothing itself: it marshals the whole load onto the UI
            // thread with Invoke, which runs while ShowDialog below pumps messages; any exception
            // is kept in loadingException and rethrown after the dialog closes.
            System.Threading.Thread loadingFileThread =
                new(
                    () =>
                    {
                        try
                        {
                            Invoke(
                                new MethodInvoker(
                                    () =>
                                    {
                                        // Flags a data reset and range reset before the next
                                        // capture, since the loaded history replaces what was
                                        // captured.
                                        MarkResetRequired();

                                        try
                                        {
                                            if (_converterController.Converter is null)
                                            {
                                                // Going through the Converter setter also runs its
                                                // reset and refresh steps with the mock device.
                                                Converter = new Mock4000A(4, OemType.Png); // Use the mock so that we have at least 4 channels when loading files.
                                            }

                                            // Ranges are updated only after the history is loaded,
                                            // because they are read from the loaded history's
                                            // highest values.
                                            LoadVersionManager(br, fileVersion, appendedFileDataReader);
                                            UpdateRangesForCurrentSignalHistory();
                                        }
                                        catch (Exception exception)
                                        {
                                            loadingException = exception;
                                        }
                                    }));
                        }
                        catch (ThreadAbortException)
                        {
                        }
                        catch (Exception exception)
                        {
                            loadingException = exception;
                        }
                        finally
                        {
                            // Runs on success, failure and cancel, so the dialog always closes and
                            // ShowDialog below returns.
                            Invoke(new MethodInvoker(indicatorForm.Close));
                        }
                    });

            // The control stays disabled during the load; the form's Closing handler enables it
            // again.
            Enabled = false;

            _enableGui?.Invoke(false);

            _signalView.ResetFrequencyView();
            // The view and captured data are cleared before the worker starts, so nothing from the
            // previous session mixes with the file.
            ResetButton();

            var cancelled = false;
            // A cancel aborts the worker thread and stops capture; the check after ShowDialog then
            // resets the plugin.
            indicatorForm.Cancel += (os, oe) =>
            {
                cancelled = true;
                loadingFileThread.Abort();

                _enableGui?.Invoke(false);
            };

            // Centres the form using the parent form's position and this control's size; with Left
            // 100, Width 987 and a 300 wide form, Left becomes 443.
            indicatorForm.Left = ParentForm.Left + ((Width - indicatorForm.Width) / 2);
            indicatorForm.Top = ParentForm.Top + ((Height - indicatorForm.Height) / 2);
            indicatorForm.Height = 150;
            indicatorForm.Style = ProgressBarStyle.Marquee;
            indicatorForm.Message = AppResources.GetString("Caption_Loading");
            indicatorForm.Closing += (os, oe) => { Enabled = true; };
            loadingFileThread.Start();
            indicatorForm.ShowDialog(ParentForm);

            // Set before the cancel and error checks: a cancel then runs Reset, which clears it
            // again, while a load error leaves it true as the exception is rethrown.
            RecordedDataOriginatedWithAFileLoadOperation = true;

            if (cancelled)
            {
                Reset();
                return;
            }

            if (loadingException is not null)
            {
                // Errors from the worker or from the load on the UI thread reach the caller here.
                throw loadingException;
            }
        }
        // Dispose of the form safely
        finally
        {
            indicatorForm?.Dispose();
        }
    }

    /// <summary>
    ///     Load version manager info
    /// </summary>
    /// <param name="binaryReader"></param>
    /// <param name="fileVersion"></param>
    /// <param name="appendedFileDataReader"></param>
    public void LoadVersionManager(BinaryReader binaryReader, Version fileVersion, AppendedFileDataReader appendedFileDataReader)
    {
        // The header is a string name and two Int32 values for major and minor version; the name
        // is only traced.
        var name = binaryReader.ReadString();
        var major = binaryReader.ReadInt32();
        var minor = binaryReader.ReadInt32();

        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"Loading: {name} Major Version: {major} Minor Version: {minor}");

        var nvhFileVersion = _vibrationSettings.CreateNvhFileVersion(fileVersion);

        // Files newer than SignalHistoryWriter.FormatVersion are refused with an upgrade message
        // before dispatch; with a writer format of 4.2, a 4.3 file is refused and a 4.1 file goes
        // to LoadVersion4.
        if (new Version(major, minor) > SignalHistoryWriter.FormatVersion)
        {
            throw new Exception(string.Format(MelnoZa.Common.Properties.Resources.Message_FileVersionNotSupport, major, minor) + " " + MelnoZa.Common.Properties.Resources.Message_PleaseUpgradeToLatestPD);
        }

        // Majors 1 and 2 throw FileVersionNotSupportedException, 3 and 4 load, and any other major
        // that passed the check above throws a plain Exception.
        switch (major)
        {
            case 1:
            case 2:
                throw new FileVersionNotSupportedException();

            case 3:
            {
                LoadVersion3(binaryReader, minor, nvhFileVersion, appendedFileDataReader);
                break;
            }

            case 4:
            {
                LoadVersion4(binaryReader, minor, nvhFileVersion, appendedFileDataReader);
                break;
            }

            default:
            {
                throw new Exception();
            }
        }
    }

    /// <summary>
    ///     Save to a data file
    /// </summary>
    /// <param name="binaryWriter"></param>
    /// <param name="filesToEmbed"></param>
    public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter, Dictionary<string, byte[]> filesToEmbed)
    {
        // The settings XML bytes carry no byte order mark, so decoding them as UTF-8 gives a clean
        // string that the writer stores with the history.
        var data = GetCustomSettings();
        var utf8Settings = System.Text.Encoding.UTF8.GetString(data);

        var basePowertrain = SelectedPowertrain;
        var currentGear = CurrentGear;

        // Always stop our capture before saving
        Stop();
        //  Display the "Saving" progress form
        var message = AppResources.GetString("Message_Saving");

        // Run by the long-running operation; the selected-region function supplies just that
        // region's history when set, otherwise the full signal history is saved.
        void DoSave()
        {
            SignalHistoryWriter signalHistoryWriter = new(binaryWriter, Descriptor.Name);

            ISignalHistorySavable signalHistoryToSave = _selectedRegionSignalHistoryFunction is null
                ? InterfaceManager.SignalHistory
                : _selectedRegionSignalHistoryFunction();

            signalHistoryWriter.Save(
                signalHistoryToSave,
                _signalView,
                basePowertrain,
                currentGear,
                utf8Settings,
                filesToEmbed);
        }

        // The result reports either an exception, which is traced and rethrown, or a user cancel,
        // which maps to UserCancelled; anything else counts as success.
        LongRunningOperationWithFeedbackToUser savingOperation = new(ParentForm, message, DoSave, this);

        var operationResult = savingOperation.Start();

        if (operationResult.ExceptionOccurred)
        {
            Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "Exception occurred during saving.", operationResult.Exception);
            throw operationResult.Exception;
        }

        if (operationResult.UserCancelled)
        {
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "File saving thread aborted: User cancelled saving operation.");
        }

        return operationResult.UserCancelled ? SavePdDataFileResult.UserCancelled : SavePdDataFileResult.Succeeded;
    }

    /// <summary>
    ///     Stops the plug-in
    /// </summary>
    public void Stop(bool snapSelectedRegion = false)
    {
        // Stop our capture control
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Stop Requested");

        // StartCapture disables the editor, so it is enabled again whenever capture stops.
        if (_basePowertrainEditor is not null)
        {
            _basePowertrainEditor.Enabled = true;
        }

        // Only the Space key passes true; this call and the false call in StartCapture pair up
        // around the range-change events of page one.
        if (snapSelectedRegion)
        {
            _signalView.FrequencyTrackerPageOne.RetractAndPreventRangeChangeEventsFromHaving(true);
        }

        InterfaceManager?.Stop(snapSelectedRegion);

        // Stop our tach calculator timer
        _updateTachCalcsActiveTimer?.Stop();

        // Refreshes menu items and playback buttons for the stopped state.
        UpdateGui();
    }

    /// <summary>
    ///     Starts the plug-in
    /// </summary>
    public void StartCapture()
    {
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Start Requested");
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"Calculate Road Speed: {_vibrationSettings.CalculateRoadSpeed}");

        // Runs before the device checks, so even a refused start drops calibration values taken
        // from a loaded file.
        _vibrationSettings.NvhHardwareConfiguration.ClearFileCalibrationValues();

        // Capture starts only with a connected, licensed converter.
        if (_converterController.Converter is not null
            && _converterController.Converter.IsConnected
            && Licensing.CheckLicence(this, _converterController.Converter, "NVH", FeaturesLookup.GetInstance()))
        {
            _signalView.FrequencyTrackerPageOne.RetractAndPreventRangeChangeEventsFromHaving(false);

            // Start our tach calculator as soon as we start a capture.
            _updateTachCalcsActiveTimer.Start();

            // Stopping both first means the resets and range changes below happen with no capture
            // running.
            InterfaceManager.Stop(false);
            _converterController.Stop();

            // A pending reset clears captured data, the RPM range and the view's range state
            // before new data arrives.
            if (_resetRequired)
            {
                ResetButton();
            }

            if (_rpmOrPowertrainChanged)
            {
                _vibrationSettings.ResetHorizontalRange();
            }

            // The powertrain cannot be edited while capturing; Stop enables it again.
            _basePowertrainEditor.Enabled = false;

            // start capture
            InterfaceManager.Start();

            _converterController.Start();

            // ShowDialog is modal, so UpdateGui and the flag resets below run only after the
            // buffering form closes, either when data is available or when the user cancels.
            ShowBufferingIndicator();
            UpdateGui();

            _resetRequired = false;
            _rpmOrPowertrainChanged = false;
        }
        else if (_converterController.Converter is null || !_converterController.Converter.IsConnected)
        {
            MessageBox.Show(
                Resources.DeviceNotConnected,
                Resources.ConnectDeviceError,
                MessageBoxButtons.OK);
        }
    }

    /// <summary>
    ///     Finial setup steps required.
    /// </summary>
    public override void PostSetupFinalize()
    {
        VibrationAnalyzer_FinalSetup();
    }

    /// <summary>
    ///     This is called when it is time to close
    /// </summary>
    public override void Abort()
    {
        // Guards against a second teardown, since _closing is set only after every listener and
        // controller has been released.
        if (_closing)
        {
            return;
        }

        Stop();

        // Written before Converter is set to null below, which resets the channel panel's sensor
        // mode list and ranges.
        SaveVibrationSettingsSeparateFromSavablePdDataFile(new VariantSettingsResetter(_vibrationSettings, this));

        // Clearing the converter through the setter detaches the old device's disconnect and
        // over-range handlers.
        Converter = null;
        SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed").Changed -= UnitChanged;

        _vciCommunicationHandler?.RemoveEvents(this);

        _wizard?.Close();

        _vibrationSettings.RemoveConfigurationListener(UpdateWizardWithDataFromGui);
        _vibrationSettings.RemoveAdvancedModeListener(ActivateAdvancedModeGui);
        _vibrationSettings.CalculateRoadSpeedChanged -= OnCalculateRoadSpeedChanged;

        _vibrationSettings.AdvancedOptions.AdvancedOptionsChanged -= ActionAdvancedOptionsValueChanged;
        InterfaceManager.SignalHistoryPlaybackEvent -= OnPlaySignalHistoryEvent;

        // The capture control and tach controller are disposed after their listeners are removed.
        _converterController.Dispose();
        _signalView.RemoveTachListener();
        ChannelOptionsPanel.TachSelector.TachController.RemoveVciCommunicationHandlerChangedListener(this);
        ChannelOptionsPanel.TachSelector.TachController.Dispose();

        // Only the advanced editor has a preferences collection to write back.
        _basePowertrainPreferences?.UpdateDatabase();
        _vibrationAnalyserCache.Dispose();
        InterfaceManager.Dispose();

        DisposeFunctionGeneratorResources();

        _closing = true;
    }

    /// <summary>
    ///     Invoke the device status changed event.
    /// </summary>
    /// <param name="sender">The System.Object that raised the event.</param>
    /// <param name="e">The System.EventArgs that contains the event data.</param>
    public void UpdateVehicleCommunicationInterfaceStatus(object sender, VehicleCommunicationInterfaceStatusEventArgs e)
    {
        VehicleCommunicationInterfaceStatusChanged?.Invoke(sender, e);
    }

    /// <summary>
    ///     Resets the vehicle analyzer
    /// </summary>
    public void ResetButton()
    {
        // A full clear: Reset empties the history, then the RPM range and the view's range state
        // are cleared and the control repaints.
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Clearing Signal Cache");

        Reset();
        ActiveVibrationController.RpmRangeReset();
        _signalView.ClearRangeState();
        Refresh();
    }

    /// <summary>
    ///     Load File function
    /// </summary>
    public void InvokeLoadFile()
    {
        OnLoadFile?.Invoke();
    }

    /// <summary>
    ///     Invoked when the plugin should prepare for print preview.
    /// </summary>
    public void InvokePrintPreviewData()
    {
        OnPrintPreviewData?.Invoke();
    }

    /// <summary>
    ///     Invoked when the plugin should display more information about the currently selected data to the user.
    /// </summary>
    public void InvokeShowDetails()
    {
        OnShowDetails?.Invoke();
    }

    /// <summary>
    ///     Invokes the callback delegate to ask the parent program to save.
    /// </summary>
    /// <param name="getSelectedRegionSignalHistoryFunction">
    ///     The selected region signal history function to be used when
    ///     retrieving the data to save.
    /// </param>
    public void InvokeSelectedRegionSaveFile(Func<ISignalHistorySavable> getSelectedRegionSignalHistoryFunction)
    {
        // SaveToBinaryWriter reads this field, so it is set before SaveFile is raised;
        // SaveCompleted clears it.
        _selectedRegionSignalHistoryFunction = getSelectedRegionSignalHistoryFunction;
        SaveFile?.Invoke(false);
    }

    /// <summary>
    ///     Resets the _selectedRegionSignalHistoryFunction member.
    /// </summary>
    public void SaveCompleted() => _selectedRegionSignalHistoryFunction = null;

    /// <summary>
    ///     Returns the directory that the plug-in should use in file dialogs.
    ///     Forwards the invocation to parent program.
    /// </summary>
    /// <returns>The last directory on success, otherwise String.Empty.</returns>
    public string GetLastDirectory()
    {
        // With no subscriber this returns empty; with several, calling the delegate returns the
        // last handler's value.
        if (LastDirectory is null)
        {
            return string.Empty;
        }

        return LastDirectory();
    }

    /// <summary>
    /// Called when the communication handler reports the name of the connected device.
    /// </summary>
    /// <param name="name">
    /// The name of the connected device.
    /// </param>
    public void VciDeviceNameChanged(string name)
    {
    }

    /// <summary>
    /// Called when a the communication handler gets the VIN from the vehicle.
    /// </summary>
    /// <param name="vin">
    /// The VIN from the vehicle.
    /// </param>
    public void VehicleIdentificationNumberChanged(string vin)
    {
        // Stored so HasVin and UseAcquiredVin can offer the VIN read from the vehicle.
        Vin = vin;
    }

    /// <summary>
    /// Called when a new PID value is received.
    /// </summary>
    /// <param name="aRequest">
    /// Request to retrieve the value of a PID.
    /// </param>
    public void NewPidValueReceived(IObdiiPidLowerRequest aRequest)
    {
    }

    /// <summary>
    /// Called when a new live editing PID value is received.
    /// </summary>
    /// <param name="aRequest">
    /// Request to retrieve the value of the live editing PID.
    /// </param>
    public void NewLiveEditingPidValueReceived(IObdiiPidLowerRequest aRequest)
    {
    }

    /// <summary>
    /// Called to inform the plugin that the PIDs that the plugin should capture has been changed.
    /// </summary>
    public void CapturingListUpdated()
    {
    }

    /// <summary>
    /// Called when a new diagnostic decoder is assigned to the handler.
    /// </summary>
    /// <param name="diagnosticDeviceDecoder">
    /// The newly assigned diagnostic device decoder.
    /// </param>
    public void OnVciCommunicationHandlerChanged(VciCommunicationHandler diagnosticDeviceDecoder)
    {
        // Detaches from the old handler before replacing it, so OBD callbacks come from one
        // handler at a time.
        _vciCommunicationHandler?.RemoveEvents(this);
        _vciCommunicationHandler = diagnosticDeviceDecoder;

        // The wizard and the editor both get the new handler, which may be null.
        _wizard?.SetVciHandler(diagnosticDeviceDecoder);

        _basePowertrainEditor?.SetVciCommunicationsHandler(diagnosticDeviceDecoder);

        if (_vciCommunicationHandler is not null)
        {
            _vciCommunicationHandler.AddObdiiListener(this);

            if (_converterController is not null && _converterController.Converter is not null)
            {
                // Set true only when a converter is already present; the connect and disconnect
                // handlers keep it updated afterwards.
                _vciCommunicationHandler.UpdateGarraRioOpen(true);
            }

            // Wizard completion is reported to the new handler when the wizard is disabled or
            // already complete, so a handler arriving late still hears it.
            if (!_vibrationSettings.EnableNvhWizard
                || (_wizard is not null && _wizard.IsComplete))
            {
                _vciCommunicationHandler.SetWizardComplete(true);
            }
        }
    }

    public bool UseAcquiredVin(string enteredVin)
    {
        // Shows a modal dialog with both the entered VIN and the one read from the vehicle, and
        // returns the user's choice.
        VehicleDetailsOptionsForm vehicleDetailsOptions = new(enteredVin, Vin);
        vehicleDetailsOptions.ShowDialog(this);

        return vehicleDetailsOptions.UseAcquiredVin;
    }

    /// <summary>
    ///     Called when the tach input changes.
    /// </summary>
    /// <param name="tachInputType">The tach input type to use as the tach source.</param>
    public void OnTachInputChanged(TachInputTypes tachInputType)
    {
        // With road speed calculation on, the toolbar state is always false; otherwise it follows
        // whether the new input uses the vehicle communication interface.
        if (!_vibrationSettings.CalculateRoadSpeed)
        {
            _signalView.SetToolbarState(tachInputType.UsesVehicleCommunicationInterface());
        }
        else
        {
            _signalView.SetToolbarState(false);
        }

        UpdateWizardWithDataFromGui();

        // Changing the tach input clears captured data without asking the user.
        if (InterfaceManager is not null && InterfaceManager.SignalHistory is not null)
        {
            ResetButton();
        }
    }

    public bool WarnUserThatChangingASettingWillClearData()
    {
        // Returns true, meaning go ahead, when there is no data or the warning is off; otherwise
        // asks Yes/No, stores the do-not-show choice and returns whether Yes was chosen, so
        // ticking the box and answering No turns off later warnings and cancels this change.
        if (HasData)
        {
            if (ShouldAskUserConfirmationWhenChaningSettingsWillClearData)
            {
                var dialogResult = DialogUtilities.ShowMessageBoxWithDoNotShowThisAgainOption(Resources.ChangeSettingWarningMessage, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1, MelnoZa.Common.Properties.Resources.Dont_show_this_message_again,
                    false, out var dontShowAgain, MessageBoxIcon.Question, Resources.ChangeSettingTitle, FormStartPosition.CenterParent);

                ShouldAskUserConfirmationWhenChaningSettingsWillClearData = !dontShowAgain;
                return dialogResult == DialogResult.Yes;
            }
        }

        return true;
    }

    public bool ConfirmResettingCaptureWithUser()
    {
        // Same flow as the settings warning, but using the capture-reset preference and messages.
        if (HasData)
        {
            if (ShouldConfirmResettingCapture)
            {
                var dialogResult = DialogUtilities.ShowMessageBoxWithDoNotShowThisAgainOption(Resources.ResetCaptureConfirmMessage, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1, MelnoZa.Common.Properties.Resources.Dont_show_this_message_again,
                    false, out var dontShowAgain, MessageBoxIcon.Question, Resources.ResetCaptureTitle, FormStartPosition.CenterParent);
                ShouldConfirmResettingCapture = !dontShowAgain;
                return dialogResult == DialogResult.Yes;
            }
        }

        return true;
    }

    /// <summary>
    ///     Handle keystroke shortcuts for this plugin
    /// </summary>
    /// <param name="e">e</param>
    public override bool HandleKeyUp(KeyEventArgs e)
    {
        // Keys already marked handled skip every shortcut and go straight to the base handler.
        if (!e.Handled)
        {
            switch (e.KeyCode)
            {
                // Space toggles capture; stopping this way also snaps the selected region.
                case Keys.Space:
                {
                    if (InterfaceManager.Capturing)
                    {
                        Stop(true);
                    }
                    else
                    {
                        StartCapture();
                    }

                    e.Handled = true;

                    break;
                }

                // F1 opens help but is not marked handled, so OnKeyUp passes it on afterwards.
                case Keys.F1:
                {
                    OnMnuHelpContentsClick(null, null);
                    break;
                }

                // S raises a save only while capturing, with true as its argument, but marks the
                // key handled either way.
                case Keys.S:
                {
                    if (InterfaceManager.Capturing)
                    {
                        SaveFile?.Invoke(true);
                    }

                    e.Handled = true;

                    break;
                }

                // Page Down and Down lower the gear by one; Page Up and Up below raise it.
                case Keys.Next:
                case Keys.Down:
                {
                    CurrentGear--;
                    e.Handled = true;

                    break;
                }

                case Keys.Prior:
                case Keys.Up:
                {
                    CurrentGear++;
                    e.Handled = true;

                    break;
                }

                // End and M both place a signal mark.
                case Keys.End:
                case Keys.M:
                {
                    InterfaceManager.PlaceSignalMark();
                    e.Handled = true;
                    break;
                }
            }
        }

        // The base handler always runs, and its result is what this method returns.
        return base.HandleKeyUp(e);
    }

    protected override void StopCollecting()
    {
        // Returns early only when the manager reports not capturing; a null manager does not
        // compare equal to false, so Stop still runs.
        if (InterfaceManager?.Capturing == false)
        {
            return;
        }

        Stop();

        if (_indicatorForm is not null && _indicatorForm.Visible)
        {
            // Posted with BeginInvoke, because the buffering form is modal and may be showing.
            BeginInvoke(new MethodInvoker(_indicatorForm.Close));
        }

        IntelligentProbeStatusChangedDuringDataCollection = true;
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        // Handled is combined with HandleKeyUp's result, and keys still unhandled are passed on to
        // OnKeyDown.
        e.Handled |= HandleKeyUp(e);

        if (!e.Handled)
        {
            OnKeyDown(e);
        }
    }

    /// <summary>
    ///     Disposes of any Form resources held by the FunctionGenerator plugin
    /// </summary>
    private void DisposeFunctionGeneratorResources()
    {
        // Each field is set to null before Dispose, so the lazy properties never hand out a
        // disposed object and a second call does nothing.
        if (_functionGeneratorForm is not null)
        {
            FunctionGeneratorForm gf = _functionGeneratorForm;
            _functionGeneratorForm = null;
            gf.Dispose();
        }

        // Dispose of Function Generator
        if (_functionGenerator is not null)
        {
            Gui.FunctionGenerator.FunctionGenerator funcGen = _functionGenerator;
            _functionGenerator = null;
            // Unsubscribed before disposal so the disposed generator no longer writes into
            // settings.
            funcGen.MutedStateChanged -= OnFunctionGeneratorStateChanged;
            funcGen.ActiveChanged -= OnFunctionGeneratorStateChanged;
            funcGen.Dispose();
        }
    }

    /// <summary>
    ///     Detaches and disposes of the current tach controller.
    /// </summary>
    private void DisposeTachController()
    {
        // The selector's reference is cleared before disposing, so it no longer points at a
        // disposed controller.
        var tachController = ChannelOptionsPanel?.TachSelector?.TachController;

        if (tachController is not null)
        {
            ChannelOptionsPanel.TachSelector.TachController = null;
            tachController.Dispose();
        }
    }

    /// <summary>
    ///     Responds to state changes to the plug-in by updating the settings.
    /// </summary>
    /// <param name="sender">The function generator.</param>
    /// <param name="e">Not used.</param>
    private void OnFunctionGeneratorStateChanged(object sender, EventArgs e)
    {
        // Both generator events share this handler, so each change stores a fresh state holding
        // both flags.
        if (sender is Gui.FunctionGenerator.FunctionGenerator generator)
        {
            _vibrationSettings.FunctionGeneratorState =
                new FunctionGeneratorState { Active = generator.Active, Muted = generator.Muted };
        }
    }

    private void OnResetDevice()
    {
        // A device reset from the channel panel runs the same refresh as a configuration change.
        UpdateWizardWithDataFromGui();
    }

    private void UpdateGui(bool isEnabled)
    {
        Enabled = isEnabled;
    }

    /// <summary>
    ///     Raised when the user right clicks and chooses "Edit".
    /// </summary>
    private void OnMnuEditClick(double startTime, double duration, int index, System.Drawing.Point location)
    {
        // The dialog opens at the click location; after OK and a second OK/Cancel warning, the
        // selected range is edited and fresh view data is requested.
        EditSelectedRegion es = new(startTime, duration) { StartPosition = FormStartPosition.CenterParent, DesktopLocation = location };

        if (es.ShowDialog(MelnoZaHelp.MainForm) == DialogResult.OK)
        {
            if (MessageBox.Show(Resources.EditWarningMessage, Resources.EditAlertTitle, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
            {
                return;
            }

            // RPM and road speed edits apply independently, and gear samples in the range are
            // removed either way.
            if (es.HasRpm)
            {
                InterfaceManager.EditSelectedRpm(es.Rpm, _signalView.FrequencyTrackerPageOne.SelectedRange);
            }

            if (es.HasRoadSpeed)
            {
                InterfaceManager.EditSelectedRoadSpeed(es.RoadSpeed, _signalView.FrequencyTrackerPageOne.SelectedRange);
            }

            InterfaceManager.RemoveGearSamples(_signalView.FrequencyTrackerPageOne.SelectedRange);
            // The cache is cleared so the request below does not return results computed from the
            // old values.
            _vibrationAnalyserCache.ClearCache();
            RequestViewDataForSelection(_vibrationSettings.AdvancedOptions);
        }
    }

    private void RequestViewDataForSelection(AdvancedOptions advancedOptions)
    {
        // Does nothing while capturing, when the timer issues requests instead.
        if (!InterfaceManager.Capturing)
        {
            // set the time slice
            var selectedTimeSliceTime = InterfaceManager.CurrentSelection;

            double startTime = double.NaN;
            double duration = double.NaN;

            // Chooses the window: the current selection if any; with no history range, ScanTime
            // from 0; otherwise the last ScanTime of the history, cut to its length. With ScanTime
            // 2, a range 0 to 10 gives 8 to 10, and a range 0 to 1.5 gives 0 to 1.5.
            if (selectedTimeSliceTime is not null)
            {
                startTime = selectedTimeSliceTime.Time;
                duration = selectedTimeSliceTime.Duration;
            }
            // set selected time range if we have a range
            else if (InterfaceManager.SignalHistory.Range is null)
            {
                duration = advancedOptions.ScanTime;
                startTime = 0;
            }
            else
            {
                duration = Math.Min((double)advancedOptions.ScanTime, InterfaceManager.SignalHistory.Range.Length);
                startTime = InterfaceManager.SignalHistory.Range.High - duration;
            }

            // Send the request!
            _signalView.RequestData(new RangeD(startTime, startTime + duration), advancedOptions.ScanTime, false, ReturnData);
        }
    }

    /// <summary>
    ///     Sets up the device inputs to match the current channel configuration.
    /// </summary>
    private void UpdateDataTransferProtocol()
    {
        // Test converters are left as they are; for any other device the settings build a setup
        // request, and MatchInputsToRequest ignores a null request.
        if (_converterController.Converter is not ITestConverter)
        {
            var setupRequest = _vibrationSettings.GetDeviceSetupRequest(_converterController.Converter);
            MatchInputsToRequest(setupRequest);
        }
    }

    /// <summary>
    ///     Do the required checks and updates when the configuration changes.
    /// </summary>
    private void UpdateWizardWithDataFromGui()
    {
        _rpmOrPowertrainChanged = true; // Force reset of vertical range.

        // The device is set up for the changed channels before the calibrate option's visibility
        // and the square-wave check are updated.
        UpdateDataTransferProtocol();
        EnableOptionsForSupportedDeviceTypes();

        // The square-wave check needs the panel, its tach selector and a converter to be present.
        if (ChannelOptionsPanel is not null
            && ChannelOptionsPanel.TachSelector is not null
            && _converterController.Converter is not null)
        {
            ChannelOptionsPanel.TachSelector.DetectAndHandleUnavailabilityOfSquareWaveTachometerInput(_vibrationSettings);
        }
    }

    /// <summary>
    ///     Shows the calibrate option only for hardware configurations that support it.
    /// </summary>
    private void EnableOptionsForSupportedDeviceTypes()
    {
        if (_calibrateMenuItem is not null)
        {
            var nvhHardwareConfiguration = _vibrationSettings.NvhHardwareConfiguration;

            // Shown only with no microphone, fewer than two boxes and no IEPE sensor; one non-IEPE
            // accelerometer box shows it, while two boxes hide it.
            _calibrateMenuItem.Visible
                = !nvhHardwareConfiguration.UsesMicrophone
                  && nvhHardwareConfiguration.NvhBoxConfigurations.Count < 2
                  && !nvhHardwareConfiguration.IsIepe;
        }
    }

    /// <summary>
    ///     Handles the PowertrainChanged event of the base powertrain.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
    private void OnPowerTrainChanged(object sender, EventArgs e)
    {
        // Switches the view's continuous gear mode to match the edited transmission.
        _signalView.SetContinuousGearMode(_basePowertrain.Transmission.GearType);
    }

    private void SetupForCapture()
    {
        // RP1210 searching is on unless the feature lookup turns it off.
        Velbebex.Automotive.RP1210.RP1210Tools.RP1210SearchingEnabled = FeaturesLookup.GetInstance().GetFeatureBool("RP1210Search", true);

        // Replaces the null tach controller left by BuildImpl; this plugin listens for handler and
        // tach input changes, and OBD scan is the starting RPM source.
        ChannelOptionsPanel.TachSelector.TachController = new TachController(_basePowertrain, _basePowertrainEditor, _vibrationSettings);
        ChannelOptionsPanel.TachSelector.TachController.AddVciCommunicationHandlerChangedListener(this);
        ChannelOptionsPanel.TachSelector.TachController.AddTachInputChangedListener(this);

        ChannelOptionsPanel.TachSelector.SetSelectedRpmSource(TachInputTypes.OBDScan);
    }

    /// <summary>
    ///     Show the audio file form
    /// </summary>
    private void OnShowGetAudioFilePathForm(object sender, EventArgs e)
    {
        // Stop current capture first
        InterfaceManager.Stop(false);

        using Form soundForm = new();
        // The tiny size with AutoSize lets the form grow to fit the sound control added below.
        soundForm.Size = new Size(10, 10);
        soundForm.StartPosition = FormStartPosition.CenterParent;
        soundForm.ShowInTaskbar = false;
        soundForm.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        soundForm.AutoSize = true;
        soundForm.Text = AppResources.GetString("LoadAudioFile_Title", true);

        // Construct the audio player form
        SoundControl soundControl = new(_vibrationSettings);
        // An imported audio signal arrives in HandleNewRpmImportEvent, which replaces the signal
        // history.
        soundControl.NewSignalUpdateEvent += HandleNewRpmImportEvent;

        soundForm.Controls.Add(soundControl);
        soundForm.ShowDialog(this);
    }

    /// <summary>
    ///     Handle Signal History delegate event
    /// </summary>
    /// <param name="updatedSignalHistory"></param>
    private void HandleSignalHistoryEvent(ISignalHistory updatedSignalHistory)
    {
        // Capture stops before the history is swapped, then the view's scan slice is set to
        // ScanTime.
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Loading Signal History");

        // Stop current capture first
        Stop();

        InterfaceManager.SignalHistory = updatedSignalHistory;
        _signalView.SetScanSliceDuration(_vibrationSettings.AdvancedOptions.ScanTime);
    }

    /// <summary>
    ///     Update the squarewave label based on the selected squarewave channel index.
    /// </summary>
    private void UpdateSquareWaveSignalChannelLabel()
    {
        // A negative index, meaning no square-wave tach channel, shows channel 0 on the label.
        var squareWaveChannelIndex = _vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetSquareWaveTachChannelIndex();

        var channelHasChanged = squareWaveChannelIndex < 0;
        ChannelOptionsPanel.TachSelector.UpdateSquareWaveChannelLabel(channelHasChanged ? 0 : squareWaveChannelIndex);
    }

    /// <summary>
    ///     Updates Range Drawing Boundaries
    /// </summary>
    private void UpdateRangesForCurrentSignalHistory()
    {
        // Scales the RPM and road-speed drawing ranges to the loaded history's highest values,
        // then switches to the analyse tab and refreshes the time signal.
        ActiveVibrationController.RpmRange = (float)InterfaceManager.SignalHistory.RpmSignal.RangeY.High;
        ActiveVibrationController.RoadSpeedRangeUpperBound = (float)InterfaceManager.SignalHistory.RoadSpeedSignal.RangeY.High;

        _tabControl.SelectTab(_tabPageAnalyze);
        UpdateGui();

        _signalView.UpdateTimeSignal();
    }

    private byte[] GetCustomSettings()
    {
        // Writes the CustomSettings XML into memory as UTF-8 with a no-op post-save hook; the
        // writer is flushed before ToArray so buffered output is included.
        byte[] customSettings;

        using (var memoryStream = new MemoryStream())
        {
            XmlWriter xmlWriter = new XmlTextWriter(memoryStream, new System.Text.UTF8Encoding());

            try
            {
                SaveVibrationSettingsSeparateFromSavablePdDataFile(
                    xmlWriter,
                    FileSavingDestination.SavingToPddataFile,
                    new NoOpAnalysisHook());

                xmlWriter.Flush();
                customSettings = memoryStream.ToArray();
            }
            finally
            {
                xmlWriter.Close();
            }
        }

        return customSettings;
    }

    private void LoadVersion3(BinaryReader binaryReader, int minor, NvhFileVersion nvhFileVersion, AppendedFileDataReader appendedFileDataReader)
    {
        // The stream holds the signal history, then the powertrain block, then pulley values from
        // minor 7, then the view state; each read must follow this order because the fields are
        // sequential.
        Exception loadingException = null;

        try
        {
            // The road speed unit base is taken from the shared unit option so loaded speeds match
            // the current display unit.
            var roadSpeedUnitBase = ((Unit)SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed").Value).Base;

            FileLoader fileLoader =
                new(_vibrationSettings, binaryReader, minor, nvhFileVersion);

            var loadedSignalHistory = fileLoader.LoadSignalHistory(
                ChannelOptionsPanel.TachSelector.TachController,
                roadSpeedUnitBase,
                appendedFileDataReader);

            // The panel's maximum history time follows the loaded history.
            ChannelOptionsPanel.MaximumSignalHistory = loadedSignalHistory.MaximumSignalTime;

            HandleSignalHistoryEvent(loadedSignalHistory);
            ChannelOptionsPanel.MaximumSignalHistory = loadedSignalHistory.MaximumSignalTime;

            // From minor 5 a full powertrain is stored, followed by an Int32 that is read only to
            // advance the stream.
            if (minor >= 5)
            {
                IPowertrain powertrain = new Powertrain(
                    binaryReader,
                    minor,
                    nvhFileVersion,
                    _vibrationSettings.TireCorrectionFactorLookup);

                _ = binaryReader.ReadInt32();

                // When fractional wheel sizes are not supported, the powertrain is added to the
                // saved list if new and selected in the editor; otherwise it is read only to
                // advance the stream.
                if (!nvhFileVersion.SupportsFractionalWheelSizes)
                {
                    if (_basePowertrainPreferences is not null && !_basePowertrainPreferences.Contains(powertrain))
                    {
                        _basePowertrainPreferences.AddDistinct(powertrain);
                        _basePowertrainPreferences.SaveXml();
                    }

                    _basePowertrainEditor.SelectPowertrain(powertrain);
                }
            }
            else
            {
                // In the older format only the tire was saved, not the whole powertrain
                var savedTargetGear = binaryReader.ReadInt32();
                _ = binaryReader.ReadInt32();

                // try to find this whole powertrain from our database
                var powertrain = _basePowertrainPreferences?.Find(savedTargetGear);

                if (powertrain is not null)
                {
                    _basePowertrainEditor.SelectPowertrain(powertrain);
                }
            }

            // get pulley info
            if (minor >= 7)
            {
                var loadedPulleyValues = new PulleyValues(binaryReader, nvhFileVersion);

                // Invalid pulley data is traced and the load continues with the current pulley
                // values.
                try
                {
                    _basePowertrain.Engine.PulleyValues.CopyFrom(loadedPulleyValues);
                }
                catch (Exception exception)
                {
                    Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "Pulley data in file is invalid.", exception);
                }
            }

            // The view state is the last block in the stream.
            _signalView.LoadState(binaryReader, _vibrationSettings, nvhFileVersion, appendedFileDataReader);
        }
        catch (PowertrainNotFoundException powertrainNotFoundException)
        {
            loadingException = powertrainNotFoundException;
        }
        catch (Exception exception)
        {
            loadingException = exception;
        }

        // Any error is rethrown after the try block, so the caller sees load failures.
        if (loadingException is not null)
        {
            throw loadingException;
        }
    }

    private void LoadVersion4(BinaryReader binaryReader, int minor, NvhFileVersion nvhFileVersion, AppendedFileDataReader appendedFileDataReader)
    {
        try
        {
            // Version 4 prefixes the version 3 layout with the settings XML as a string; the
            // settings are applied first, then LoadVersion3 reads the rest.
            var embeddedFileVersion = binaryReader.ReadString();

            var settingsInFile = new XmlDocument();
            settingsInFile.LoadXml(embeddedFileVersion);

            // The configuration reset is suspended while the file's settings load, so a Reset
            // during the load does not reset the channel configuration; it is restored afterwards.
            var vibrationSettingsLoadedFromFile = _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile;
            _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile = null;

            // File-loading behaviour is installed before the XML is applied, and
            // CanFreeUpTachChannel is turned on only after.
            _vibrationSettings.FileLoadingBehavior = new FileLoadingBehaviour();

            LoadVibrationSettingsFromXmlContent(settingsInFile, true, nvhFileVersion);

            _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile = vibrationSettingsLoadedFromFile;

            _vibrationSettings.FileLoadingBehavior.CanFreeUpTachChannel = true;
        }
        catch (Exception ex)
        {
            // Traced and rethrown, so LoadVersion3 is not attempted after a settings failure.
            Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "Unable to load XML settings from .pddata file.", ex);

            throw;
        }

        LoadVersion3(binaryReader, minor, nvhFileVersion, appendedFileDataReader);
    }

    /// <summary>
    ///     Shows the buffering indicator form
    /// </summary>
    private void ShowBufferingIndicator()
    {
        // The form is modal, so StartCapture waits here until OnDataSectionComplete closes it once
        // data is available or the user cancels, which stops capture.
        var message = MelnoZa.Common.Properties.Resources.VibrationAnalyser_StartIndicatorForm_Buffering;

        try
        {
            _indicatorForm = new IndicatorForm();
            _indicatorForm.Cancel += IndicatorFormCancelledEvent;
            // Centred using the parent form's width and height.
            _indicatorForm.Left = ParentForm.Left + ((ParentForm.Width - _indicatorForm.Width) / 2);
            _indicatorForm.Top = ParentForm.Top + ((ParentForm.Height - _indicatorForm.Height) / 2);
            _indicatorForm.Height = 150;
            _indicatorForm.Style = ProgressBarStyle.Marquee;
            _indicatorForm.Message = message;
            _indicatorForm.ShowDialog(ParentForm);
        }
        catch (ObjectDisposedException)
        {
            // If the job is done by the time we get here we are ok
        }
    }

    private void IndicatorFormCancelledEvent(object sender, EventArgs e)
    {
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "IndicatorFormCancelled");
        Stop();
    }

    private void MatchInputsToRequest(DeviceSetupRequest setupRequest)
    {
        // A null request means there is nothing to apply.
        if (setupRequest is null)
        {
            return;
        }

        try
        {
            // Only an IncompatibleDeviceException is turned into a message box; other exceptions
            // from device setup propagate.
            if (_converterController.Converter is not null)
            {
                DeviceController.SetupDevice(_converterController, setupRequest);
            }
        }
        catch (IncompatibleDeviceException)
        {
            MessageBox.Show(Resources.IncompatibleDeviceMessage, Resources.IncompatibleDeviceTitle, MessageBoxButtons.OK);
        }
    }

    private void UpdateRevCounter(Signal[] data)
    {
        // Runs on the UI thread for each captured block: updates per-box signal quality, feeds the
        // wizard its threshold and feeds the calibration wizard its channel's average.
        if (data is null || _converterController.Converter is null)
        {
            return;
        }

        var channelConfig = _vibrationSettings.ChannelConfig;
        var behaviour = channelConfig.ConfigurationBehaviour;

        // Each present vibration channel pairs its interface index with its signal's highest Y
        // value, grouped by box keeping the largest; box 0 peaks 0.2 and 0.5 and box 1 peak 0.3
        // give (0, 0.5) and (1, 0.3).
        var peakReadings = behaviour.GetVibrationChannels(new ChannelPresentValidation(_vibrationSettings))
            .Select(channel => new BoxNoMaxPair<int, double>(
                behaviour.GetInterfaceIndex(channel),
                data[channelConfig.GetChannelIndex(channel.ToString()[0])].RangeY.High))
            .GroupBy(reading => reading.BoxNo)
            .Select(group => group.OrderByDescending(reading => reading.MaxValue).First());

        foreach (var peakReading in peakReadings)
        {
            ChannelOptionsPanel.SetVibrationSignalQuality(peakReading.MaxValue, peakReading.BoxNo);

            // Only box 0's peak sets the wizard threshold.
            if (_wizard is not null
                && data.NotNull() != null
                && _vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.FirstOrDefault() is not null
                && peakReading.BoxNo == 0)
            {
                _wizard.SetThreshold(peakReading.MaxValue);
            }
        }

        // The steps below run only while a calibration wizard exists.
        if (_calibrationWizard is null)
        {
            return;
        }

        // A letter the configuration cannot map gives a negative index, and nothing is pushed.
        var channelIndex = _vibrationSettings.ChannelConfig.GetChannelIndex(_calibrationWizard.ChannelLetter);

        if (channelIndex < 0)
        {
            return;
        }

        var calibrationSignal = data[channelIndex];

        if (calibrationSignal is null || calibrationSignal.Data == null)
        {
            return;
        }

        // The calibration wizard receives the average of each block on its channel.
        var averageReading = Signal.Average(calibrationSignal);
        _calibrationWizard.PushSignal(averageReading);
    }

    /// <summary>
    ///     Called by the capture control when a section of data has been captured.
    /// </summary>
    private void OnDataSectionComplete(Signal[] signalData)
    {
        // Tach updates and history appends run on the calling thread, while UI updates are posted
        // with BeginInvoke.
        _rateCounter.RecordCycle();

        // Before the control has a handle, the quality and calibration update for this block is
        // skipped.
        if (IsHandleCreated)
        {
            BeginInvoke(new MethodInvoker(() => UpdateRevCounter(signalData)));
        }

        if (signalData is not null)
        {
            // The tach channel is looked up by its letter; a negative index passes a null tach
            // signal to the controller.
            var tachChannelIndex = _vibrationSettings.ChannelConfig.GetChannelIndex('S');
            var tachSignal = tachChannelIndex >= 0 ? signalData[tachChannelIndex] : null;

            // Update tach readout (RPM)
            ChannelOptionsPanel.TachSelector.TachController.Update(tachSignal);

            // Blocks are appended only while capturing; outside capture they only update the tach
            // readout.
            if (InterfaceManager.Capturing)
            {
                var channelConfig = _vibrationSettings.ChannelConfig;

                foreach (int setupChannel in channelConfig.ConfigurationBehaviour.GetVibrationChannels(new ChannelPresentValidation(_vibrationSettings)))
                {
                    var position = channelConfig.GetChannelIndex(setupChannel.ToString()[0]);

                    // Positions out of range, or missing signals or data, are skipped instead of
                    // being appended.
                    if (position >= 0
                        && position < signalData.Length
                        && signalData[position] is not null
                        && signalData[position].Data != null)
                    {
                        InterfaceManager.SignalHistory.Concatenate(signalData[position], position);
                    }
                }
            }
        }

        // Close progress indicator form once data is available
        if (IsHandleCreated && RecordedDataIsAvailableForDisplay && _indicatorForm is not null && _indicatorForm.Visible)
        {
            BeginInvoke(new MethodInvoker(_indicatorForm.Close));
        }
    }

    /// <summary>
    ///     Called when our converter disconnects
    /// </summary>
    private void EnsureStopOnConverterDisconnect(object sender, EventArgs e)
    {
        // Setting Converter to null runs the full setter: handlers are detached, settings cleared
        // and the GUI refreshed.
        Converter = null;

        _vciCommunicationHandler?.UpdateGarraRioOpen(false);
    }

    /// <summary>
    ///     Called when the scope connects.
    /// </summary>
    private void EnsureStopOnConverterConnected()
    {
        _vciCommunicationHandler?.UpdateGarraRioOpen(true);
    }

    private void ActionAdvancedOptionsValueChanged(AdvancedOptions advancedOptions)
    {
        // A g scale or SPL weighting change updates the instrument units; only a g scale change
        // also resets the view, and both flags are then cleared so each change is handled once.
        if (advancedOptions.GScaleChanged || advancedOptions.SplWeightingChanged)
        {
            _signalView.UpdateValueUnitForScopeInstruments(
                _vibrationSettings.GetAccelerationUnit(
                    advancedOptions.AccelerationUnitType, false),
                _vibrationSettings.GetSoundPressureUnit(advancedOptions.SplWeighting));

            if (advancedOptions.GScaleChanged)
            {
                _signalView.ResetView();
            }

            advancedOptions.SplWeightingChanged = advancedOptions.GScaleChanged = false;
        }

        // A filter change restarts playback if it is playing forwards; the flag is then cleared.
        if (advancedOptions.FilterChanged)
        {
            InterfaceManager.IfPlayingForwardsThenStopAndImmediatelyPlayAgain();

            advancedOptions.FilterChanged = false;
        }

        var analyzerMaximumFrequency = _vibrationSettings.NvhHardwareConfiguration.MaxSensorFrequencyResponse;

        var maxFrequencyOfInterest = _vibrationSettings.AdvancedOptions.MaxFrequencyOfInterest.Frequency;
        // The upper frequency is the smaller of the interest limit and the sensor limit, where a
        // file-loading limit raises the sensor side; interest 500, sensor 200 and file limit 400
        // give 400, and without a file limit 200.
        var fileLoaderMaxFrequency = _vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit.HasValue
            ? Math.Min(maxFrequencyOfInterest, Math.Max(analyzerMaximumFrequency, _vibrationSettings.FileLoadingBehavior.AnalyserFrequencyLimit.Value))
            : Math.Min(maxFrequencyOfInterest, analyzerMaximumFrequency);

        _signalView.SetHarmonicMarkerCount(advancedOptions.HarmonicMarkerCount);

        // The saved range is converted with HzToRpm using the frequency-of-interest units.
        _signalView.SetSavedRange(
            new RangeD(
                0,
                FrequencyUnitConverter.HzToRpm(fileLoaderMaxFrequency, advancedOptions.MaxFrequencyOfInterest.Units)));

        // Fresh view data is requested for the current selection; nothing is requested while
        // capturing.
        RequestViewDataForSelection(advancedOptions);
    }

    private void SetupToolbars()
    {
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "NoiseVibrationHarshness::SetupToolbars");

        // A change of maximum visible time updates the history and clears data.
        ChannelOptionsPanel.SignalHistoryOptionsEvent += HandleNewMaximumVisibleTimeInSeconds;

        if (_basePowertrainPreferences is not null)
        {
            _basePowertrainPreferences.CollectionChanged += OnBasePowertrainPreferencesCollectionChanged;
        }

        // Each gear change plays a sound while capturing.
        ChannelOptionsPanel.TachSelector.TachController.GearChanged += PlayGearChangeSound;

        ToolStripMenuItem optionsItem = new(Resources.OptionsMenuItem, null, OnClickOpenConfigurationMenuHandler);

        ToolStripMenuItem advancedOptionsItem = new(Resources.OptionsMenuAdvancedOptions, null, OnClickAdvancedOptionsHandler);

        _calibrateMenuItem = new ToolStripMenuItem(Resources.CalibrateText, null, OnClickCalibrateHandler);

        _loadAudioFilesMenuItem = new ToolStripMenuItem(Resources.LoadAudioFilesText, null, OnShowGetAudioFilePathForm);

        // Starts disabled; UpdateGui enables it while a compatible, licensed converter is
        // connected.
        _functionGeneratorMenuItem = new ToolStripMenuItem(Resources.FunctionGeneratorText, null, OnClickFunctionGeneratorOptionHandler) { Enabled = false };

        Menu = new ToolStripMenuItem(Resources.OptionsMenuOptions, null, optionsItem, advancedOptionsItem, _calibrateMenuItem, _loadAudioFilesMenuItem, _functionGeneratorMenuItem);
    }

    private void OnClickCalibrateHandler(object sender, EventArgs e)
    {
        // A new wizard is built on each click.
        _calibrationWizard = new CalibrationWizard(_vibrationSettings, _converterController);

        // char.GetNumericValue turns a digit letter into its number and any other letter into -1;
        // when that number exceeds the converter's channel count, for example 5 with 4 channels,
        // the configuration is reset first after the user agrees.
        if (char.GetNumericValue(_calibrationWizard.ChannelLetter) > _vibrationSettings.Converter.Channel.Count)
        {
            if (WarnUserThatChangingASettingWillClearData())
            {
                // The warning preference is turned off only for the reset and restored after, so
                // nothing checking it during the reset asks again.
                bool saveDataWarning = ShouldAskUserConfirmationWhenChaningSettingsWillClearData;
                ShouldAskUserConfirmationWhenChaningSettingsWillClearData = false;
                ResetCaptureController();
                _calibrationWizard.SelectDefaultChannel();
                ShouldAskUserConfirmationWhenChaningSettingsWillClearData = saveDataWarning;
            }
            else
            {
                // If the user declines, the wizard is not shown.
                return;
            }
        }

        // When calibration finishes, a reset is flagged and the device inputs are set up again.
        _calibrationWizard.Finished += OnCalibrationFinished;
        _calibrationWizard.ShowDialog();
    }

    private void ActivateAdvancedModeGui(bool active)
    {
        // The audio import item shows only in advanced mode; signal options show in advanced mode
        // or when the feature forces them.
        _loadAudioFilesMenuItem.Visible = active;
        ChannelOptionsPanel.AdvOptionsVisible = active || FeaturesLookup.GetInstance().GetFeatureBool("SignalOptionsAlwaysVisible", false);
        ChannelOptionsPanel.UpdateRanges();
    }

    private void OnCalculateRoadSpeedChanged(object sender, EventArgs e)
    {
        // Toolbar state is off while road speed is calculated.
        _signalView.SetToolbarState(!_vibrationSettings.CalculateRoadSpeed);
    }

    /// <summary>
    ///     Create the setup wizard when it is enabled.
    /// </summary>
    private void EnableWizardAndDefaults()
    {
        // The wizard and its event wiring exist only when the wizard setting is on; otherwise
        // completion is reported straight to any handler.
        if (_vibrationSettings.EnableNvhWizard)
        {
            WizardArguments wizardArguments = new()
            {
                VibrationSettings = _vibrationSettings,
                PowertrainEditor = _basePowertrainEditor,
                TachInputSource = ChannelOptionsPanel.TachSelector.GetSelectedRpmInput,
                VibrationAnalyser = this,
                VehicleTypes = VehicleTypeDefinitions.VehicleTypesDefinitions
            };

            _wizard = new VibrationWizard(wizardArguments);

            _wizard.WizardClosed += OnWizardClosed;
            _wizard.TabRequested += MoveToTab;

            _wizard.TachInputChangedEvent += type =>
            {
                // Choosing square-wave input with no free scope channel switches the sensor setup
                // to a single sensor before the RPM source is changed.
                if (type == TachInputTypes.Square)
                {
                    if (!_vibrationSettings.ChannelConfig.ConfigurationBehaviour.AScopeChannelIsAvailableForSquareWaveTachInput)
                    {
                        _vibrationSettings.NvhHardwareConfiguration.SensorSetup = SensorSetup.Single;
                    }
                }

                ChannelOptionsPanel.TachSelector.SetSelectedRpmSource(type);
            };

            _wizard.ConnectionReset +=
                () =>
                {
                    // A connection reset returns the tach input to OBD scan.
                    ChannelOptionsPanel.TachSelector.TachController.SetTachInputType(TachInputTypes.OBDScan);
                };

            _wizard.TachStepCompleted += () => { ChannelOptionsPanel.TachSelector.SetRpmSignalQuality(0d); };

            _wizard.LevelChangedEvent += edgeNumber =>
            {
                ChannelOptionsPanel.TachSelector.SetNoOfPulsesPerRevolution(edgeNumber);
            };

            _wizard.FrequencyChangedEvent += value => { ChannelOptionsPanel.TachSelector.StaticRpm = value; };

            _wizard.VciConfigurationChanged += OnWizardVciConfigurationChanged;

            _wizard.VehicleTypeChanged += CopyOverVehicleTypeFromWizard;

            // The CommunicationsHandler hasn't been created yet, when the plug-in starts
            // this will be called again when we get a real one.
            if (_vciCommunicationHandler is not null)
            {
                _wizard.SetVciHandler(_vciCommunicationHandler);
            }

            if (ChannelOptionsPanel.TachSelector.TachController is not null)
            {
                _wizard.SetTachController(ChannelOptionsPanel.TachSelector.TachController);
            }
        }
        else
        {
            _vciCommunicationHandler?.SetWizardComplete(true);
        }

        if (Global.Assigned(_commandLineParser, ChannelOptionsPanel.TachSelector.TachController, _vciCommunicationHandler))
        {
            _vciCommunicationHandler.SetWizardComplete(true);
        }
    }

    private void CopyOverVehicleTypeFromWizard(object sender, ValueChangedEventArgs<VehicleType> e)
    {
        ChannelOptionsPanel.TachSelector.UpdateSelectedVehicleType(e.NewValue);
    }

    private void OnWizardVciConfigurationChanged(object sender, EventArgs e)
    {
        ApplyVciSettingsToTachSelector();
    }

    /// <summary>
    ///     Flags that both a reset and a range reset are required before the next capture.
    /// </summary>
    private void MarkResetRequired()
    {
        _resetRequired = true;
        _rpmOrPowertrainChanged = true;
    }

    private void MoveToTab(NVHTab tab)
    {
        int tabIndex;

        // Maps wizard tabs to indices 0, 1 and 2, matching the order BuildImpl adds the tab pages;
        // any other value throws.
        switch (tab)
        {
            case NVHTab.Setup:
                tabIndex = 0;
                break;

            case NVHTab.VehicleInfo:
                tabIndex = 1;
                break;

            case NVHTab.RecordAnalyse:
                tabIndex = 2;
                break;

            default:
                throw new Exception($"Add NVH Tab to VibrationWizard_MoveToTab: {tab}");
        }

        _tabControl.SelectedIndex = tabIndex;
    }

    private void OnWizardClosed(bool loadFile)
    {
        // A wizard closed with a load request opens a file; otherwise completion is reported with
        // whether the chosen RPM input uses the vehicle communication interface.
        if (loadFile)
        {
            InvokeLoadFile();
        }
        else if (Global.Assigned(ChannelOptionsPanel.TachSelector.TachController, _vciCommunicationHandler))
        {
            var usesVehicleCommunicationInterface = ChannelOptionsPanel.TachSelector.GetSelectedRpmInput().UsesVehicleCommunicationInterface();
            _vciCommunicationHandler.SetWizardComplete(usesVehicleCommunicationInterface);
        }
    }

    /// <summary>
    ///     Copies the tach controller's VCI protocol and vehicle type to the tach selector.
    /// </summary>
    private void ApplyVciSettingsToTachSelector()
    {
        var vciSettings = ChannelOptionsPanel.TachSelector.TachController.VciSettings;
        var vehicleType = ChannelOptionsPanel.TachSelector.TachController.VehicleType;

        // Settings are copied only when the tach controller has VCI settings, without
        // disconnecting.
        if (vciSettings is not null)
        {
            ChannelOptionsPanel.TachSelector.SetVciProtocolAndVehicleTypeSelectionWithoutDisconnecting(vciSettings, vehicleType);
        }
    }

    private void VibrationAnalyzer_FinalSetup()
    {
        // Shows the wizard modally when it exists, the plugin is not closing, the wizard is
        // enabled and the GUI is not suppressed; in every other case completion is reported to the
        // handler.
        if (_wizard is not null)
        {
            if (!_closing)
            {
                if (_vibrationSettings.EnableNvhWizard && !ErrorMessageHandler.SuppressGraphicalUserInterface)
                {
                    _wizard.ShowDialog(this);
                    return;
                }
            }
        }

        _vciCommunicationHandler?.SetWizardComplete(true);
    }

    /// <summary>
    ///     Play the gear change sound when gear changes
    /// </summary>
    private void PlayGearChangeSound(int gear)
    {
        // Sounds play only while capturing.
        if (!InterfaceManager.Capturing)
        {
            return;
        }

        try
        {
            // The resource name is an underscore followed by the current gear, so gear 3 looks up
            // _3; a missing resource plays nothing.
            using var soundStream = Resources.Manager.GetStream("_" + CurrentGear);
            if (soundStream is null)
            {
                return;
            }

            using SoundPlayer player = new(soundStream);
            player.Play();
        }
        catch (Exception ex)
        {
            // Playback or resource errors are traced at info level and not rethrown.
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Error reading GearChange{0}", ex.Message);
        }
    }

    private void HandleNewRpmImportEvent(Signal audioInputSignal, int selectedRpmSourceIndex)
    {
        // Marks the setup as microphone-based before the history is rebuilt from the audio signal.
        _vibrationSettings.NvhHardwareConfiguration.UsesMicrophone = true;

        Reset();

        var roadSpeedUnitBase = ((Unit)SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed").Value).Base;
        // The new history holds no first channel and the audio signal as the second.
        HandleSignalHistoryEvent(new NoiseVibrationHarshness.SignalHistory.SignalHistory(new Signal[] { null, audioInputSignal }, 50, _vibrationSettings, ChannelOptionsPanel.TachSelector.TachController, selectedRpmSourceIndex, roadSpeedUnitBase));
        // The next capture must clear the imported data first.
        _resetRequired = true;

        UpdateRangesForCurrentSignalHistory();
        Refresh();
    }

    private void HandleNewMaximumVisibleTimeInSeconds(int maxTime)
    {
        // Changing the maximum time clears captured data.
        InterfaceManager.SignalHistory.MaximumSignalTime = maxTime;
        ResetButton();
    }

    /// <summary>
    ///     update the toolbar options
    /// </summary>
    private void UpdateGui()
    {
        // Returns early until the manager, capture control, menu items and view all exist.
        if (InterfaceManager is null || _converterController is null || _loadAudioFilesMenuItem is null || _calibrateMenuItem is null || _signalView is null)
        {
            return;
        }

        // Unlike RecordedDataIsAvailableForDisplay, any history range counts as available here.
        var recordedDataIsAvailableForDisplay = InterfaceManager.SignalHistory.Range is not null;

        var isCapturing = InterfaceManager.Capturing;
        var converterConnected = _converterController.Converter is not null && _converterController.Converter.IsConnected;

        // converterConnected stays true only when the device is compatible and licensed for NVH.
        Licensing oCheck = new(_converterController.Converter, () => AppResources.GetString("allowSerial", true), FeaturesLookup.GetInstance(), false);

        if (converterConnected)
        {
            converterConnected &= !oCheck.IncompatibleDevice && oCheck.GetDeviceIsLicenced("NVH", (NvhPasswordRequester)null);
        }

        // Audio import and calibration are available only with a connected, licensed device and no
        // capture running.
        _loadAudioFilesMenuItem.Enabled = converterConnected && !isCapturing;
        _calibrateMenuItem.Enabled = converterConnected && !isCapturing;

        EnableOrDisableBasedOnGuiStates(converterConnected);

        _signalView.UpdatePlaybackButtons(converterConnected, isCapturing, recordedDataIsAvailableForDisplay, _resetRequired);

        // The channel panel is enabled under the same condition.
        ChannelOptionsPanel.EnableGui(converterConnected && !isCapturing);
    }

    private void EnableOrDisableBasedOnGuiStates(bool enable)
    {
        _functionGeneratorMenuItem.Enabled = enable;

        // The field is checked instead of FunctionGeneratorGui, whose getter would create the form
        // just to hide it.
        var functionGeneratorFormShown = _functionGeneratorForm is not null;
        if (!enable && functionGeneratorFormShown)
        {
            FunctionGeneratorGui.Hide();
        }
    }

    /// <summary>
    ///     Resets and returns to initial startup state
    /// </summary>
    private void Reset()
    {
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "NoiseVibrationHarshness::Reset");

        // The history is replaced by an empty clone made with the current settings.
        InterfaceManager.SignalHistory = InterfaceManager.SignalHistory.CloneEmpty(this._vibrationSettings);
        // Re-applying the powertrain may prompt for a drive type if it is undefined.
        UpdateVibrationControllerPowertrain();

        _vibrationAnalyserCache.ClearCache();

        // Null while ResetCaptureController or LoadVersion4 is running, so the configuration reset
        // is skipped then.
        _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile?.Invoke();

        UpdateGui();
        RecordedDataOriginatedWithAFileLoadOperation = false;
    }

    /// <summary>
    ///     Resets the channel configuration if required without re-entering this reset.
    /// </summary>
    private void ResetCaptureController()
    {
        // The field points back at this method, so it is set to null while the configuration reset
        // runs and any Reset called meanwhile does not re-enter; it is restored afterwards.
        Action resetConfiguration = _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile;
        _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile = null;
        ResetConfigurationBehaviour.ResetConfigurationIfRequired(ChannelOptionsPanel, _vibrationSettings);
        _resetVibrationAnalyzerConfigurationSaveableDataLoadedFromFile = resetConfiguration;
    }

    /// <summary>
    ///     Raised when the user selects the function generator option from the menu
    /// </summary>
    private void OnClickFunctionGeneratorOptionHandler(object sender, EventArgs e)
    {
        try
        {
            // An MmException from the audio device shows a message and leaves the form hidden.
            FunctionGenerator.Active = true;
        }
        catch (MmException)
        {
            MessageBox.Show(this, Resources.NoAudioOutputDeviceMessage, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }

        // Make form visible, provided it is not currently visible
        if (!FunctionGeneratorGui.Visible)
        {
            FunctionGeneratorGui.Show(this);
        }
    }

    private void OnClickAdvancedOptionsHandler(object sender, EventArgs e)
    {
        Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, "Advanced Options Clicked");
        // ResetScalingViews is subscribed only while the dialog is open; on OK the four flags are
        // copied and the user settings file is saved with a no-op hook.
        VibrationOptions vibrationOptions = new(_vibrationSettings, this);
        vibrationOptions.ResetScalingViews += ResetScalingViewsAndUnitDisplays;
        vibrationOptions.StartPosition = FormStartPosition.CenterParent;

        if (vibrationOptions.ShowDialog(this) == DialogResult.OK)
        {
            _vibrationSettings.AdvancedMode = vibrationOptions.AdvancedMode;
            _vibrationSettings.EnableNvhWizard = vibrationOptions.EnableWizard;
            _vibrationSettings.CalculateRoadSpeed = vibrationOptions.CalculateRoadSpeed;
            _vibrationSettings.ObdLoggingEnabled = vibrationOptions.EnableObdLogging;

            SaveVibrationSettingsSeparateFromSavablePdDataFile(
                new NoOpAnalysisHook());
        }

        vibrationOptions.ResetScalingViews -= ResetScalingViewsAndUnitDisplays;
    }

    /// <summary>
    ///     After the converter changed: the sensor setups offered depend on the converter (without one, every
    ///     setup a file may hold is offered), so the channel panel's list and ranges are refreshed for saving
    ///     and loading files.
    /// </summary>
    private void MinimalActionsForSaveLoadProcess()
    {
        ChannelOptionsPanel.ResetSensorModeList();
        ChannelOptionsPanel.UpdateRanges();
    }

    /// <summary>
    ///     The road speed unit option changed: the views show speeds in the new unit.
    /// </summary>
    private void UnitChanged(object sender, EventArgs e)
    {
        ResetScalingViewsAndUnitDisplays();
    }

    private void ResetScalingViewsAndUnitDisplays()
    {
        _signalView.ApplyRoadSpeedUnitsSettingToAnalyzer();
    }

    private bool LoadVibrationSettingsFromFileIfItExists()
    {
        // A missing or zero-length file returns false so the caller applies defaults; a parse or
        // apply failure is traced and also returns false.
        if (!File.Exists(Gui.NVHDatabase.UserPath.CustomSettingsFilename) || File.ReadAllBytes(Gui.NVHDatabase.UserPath.CustomSettingsFilename).Length == 0)
        {
            return false;
        }

        try
        {
            XmlDocument settingsInFile = new();

            settingsInFile.Load(Gui.NVHDatabase.UserPath.CustomSettingsFilename);
            LoadVibrationSettingsFromXmlContent(settingsInFile, false, _vibrationSettings.CreateNvhFileVersion(new Version("0.0.0.0")));
        }
        catch (Exception)
        {
            Tracer.WriteLine(System.Diagnostics.TraceLevel.Warning, "Preferences files appears corrupt. Skipping loading vibration settings.");
            return false;
        }

        return true;
    }

    private void LoadVibrationSettingsFromXmlContent(XmlDocument document, bool loadingFromFile, NvhFileVersion nvhFileVersion)
    {
        // double.{from/to}String's use system culture.
        var origionalCulture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

        // Reads the CustomSettings element; BasicMode defaults to true when absent, so advanced
        // mode is off, while the other three flags keep their current values when absent.
        var node = document.SelectSingleNode(CustomSettingsNode);

        nvhFileVersion.SetReadCvtData(node);

        _vibrationSettings.AdvancedMode = !XmlHelper.ReadNode(node, BasicModeNode, true);
        _vibrationSettings.EnableNvhWizard = XmlHelper.ReadNode(node, EnableNvhWizardNode, _vibrationSettings.EnableNvhWizard);
        _vibrationSettings.CalculateRoadSpeed = XmlHelper.ReadNode(node, CalculateRoadSpeedNode, _vibrationSettings.CalculateRoadSpeed);
        _vibrationSettings.ObdLoggingEnabled = XmlHelper.ReadNode(node, EnableObdLoggingNode, _vibrationSettings.ObdLoggingEnabled);

        // Applies the channel panel, advanced options, editor, vibration controller and view in
        // that order, matching the order they are written.
        ChannelOptionsPanel.LoadXml(node, _converterController.Converter, loadingFromFile);
        _vibrationSettings.AdvancedOptions.LoadXml(node);
        _basePowertrainEditor.LoadXml(node);
        ActiveVibrationController.LoadXml(node);
        _signalView.ReadViewXml(node, loadingFromFile);

        // Reapplies the loaded advanced options so units, ranges and view data follow them.
        ActionAdvancedOptionsValueChanged(_vibrationSettings.AdvancedOptions);
        Thread.CurrentThread.CurrentCulture = origionalCulture;
    }

    private void SaveVibrationSettingsSeparateFromSavablePdDataFile(IRefreshable postSaveMethod)
    {
        try
        {
            // XmlWriter.Create overwrites any existing file; errors are traced and not thrown.
            using var writer = XmlWriter.Create(Gui.NVHDatabase.UserPath.CustomSettingsFilename);
            writer.WriteStartDocument();
            SaveVibrationSettingsSeparateFromSavablePdDataFile(writer, FileSavingDestination.SavingToCustomSettingsFile, postSaveMethod);
            writer.WriteEndDocument();
        }
        catch (Exception ex)
        {
            Tracer.WriteException(System.Diagnostics.TraceLevel.Error, "Exception Creating XMLWriter", ex);
        }
    }

    private void SaveVibrationSettingsSeparateFromSavablePdDataFile(XmlWriter xmlWriter, FileSavingDestination destination, IRefreshable postSaveMethod)
    {
        var origionalCulture = Thread.CurrentThread.CurrentCulture;

        try
        {
            // The invariant culture keeps decimal values written with a dot separator, and the
            // finally block restores the previous culture.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

            // Writes Version first, then runs the hook's Refresh, then the four flags with
            // BasicMode as the inverse of AdvancedMode, then each section in the order the loader
            // reads them.
            xmlWriter.WriteStartElement(CustomSettingsNode);
            xmlWriter.WriteElementString(VersionNode, NewBaseUnits);

            postSaveMethod.Refresh();

            XmlHelper.WriteNode(xmlWriter, BasicModeNode, !_vibrationSettings.AdvancedMode);
            XmlHelper.WriteNode(xmlWriter, EnableNvhWizardNode, _vibrationSettings.EnableNvhWizard);
            XmlHelper.WriteNode(xmlWriter, CalculateRoadSpeedNode, _vibrationSettings.CalculateRoadSpeed);
            XmlHelper.WriteNode(xmlWriter, EnableObdLoggingNode, _vibrationSettings.ObdLoggingEnabled);

            _vibrationSettings.AdvancedOptions.SaveXML(xmlWriter);

            ChannelOptionsPanel.SaveXml(xmlWriter, destination);
            _basePowertrainEditor.SaveXml(xmlWriter);
            VibrationController.SaveXml(ActiveVibrationController, xmlWriter);
            _signalView.WriteViewXml(xmlWriter, destination);
            xmlWriter.WriteEndElement();
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = origionalCulture;
        }
    }

    private void OnClickOpenConfigurationMenuHandler(object sender, EventArgs e)
    {
        // Saves the current settings to the user file with VariantSettingsResetter as the hook.
        SaveVibrationSettingsSeparateFromSavablePdDataFile(new VariantSettingsResetter(_vibrationSettings, this));
    }

    private void OnMnuHelpContentsClick(object sender, EventArgs e)
    {
        InformationDisplayController.LoadHelpFile(this);
    }

    /// <summary>
    ///     Enables the default wheel vibrations and the engine vibrations that match the cylinder count.
    /// </summary>
    private void EnableDefaultVibrations()
    {
        // All vibrations are switched off first, then wheel orders up to 3 and engine orders near
        // 1 and half the cylinder count are switched on.
        foreach (Vibration vibration in ActiveVibrationController.AllVibrations())
        {
            vibration.Enabled = false;
        }

        var cylinderCount = _basePowertrain.Engine.CylinderCount;

        foreach (Vibration vibration in ActiveVibrationController.AllVibrations())
        {
            // Four cylinders give firing order 2 and six give 3; the (int) cast also turns on
            // orders from 1 up to below 2, such as 1.5.
            var firingOrder = cylinderCount / 2f;
            var isFiringOrder = Math.Abs(vibration.Order - firingOrder) < float.Epsilon;
            var isEngineVibration = vibration is EngineSpeedVibration && (isFiringOrder || (int)vibration.Order == 1);
            vibration.Enabled = (vibration is WheelVibration && vibration.Order <= 3f) | isEngineVibration;
        }
    }

    /// <summary>
    ///     Applies the base powertrain to the vibration controller and road speed calculator.
    /// </summary>
    private void UpdateVibrationControllerPowertrain()
    {
        lock (_vibrationControllerLock)
        {
            // NoVehicleSelected is true only for an editor host that is not editable.
            ActiveVibrationController.NoVehicleSelected = _basePowertrainEditor is IPowertrainEditorHost editorHost && !editorHost.IsEditable;

            // An undefined drive type brings up a modal dialog whose choice is stored before the
            // powertrain is applied.
            if (_basePowertrain.Transmission.DriveType == TransmissionDriveType.UnDefined)
            {
                SelectDriveTypeForm selectDriveTypeForm = new(TransmissionDriveType.UnDefined);
                selectDriveTypeForm.ShowDialog(this);
                _basePowertrain.Transmission.DriveType = selectDriveTypeForm.PowerTrainType;
            }

            ActiveVibrationController.Powertrain = _basePowertrain;

            // A new road speed calculator is built each time, from the updated controller.
            ChannelOptionsPanel.TachSelector.TachController.RoadSpeedCalculator = new RoadSpeedCalculator(ActiveVibrationController);
        }
    }

    /// <summary>
    ///     Update vibrations with the new powertrain
    /// </summary>
    private void InitializeVibrationsInContainer()
    {
        UpdateVibrationControllerPowertrain();

        // The panel's maximum history time follows the current history.
        ChannelOptionsPanel.MaximumSignalHistory = InterfaceManager.SignalHistory.MaximumSignalTime;
    }

    private void OnBasePowertrainPreferencesCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateVibrationControllerPowertrain();
    }

    /// <summary>
    ///     Handle Play of Signal History
    /// </summary>
    private void OnPlaySignalHistoryEvent(object sender, SignalHistoryPlaybackEventArgs speed)
    {
        // Playback requests analysis over the played window.
        _signalView.RequestData(new RangeD(speed.Time, speed.Time + speed.Duration), _vibrationSettings.AdvancedOptions.ScanTime, false, ReturnData);
    }

    /// <summary>
    ///     Update tach calculations in a timer event.
    /// </summary>
    private void OnUpdateTachCalcsActiveTimerOnTick(object sender, EventArgs e)
    {
        // Each tick requests analysis over the whole history range with the live flag true; only
        // accepted requests are counted, and the rate text is logged on every tick with data.
        if (RecordedDataIsAvailableForDisplay)
        {
            var signalHistoryRange = InterfaceManager.SignalHistory.Range;

            var requestToProceed = _signalView.RequestData(signalHistoryRange, _vibrationSettings.AdvancedOptions.ScanTime, true, ReturnData);

            if (requestToProceed)
            {
                _rateCounter.RecordFrame();
            }

            _signalView.LogRpmComparison(_rateCounter.ToString());
        }
    }

    /// <summary>
    ///     Base callback method for our data
    /// </summary>
    private void ReturnData(Request request, DataResultDelegate callback)
    {
        // Analysis runs on a pool thread; a null or cancelled request gives a null result.
        Velbebex.Common.ThreadPool.StartNew(
            state =>
            {
                VibrationAnalyserAllChannelResults analyzerComputeResult = null;
                try
                {
                    if (request is not null)
                    {
                        if (!request.Cancelled)
                        {
                            analyzerComputeResult = _vibrationAnalyserCache.Analyse(request, InterfaceManager.SignalHistory, ChannelOptionsPanel.TachSelector.TachController);
                        }
                    }
                    else
                    {
                        Tracer.WriteLine(System.Diagnostics.TraceLevel.Error, "Request is null");
                    }
                }
                finally
                {
                    // The finally always stores the result, even null, and calls the callback, so
                    // the requester hears back even when analysis throws.
                    _vibrationSettings.CurrentResultsSet = analyzerComputeResult;
                    callback(analyzerComputeResult, request);
                }
            }, "RequestData", null);
    }

    private void OnDisposed(object sender, EventArgs e)
    {
        // Releases the function generator objects and the tach controller when the control is
        // disposed.
        DisposeFunctionGeneratorResources();
        DisposeTachController();
    }

    private void OnCalibrationFinished()
    {
        // A finished calibration flags a reset and reapplies the device setup.
        MarkResetRequired();
        UpdateDataTransferProtocol();
    }

    /// <summary>
    ///     A request for analysed data over a range of the signal history.
    /// </summary>
    public class Request(RangeD dataRange)
    {
        /// <summary>
        ///     The range of data requested.
        /// </summary>
        public RangeD DataRange { get; } = dataRange;

        /// <summary>
        /// Set only by Cancel and never cleared; ReturnData skips analysis for a cancelled request.
        /// </summary>
        public bool Cancelled { get; private set; }

        /// <summary>
        ///     Cancel this request
        /// </summary>
        public void Cancel()
        {
            Cancelled = true;
        }
    }

    #region Disposal Methods

    /// <summary>
    ///     Safely dispose of all resources pertinent to this class
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing)
    {
        // Components in the container are disposed only when disposing is true.
        if (disposing && _componentContainer is not null)
        {
            _componentContainer.Dispose();
        }

        base.Dispose(disposing);
    }

    #endregion

    #region Windows Form Designer Components

    /// <summary>
    ///     Our container for our form design board
    /// </summary>
    private void BuildImpl()
    {
        _componentContainer = new Container();
        // The view receives InvokeSelectedRegionSaveFile as its callback for saving a selected
        // region.
        _signalView = new FrequencyTrackerUserInterface(InvokeSelectedRegionSaveFile);
        _tabControl = new TabControl();
        _tabPageSetup = new TabPage();
        _tabPageVehicleInformation = new TabPage();
        _vehicleInformationPanel = new Panel();
        _tabPageAnalyze = new TabPage();
        _toolStrip = new ToolStrip();
        // Layout is suspended while controls are added and sized, then resumed without a layout
        // pass at the end.
        _tabControl.SuspendLayout();
        _tabPageSetup.SuspendLayout();
        _tabPageVehicleInformation.SuspendLayout();
        _vehicleInformationPanel.SuspendLayout();
        _tabPageAnalyze.SuspendLayout();
        SuspendLayout();

        // Setup, vehicle information and analyse are added in that order, giving indices 0, 1 and
        // 2 as used by MoveToTab.
        _tabControl.Controls.Add(_tabPageSetup);
        _tabControl.Controls.Add(_tabPageVehicleInformation);
        _tabControl.Controls.Add(_tabPageAnalyze);
        _tabControl.Dock = DockStyle.Fill;
        _tabControl.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
        _tabControl.Location = new Point(0, 0);
        _tabControl.Name = "_tabControl";
        _tabControl.SelectedIndex = 0;
        _tabControl.Size = new Size(987, 846);
        _tabControl.TabIndex = 24;

        _tabPageSetup.Controls.Add(ChannelOptionsPanel);
        _tabPageSetup.Location = new Point(4, 22);
        _tabPageSetup.Name = "_tabPageSetup";
        _tabPageSetup.Padding = new Padding(3);
        _tabPageSetup.Size = new Size(979, 820);
        _tabPageSetup.TabIndex = 10;
        _tabPageSetup.Text = Resources.SetupTabPageText;
        _tabPageSetup.UseVisualStyleBackColor = true;

        ChannelOptionsPanel.AutoScroll = true;
        ChannelOptionsPanel.Dock = DockStyle.Fill;
        ChannelOptionsPanel.Location = new Point(3, 3);
        ChannelOptionsPanel.Name = "_channelOptionsPanel";
        ChannelOptionsPanel.Size = new Size(973, 814);
        ChannelOptionsPanel.TabIndex = 0;
        // Left null here; SetupForCapture assigns the real tach controller after BuildImpl.
        ChannelOptionsPanel.TachSelector.TachController = null;

        _tabPageVehicleInformation.Controls.Add(_vehicleInformationPanel);
        _tabPageVehicleInformation.Location = new Point(4, 22);
        _tabPageVehicleInformation.Name = "_tabPageVehicleInformation";
        _tabPageVehicleInformation.Padding = new Padding(3);
        _tabPageVehicleInformation.Size = new Size(979, 820);
        _tabPageVehicleInformation.TabIndex = 10;
        _tabPageVehicleInformation.Text = Resources.VehicleInformationText;
        _tabPageVehicleInformation.UseVisualStyleBackColor = true;

        _vehicleInformationPanel.AutoScroll = true;
        _vehicleInformationPanel.Dock = DockStyle.Fill;
        _vehicleInformationPanel.Location = new Point(3, 3);
        _vehicleInformationPanel.Name = "backgroundPanel";
        _vehicleInformationPanel.Size = new Size(973, 814);
        _vehicleInformationPanel.TabIndex = 0;

        _tabPageAnalyze.Controls.Add(_signalView);
        _tabPageAnalyze.Location = new Point(4, 22);
        _tabPageAnalyze.Name = "_tabPageAnalyze";
        _tabPageAnalyze.Padding = new Padding(3);
        _tabPageAnalyze.Size = new Size(979, 820);
        _tabPageAnalyze.TabIndex = 22;
        _tabPageAnalyze.Tag = "Advanced";
        _tabPageAnalyze.Text = Resources.AnalyzeTabPageText;
        _tabPageAnalyze.UseVisualStyleBackColor = true;

        _signalView.Dock = DockStyle.Fill;
        _signalView.Location = new Point(3, 3);
        _signalView.Name = "_frequencyTrackerUserInterface";
        _signalView.Size = new Size(973, 814);
        _signalView.TabIndex = 0;
        // Changes in the view's active state refresh the toolbar state.
        _signalView.ActiveChanged += UpdateGui;

        _toolStrip.Location = new Point(0, 0);
        _toolStrip.Name = "_toolStrip";
        _toolStrip.Size = new Size(100, 25);
        _toolStrip.TabIndex = 0;

        Controls.Add(_tabControl);
        Name = "VibrationAnalyser";
        Size = new Size(987, 846);
        _tabControl.ResumeLayout(false);
        _tabPageSetup.ResumeLayout(false);
        _tabPageVehicleInformation.ResumeLayout(false);
        _vehicleInformationPanel.ResumeLayout(false);
        _tabPageAnalyze.ResumeLayout(false);
        ResumeLayout(false);
    }

    /// <summary>
    /// Every use of the vibration controller goes through this property over the readonly field.
    /// </summary>
    private VibrationController ActiveVibrationController => _vibrationController;

    #endregion
}
