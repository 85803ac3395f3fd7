/*
 * Runs a plugin control that captures one or two signals from a connected converter, turns them
 * into per-cylinder readings and draws them as a bar graph, with an optional signal plot above it.
 * Captured data arrives through capture-controller callbacks or a timer poll. It is sorted into
 * the ripple, engine-speed and second-channel fields according to the chosen input, passed to one
 * of two analyzers, folded into the shared result data set and then drawn by RedrawGraph. The same
 * fields and the result set are written to plugin files, read back from them and replayed cycle by
 * cycle on a background thread, which reaches the controls only through Control.Invoke. User
 * settings live in a separate binary file that is loaded at construction and saved on Abort.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CylinderBalance.Properties;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Common;
using Velbebex.Devices;
using NorleFen.DalDefinitions;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace CylinderBalance
{
    /// <summary>
    /// Host-facing plugin control. The constructor must finish before a converter is assigned,
    /// because the Converter setter uses the setup wizard and the capture controller built there.
    /// </summary>
    public sealed class CylinderBalance : MelnoZaPlugin
    {
        #region Members
        /// <summary>
        /// Capture state shown on the start/stop button. Power is set for the length of a capture
        /// and Idle otherwise; StopCollecting and ShowOptionDialog only interrupt a capture when
        /// the mode is not Idle.
        /// </summary>
        public enum Modes
        {
            Idle,
            Power
        }

        /// <summary>
        /// Selects which input is analysed. Its integer value is written to plugin files by
        /// SaveVersion1 and read back by a plain cast in LoadVersion1, so the member order is part
        /// of the file format.
        /// </summary>
        private enum AnalyzeSignal
        {
            BatteryAcRipple,
            CrankSensor,
            Both
        }

        /// <summary>
        /// Selects what UpdateSignalView plots. Only EngineSpeed, CylinderContribution and
        /// TriggerSignalWithSpeed have drawing code there, and the constructor hides the menu items
        /// of all the other modes.
        /// </summary>
        private enum SignalViewMode
        {
            RawData,
            RippleFft,
            EngineSpeed,
            CylinderContribution,
            SpeedVsRawData,
            SpeedVsRippleFiltered,
            TriggerSignal,
            EngineSpeedWithTriggerEvents,
            TriggerSignalWithSpeed,
            TransformFunction
        }

        /// <summary>
        /// Value handed to the capture controller's UpdateInterval each time a converter is
        /// assigned.
        /// </summary>
        private const int CaptureUpdateInterval = 100;
        /// <summary>
        /// Position of the startup-screen flag in the options form; CreateOptionsForm builds that
        /// form with this flag as its only entry.
        /// </summary>
        private const int ShowStartupScreenOptionIndex = 0;
        /// <summary>
        /// Settings-file format markers checked by LoadSettings. SaveSettings always writes version
        /// 2, and version 1 differs only by one extra boolean before the startup-panel flag.
        /// </summary>
        private const int SettingsVersion1 = 1;
        private const int SettingsVersion2 = 2;
        /// <summary>
        /// Splits an assembly display name into name, version, culture and key token in OnOption's
        /// FileNotFoundException handler.
        /// </summary>
        private static readonly string[] AssemblyNameSeparators = { ", " };

        /// <summary>
        /// Capture configuration shared with the setup wizard. It receives the converter in the
        /// Converter setter and is set up for rapid capture at the start of each run.
        /// </summary>
        private readonly CaptureConfigurator _cylOptions = new CaptureConfigurator();
        /// <summary>
        /// Delivers captured signals through the two callbacks registered in the constructor and
        /// raises the progress, buffering and disconnect events. It is created once with the
        /// initial capture time, and StartCapture overwrites CaptureTime for every run.
        /// </summary>
        private readonly CaptureController _captureController;
        /// <summary>
        /// Wraps the capture controller. The Converter setter starts it, and StartCapture starts it
        /// again only when it reports that it is not Running.
        /// </summary>
        private readonly CaptureControllerStart _captureControllerStart;
        /// <summary>
        /// Guards _play together with the play-button text, so that starting and stopping playback
        /// cannot interleave their updates.
        /// </summary>
        private readonly object _locker = new object();
        /// <summary>
        /// Per-cylinder minimum/maximum memory behind the bar ranges. ResetAnalyzeEngines clears
        /// it, and OnStartClicked clears it again before each new capture.
        /// </summary>
        private readonly MinMaxRecorder _minMax = new MinMaxRecorder();
        /// <summary>
        /// Format version written into saved files. LoadFromBinaryReader reports any file with a
        /// higher version as unsupported.
        /// </summary>
        private readonly Version _version3 = new Version(3, 1);
        private OptionsForm _cylOptionsForm;
        /// <summary>
        /// Local time at which the current capture started. Progress is the number of seconds
        /// elapsed since then, divided by the capture time.
        /// </summary>
        private DateTime _dateLastCaptured;
        /// <summary>
        /// Time stamp of the last captured data. It is stored with ToBinary and restored with
        /// FromBinary, so its DateTimeKind survives the round trip.
        /// </summary>
        private DateTime _nowTime = DateTime.Today;
        private SignalS _signal; // Engine speed
        /// <summary>
        /// Passed to both analyzers as their second signal. It is saved and loaded as the third
        /// signal of the version 1 file section.
        /// </summary>
        private SignalS _signalA; // Second channel of the crank sensor capture
        private SignalS _signalB; // Ripple
        /// <summary>
        /// Capture length, compared with elapsed seconds in the progress handlers. During
        /// construction LoadSettings or SetDefaultValues replace this initial 5.0, after the
        /// capture controller has already been built with it.
        /// </summary>
        private double _cycleTimeToCapture = 5.0;
        /// <summary>
        /// Both analyzers are rebuilt with the current cylinder count whenever ResetAnalyzeEngines
        /// runs, so they never keep the size of an earlier count.
        /// </summary>
        private CylinderAnalyzer _batteryAnalyze;
        private CylinderAnalyzer _crankAnalyze;
        /// <summary>
        /// Progress dialog shown during a capture. It is read by handlers that may run from capture
        /// events, and every path that closes and disposes it also sets it to null, so later paths
        /// skip it.
        /// </summary>
        private volatile IndicatorForm _indicatorForm;
        /// <summary>
        /// Set when a capture starts. StartCapture shows the progress dialog, and the progress
        /// handlers update it, only while this is true.
        /// </summary>
        private bool _isCapturing;
        /// <summary>
        /// Marks that the signal fields hold captured data. It is saved with the file and set to
        /// false for files older than version 1.1.
        /// </summary>
        private bool _isDataTriggerCaptured;
        private Modes _mode;
        private IConverter _velbebex;
        private AnalyzeSignal _signalToAnalyze;
        private TriggerTypes _triggerType;
        /// <summary>
        /// Bar-graph and signal-view toggles flipped by the context menus; every flip of the
        /// bar-graph options triggers a full RedrawGraph.
        /// </summary>
        private bool _showVariation, _showSignalView, _showMisFire, _showStats;
        /// <summary>
        /// Whether PostSetupFinalize opens the setup wizard. It is kept in the settings file and
        /// mirrored into the options form by UpdateOptionTags.
        /// </summary>
        private bool _showSetupPanelOnStart = true;
        private CylinderBalanceWizard _setupPanel;
        /// <summary>
        /// Cleared by StopPlayForwardData and polled by the playback thread after each step.
        /// Volatile, so the worker sees the change without taking the lock.
        /// </summary>
        private volatile bool _play;
        /// <summary>
        /// Playback worker thread. A thread that has finished cannot be started again, so
        /// StartPlayForwardDataFromFile replaces it once it reaches Stopped.
        /// </summary>
        private Thread _playThreadId;
        /// <summary>
        /// When true, RedrawGraph sets the top of the bar graph's Y axis to 1.05 instead of 1.
        /// Saved in plugin files from version 2.3 on.
        /// </summary>
        private bool _smoothData = true;
        /// <summary>
        /// Per-cylinder results sized to the current cylinder count. ResetAnalyzeEngines replaces
        /// it, AnalyzeEngineFinished feeds it, and drawing, printing and playback read it. HasData
        /// relies on it being non-null, which the constructor ensures through OnOption.
        /// </summary>
        private CylinderDataSet _resultData;
        private SignalViewMode _signalViewMode = SignalViewMode.EngineSpeed;
        /// <summary>
        /// Set only while a file is being loaded, so that OnOption skips layout and reanalysis
        /// while the loader changes the cylinder count.
        /// </summary>
        private bool _isStreaming;
        /// <summary>
        /// Passed into result updates, and lets RedrawGraph draw results even when the result set
        /// carries a status message.
        /// </summary>
        private bool _isLoadingFromFile;
        /// <summary>
        /// Makes Abort run once and keeps the setup wizard from opening after the plugin has been
        /// closed.
        /// </summary>
        private bool _isFormClosed;
        private bool _isDeviceConnected;
        /// <summary>
        /// Latest analyzer outputs. The signal view plots the ripple result when there is one and
        /// otherwise the crank result.
        /// </summary>
        private CylinderBalanceAnalyzeResult _rippleAnalysis;
        private CylinderBalanceAnalyzeResult _crankAnalysis;
        #endregion

        #region MelnoZaInterface
        /// <summary>
        /// InitializeComponent must run first, because every later step touches designer controls.
        /// CreateOptionsForm comes before LoadSettings, since loading ends by writing into the
        /// options form. UpdateTriggers comes last, so the setup wizard exists before the Converter
        /// setter or PostSetupFinalize use it.
        /// </summary>
        internal CylinderBalance(CylinderBalancePluginDescriptor descriptor) : base(descriptor)
        {
            Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.CylinderBalance()");

            InitializeComponent();

            // Restricts the probes accepted on channels B, C and D before any converter is
            // attached.
            SetupDevice();

            // Built with the field's initial capture time, because LoadSettings has not run yet.
            _captureController = new CaptureController(_cycleTimeToCapture);
            _captureControllerStart = new CaptureControllerStart(_captureController);

            DoubleBuffered = true; // prevents flicker when repainting forms

            // A splitter distance of 0 collapses the top panel, hiding the signal view until the
            // Signal menu item or the battery result label opens it.
            splitContainer1.IsSplitterFixed = true;
            splitContainer1.SplitterDistance = 0;

            //Bargraph settings
            _bargraphView.ValuesVisible = true;
            // Bar values are shown as percentages formatted with no decimal places.
            _bargraphView.AccelUnit = new FormattedUnitBase(StaticUnits.Percentage, "0");
            _bargraphView.LabelY.Visible = false;
            _bargraphView.LabelX.Visible = false;
            _bargraphView.Title.Text = Resources.PluginTitle;
            _bargraphView.CounterLegendTest.Text = Resources.CounterTestLegend;

            // SignalView Setup
            _signalView.Title.Text = Resources.CaptionEngineSpeed;
            _signalView.LabelY.Visible = false;
            _signalView.LabelX.Text = Resources.CaptionTime;
            _signalView.MouseZooming = ScrollBars.Horizontal;
            _signalView.MouseInteractable = true;

            _signalView.ChannelCount = 8; //Ensure enough channels in signalview since signals are created for plot colors
            // Left axis for channel 0 and right axis for channel 1, which EngineSpeed mode uses
            // for engine speed and the trigger signal.
            _signalView.AxesY.Add(false, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
            _signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleLeft);

            // Hides the entries of the seven views that UpdateSignalView has no drawing code for.
            // Engine speed, cylinder contribution and trigger signal with speed remain selectable.
            menuSignalViewRawData.Visible = false;
            menuSignalViewRippleFft.Visible = false;
            menuSignalViewSpeedVsRawData.Visible = false;
            menuSignalViewSpeedVsRippleFiltered.Visible = false;
            menuSignalViewEngineSpeedWithTriggerEvents.Visible = false;
            menuSignalViewTriggerSignalWithTriggerEvents.Visible = false;
            menuSignalViewTransformFunction.Visible = false;

            // Sets the default view again and brings the menu check marks in line with it.
            _signalViewMode = SignalViewMode.EngineSpeed;
            UpdateSignalViewMenuChecks();

            CreateOptionsForm();

            // Host menu entry that opens the options dialog.
            Menu = new ToolStripMenuItem(Resources.CaptionOptions, null, ShowOptionDialog);
            _cylinderSelector.OnOptionChangeEvent += CylinderSelectorOptionChanged;
            _cylinderSelector.StartClicked += OnStartClicked;
            _cylinderSelector.Refresh();
            // With no signals loaded yet, OnOption only publishes the cylinder count, sets the
            // firing-order state and the layout, and creates _resultData and both analyzers.
            OnOption();
            UpdateCreateAnalyzeEngines();
            _cylinderSelector.ButtonStartStopUpdate(_mode, _velbebex);
            _cylinderSelector.SetPlayButtonVisibility = false;
            _cylinderSelector.LabelBatteryResultClick += ShowSignalViewClick;
            // Streaming captures hand each signal set to DataCaptureComplete. Signal-history
            // captures go through SignalHistoryCaptureComplete, which also stops the capture
            // afterwards.
            _captureController.SetStreamingSignalHistoryUpdateCallBack(DataCaptureComplete);
            _captureController.SetSignalHistoryUpdateCallBack(SignalHistoryCaptureComplete);
            _cylinderSelector.FiringOrder.FiringOrderChanged += UpdateComboBoxCylinderCount;
            _captureController.BlockModeUpdateEvent += BlockCaptureProgressChange;
            _captureController.BufferingComplete += BlockCaptureComplete;
            _captureController.DeviceDisconnected += DeviceOnDisconnected;
            _cylinderSelector.SetupButtonClicked += SetupGUIView;
            _cylinderSelector.PlayBackClick += PlayBackClickHandler;

            // May change the cylinder count, capture time, trigger type and startup flag, and then
            // runs OnOption again through its finally block when a settings file exists.
            LoadSettings();
            UpdateTriggers();
        }

        public override Control Control
        {
            get { return this; }
        }

        public override bool ConverterSupported
        {
            get
            {
                Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.ConverterSupported.get()");
                return true;
            }
        }

        /// <summary>
        /// A null value is ignored. A non-null converter is subscribed for disconnection and handed
        /// to the options configurator, capture controller and setup wizard, and DeviceConnected
        /// becomes true.
        /// </summary>
        public override IConverter Converter
        {
            set
            {
                Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.Converter.set()");
                if (value != null)
                {
                    _velbebex = value;
                    // Removed again in DeviceOnDisconnected, which also clears _velbebex.
                    _velbebex.Disconnected += DeviceOnDisconnected;

                    _cylinderSelector.ButtonStartStopUpdate(_mode, _velbebex);

                    _cylOptions.Converter = _velbebex;
                    _captureController.Converter = _velbebex;
                    // The starter is started here, so a later StartCapture only restarts it if it
                    // has stopped since.
                    _captureControllerStart.Start();
                    // Set after the converter is assigned, so the interval applies to the
                    // controller that now has a device.
                    _captureController.UpdateInterval = CaptureUpdateInterval;

                    _setupPanel.SetConverter(_velbebex);

                    DeviceConnected = true;
                }
            }
        }

        public override bool PrintingSupported
        {
            get { return true; }
        }

        public override bool HasData
        {
            // Depends on _resultData being non-null, which the constructor guarantees through
            // OnOption and ResetAnalyzeEngines.
            get { return _resultData.Snapshots != null; }
        }

        public override MelnoZaPrintDocument PrintDocument
        {
            get
            {
                // Without snapshots there is nothing to print, so the host receives null instead
                // of a document.
                if (!HasData)
                {
                    return null;
                }

                return new CylinderBalancePrintDocument(_resultData, _bargraphView);
            }
        }

        public override bool CopyToClipboardSupported
        {
            get { return true; }
        }

        public override bool HasCopyData
        {
            get { return HasData; }
        }

        public bool DeviceConnected
        {
            get => _isDeviceConnected;
            private set => _isDeviceConnected = value;
        }

        public override bool LoadSaveSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Capture and playback are stopped before the settings are saved, and the closed flag
        /// makes any later call return at once.
        /// </summary>
        public override void Abort()
        {
            if (_isFormClosed)
            {
                return;
            }

            StopCapture();

            // Stop Playing Back Forward Data (if Running)
            StopPlayForwardData();

            // Rewrites the settings file on every first Abort, so the cylinder count, capture time
            // and trigger type persist between sessions.
            SaveSettings();

            if (_setupPanel != null)
            {
                _setupPanel.Close();
            }

            _isFormClosed = true;
        }

        /// <summary>
        /// Renders the bar graph at its current on-screen size into a bitmap and places that image
        /// on the clipboard; the signal view is not included.
        /// </summary>
        public override void CopyToClipboard()
        {
            Bitmap bmp = new Bitmap(_bargraphView.Size.Width, _bargraphView.Size.Height);
            _bargraphView.DrawToBitmap(bmp, new Rectangle(new Point(0, 0), bmp.Size));
            Clipboard.SetImage(bmp);
        }

        /// <summary>
        /// Opens the setup wizard after host setup when the startup flag is set. Confirming the
        /// wizard starts a capture through DisplaySetupPanel.
        /// </summary>
        public override void PostSetupFinalize()
        {
            if (!_showSetupPanelOnStart)
            {
                return;
            }

            Tracer.WriteLine(TraceLevel.Info, "Cylinder Balance Called");
            DisplaySetupPanel();
        }

        /// <summary>
        /// Reads the plugin name, two Int32 version parts and then the cumulative sections up to
        /// that version. For files older than 3.0 it rebuilds the results from the stored ripple
        /// signal; for newer files it uses the stored results.
        /// </summary>
        public override void LoadFromBinaryReader(
            BinaryReader br,
            Version fileVersion,
            AppendedFileDataReader appendedFileDataReader,
            string filename,
            LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
        {
            // Stops the capture first, so that no callback overwrites the signal fields while the
            // file is being read.
            StopCapture();

            try
            {
                _isStreaming = true;                        // Used to Skip analysis when setting cylinder count and options
                _isLoadingFromFile = true;

                // The first string must match this plugin's name, otherwise the file belongs to
                // another plugin and loading stops with an error.
                String plugInName = br.ReadString();

                if (plugInName != Descriptor.Name)
                {
                    throw new Exception(string.Format(Resources.CylinderBalanceCouldNotLoad, Descriptor.Name));
                }

                // Reads from File
                int mjVer = br.ReadInt32();
                int mnVer = br.ReadInt32();
                Version fileVer = new Version(mjVer, mnVer);

                // Sections are cumulative. A 2.3 file holds the 1.0, 2.0 and 2.3 sections in that
                // order, so each block continues reading where the previous one stopped.
                if (fileVer >= new Version(1, 0))
                {
                    LoadVersion1(br, fileVer);

                    _cylinderSelector.SetPlayButtonVisibility = false;
                    _captureController.Reset();
                }

                if (fileVer >= new Version(2, 0))
                {
                    LoadVersion2(br);
                }

                if (fileVer >= new Version(2, 3))
                {
                    LoadVersion2Dot3(br);
                }

                if (fileVer >= new Version(3, 0))
                {
                    LoadVersion3(br, fileVer);
                }

                // V2.3 file formats (and earlier) did not store calculation data
                if (fileVer < new Version(3, 0))
                {
                    // Starts from an empty result set, correctly sized for the cylinder count just
                    // loaded, before results are rebuilt from the signal.
                    ClearResult();
                    ResetAnalyzeEngines();
                    // Analyze the signal piecewise.
                    short[] data = _signalB?.Data;
                    // Chunk length in samples is the sample count times cylinders/10 over the X
                    // range length. Example: 4 cylinders give 0.4; 50000 samples over a range of 5
                    // give a chunk of 4000, so i runs from 0 to 11.
                    double chunkFactor = CylinderSelector.CylinderCount / 10d;
                    int chunk = data == null ? 0 : (int)(data.Length * chunkFactor / _signalB.RangeX.Length);

                    // When there is no ripple signal, or the computed chunk is below one sample,
                    // chunk is 0 and the loop does not run.
                    for (int i = 0; chunk > 0 && i < data.Length / chunk; i++)
                    {
                        SignalS signalChunk = new SignalS(_signalB, i * chunk, Math.Min((i + 1) * chunk, data.Length));
                        _rippleAnalysis = _batteryAnalyze.Analyze(
                            new CylinderBalanceAnalyzeArgs(signalChunk, null, _triggerType,
                                CylinderSelector.CylinderCount, null));

                        // Passing false folds each chunk's result into _resultData without
                        // redrawing; the graph is drawn once after the loop.
                        AnalyzeEngineFinished(_rippleAnalysis, null, false);
                    }
                }

                // A full-signal analysis runs for every version after any piecewise pass. It ends
                // with its own redraw before the explicit one below.
                AnalyzeSignalSignal();

                // Trigger updates of Signal view and Bargraph
                RedrawGraph();

                // A file newer than the version this class writes is reported as unsupported only
                // after its known sections have been read and drawn.
                if (fileVer > _version3)
                {
                    throw new Exception(string.Format(MelnoZa.Common.Properties.Resources.Message_FileVersionNotSupport, mjVer, mnVer));
                }
            }
            finally
            {
                // Closes the reader and clears both flags whether or not reading succeeded, so a
                // failed load does not leave OnOption suppressed.
                br.Close();

                _isStreaming = false;
                _isLoadingFromFile = false;
            }
        }

        /// <summary>
        /// The layout mirrors LoadFromBinaryReader: the name string, the two version parts of
        /// _version3, and then SaveVersion3, which chains back through 2.3, 2 and 1 so that the
        /// oldest section comes first.
        /// </summary>
        public override SavePdDataFileResult SaveToBinaryWriter(
            BinaryWriter binaryWriter,
            Dictionary<string, byte[]> filesToEmbed)
        {
            StopCapture();

            // Used to check Plug-In type when loading
            binaryWriter.Write(Descriptor.Name);
            binaryWriter.Write(_version3.Major);
            binaryWriter.Write(_version3.Minor);

            SaveVersion3(binaryWriter);

            return SavePdDataFileResult.SavedSucceeded;
        }
        #endregion

        #region VelbebexDiagInterface
        /// <summary>
        /// Host callback for a probe change during collection. StopCapture runs on the UI thread
        /// through Control.Invoke, and the flag tells the host that the probe status changed
        /// mid-capture.
        /// </summary>
        protected override void StopCollecting()
        {
            if (_mode == Modes.Idle)
            {
                return;
            }

            Control.Invoke(new MethodInvoker(StopCapture));
            IntelligentProbeStatusChangedDuringDataCollection = true;
        }
        #endregion

        #region Event handling
        /// <summary>
        /// Copies the shared cylinder count into the selector first. OnOption then writes the
        /// selector's count back and reanalyses any loaded signals with it.
        /// </summary>
        protected override void OnOptionsChange(EventArgs args)
        {
            // When no common-options service is registered, the block is skipped and only OnOption
            // runs.
            ICommonOptions options = SimpleIoC.Current.Resolve<ICommonOptions>();
            if (options != null)
            {
                if (options.Contains("vehicle.engine.cylindercount"))
                {
                    _cylinderSelector.SetCylinder((int)options.Option("vehicle.engine.cylindercount").Value);
                }
            }

            OnOption();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            Refresh(); // Refreshes data in the view
        }

        /// <summary>
        /// Reached from both the converter's Disconnected event and the capture controller's
        /// DeviceDisconnected event. The null check lets the second of these calls skip the
        /// unsubscribe, and StopCapture is marshalled to the UI thread.
        /// </summary>
        private void DeviceOnDisconnected(object sender, EventArgs e)
        {
            if (_velbebex != null)
            {
                _velbebex.Disconnected -= DeviceOnDisconnected;
            }
            _velbebex = null;
            DeviceConnected = false;
            Control.Invoke(new MethodInvoker(StopCapture));
        }

        private void UpdateComboBoxCylinderCount(object sender, EventArgs e)
        {
            _cylinderSelector.ButtonCylCntUpdate();
        }

        #region CallBack
        /// <summary>
        /// Runs the same analysis as a streaming update and then stops the capture on the UI
        /// thread, ending a signal-history run after one delivery.
        /// </summary>
        private void SignalHistoryCaptureComplete(Signal[] signals)
        {
            DataCaptureComplete(signals);
            Control.Invoke(new MethodInvoker(StopCapture));
        }

        /// <summary>
        /// Channel order depends on the input. Both puts ripple at 0 and speed at 1 and leaves
        /// _signalA as it was; CrankSensor puts speed at 0 and the second channel at 1;
        /// BatteryAcRipple puts ripple at 0 and clears _signalA. Analysis errors become a status
        /// message instead of propagating into the capture controller.
        /// </summary>
        private void DataCaptureComplete(Signal[] signals)
        {
            _signal = null;
            _signalB = null;

            if (_signalToAnalyze == AnalyzeSignal.Both)
            {
                _signalB = SignalS.Convert(signals[0]); // Ripple
                _signal = SignalS.Convert(signals[1]); // EngineSpeed
            }
            else if (_signalToAnalyze == AnalyzeSignal.CrankSensor)
            {
                _signal = SignalS.Convert(signals[0]); // EngineSpeed
                _signalA = SignalS.Convert(signals[1]);
            }
            else if (_signalToAnalyze == AnalyzeSignal.BatteryAcRipple)
            {
                _signalB = SignalS.Convert(signals[0]); // Ripple
                _signalA = null;
            }

            // Records when these signals arrived and marks them as captured, so a later save
            // stores both.
            _nowTime = DateTime.UtcNow;
            _isDataTriggerCaptured = true;

            try
            {
                AnalyzeSignalSignal();
            }
            catch (Exception)
            {
                OnMessage(this, new MessageEventArgs(Resources.MessageCouldNotAnalyseData));
            }
        }

        /// <summary>
        /// Re-invokes itself on the UI thread when raised from elsewhere. Progress is elapsed
        /// seconds over the capture time: with a 5 second capture and 2 seconds elapsed, the dialog
        /// shows 40.
        /// </summary>
        private void BlockCaptureProgressChange(object sender, EventArgs e)
        {
            if (Control.InvokeRequired)
            {
                Control.Invoke(new MethodInvoker(() => BlockCaptureProgressChange(sender, e)));
                return;
            }

            double time = (DateTime.Now - _dateLastCaptured).TotalSeconds;
            if (_indicatorForm != null && _isCapturing)
            {
                // Once elapsed time reaches the capture time, the dialog switches to the
                // downloading message at 100 instead of showing more than 100 percent.
                if (time < _cycleTimeToCapture)
                {
                    _indicatorForm.Progress = (time / _cycleTimeToCapture * 100.0);
                    _indicatorForm.Message = String.Format(Resources.MessageCapturingData, _indicatorForm.Progress.ToString("0"));
                    return;
                }

                _indicatorForm.Message = Resources.MessageDownloadingData;
                _indicatorForm.Progress = 100;
            }
        }

        /// <summary>
        /// Closing the dialog here makes the modal ShowDialog call in StartCapture return.
        /// </summary>
        private void BlockCaptureComplete(object sender, EventArgs e)
        {
            if (Control.InvokeRequired)
            {
                Control.Invoke(new MethodInvoker(() => BlockCaptureComplete(sender, e)));
                return;
            }

            // kill the indicator form
            _indicatorForm?.Close();
        }

        /// <summary>
        /// Tick handler of _tmrTimeLeft. The timer is switched off while the handler works, so that
        /// the modal message box below cannot let further ticks run this code again.
        /// </summary>
        private void DeviceCaptureComplete(object sender, EventArgs e)
        {
            try
            {
                _tmrTimeLeft.Enabled = false;

                double time = (DateTime.Now - _dateLastCaptured).TotalSeconds;
                if (_indicatorForm != null && _isCapturing)
                {
                    if (time < _cycleTimeToCapture)
                    {
                        _indicatorForm.Progress = (time / _cycleTimeToCapture * 100.0);
                        _indicatorForm.Message = String.Format(Resources.MessageCapturingData, _indicatorForm.Progress.ToString("0"));
                    }
                    else
                    {
                        _indicatorForm.Message = Resources.MessageDownloadingData;
                        _indicatorForm.Progress = 100;
                    }
                }

                // Data are pulled only once the converter no longer reports Running; until then
                // each tick only updates progress.
                if (_velbebex.State != DeviceStates.Running)
                {
                    OnMessage(this, new MessageEventArgs(Resources.MessageAnalysingData));
                    if (_indicatorForm != null)
                    {
                        _indicatorForm.Message = Resources.MessageAnalysingData;
                        _indicatorForm.Progress = 100;
                    }

                    _signal = null;
                    _signalB = null;

                    // Uses the same channel order as DataCaptureComplete, but takes the signals
                    // straight from the converter.
                    SignalS[] signals = (SignalS[])_velbebex.GetData();
                    if (_signalToAnalyze == AnalyzeSignal.Both)
                    {
                        _signalB = signals[0]; // Ripple
                        _signal = signals[1]; // Engine Speed
                    }
                    else if (_signalToAnalyze == AnalyzeSignal.CrankSensor)
                    {
                        _signal = signals[0];
                        _signalA = signals[1];
                    }
                    else if (_signalToAnalyze == AnalyzeSignal.BatteryAcRipple)
                    {
                        _signalB = signals[0];
                        _signalA = null;
                    }

                    _nowTime = DateTime.UtcNow;
                    _isDataTriggerCaptured = true;

                    try
                    {
                        try
                        {
                            AnalyzeSignalSignal();
                        }
                        catch (Exception)
                        {
                            MessageBox.Show(Resources.MessageCouldNotAnalyseData + ".", Descriptor.Name);
                            OnMessage(this, new MessageEventArgs(Resources.MessageCouldNotAnalyseData));
                        }
                    }
                    finally
                    {
                        // Closes and releases the progress dialog whether or not analysis
                        // succeeded, which ends the modal wait in StartCapture.
                        _indicatorForm.Close();
                        _indicatorForm.Dispose();
                        _indicatorForm = null;
                    }

                    // Returns to Idle after one capture, so the start button offers a new run.
                    _mode = Modes.Idle;
                    _cylinderSelector.ButtonStartStopUpdate(_mode, _velbebex);
                }
                // Re-enabled only on the normal path; if an exception occurs, the timer stays off
                // and the capture is stopped.
                _tmrTimeLeft.Enabled = true;
            }
            catch (Exception)
            {
                StopCapture();
            }
        }

        /// <summary>
        /// Enables Zoom Out after a mouse zoom; UpdateSignalView disables it again whenever it
        /// rebuilds the view.
        /// </summary>
        private void SignalViewZoomed(object sender, EventArgs e)
        {
            menuZoomOut.Enabled = true;
        }

        /// <summary>
        /// Opens the view's context menu at the click point on a right click.
        /// </summary>
        private void SignalViewMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                _signalView.ContextMenuStrip.Show(_signalView, e.Location);
            }
        }
        #endregion

        /// <summary>
        /// Only opens the signal view, at half the container height; it never closes it.
        /// </summary>
        private void ShowSignalViewClick(object sender, EventArgs e)
        {
            if (!_showSignalView)
            {
                menuBarGraphSignal.Checked = _showSignalView = true;
                splitContainer1.IsSplitterFixed = false;
                splitContainer1.SplitterDistance = splitContainer1.Size.Height / 2;
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            StopCapture();
            OnMessage(this, new MessageEventArgs(Resources.MessageUserInterrupted));
        }

        private void CylinderSelectorOptionChanged(object sender, EventArgs e)
        {
            OnOption();
        }

        /// <summary>
        /// Publishes the selector's cylinder count, rebuilds the analyzers and result set for that
        /// count, and reanalyses any loaded signals. During file loading it stops after the reset.
        /// </summary>
        private void OnOption()
        {
            Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.OnOptionChange()");
            ICommonOptions options = SimpleIoC.Current.Resolve<ICommonOptions>();
            if (options != null)
            {
                if (options.Contains("vehicle.engine.cylindercount"))
                {
                    // Keeps the shared cylinder-count option in step with the selector, so other
                    // parts reading that option see the same count.
                    options.Option("vehicle.engine.cylindercount").Value = CylinderSelector.CylinderCount;
                }
            }

            // Update Cylinder number
            _cylinderSelector.ButtonCylCntUpdate();
            _cylinderSelector.FiringOrder.CylinderCount = CylinderSelector.CylinderCount;
            // The firing order is editable only when a trigger type is set, and
            // AnalyzeSignalSignal passes it on only when it is editable.
            _cylinderSelector.FiringOrder.Enabled = TriggerTypes.None != _triggerType;
            // Discards previous results, because they are sized to the old cylinder count.
            ResetAnalyzeEngines();

            if (_isStreaming)
            {
                return;
            }

            // The first table column takes 100 percent for ripple-only analysis and 50 percent
            // otherwise.
            if (_signalToAnalyze == AnalyzeSignal.BatteryAcRipple)
            {
                _tableLayoutPanel.ColumnStyles[0].SizeType = SizeType.Percent;
                _tableLayoutPanel.ColumnStyles[0].Width = 100f;
            }
            else
            {
                _tableLayoutPanel.ColumnStyles[0].SizeType = SizeType.Percent;
                _tableLayoutPanel.ColumnStyles[0].Width = 50f;
            }

            // Lets pending layout and paint messages run before the analysis below blocks the UI
            // thread.
            Application.DoEvents();

            if (_signalB != null || _signal != null)
            {
                OnMessage(this, new MessageEventArgs(Resources.MessageAnalysingData));
                try
                {
                    AnalyzeSignalSignal();
                }
                catch (FileNotFoundException ex)
                {
                    string[] split = ex.FileName.Split(AssemblyNameSeparators, StringSplitOptions.None);
                    if ((split.Length > 3) && split[1].StartsWith(@"Version=") && split[2].StartsWith(@"Culture=")
                        && split[3].StartsWith(@"PublicKeyToken="))
                    {
                        // Removes the eight characters of "Version=" and keeps only the version
                        // number.
                        split[1] = split[1].Substring(8);
                        OnMessage(this, new MessageEventArgs(String.Format(Resources.CylinderBalanceCouldNotAnalyseDataOrLoadAssembly, split[0], split[1])));
                    }
                    else
                    {
                        OnMessage(this,
                            new MessageEventArgs(String.Format(Resources.CylinderBalanceCouldNotAnalyse, ex.Message)));
                    }
                }
                catch (Exception)
                {
                    OnMessage(this, new MessageEventArgs(Resources.MessageCouldNotAnalyseData));
                }
            }
        }
        #endregion

        #region Functions
        /// <summary>
        /// Bands by strict greater-than: 0.95 gives DarkGreen, 0.94 and 0.8 give Green, 0.5 gives
        /// Yellow, and 0.4 or below gives Red.
        /// </summary>
        private static Color GetBarGraphColor(double value)
        {
            if (value > 0.94)
            {
                return Color.DarkGreen;
            }
            if (value > 0.7)
            {
                return Color.Green;
            }
            if (value > 0.4)
            {
                return Color.Yellow;
            }
            return Color.Red;
        }

        /// <summary>
        /// Bands by strict greater-than: 0.6 gives DarkRed, 0.3 gives Red, 0.15 gives OrangeRed,
        /// and 0.1 or below gives Orange.
        /// </summary>
        private static Color GetMisFireColor(double value)
        {
            if (value > 0.5)
            {
                return Color.DarkRed;
            }
            if (value > 0.2)
            {
                return Color.Red;
            }
            if (value > 0.1)
            {
                return Color.OrangeRed;
            }
            return Color.Orange;
        }

        /// <summary>
        /// Returns the matching trigger type only when the boxed value equals one of the defined
        /// integer values; for example, an undefined value yields None instead of an out-of-range
        /// enum.
        /// </summary>
        private static TriggerTypes IntToEnumTriggerTypes(object value)
        {
            foreach (int type in Enum.GetValues(typeof(TriggerTypes)))
            {
                if (Equals(value, (int)type))
                {
                    return (TriggerTypes)value;
                }
            }
            return TriggerTypes.None;
        }

        #region Velbebex
        private void SetupDevice()
        {
            AllowedIntelligentProbes = new AllowedIntelligentProbes(null, null, null, null);
            AllowedIntelligentProbes.SetAllowedProbeForChannelBToNull();
            AllowedIntelligentProbes.SetAllowedProbeForChannelCToNull();
            AllowedIntelligentProbes.SetAllowedProbeForChannelDToNull();
        }
        #endregion

        #region Graphics
        /// <summary>
        /// Empties the bar graph, resets its Y range to 0..1, and clears the signal view with
        /// auto-scaling on.
        /// </summary>
        private void ClearResult()
        {
            Tracer.WriteLine(TraceLevel.Info, "CylinderBalance.ClearResult()");
            _bargraphView.Data.Clear();
            _bargraphView.AccelRangeY = new RangeD(0, 1);

            _signalView.Clear();
            _signalView.AutoScale = true;
        }
        #endregion

        #region Analyze & Reset
        /// <summary>
        /// Starts a fresh result set and min/max memory for the current cylinder count, then
        /// rebuilds both analyzers to match.
        /// </summary>
        private void ResetAnalyzeEngines()
        {
            _resultData = new CylinderDataSet(CylinderSelector.CylinderCount);
            _minMax.ResetMemory();
            UpdateCreateAnalyzeEngines();
        }

        /// <summary>
        /// Both analyzers always exist after this call, whichever input is selected, so switching
        /// inputs needs no rebuild.
        /// </summary>
        private void UpdateCreateAnalyzeEngines()
        {
            // Create two analyze engines, one using mains ripple, one using the crank sensor
            _batteryAnalyze = new CylinderAnalyzer(InputSignal.BatteryAcRipple, CylinderSelector.CylinderCount);
            _crankAnalyze = new CylinderAnalyzer(InputSignal.CrankSensor, CylinderSelector.CylinderCount);
        }

        /// <summary>
        /// Builds the options form with the startup-screen flag as its single option, defaulting to
        /// true; its position matches ShowStartupScreenOptionIndex.
        /// </summary>
        private void CreateOptionsForm()
        {
            Tracer.WriteLine(TraceLevel.Info, "CylinderBalance:CreateOptionsForm");
            new EnumOption<AnalyzeSignal>(Resources.CaptionInputSignal, Resources.Manager)
                .RemoveType(Resources.AnalyseSignalBoth);

            Option[] optlist =
            {
                new BoolOption(Resources.MessageShowStartupScreen, true)
            };

            _cylOptionsForm = new OptionsForm(Descriptor.Title + @" " + Resources.CaptionPartOptions, optlist);
        }

        /// <summary>
        /// Resets the results, stops the converter and any playback, configures the capture time
        /// and rapid capture, and starts a block capture. It then blocks on a modal progress dialog
        /// until a completion, cancel or stop path closes it.
        /// </summary>
        private void StartCapture()
        {
            // Without a converter the method returns before touching any state.
            if (_velbebex == null)
            {
                return;
            }

            ResetAnalyzeEngines();

            if (!_captureControllerStart.Running)
            {
                _captureControllerStart.Start();
            }

            _cylinderSelector.CaptureNotificationStart();

            // The converter is stopped before the new capture is configured, so the new settings
            // apply to a fresh run.
            _velbebex.Stop();
            StopPlayForwardData();

            // Start time for the progress calculation in the progress handlers.
            _dateLastCaptured = DateTime.Now;

            _mode = Modes.Power;
            _cylinderSelector.ButtonStartStopUpdate(_mode, _velbebex);
            _captureController.CaptureTime = _cycleTimeToCapture;
            _cylinderSelector.SetPlayButtonVisibility = false;
            _cylOptions.ConfigureRapidCapture(_cycleTimeToCapture);

            // Invoke Indicator Progress Bar Form
            _isCapturing = true;
            _indicatorForm = new IndicatorForm();
            _indicatorForm.Cancel += Cancel_Click;

            // Centres the dialog on the parent form. Example: a parent at 100 with width 800 and a
            // dialog of width 300 gives a left edge of 100 + 250 = 350.
            _indicatorForm.Left = ParentForm.Left + (ParentForm.Width - _indicatorForm.Width) / 2;
            _indicatorForm.Top = ParentForm.Top + (ParentForm.Height - _indicatorForm.Height) / 2;
            _indicatorForm.Message = Resources.MessageWaitingForConverter;
            // Clears the ripple analyzer's virtual triggers from the previous run.
            _batteryAnalyze.ResetVirtualTriggers();

            _captureController.CurrentCaptureMode = CaptureController.CaptureMode.BlockCaptureStart;
            _captureController.Start();

            if (_isCapturing)
            {
                // ShowDialog blocks here until BlockCaptureComplete, StopCapture or
                // DeviceCaptureComplete closes the dialog.
                _indicatorForm.ShowDialog(ParentForm);
            }
        }

        /// <summary>
        /// Returns the UI to Idle. It is called directly on the UI thread, or through
        /// Control.Invoke from disconnect, host-stop and signal-history paths.
        /// </summary>
        private void StopCapture()
        {
            _captureController.Stop();
            _cylinderSelector.CaptureNotificationStop();
            _cylinderSelector.SetPlayButtonVisibility = true;

            _mode = Modes.Idle;

            if ((_indicatorForm != null) && _isCapturing)
            {
                _indicatorForm.Close();
                _indicatorForm.Dispose();
                _indicatorForm = null;
                // Processes pending messages for the closed dialog before the start button is
                // updated.
                Application.DoEvents();
            }

            _cylinderSelector.ButtonStartStopUpdate(_mode, _velbebex);
        }

        /// <summary>
        /// Ripple or Both selects the ripple analyzer; CrankSensor selects the crank analyzer. The
        /// finally block publishes whatever result was produced, possibly none, and redraws, even
        /// when the analyzer throws and the exception goes on to the caller.
        /// </summary>
        private void AnalyzeSignalSignal()
        {
            CylinderBalanceAnalyzeResult ripple = null;

            CylinderBalanceAnalyzeResult crank = null;

            try
            {
                // The firing order is passed only when its control is enabled, which OnOption ties
                // to a trigger type other than None.
                int[] firingOrder = _cylinderSelector.FiringOrder.Enabled
                    ? _cylinderSelector.FiringOrder.FiringOrder.ToArray()
                    : null;
                if ((_signalToAnalyze == AnalyzeSignal.BatteryAcRipple) || (_signalToAnalyze == AnalyzeSignal.Both))
                {
                    if (_batteryAnalyze != null)
                    {
                        if (_signalToAnalyze == AnalyzeSignal.CrankSensor && _signalB == null && _signal != null)
                        {
                            _signalB = _signal;
                            _signal = null;
                        }
                        if (_signalB != null)
                        {
                            ripple = _batteryAnalyze.Analyze(
                                new CylinderBalanceAnalyzeArgs(_signalB, _signalA, _triggerType,
                                    CylinderSelector.CylinderCount, firingOrder));
                            // Returning here still runs the finally block, so the ripple result is
                            // published and drawn.
                            return;
                        }
                    }
                }
                else if (_signalToAnalyze == AnalyzeSignal.CrankSensor || _signalToAnalyze == AnalyzeSignal.Both)
                {
                    if (_crankAnalyze != null)
                    {
                        // When only _signalB holds data, for example after a file load, it is
                        // moved into the engine-speed slot for the crank analyzer.
                        if (_signalToAnalyze == AnalyzeSignal.CrankSensor && _signal == null && _signalB != null)
                        {
                            // CPS only as power signal if AcRipple not available.
                            _signal = _signalB;
                            _signalB = null;
                        }
                        if (_signal != null)
                        {
                            crank = _crankAnalyze.Analyze(
                                new CylinderBalanceAnalyzeArgs(_signal, _signalA, _triggerType,
                                    CylinderSelector.CylinderCount, firingOrder));
                        }
                    }
                }
            }
            finally
            {
                AnalyzeEngineFinished(ripple, crank, true);
            }
        }

        /// <summary>
        /// Copies the startup flag into the options form, so that the dialog opens showing the
        /// current value.
        /// </summary>
        private void UpdateOptionTags()
        {
            _cylOptionsForm.Options[ShowStartupScreenOptionIndex].Value = _showSetupPanelOnStart;
        }

        /// <summary>
        /// Stops any running capture and playback before opening the options dialog. On OK it reads
        /// back the startup flag and reapplies the options.
        /// </summary>
        private void ShowOptionDialog(object sender, EventArgs e)
        {
            if (_mode != Modes.Idle) // Cancel
            {
                try
                {
                    _cylinderSelector.SetPlayButtonText = Resources.MessagePlay;
                    StopPlayForwardData();
                    StopCapture();
                    OnMessage(this, new MessageEventArgs(Resources.MessageInterruptedByUser));
                }
                catch (Exception)
                {
                    OnMessage(this, new MessageEventArgs(Resources.CylinderBalanceCouldNotAnalyse));
                }
            }

            UpdateOptionTags();

            if (_cylOptionsForm.ShowDialog(this) == DialogResult.OK)
            {
                Application.DoEvents();
                // The option value is unboxed as bool, matching the BoolOption created in
                // CreateOptionsForm.
                _showSetupPanelOnStart = (bool)_cylOptionsForm.Options[ShowStartupScreenOptionIndex].Value;
                OnOption();
            }
        }

        /// <summary>
        /// Toggles between starting a capture from Idle and stopping a running one.
        /// Converter-not-found and disconnected errors from either path are shown in a message box.
        /// </summary>
        private void OnStartClicked(object sender, EventArgs e)
        {
            try
            {
                if (_mode == Modes.Idle)
                {
                    Application.DoEvents();
                    // Clears the min/max memory and the graph, so the new capture starts without
                    // old bars.
                    _minMax.ResetMemory();
                    ClearResult();
                    StartCapture();
                }
                else
                {
                    try
                    {
                        StopCapture();
                        OnMessage(this, new MessageEventArgs(Resources.MessageInterruptedByUser));
                    }
                    catch (Exception)
                    {
                        OnMessage(this, new MessageEventArgs(Resources.CylinderBalanceCouldNotAnalyse));
                    }
                }
            }
            catch (ConverterNotFoundException ex)
            {
                MessageBox.Show(ex.Message, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            catch (ConverterDisconnectedException ex)
            {
                MessageBox.Show(ex.Message, ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Makes sure the wizard exists, then shows it; confirming the wizard starts a capture.
        /// </summary>
        private void SetupGUIView(object sender, EventArgs e)
        {
            UpdateTriggers();
            DisplaySetupPanel();
        }

        /// <summary>
        /// Creates the wizard only once, so its Completed handler is subscribed a single time and
        /// later calls reuse the same instance.
        /// </summary>
        private void UpdateTriggers()
        {
            if (_setupPanel == null)
            {
                _setupPanel = new CylinderBalanceWizard(this, _cylOptions, _captureController, CylinderSelector.CylinderCount);
                _setupPanel.Completed += UpdateTriggering;
            }
        }

        /// <summary>
        /// Gives the wizard the current converter, which may be null, before showing it; OK starts
        /// a capture.
        /// </summary>
        private void DisplaySetupPanel()
        {
            if (_isFormClosed)
            {
                return;
            }

            _setupPanel.SetConverter(_velbebex);

            if (_setupPanel.ShowDialog(this) == DialogResult.OK)
            {
                StartCapture();
            }
        }

        /// <summary>
        /// After the wizard completes, the cylinder count comes from the analysis options and both
        /// capture callbacks are registered again. The trigger type returns to None, which disables
        /// the firing order on the next OnOption.
        /// </summary>
        private void UpdateTriggering(object sender, EventArgs e)
        {
            _cylinderSelector.SetCylinder(AnalysisOptions.CylinderCount);
            _captureController.SetSignalHistoryUpdateCallBack(SignalHistoryCaptureComplete);
            _captureController.SetStreamingSignalHistoryUpdateCallBack(DataCaptureComplete);
            _triggerType = TriggerTypes.None;
        }
        #endregion

        #region Load & Save
        /// <summary>
        /// Version 1 section: cylinder count, input selection, then version-dependent extras,
        /// followed by the ripple and speed signals and, from version 1.2, the second signal.
        /// </summary>
        private void LoadVersion1(BinaryReader reader, Version version)
        {
            _cylinderSelector.SetCylinder(reader.ReadInt32());
            _signalToAnalyze = (AnalyzeSignal)reader.ReadInt32();

            // Before version 1.2 the section carried four doubles, which are skipped, and a notes
            // string, which is copied into the shared test-notes option when it is not empty.
            if (version < new Version(1, 2))
            {
                reader.ReadDouble();
                reader.ReadDouble();
                reader.ReadDouble();
                reader.ReadDouble();

                ICommonOptions options = SimpleIoC.Current.Resolve<ICommonOptions>();
                string notes = reader.ReadString();
                if (notes != string.Empty && options.Contains("test.notes"))
                {
                    options.Option("test.notes").Value = notes;
                }
            }

            // Files from version 1.1 on store the captured flag and time stamp; older files are
            // treated as not captured.
            if (version >= new Version(1, 1))
            {
                _isDataTriggerCaptured = reader.ReadBoolean();
                _nowTime = DateTime.FromBinary(reader.ReadInt64());
            }
            else
            {
                _isDataTriggerCaptured = false;
            }

            _signalB = (SignalS)Signal.LoadOne(reader);
            // An empty signal stands for "no signal", matching SaveVersion1, which writes an empty
            // SignalS for each null field.
            if (_signalB.Length == 0)
            {
                _signalB = null;
            }

            _signal = (SignalS)Signal.LoadOne(reader);
            if (_signal.Length == 0)
            {
                _signal = null;
            }

            if (version >= new Version(1, 2))
            {
                _signalA = (SignalS)Signal.LoadOne(reader);
                if (_signalA.Length == 0)
                {
                    _signalA = null;
                }
                return;
            }

            _signalA = null;
        }

        /// <summary>
        /// An Int32 flag of 0 means a time-signal loop set follows, and it also makes the play
        /// button visible; SaveVersion2 always writes 0.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            bool hasSignalLoop = reader.ReadInt32() == 0;
            _cylinderSelector.SetPlayButtonVisibility = hasSignalLoop;
            if (hasSignalLoop)
            {
                TimeSignalLoops loops = TimeSignalLoops.Load(reader);
                // Takes the first history channel of the loop set as the ripple signal, or null
                // when the set has no active channels.
                _signalB = loops.ActiveChannels > 0 ? loops.History(0) : null;
            }
        }

        /// <summary>
        /// Reads the 2.3 section written by SaveVersion2Dot3: trigger type, smoothing flag and two
        /// reserved Int32 values. An IOException, including end of stream, ends the section with
        /// the fields read so far.
        /// </summary>
        private void LoadVersion2Dot3(BinaryReader reader)
        {
            try
            {
                IntToEnumTriggerTypes(reader.ReadInt32());
                _smoothData = reader.ReadBoolean();
                reader.ReadInt32();
                reader.ReadInt32();
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Replaces the result set with the stored one, so for files from version 3.0 on the
        /// piecewise rebuild is skipped.
        /// </summary>
        private void LoadVersion3(BinaryReader reader, Version version)
        {
            _resultData = CylinderDataSet.Read(reader, version);
        }

        /// <summary>
        /// Writes the 2.3 chain first and then the result set, which is the order
        /// LoadFromBinaryReader expects.
        /// </summary>
        private void SaveVersion3(BinaryWriter writer)
        {
            SaveVersion2Dot3(writer);
            _resultData.Write(writer);
        }

        /// <summary>
        /// The two zero Int32 values fill the reserved slots that LoadVersion2Dot3 reads and skips.
        /// </summary>
        private void SaveVersion2Dot3(BinaryWriter writer)
        {
            SaveVersion2(writer);
            writer.Write((int)_triggerType);
            writer.Write(_smoothData);
            writer.Write(0);
            writer.Write(0);
        }

        /// <summary>
        /// Always writes the flag 0, so the reader expects a loop set. When no loop is active, an
        /// empty set is written so that the section still has its full shape.
        /// </summary>
        private void SaveVersion2(BinaryWriter writer)
        {
            SaveVersion1(writer);
            writer.Write(0);
            if (_captureController.IsTimeSignalLoopActive())
            {
                _captureController.TimeSignalLoop.Save(writer);
                return;
            }

            new TimeSignalLoops(0, 1d, 1d).Save(writer);
        }

        /// <summary>
        /// The order matches LoadVersion1 for version 1.2 and later: count, input, captured flag,
        /// time, ripple, speed and second signal. Null signals are written as empty ones so that
        /// the reader can turn them back into null.
        /// </summary>
        private void SaveVersion1(BinaryWriter writer)
        {
            writer.Write(CylinderSelector.CylinderCount);
            writer.Write((int)_signalToAnalyze);
            writer.Write(_isDataTriggerCaptured);
            writer.Write(_nowTime.ToBinary());

            if (_signalB != null)
            {
                _signalB.Save(writer);
            }
            else
            {
                new SignalS().Save(writer);
            }

            if (_signal != null)
            {
                _signal.Save(writer);
            }
            else
            {
                new SignalS().Save(writer);
            }

            if (_signalA != null)
            {
                _signalA.Save(writer);
                return;
            }

            new SignalS().Save(writer);
        }
        #endregion

        #region Signal view menu
        /// <summary>
        /// Rebuilding the view with auto-scaling on undoes any mouse zoom.
        /// </summary>
        private void ZoomOutClick(object sender, EventArgs e)
        {
            UpdateSignalView();
        }

        /// <summary>
        /// Each view handler redraws only when the mode actually changes, so clicking the checked
        /// entry does nothing.
        /// </summary>
        private void SignalViewEngineSpeedClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.EngineSpeed)
            {
                _signalViewMode = SignalViewMode.EngineSpeed;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewCylinderContributionClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.CylinderContribution)
            {
                _signalViewMode = SignalViewMode.CylinderContribution;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewRawDataClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.RawData)
            {
                _signalViewMode = SignalViewMode.RawData;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewRippleFftClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.RippleFft)
            {
                _signalViewMode = SignalViewMode.RippleFft;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewSpeedVsRawDataClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.SpeedVsRawData)
            {
                _signalViewMode = SignalViewMode.SpeedVsRawData;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewSpeedVsRippleFilteredClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.SpeedVsRippleFiltered)
            {
                _signalViewMode = SignalViewMode.SpeedVsRippleFiltered;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewTriggerSignalClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.TriggerSignal)
            {
                _signalViewMode = SignalViewMode.TriggerSignal;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewEngineSpeedWithTriggerEventsClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.EngineSpeedWithTriggerEvents)
            {
                _signalViewMode = SignalViewMode.EngineSpeedWithTriggerEvents;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewTriggerSignalWithSpeedClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.TriggerSignalWithSpeed)
            {
                _signalViewMode = SignalViewMode.TriggerSignalWithSpeed;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        private void SignalViewTransformFunctionClick(object sender, EventArgs e)
        {
            if (_signalViewMode != SignalViewMode.TransformFunction)
            {
                _signalViewMode = SignalViewMode.TransformFunction;
                UpdateSignalViewMenuChecks();
                UpdateSignalView();
            }
        }

        /// <summary>
        /// Checks exactly one entry for each of these nine modes; the TriggerSignal mode is shown
        /// on the entry labelled for trigger events.
        /// </summary>
        private void UpdateSignalViewMenuChecks()
        {
            menuSignalViewRawData.Checked = _signalViewMode == SignalViewMode.RawData;
            menuSignalViewRippleFft.Checked = _signalViewMode == SignalViewMode.RippleFft;
            menuSignalViewEngineSpeed.Checked = _signalViewMode == SignalViewMode.EngineSpeed;
            menuSignalViewCylinderContribution.Checked = _signalViewMode == SignalViewMode.CylinderContribution;
            menuSignalViewSpeedVsRawData.Checked = _signalViewMode == SignalViewMode.SpeedVsRawData;
            menuSignalViewSpeedVsRippleFiltered.Checked = _signalViewMode == SignalViewMode.SpeedVsRippleFiltered;
            menuSignalViewEngineSpeedWithTriggerEvents.Checked = _signalViewMode == SignalViewMode.EngineSpeedWithTriggerEvents;
            menuSignalViewTriggerSignalWithTriggerEvents.Checked = _signalViewMode == SignalViewMode.TriggerSignal;
            menuSignalViewTriggerSignalWithSpeed.Checked = _signalViewMode == SignalViewMode.TriggerSignalWithSpeed;
        }
        #endregion

        #region Bar graph menu
        /// <summary>
        /// Each bar-graph toggle flips its flag, mirrors it in the menu check mark and redraws the
        /// whole graph.
        /// </summary>
        private void VariationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _showVariation = !_showVariation;
            menuBarGraphVariation.Checked = _showVariation;
            RedrawGraph();
        }

        private void MinMaxToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _showStats = !_showStats;
            menuBarGraphMinMax.Checked = _showStats;
            RedrawGraph();
        }

        private void MisfireToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _showMisFire = !_showMisFire;
            menuBarGraphMisfire.Checked = _showMisFire;
            RedrawGraph();
        }

        /// <summary>
        /// Showing the view unlocks the splitter at half the container height; hiding it locks the
        /// splitter at 0, collapsing the top panel.
        /// </summary>
        private void SignalToolStripMenuItem_Click(object sender, EventArgs e)
        {
            _showSignalView = !_showSignalView;
            menuBarGraphSignal.Checked = _showSignalView;
            if (_showSignalView)
            {
                splitContainer1.IsSplitterFixed = false;
                splitContainer1.SplitterDistance = splitContainer1.Size.Height / 2;
                return;
            }

            splitContainer1.IsSplitterFixed = true;
            splitContainer1.SplitterDistance = 0;
        }
        #endregion

        #region Playback
        private void PlayBackClickHandler(object sender, EventArgs e)
        {
            ProcessClickPlayBack();
        }

        /// <summary>
        /// While the worker sleeps its state is WaitSleepJoin, not Running, so a click goes to
        /// StartPlayForwardDataFromFile. That method finds the thread neither Unstarted nor Stopped
        /// and stops playback, so the button still works as stop.
        /// </summary>
        private void ProcessClickPlayBack()
        {
            // if playback thread is not running, restart, otherwise stop
            if (_playThreadId == null || _playThreadId.ThreadState != System.Threading.ThreadState.Running)
            {
                StartPlayForwardDataFromFile();
                return;
            }

            StopPlayForwardData();
        }

        /// <summary>
        /// Does not wait for the worker; the thread sees the flag after its current 500 ms pause
        /// and exits.
        /// </summary>
        private void StopPlayForwardData()
        {
            lock (_locker)
            {
                _play = false;
                _cylinderSelector.SetPlayButtonText = Resources.MessagePlay;
            }
        }

        /// <summary>
        /// Starts a new worker when none exists or the last one has finished, and stops playback
        /// when a worker is still alive.
        /// </summary>
        private void StartPlayForwardDataFromFile()
        {
            _cylinderSelector.SetPlayButtonText = Resources.MessageStop;

            if (_playThreadId == null)
            {
                _playThreadId = new Thread(PlayForwardData);
            }
            if (_playThreadId.ThreadState == System.Threading.ThreadState.Unstarted
                || _playThreadId.ThreadState == System.Threading.ThreadState.Stopped)
            {
                if (_playThreadId.ThreadState == System.Threading.ThreadState.Stopped)
                {
                    _playThreadId = new Thread(PlayForwardData);
                }

                lock (_locker)
                {
                    Tracer.WriteLine(TraceLevel.Info, "Starting Playback thread");
                    _play = true;
                    _playThreadId.Start();
                }
            }
            else
            {
                StopPlayForwardData();
            }
        }

        /// <summary>
        /// Runs on the worker thread and steps the result set through its cycles, redrawing each
        /// one through RedrawGraph's Invoke. A stop takes effect after at most one more 500 ms
        /// pause and redraw.
        /// </summary>
        private void PlayForwardData()
        {
            _resultData.CycleIndex = -1; // start at the beginning of the data

            while (_resultData.BuildSnapshots())
            {
                RedrawGraph();
                Thread.Sleep(500); // update gui : forward playback speed

                if (!_play)
                {
                    Tracer.WriteLine(TraceLevel.Info, "Finishing Playback thread");
                    break;
                }
            }

            try
            {
                // Resets the play button on the UI thread. An InvalidOperationException, raised
                // when the control can no longer be invoked, is only traced.
                Control.Invoke(new MethodInvoker(UpdatePlayBackButtonStop));
            }
            catch (InvalidOperationException)
            {
                Tracer.WriteLine(TraceLevel.Info,
                                 "InvalidOperationException PlayForwardData() Most likely incorrect exit");
            }
        }

        private void UpdatePlayBackButtonStop()
        {
            _cylinderSelector.SetPlayButtonText = Resources.MessagePlay;
        }
        #endregion

        #region Settings
        /// <summary>
        /// Layout: version 2, cylinder count, capture time, trigger type, two reserved Int32
        /// values, a reserved boolean, the startup flag and a reserved Int32. File.Create truncates
        /// any older file first.
        /// </summary>
        private void SaveSettings()
        {
            using (FileStream file = File.Create(DataFileLocation.DataFilePath))
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(file))
                {
                    try
                    {
                        binaryWriter.Write(SettingsVersion2);

                        // Write cylinder count
                        binaryWriter.Write(CylinderSelector.CylinderCount);

                        // Write TriggerTime
                        binaryWriter.Write(_cycleTimeToCapture);

                        binaryWriter.Write((int)_triggerType);

                        binaryWriter.Write(0);  // Future use
                        binaryWriter.Write(0); // Future use

                        binaryWriter.Write(false); // Future use
                        binaryWriter.Write(_showSetupPanelOnStart);
                        binaryWriter.Write(0); // Future use
                    }
                    catch (IOException)
                    {
                        Tracer.WriteLine(TraceLevel.Info, "Failed To Save Settings Data");
                    }
                }
            }
        }

        /// <summary>
        /// Reads either settings layout. An unknown version, a short file or any other error falls
        /// back to defaults, and in every case with a file the finally block refreshes the options
        /// form and runs OnOption.
        /// </summary>
        private void LoadSettings()
        {
            Tracer.WriteLine(TraceLevel.Info, "CylinderBalance::Loading Settings");
            string filename = DataFileLocation.DataFilePath;
            if (File.Exists(filename))
            {
                using (FileStream file = File.Open(filename, FileMode.Open))
                {
                    using (BinaryReader binaryReader = new BinaryReader(file))
                    {
                        try
                        {
                            int version = binaryReader.ReadInt32();

                            if (version == SettingsVersion1)
                            {
                                // Load cylinder count
                                int cylinderCount = binaryReader.ReadInt32();
                                _cylinderSelector.SetCylinder(cylinderCount);

                                // Load last captured time used
                                double cycleTimeToCapture = binaryReader.ReadDouble();
                                _cycleTimeToCapture = cycleTimeToCapture;

                                _triggerType = IntToEnumTriggerTypes(binaryReader.ReadInt32());

                                binaryReader.ReadInt32(); // Future use
                                binaryReader.ReadInt32();

                                binaryReader.ReadBoolean(); // Future use
                                binaryReader.ReadBoolean(); // Future use
                                _showSetupPanelOnStart = binaryReader.ReadBoolean();
                                binaryReader.ReadInt32(); //Future Use
                            }
                            else if (version == SettingsVersion2)
                            {
                                // Load cylinder count
                                int cylinderCount = binaryReader.ReadInt32();
                                _cylinderSelector.SetCylinder(cylinderCount);

                                // Load last captured time used
                                double cycleTimeToCapture = binaryReader.ReadDouble();
                                _cycleTimeToCapture = cycleTimeToCapture;

                                _triggerType = IntToEnumTriggerTypes(binaryReader.ReadInt32());

                                binaryReader.ReadInt32(); // Future use
                                binaryReader.ReadInt32(); // Future use

                                binaryReader.ReadBoolean(); // Future use
                                _showSetupPanelOnStart = binaryReader.ReadBoolean();
                                binaryReader.ReadInt32(); // Future use
                            }
                            else
                            {
                                // An unknown version is turned into an IOException, so it takes
                                // the same default-values path as a truncated file.
                                throw new IOException();
                            }
                            // The finally block still runs after this return.
                            return;
                        }
                        catch (IOException)
                        {
                            Tracer.WriteLine(TraceLevel.Info, "Failed To Load Settings Data");
                            SetDefaultValues();
                            return;
                        }
                        catch (Exception)
                        {
                            SetDefaultValues();
                            return;
                        }
                        finally
                        {
                            UpdateOptionTags();
                            OnOption();
                        }
                    }
                }
            }

            // This path is reached only when no settings file exists; defaults are applied without
            // the finally block above.
            Tracer.WriteLine(TraceLevel.Info,
                             "Aborting Load!, no file settings file exits");
            SetDefaultValues();
        }

        /// <summary>
        /// Takes the cylinder count from the shared persistence value and resets the capture time
        /// to 1.0 and the trigger to None, with smoothing and the startup panel on.
        /// </summary>
        private void SetDefaultValues()
        {
            Tracer.WriteLine(TraceLevel.Info, "Cylinder Balance:Set Default Values");
            int cylinderCount = MelnoZa.Common.Persistence.CylinderCount;
            _cylinderSelector.SetCylinder(cylinderCount);
            _cycleTimeToCapture = 1.0;
            _triggerType = TriggerTypes.None;
            _smoothData = true;
            _showSetupPanelOnStart = true;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Timer _tmrRefreshView;
        private BrivaVik.Controls.SignalView _signalView;
        private MelnoZa.Common.BarGraphView _bargraphView;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ContextMenuStrip _menuHelper;
        private System.Windows.Forms.ToolStripMenuItem menuZoomOut;
        private System.Windows.Forms.ToolStripMenuItem menuSignalView;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewEngineSpeed;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewCylinderContribution;
        private System.Windows.Forms.ContextMenuStrip menuBarGraph;
        private System.Windows.Forms.ToolStripMenuItem menuBarGraphVariation;
        private System.Windows.Forms.ToolStripMenuItem menuBarGraphMisfire;
        private System.Windows.Forms.ToolStripMenuItem menuBarGraphSignal;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewRawData;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewRippleFft;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewSpeedVsRawData;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewSpeedVsRippleFiltered;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewEngineSpeedWithTriggerEvents;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewTriggerSignalWithTriggerEvents;
        private CylinderSelector _cylinderSelector;
        /// <summary>
        /// Its Tick event runs DeviceCaptureComplete, which polls the converter for finished data.
        /// </summary>
        private System.Windows.Forms.Timer _tmrTimeLeft;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewTriggerSignalWithSpeed;
        private System.Windows.Forms.ToolStripMenuItem menuBarGraphMinMax;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutPanel;
        private System.Windows.Forms.ToolStripMenuItem menuSignalViewTransformFunction;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            BrivaVik.Controls.Grid grid1 = new BrivaVik.Controls.Grid();
            BrivaVik.Ranges.RangeD rangeD1 = new BrivaVik.Ranges.RangeD();
            BrivaVik.Ranges.RangeD rangeD2 = new BrivaVik.Ranges.RangeD();
            BrivaVik.Controls.Grid grid2 = new BrivaVik.Controls.Grid();
            BrivaVik.Ranges.RangeD rangeD3 = new BrivaVik.Ranges.RangeD();
            this._tmrRefreshView = new System.Windows.Forms.Timer(this.components);
            this._signalView = new BrivaVik.Controls.SignalView();
            this._menuHelper = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuZoomOut = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalView = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewRawData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewRippleFft = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewEngineSpeed = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewEngineSpeedWithTriggerEvents = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewCylinderContribution = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewSpeedVsRawData = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewSpeedVsRippleFiltered = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewTriggerSignalWithTriggerEvents = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewTriggerSignalWithSpeed = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSignalViewTransformFunction = new System.Windows.Forms.ToolStripMenuItem();
            this._cylinderSelector = new CylinderSelector();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._bargraphView = new MelnoZa.Common.BarGraphView();
            this.menuBarGraph = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuBarGraphVariation = new System.Windows.Forms.ToolStripMenuItem();
            this.menuBarGraphMisfire = new System.Windows.Forms.ToolStripMenuItem();
            this.menuBarGraphSignal = new System.Windows.Forms.ToolStripMenuItem();
            this.menuBarGraphMinMax = new System.Windows.Forms.ToolStripMenuItem();
            this._tmrTimeLeft = new System.Windows.Forms.Timer(this.components);
            this._tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._menuHelper.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.menuBarGraph.SuspendLayout();
            this._tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _signalView
            // 
            this._signalView.AutoScale = false;
            this._signalView.AutoScaleX = false;
            this._signalView.AutoScaleY = false;
            this._signalView.BackColor = System.Drawing.Color.White;
            this._signalView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._signalView.ChannelBackColor = System.Drawing.Color.White;
            this._signalView.ChannelCount = 1;
            this._signalView.ChannelLayout = BrivaVik.Controls.ChannelLayouts.LeftRight;
            this._signalView.ContextMenuStrip = this._menuHelper;
            this._signalView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._signalView.ForeColor = System.Drawing.Color.Black;
            grid1.Color = System.Drawing.Color.LightGray;
            grid1.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            grid1.Visible = true;
            this._signalView.Grid = grid1;
            this._signalView.GridVisible = true;
            this._signalView.Location = new System.Drawing.Point(0, 0);
            this._signalView.MasterYAxis = 0;
            this._signalView.MouseMode = BrivaVik.Controls.MouseModes.MouseToZoomX;
            this._signalView.MouseZooming = System.Windows.Forms.ScrollBars.Horizontal;
            this._signalView.Name = "signalView";
            this._signalView.Padding = new System.Windows.Forms.Padding(5);
            rangeD1.High = 1D;
            rangeD1.Length = 1D;
            rangeD1.Low = 0D;
            this._signalView.RangeX = rangeD1;
            rangeD2.High = 1D;
            rangeD2.Length = 1D;
            rangeD2.Low = 0D;
            this._signalView.ShowXAxis = true;
            this._signalView.ShowYAxis = false;
            this._signalView.Signal = null;
            this._signalView.Size = new System.Drawing.Size(1042, 159);
            this._signalView.TabIndex = 1;
            this._signalView.XAxisColor = System.Drawing.SystemColors.ControlText;
            this._signalView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SignalViewMouseClick);
            this._signalView.MouseZoomed += new System.EventHandler(this.SignalViewZoomed);
            // 
            // _menuHelper
            // 
            this._menuHelper.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuZoomOut,
            this.menuSignalView});
            this._menuHelper.Name = "menuSignalVew";
            this._menuHelper.Size = new System.Drawing.Size(153, 70);
            // 
            // menuZoomOut
            // 
            this.menuZoomOut.Name = "zoomOutToolStripMenuItem";
            this.menuZoomOut.Size = new System.Drawing.Size(152, 22);
            this.menuZoomOut.Text = Resources.CaptionZoomOut;
            this.menuZoomOut.Click += new System.EventHandler(this.ZoomOutClick);
            // 
            // menuSignalView
            // 
            this.menuSignalView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSignalViewRawData,
            this.menuSignalViewRippleFft,
            this.menuSignalViewEngineSpeed,
            this.menuSignalViewEngineSpeedWithTriggerEvents,
            this.menuSignalViewCylinderContribution,
            this.menuSignalViewSpeedVsRawData,
            this.menuSignalViewSpeedVsRippleFiltered,
            this.menuSignalViewTriggerSignalWithTriggerEvents,
            this.menuSignalViewTriggerSignalWithSpeed,
            this.menuSignalViewTransformFunction});
            this.menuSignalView.Name = "menuSignalView";
            this.menuSignalView.Size = new System.Drawing.Size(152, 22);
            this.menuSignalView.Text = Resources.CaptionView;
            // 
            // menuSignalViewRawData
            // 
            this.menuSignalViewRawData.Name = "menuSignalViewRawData";
            this.menuSignalViewRawData.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewRawData.Text = Resources.CaptionRawData;
            this.menuSignalViewRawData.Click += new System.EventHandler(this.SignalViewRawDataClick);
            // 
            // menuSignalViewRippleFft
            // 
            this.menuSignalViewRippleFft.Name = "menuSignalViewRippleFft";
            this.menuSignalViewRippleFft.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewRippleFft.Text = Resources.CaptionRippleFft;
            this.menuSignalViewRippleFft.Click += new System.EventHandler(this.SignalViewRippleFftClick);
            // 
            // menuSignalViewEngineSpeed
            // 
            this.menuSignalViewEngineSpeed.Name = "menuSignalViewEngineSpeed";
            this.menuSignalViewEngineSpeed.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewEngineSpeed.Text = Resources.CaptionEngineSpeed;
            this.menuSignalViewEngineSpeed.Click += new System.EventHandler(this.SignalViewEngineSpeedClick);
            // 
            // menuSignalViewEngineSpeedWithTriggerEvents
            // 
            this.menuSignalViewEngineSpeedWithTriggerEvents.Name = "menuSignalViewEngineSpeedWithTriggerEvents";
            this.menuSignalViewEngineSpeedWithTriggerEvents.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewEngineSpeedWithTriggerEvents.Text = Resources.CaptionEngineSpeedTriggerEvents;
            this.menuSignalViewEngineSpeedWithTriggerEvents.Click += new System.EventHandler(this.SignalViewEngineSpeedWithTriggerEventsClick);
            // 
            // menuSignalViewCylinderContribution
            // 
            this.menuSignalViewCylinderContribution.Name = "menuSignalViewCylinderContribution";
            this.menuSignalViewCylinderContribution.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewCylinderContribution.Text = Resources.CaptionCylinderContribution;
            this.menuSignalViewCylinderContribution.Click += new System.EventHandler(this.SignalViewCylinderContributionClick);
            // 
            // menuSignalViewSpeedVsRawData
            // 
            this.menuSignalViewSpeedVsRawData.Name = "menuSignalViewSpeedVsRawData";
            this.menuSignalViewSpeedVsRawData.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewSpeedVsRawData.Text = Resources.CaptionSpeedVsRawData;
            this.menuSignalViewSpeedVsRawData.Click += new System.EventHandler(this.SignalViewSpeedVsRawDataClick);
            // 
            // menuSignalViewSpeedVsRippleFiltered
            // 
            this.menuSignalViewSpeedVsRippleFiltered.Name = "menuSignalViewSpeedVsRippleFiltered";
            this.menuSignalViewSpeedVsRippleFiltered.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewSpeedVsRippleFiltered.Text = Resources.CaptionSpeedVsRipple;
            this.menuSignalViewSpeedVsRippleFiltered.Click += new System.EventHandler(this.SignalViewSpeedVsRippleFilteredClick);
            // 
            // menuSignalViewTriggerSignalWithTriggerEvents
            // 
            this.menuSignalViewTriggerSignalWithTriggerEvents.Name = "menuSignalViewTriggerSignalWithTriggerEvents";
            this.menuSignalViewTriggerSignalWithTriggerEvents.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewTriggerSignalWithTriggerEvents.Text = Resources.CaptionTriggerSignalTriggerEvents;
            this.menuSignalViewTriggerSignalWithTriggerEvents.Click += new System.EventHandler(this.SignalViewTriggerSignalClick);
            // 
            // menuSignalViewTriggerSignalWithSpeed
            // 
            this.menuSignalViewTriggerSignalWithSpeed.Name = "triggerSignalWithSpeedSignalToolStripMenuItem";
            this.menuSignalViewTriggerSignalWithSpeed.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewTriggerSignalWithSpeed.Text = Resources.CaptionTriggerSignalSpaced;
            this.menuSignalViewTriggerSignalWithSpeed.Click += new System.EventHandler(this.SignalViewTriggerSignalWithSpeedClick);
            // 
            // menuSignalViewTransformFunction
            // 
            this.menuSignalViewTransformFunction.Name = "transformFunctionToolStripMenuItem";
            this.menuSignalViewTransformFunction.Size = new System.Drawing.Size(251, 22);
            this.menuSignalViewTransformFunction.Text = Resources.CaptionTransformFunction;
            this.menuSignalViewTransformFunction.Click += new System.EventHandler(this.SignalViewTransformFunctionClick);
            // 
            // _cylinderSelector
            // 
            CylinderSelector.CylinderCount = MelnoZa.Common.Persistence.CylinderCount;
            this._cylinderSelector.Dock = System.Windows.Forms.DockStyle.Fill;
            this._cylinderSelector.HideNonCylinderButtons = false;
            this._cylinderSelector.Location = new System.Drawing.Point(3, 389);
            this._cylinderSelector.Name = "_cylinderSelector";
            this._cylinderSelector.SetPlayButtonText = Resources.CaptionPlay;
            this._cylinderSelector.SetPlayButtonVisibility = true;
            this._cylinderSelector.SignalQualityMeter = 0D;
            this._cylinderSelector.Size = new System.Drawing.Size(1042, 71);
            this._cylinderSelector.TabIndex = 8;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainer1.Location = new System.Drawing.Point(3, 3);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._signalView);
            this.splitContainer1.Panel1MinSize = 0;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._bargraphView);
            this.splitContainer1.Size = new System.Drawing.Size(1042, 380);
            this.splitContainer1.SplitterDistance = 159;
            this.splitContainer1.TabIndex = 6;
            // 
            // _bargraphView
            // 
            this._bargraphView.AutoScale = false;
            this._bargraphView.BackColor = System.Drawing.SystemColors.Window;
            this._bargraphView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this._bargraphView.ContextMenuStrip = this.menuBarGraph;
            this._bargraphView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._bargraphView.ErrorMessage = Resources.CaptionBarGraphError;
            this._bargraphView.ErrorOccurred = false;
            grid2.Color = System.Drawing.Color.LightGray;
            grid2.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            grid2.Visible = true;
            this._bargraphView.Grid = grid2;
            this._bargraphView.Location = new System.Drawing.Point(0, 0);
            this._bargraphView.Name = "_bargraph";
            this._bargraphView.Padding = new System.Windows.Forms.Padding(5);
            rangeD3.High = 1D;
            rangeD3.Length = 1D;
            rangeD3.Low = 0D;
            this._bargraphView.AccelRangeY = rangeD3;
            this._bargraphView.ShowStats = false;
            this._bargraphView.Size = new System.Drawing.Size(1042, 217);
            this._bargraphView.TabIndex = 3;
            this._bargraphView.AccelUnit = null;
            this._bargraphView.ValuesVisible = false;
            // 
            // menuBarGraph
            // 
            this.menuBarGraph.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuBarGraphVariation,
            this.menuBarGraphMisfire,
            this.menuBarGraphSignal});
            this.menuBarGraph.Name = "menuBarGraph";
            this.menuBarGraph.Size = new System.Drawing.Size(117, 92);
            // 
            // menuBarGraphVariation
            // 
            this.menuBarGraphVariation.Name = "menuBarGraphVariation";
            this.menuBarGraphVariation.Size = new System.Drawing.Size(116, 22);
            this.menuBarGraphVariation.Text = Resources.CaptionVariation;
            this.menuBarGraphVariation.Click += new System.EventHandler(this.VariationToolStripMenuItem_Click);
            // 
            // menuBarGraphMisfire
            // 
            this.menuBarGraphMisfire.Name = "menuBarGraphMisfire";
            this.menuBarGraphMisfire.Size = new System.Drawing.Size(116, 22);
            this.menuBarGraphMisfire.Text = Resources.CaptionMisfire;
            this.menuBarGraphMisfire.Click += new System.EventHandler(this.MisfireToolStripMenuItem_Click);
            // 
            // menuBarGraphSignal
            // 
            this.menuBarGraphSignal.Name = "menuBarGraphSignal";
            this.menuBarGraphSignal.Size = new System.Drawing.Size(116, 22);
            this.menuBarGraphSignal.Text = Resources.CaptionSignal;
            this.menuBarGraphSignal.Click += new System.EventHandler(this.SignalToolStripMenuItem_Click);
            // 
            // menuBarGraphMinMax
            // 
            this.menuBarGraphMinMax.Name = "minMaxToolStripMenuItem";
            this.menuBarGraphMinMax.Size = new System.Drawing.Size(116, 22);
            this.menuBarGraphMinMax.Text = Resources.CaptionMinMax;
            this.menuBarGraphMinMax.Click += new System.EventHandler(this.MinMaxToolStripMenuItem_Click);
            // 
            // _tmrTimeLeft
            // 
            this._tmrTimeLeft.Tick += new System.EventHandler(this.DeviceCaptureComplete);
            // 
            // _tableLayoutPanel
            // 
            this._tableLayoutPanel.ColumnCount = 1;
            this._tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.Controls.Add(this.splitContainer1, 0, 0);
            this._tableLayoutPanel.Controls.Add(this._cylinderSelector, 0, 1);
            this._tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this._tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this._tableLayoutPanel.Name = "tableLayoutPanel3";
            this._tableLayoutPanel.RowCount = 2;
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this._tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this._tableLayoutPanel.Size = new System.Drawing.Size(1048, 463);
            this._tableLayoutPanel.TabIndex = 3;
            // 
            // CylinderBalance
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._tableLayoutPanel);
            this.Name = "CylinderBalance";
            this.Size = new System.Drawing.Size(1048, 463);
            this._menuHelper.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.menuBarGraph.ResumeLayout(false);
            this._tableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion

        #region Events
        /// <summary>
        /// Marshals itself to the UI thread, so the playback worker can call it. It rebuilds the
        /// signal view, then fills the bar graph from the current snapshots, or shows the
        /// cannot-process message when there are none.
        /// </summary>
        private void RedrawGraph()
        {
            if (Control.InvokeRequired)
            {
                Control.Invoke(new MethodInvoker(RedrawGraph));
                return;
            }

            try
            {
                UpdateSignalView();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(TraceLevel.Error, "Error:CylinderBalance.RedrawGraph(): Could not update signal view", ex);
                MessageBox.Show(Resources.MessageCouldNotUpdateSignalView);
            }

            bool showData = false; // display default "could not be calculated message"

            // Smoothing leaves a 5 percent margin above full scale: 1.05 instead of 1.
            _bargraphView.AccelRangeY.High = _smoothData ? 1.05 : 1;
            _bargraphView.ShowStats = true;
            _bargraphView.Data.Clear();

            CylinderReading[] results = _resultData.Snapshots;
            if (results != null)
            {
                // Bars are drawn only without a status message, unless a file is being loaded.
                if (string.IsNullOrEmpty(_resultData.StatusMessage) || _isLoadingFromFile)
                {
                    this._bargraphView.Title.Text = string.Format(Resources.CylinderBalanceCylinderEngine,
                                                                  Descriptor.Title, results.Length);

                    if (_showVariation)
                    {
                        for (int t = 0; t < results.Length; t++)
                        {
                            // Labels count from A or 1: with t = 2 the label is C in letter style
                            // and 3 otherwise.
                            string cylinderLabel = _resultData.FiringOrderStyle == FiringOrderStyles.Letters
                                            ? String.Format(Resources.MessagePartCylinder, (char)(65 + t))
                                            : String.Format(Resources.MessagePartCylinder, (t + 1));

                            // Min Max data
                            RangeD range = _showStats ? _minMax.CheckAndUpdate(t, results[t].Cylinder.Average) : null;
                            // In the variation view the min/max memory is updated only while stats
                            // are shown.
                            _bargraphView.DisplayMinMax = _showStats;

                            if (_showMisFire)
                            {
                                this._bargraphView.Data.Add(new BarGraphData(
                                                                results[t].Cylinder.Average, 0.75,
                                                                results[t].Cylinder.MisfireFactor,
                                                                (RangeD)results[t].Cylinder.Variation,
                                                                cylinderLabel,
                                                                GetBarGraphColor(results[t].Cylinder.Average),
                                                                GetMisFireColor(results[t].Cylinder.MisfireFactor),
                                                                range, results[t].Offset, results[t].Sequence
                                                                ));
                            }
                            else
                            {
                                this._bargraphView.Data.Add(new BarGraphData(results[t].Cylinder.Average,
                                                                             (RangeD)results[t].Cylinder.Variation, cylinderLabel,
                                                                             GetBarGraphColor(results[t].Cylinder.Average), range,
                                                                             results[t].Offset, results[t].Sequence));
                            }
                        }
                        showData = true;
                    }
                    else
                    {
                        _bargraphView.DisplayMinMax = _showStats;
                        if (_showStats)
                        {
                            // With stats shown, the Y top is raised to the largest recorded value
                            // so that min/max marks stay visible.
                            double max = _minMax.MaxValue;
                            _bargraphView.AccelRangeY.High = _bargraphView.AccelRangeY.High <
                                                             max
                                                                 ? max
                                                                 : _bargraphView.AccelRangeY.High;
                        }
                        for (int t = 0; t < results.Length; t++)
                        {
                            string cylinderLabel = _resultData.FiringOrderStyle == FiringOrderStyles.Letters
                                            ? String.Format(Resources.MessagePartCylinder, (char)(65 + t))
                                            : String.Format(Resources.MessagePartCylinder, (t + 1));

                            // In this view the min/max memory is updated on every redraw, whether
                            // or not stats are shown.
                            RangeD range = _minMax.CheckAndUpdate(t, results[t].Cylinder.Average);

                            if (_showMisFire)
                            {
                                // The bar height comes from the reading's magnitude, while the
                                // colour still follows the misfire factor.
                                float misFire = results[t].Magnitude;
                                this._bargraphView.Data.Add(new BarGraphData(results[t].Cylinder.Average, 0.75,
                                                                             misFire, cylinderLabel,
                                                                             GetBarGraphColor(results[t].Cylinder.Average),
                                                                             GetMisFireColor(results[t].Cylinder.MisfireFactor), range,
                                                                             results[t].Offset, results[t].Sequence));
                            }
                            else
                            {
                                var cur = new BarGraphData(results[t].Cylinder.Average, cylinderLabel, GetBarGraphColor(results[t].Cylinder.Average),
                                                           range, results[t].Offset, results[t].Sequence);
                                this._bargraphView.Data.Add(cur);
                                // Raises the Y top to fit each bar. Example: averages 0.9 and 1.12
                                // with a top of 1.05 end with a top of 1.12.
                                _bargraphView.AccelRangeY.High = Math.Max(_bargraphView.AccelRangeY.High, results[t].Cylinder.Average);
                            }
                        }
                        showData = true;
                    }
                }
            }

            // The selector's RPM, quality meter and message are updated even when no bars could be
            // drawn.
            _cylinderSelector.RPMValue = _resultData.Rpm;
            _cylinderSelector.SignalQualityMeter = _resultData.EngineSpeed;
            _cylinderSelector.Message = _resultData.StatusMessage;
            _cylinderSelector.Refresh();

            // Without drawable data the bar graph shows its cannot-process message instead of an
            // empty chart.
            _bargraphView.ErrorOccurred = !showData;
            if (_bargraphView.ErrorOccurred)
            {
                _bargraphView.SetCannotProcessDataMessage();
            }
        }

        /// <summary>
        /// Stores both results, and feeds the ripple result to the result set when present,
        /// otherwise the crank result. It redraws only when asked, so piecewise loading can defer
        /// drawing.
        /// </summary>
        private void AnalyzeEngineFinished(CylinderBalanceAnalyzeResult rippleResult, CylinderBalanceAnalyzeResult crankResult, bool update)
        {
            _rippleAnalysis = rippleResult;
            _crankAnalysis = crankResult;
            _resultData.Update(rippleResult ?? crankResult, _isLoadingFromFile);
            if (update)
            {
                RedrawGraph();
            }
        }
        #endregion

        /// <summary>
        /// Clears the view and draws the chosen mode from the latest analysis. Cylinder
        /// contribution reads the result set and needs no analysis result, while the two time-based
        /// views return early without one. Errors are traced and not shown.
        /// </summary>
        private void UpdateSignalView()
        {
            CylinderBalanceAnalyzeResult result = null;
            try
            {
                this._signalView.Clear();
                this._signalView.AutoScale = true;
                result = _rippleAnalysis ?? _crankAnalysis;
                menuZoomOut.Enabled = false;

                if (_signalViewMode == SignalViewMode.CylinderContribution)
                {
                    this._signalView.Title.Text = Resources.CaptionCylinderContribution;
                    this._signalView.LabelX.Text = Resources.CaptionEngineCycle;
                    this._signalView.AxesY.Clear();
                    this._signalView.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
                    this._signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black,
                                               ContentAlignment.MiddleLeft);

                    CylinderReading[] readings = _resultData.Snapshots;
                    // One plotted signal per cylinder, taken from each snapshot's contribution
                    // data.
                    Signal[] signals = new Signal[readings.Length];
                    for (int t = 0; t < readings.Length; t++)
                    {
                        signals[t] = readings[t].Cylinder.Signal;
                    }

                    this._signalView.ChannelCount = signals.Length;

                    // The first six channels get distinct pens; further channels keep their
                    // default pen.
                    if (this._signalView.ChannelCount > 0)
                    {
                        this._signalView.Channel[0].Pen = Pens.Blue;
                    }

                    if (this._signalView.ChannelCount > 1)
                    {
                        this._signalView.Channel[1].Pen = Pens.Red;
                    }

                    if (this._signalView.ChannelCount > 2)
                    {
                        this._signalView.Channel[2].Pen = Pens.Yellow;
                    }

                    if (this._signalView.ChannelCount > 3)
                    {
                        this._signalView.Channel[3].Pen = Pens.Green;
                    }

                    if (this._signalView.ChannelCount > 4)
                    {
                        this._signalView.Channel[4].Pen = Pens.Brown;
                    }

                    if (this._signalView.ChannelCount > 5)
                    {
                        this._signalView.Channel[5].Pen = Pens.Violet;
                    }

                    for (int t = 0; t < signals.Length; t++)
                    {
                        this._signalView.Channel[t].AxisYIndex = 0;
                        this._signalView.Channel[t].Signal = signals[t];
                    }

                    // Pins the bottom of the first channel's range to zero, so contributions are
                    // measured from a zero baseline.
                    this._signalView.Channel[0].RangeY = new RangeD(0, this._signalView.Channel[0].RangeY.High);
                }

                // The time-based views below need an analysis result; without one the view stays
                // cleared.
                if (result == null)
                {
                    return;
                }

                if (_signalViewMode == SignalViewMode.EngineSpeed)
                {
                    this._signalView.Title.Text = Resources.CaptionEngineSpeed;
                    this._signalView.LabelX.Text = Resources.CaptionTime;
                    this._signalView.AxesY.Clear();
                    this._signalView.AxesY.Add(false, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
                    this._signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black,
                                               ContentAlignment.MiddleLeft);
                    this._signalView.ChannelCount = 2; //ensure there is atleast 2 channels in _signalView object
                    this._signalView.Channel[0].Pen = Pens.Black;
                    this._signalView.Channel[0].AxisYIndex = 0;
                    this._signalView.Channel[0].AutoScaleY = true;
                    this._signalView.Channel[0].Signal = result.EngineSpeed;

                    // The trigger trace is added on the right axis only when a trigger type is
                    // set.
                    if (_triggerType != TriggerTypes.None)
                    {
                        this._signalView.Channel[1].Pen = Pens.Gray;
                        this._signalView.Channel[1].AxisYIndex = 1;
                        this._signalView.Channel[1].AutoScaleY = true;
                        this._signalView.Channel[1].Signal = result.Trigger;
                    }
                    // A narrow channel 1 range is widened by 0.3 on each side: a range of 0..1
                    // becomes -0.3..1.3.
                    if (this._signalView.Channel[1].RangeY.Length < 2)
                    {
                        this._signalView.Channel[1].RangeY = new RangeD(this._signalView.Channel[1].RangeY.Low - .3,
                                                                        this._signalView.Channel[1].RangeY.High + .3);
                    }

                    // A vertical marker is drawn at each time the analysis reports.
                    if (result.Times != null)
                    {
                        foreach (double time in result.Times)
                        {
                            this._signalView.Marker.Add(new VerticalLine(time));
                        }
                    }
                }
                else if (_signalViewMode == SignalViewMode.TriggerSignalWithSpeed)
                {
                    this._signalView.Title.Text = Resources.CaptionSpeedSigWithVTriggerEnv;
                    this._signalView.LabelX.Text = Resources.CaptionTime;
                    this._signalView.AxesY.Clear();
                    this._signalView.AxesY.Add(false, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
                    this._signalView.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black,
                                               ContentAlignment.MiddleLeft);
                    this._signalView.ChannelCount = 2; //ensure there is atleast 2 channels in _signalView object
                    this._signalView.Channel[0].Pen = Pens.Red;
                    this._signalView.Channel[0].AxisYIndex = 0;
                    this._signalView.Channel[0].AutoScaleY = true;
                    this._signalView.Channel[0].Signal = result.EngineSpeed;

                    // Marks each virtual trigger time with a vertical line over the speed trace.
                    if (result.VirtualTriggers != null)
                    {
                        foreach (double trigger in result.VirtualTriggers)
                        {
                            this._signalView.Marker.Add(new VerticalLine(trigger));
                        }
                    }

                    if (_triggerType != TriggerTypes.None)
                    {
                        this._signalView.Channel[1].Pen = Pens.Black;
                        this._signalView.Channel[1].AxisYIndex = 1;
                        this._signalView.Channel[1].AutoScaleY = true;
                        this._signalView.Channel[1].Signal = result.Trigger;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced here, so RedrawGraph goes on to draw the bar graph.
                Tracer.WriteException(TraceLevel.Warning, "Exception in UpdateSignalView", ex);
            }
        }
    }
}
