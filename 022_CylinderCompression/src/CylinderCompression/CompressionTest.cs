/*
 * Runs a cylinder compression test as a plugin control and shows the result as a bar graph, a
 * result text and an RPM reading. The user picks a cylinder count or a predefined engine and
 * presses Start. A timer then feeds converter data into a CompressionMonitor until it reports
 * ready. The captured channels are stored in the shared `_arguments` object, and a background
 * worker analyses them. `ShowResult` then fills the bar graph, label and meter. Settings go both
 * ways between the shared common options (`OnOptionsChange` and `UpdateSettings`), and every
 * settings change re-runs the analysis on the last capture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Media;
using System.Windows.Forms;
using System.Xml.Serialization;
using CylinderCompression.Analyser;
using CylinderCompression.Controls;
using CylinderCompression.Device;
using CylinderCompression.Properties;
using MelnoZa.Common;
using MelnoZa.Common.Controls;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Licence;
using MelnoZa.Common.Options;
using MelnoZa.Common.Security;
using IgnitionAnalyser.Controls;
using Velbebex.Automotive;
using Velbebex.Common;
using Velbebex.Devices;
using NorleFen.DalDefinitions;
using BrivaVik;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using SimpleIoC = Velbebex.SimpleIoC;

namespace CylinderCompression
{
    /// <summary>
    /// The instance is its own plugin Control. Capture, analysis arguments and display state all
    /// live in instance fields, and the UI thread touches them everywhere except inside the
    /// analysis worker.
    /// </summary>
    public sealed class CompressionTest : MelnoZaPlugin
    {
        #region Fields

        /// <summary>
        /// Seconds of signal the monitor is built with, and also the width of the scrolling
        /// raw-signal window in `Timer_Tick`: the X range always ends at the newest sample and
        /// starts this many seconds earlier.
        /// </summary>
        private const double SignalWindowSeconds = 6;
        #region Programmatic
        
        /// <summary>
        /// Whether the predefined engine (OEM) selection is in use
        /// </summary>
        private readonly bool _isOemMode;

        #endregion
        
        #region Static

        /// <summary>
        /// Taken from the designer back colour of the 4-cylinder button. It must be read before the
        /// first `UpdateSettings` call recolours the buttons.
        /// </summary>
        private readonly Color _defaultButtonColor;
        /// <summary>
        /// Highlight colour for the selected cylinder-count button and for the pressure sensor
        /// button when a sensor is in use.
        /// </summary>
        private readonly Color _selectedButtonColor;
        private readonly ToolTip _toolTip;

        /// <summary>
        /// Null when no definitions file or resource exists, when deserialisation yields no list,
        /// or when it throws `ArgumentException`. Whether it is null decides if the control runs in
        /// OEM mode.
        /// </summary>
        private readonly List<PreDefinedEngine> _preDefinedEngines;

        #endregion
        
        #region Tables & Views

        /// <summary>
        /// A new worker is created for every analysis run in `Analyse`, and the completion handler
        /// is detached from the previous one.
        /// </summary>
        private BackgroundWorker _analysisWorker;

        #endregion

        /// <summary>
        /// Created anew in each `StartCapture`. `Timer_Tick` loads converter blocks into it until
        /// it reports `IsReady`.
        /// </summary>
        private CompressionMonitor _monitor; // Processing
        /// <summary>
        /// Holds the test configuration and the captured channels. `SetArguments` replaces the
        /// whole object on file load, so the compensation popup, which is constructed with it, must
        /// be rebuilt at the same time.
        /// </summary>
        private CylinderCompression.Analyser.CompressionTestArguments _arguments = new CylinderCompression.Analyser.CompressionTestArguments();
        /// <summary>
        /// Built around `_arguments`. Its `UpdateReady` event leads to `UpdateSettings`.
        /// </summary>
        private CompensationPopupControls _compensationPopup; // Popups
        /// <summary>
        /// Stays null until the host sets `Converter`. Until then `UpdateStartStopButton` keeps
        /// Start disabled.
        /// </summary>
        private CompressionConverter _converter; // Converter
        /// <summary>
        /// True whenever no capture is running. It starts true in the constructor and is cleared
        /// only after `StartCapture` has started the converter successfully.
        /// </summary>
        private bool _stopped;
        /// <summary>
        /// Modal progress window shown while capturing. It is null whenever no capture is in
        /// progress.
        /// </summary>
        private IndicatorForm _indicatorForm; // Progress Window
        
        #region Settings

        /// <summary>
        /// Passed to `Pressure` and then converted to the display unit. The low and very-low
        /// fractions scale it into absolute limits: with the defaults, 1200000 × 0.8 = 960000 and
        /// 1200000 × 0.4 = 480000, before the unit conversion.
        /// </summary>
        private double _absoluteBaseThreshold = 1200000.0;
        /// <summary>
        /// Fraction for "low". Relative mode compares it directly with each cylinder's relative
        /// value; pressure mode multiplies it by `_absoluteBaseThreshold`. A selected predefined
        /// engine overwrites it.
        /// </summary>
        private double _lowThreshold = 0.8;
        /// <summary>
        /// Display unit for pressure bars. `PressureUnit_Changed` replaces it with the base unit of
        /// the common option.
        /// </summary>
        private UnitBase _pressureUnit = StaticUnits.PressurePsi;
        /// <summary>
        /// Tracks whether the signal pane is open. Only `MenuBarGraphSignal_Click` toggles it.
        /// </summary>
        private bool _showSignal;
        /// <summary>
        /// Read from the "program.usesound" option. It makes the monitor beep and plays a system
        /// sound once the capture is ready.
        /// </summary>
        private bool _useSound;
        /// <summary>
        /// Fraction for "very low", used in the same two ways as `_lowThreshold`. Values below it
        /// are shown red.
        /// </summary>
        private double _veryLowThreshold = 0.4;
        
        #endregion
        
        /// <summary>
        /// Live buffer for the raw view while capturing. `StartCapture` resets it to null so that
        /// the first tick rebuilds it from the first data block.
        /// </summary>
        private Signal1 _rawSignal;

        /// <summary>
        /// Last analysis result, null after `ClearData`. `HasCopyData` and the print document
        /// depend on it.
        /// </summary>
        private CompressionTestResult _result;
        /// <summary>
        /// Current combobox engine. `ButtonStartStop_Click` reads it to decide whether to show the
        /// throttle prompt.
        /// </summary>
        private PreDefinedEngine _selectedEngine;

        #region Designer

        private IContainer components;
        private System.Windows.Forms.Timer _timer;
        private TableLayoutPanel _tableLayoutPanel1;
        private CompressionBarGraphView _bargraph;
        private SplitContainer _splitContainer1;
        private TableLayoutPanel _tableLayoutPanel2;
        private FlowLayoutPanel _flowLayoutPanel1;
        private Button _buttonStartStop;
        private Button _buttonCylCnt4;
        private Button _buttonCylCnt5;
        private Button _buttonCylCnt6;
        private Button _buttonCylCnt8;
        private Button _buttonCylCnt10;
        private Button _buttonCylCnt12;
        private Label _labelResult;
        private Button _buttonCylCnt3;
        private ContextMenuStrip _menuBarGraph;
        private ToolStripMenuItem _menuBarGraphSignal;
        private ContextMenuStrip _menuSignal;
        private ToolStripMenuItem _menuSignalZoomOut;
        private ToolStripMenuItem _menuSignalClose;
        private ToolStripMenuItem _menuSignalView;
        private ToolStripMenuItem _menuSignalViewNormal;
        private ToolStripMenuItem _menuSignalViewRaw;
        private ToolStripMenuItem _menuSignalViewLPsignal;
        private Button _buttonPressureSensor;
        private Button _buttonRefresh;
        private SelectFiringOrder _buttonFiringOrder;
        private ButtonSelector _buttonPressureIndex;
        private RpmMeter _rpmMeter;
        private CompressionSignalView _signalView;
        private ComboBox _preDefineEngineComboBox;
        private Button _rawDataButton;

        #endregion
        #endregion

        #region Constructors

        /// <summary>
        /// Order matters here. `InitializeComponent` must create the controls before anything
        /// touches them. `_defaultButtonColor` must be read before `UpdateSettings` recolours the
        /// buttons. The first `UpdateSettings` call analyses nothing, because `ChannelA` is still
        /// null.
        /// </summary>
        internal CompressionTest(CompressionTestPluginDescriptor pluginDescriptor)
            : base(pluginDescriptor)
        {
            InitializeComponent();
            SetAllowedProbes();
            DoubleBuffered = true;
            _compensationPopup = new CompensationPopupControls(_arguments);
            _compensationPopup.UpdateReady += CompensationPopup_UpdateReady;
            _buttonRefresh.Visible = false;
            _splitContainer1.IsSplitterFixed = true;
            // A splitter distance of 0 hides the signal pane until it is toggled open.
            _splitContainer1.SplitterDistance = 0;
            _menuSignalView.Visible = false;
            // The raw view is the only view `StartCapture` prepares for live display.
            _signalView.CurrentView = SignalViews.RawSignal;
            UpdateViewMenu();
            _defaultButtonColor = _buttonCylCnt4.BackColor;
            _selectedButtonColor = Color.Gray;
            // `CreateMenu` returns the single Options item shown by the host.
            Menu = CreateMenu();
            _preDefinedEngines = LoadPreDefinedEngines();
            UpdateSettings();
            // No capture is running at construction, so the button shows the Start caption.
            _stopped = true;
            UpdateStartStopButton();
            _toolTip = new ToolTip();
            _toolTip.SetToolTip(_buttonCylCnt3, Resources.MessagePartCyclinderCountTo + " 3");
            _toolTip.SetToolTip(_buttonCylCnt4, Resources.MessagePartCyclinderCountTo + " 4");
            _toolTip.SetToolTip(_buttonCylCnt5, Resources.MessagePartCyclinderCountTo + " 5");
            _toolTip.SetToolTip(_buttonCylCnt6, Resources.MessagePartCyclinderCountTo + " 6");
            _toolTip.SetToolTip(_buttonCylCnt8, Resources.MessagePartCyclinderCountTo + " 8");
            _toolTip.SetToolTip(_buttonCylCnt10, Resources.MessagePartCyclinderCountTo + " 10");
            _toolTip.SetToolTip(_buttonCylCnt12, Resources.MessagePartCyclinderCountTo + "12");
            _toolTip.SetToolTip(_buttonStartStop, Resources.MessagePressToStart);
            // `ButtonCylinderCount_Click` unboxes these tags with an `(int)` cast, so each tag
            // must stay a boxed int.
            _buttonCylCnt3.Tag = 3;
            _buttonCylCnt4.Tag = 4;
            _buttonCylCnt5.Tag = 5;
            _buttonCylCnt6.Tag = 6;
            _buttonCylCnt8.Tag = 8;
            _buttonCylCnt10.Tag = 10;
            _buttonCylCnt12.Tag = 12;

            _isOemMode = false;
            // With a definitions list the UI switches to OEM mode. The manual count buttons and
            // the pressure button are hidden, the engine combobox and the pressure index selector
            // are shown, and sensor compensation is forced on.
            if (_preDefinedEngines != null)
            {
                _arguments.IsOem = true;
                _buttonCylCnt3.Visible = false;
                _buttonCylCnt4.Visible = false;
                _buttonCylCnt5.Visible = false;
                _buttonCylCnt6.Visible = false;
                _buttonCylCnt8.Visible = false;
                _buttonCylCnt10.Visible = false;
                _buttonCylCnt12.Visible = false;
                _arguments.CompensateForSensor = true;
                _preDefineEngineComboBox.Visible = true;
                FillPreDefinedEngines();
                _buttonPressureSensor.Visible = false;
                _buttonPressureIndex.Visible = true;
                _isOemMode = true;
            }
            // The converter is normally still null here, so Start stays disabled until the host
            // assigns one.
            UpdateStartStopButton();
            // Selecting index 0 raises `PreDefineEngineComboBox_SelectedIndexChanged`, which
            // copies that engine's parameters into `_arguments`.
            SelectFirstPreDefinedEngine();
            // The feature lookup defaults to false, so the raw data button is shown unless that
            // feature is set.
            _rawDataButton.Visible = !FeaturesLookup.GetInstance().GetFeatureBool("HideCompressionRawDataButton",false);
        }

        #endregion

        #region IPlugin Implementation

        /// <summary>
        ///   The plugin owns this control as it doesn't own a Form.
        /// </summary>
        public override Control Control => this;

        public override bool ConverterSupported => true;

        /// <summary>
        /// A value that fails the licence check is replaced by null before wrapping, so a
        /// `CompressionConverter` is always created, even around null. The Start button state is
        /// then re-evaluated from its `HasDevice`.
        /// </summary>
        public override IConverter Converter
        {
            set
            {
                if (value != null)
                {
                    if (!Licensing.CheckLicence(this, value, "cylinder compression", FeaturesLookup.GetInstance()))
                    {
                        value = null;
                    }
                }

                _converter = new CompressionConverter(value);

                UpdateStartStopButton();
            }
        }

        public override bool PrintingSupported => true;

        /// <summary>
        /// Reports data only once the arguments say the capture is valid.
        /// </summary>
        public override bool HasData => _arguments.CaptureValid;

        public override MelnoZaPrintDocument PrintDocument => CreatePrintDocument();

        public override bool CopyToClipboardSupported => true;

        /// <summary>
        /// True only after `ShowResult` has stored a result.
        /// </summary>
        public override bool HasCopyData => _result != null;

        public override bool LoadSaveSupported => true;

        public override void NewPreferencesAppliedByPreferencesForm()
        {
            OnOptionsChange(null);
        }

        /// <summary>
        /// Copies only the bar graph, rendered to a bitmap at its current on-screen size.
        /// </summary>
        public override void CopyToClipboard()
        {
            var image = new Bitmap(_bargraph.Size.Width, _bargraph.Size.Height);
            _bargraph.DrawToBitmap(image, new Rectangle(new Point(0, 0), image.Size));
            Clipboard.SetImage(image);
        }

        /// <summary>
        /// Stops any capture first so the timer cannot write into the arguments. It then swaps in
        /// the loaded arguments, clears the displays, and lets `UpdateSettings` push the values to
        /// the options and start a fresh analysis of the loaded channels. The result arrives
        /// asynchronously.
        /// </summary>
        public override void LoadFromBinaryReader(BinaryReader br, Version fileVersion,
            AppendedFileDataReader appendedFileDataReader, string filename,
            LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
        {
            StopCapture();
            SetArguments(FileLoader.Load(br, _preDefinedEngines, _isOemMode));
            ClearData();
            UpdateSettings();
        }

        /// <summary>
        /// Stops capture before writing so the saved arguments match a finished state. It always
        /// returns `Success`, and exceptions from the writer propagate.
        /// </summary>
        public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter binaryWriter,
            Dictionary<string, byte[]> filesToEmbed)
        {
            StopCapture();
            FileLoader.Save(binaryWriter, _arguments);
            return SavePdDataFileResult.Success;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Pulls shared option values into the fields and arguments. `UpdateSettings` then writes
        /// them back and re-analyses. The pressure handler is also called directly so the current
        /// unit applies at once, not only on the next change.
        /// </summary>
        protected override void OnOptionsChange(EventArgs args)
        {
            var options = SimpleIoC.Current.Resolve<ICommonOptions>();
            if (options != null)
            {
                if (options.Contains("unit.pressure"))
                {
                    var option = options.Option("unit.pressure");
                    option.Changed += PressureUnit_Changed;
                    PressureUnit_Changed(option, null);
                }
                if (options.Contains("vehicle.engine.cylindercount"))
                {
                    // The casts assume the option values are a boxed int, double and bool. Any
                    // other stored type throws `InvalidCastException` here.
                    _arguments.CylinderCount = (int)options.Option("vehicle.engine.cylindercount").Value;
                }

                if (options.Contains("vehicle.engine.cylinderdisplacement"))
                {
                    _arguments.CylinderDisplacement = (double)options.Option("vehicle.engine.cylinderdisplacement").Value;
                }

                if (options.Contains("vehicle.engine.compressionratio"))
                {
                    _arguments.CompressionRatio = (double)options.Option("vehicle.engine.compressionratio").Value;
                }

                if (options.Contains("program.usesound"))
                {
                    _useSound = (bool)options.Option("program.usesound").Value;
                }
            }
            UpdateSettings();
        }

        /// <summary>
        /// Returns at once if nothing is running. Otherwise it runs `StopCapture` on this control's
        /// UI thread via `Invoke`, then flags that the probe status changed during collection.
        /// </summary>
        protected override void StopCollecting()
        {
            if (_stopped)
            {
                return;
            }

            Control.Invoke(new MethodInvoker(StopCapture));
            this.IntelligentProbeStatusChangedDuringDataCollection = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion
        //----------------------------------------------------------------------
        #region Loading & Saving
        private static List<PreDefinedEngine> LoadPreDefinedEngines()
        {
            try
            {
                const string filename = "CompressionDefinitions.xml";
                const string resFilename = "CompressionDefinitions";

                using (
                    Stream xmlStrm = File.Exists(filename) ? File.OpenRead(filename) : AppResources.GetResourceStream(resFilename, true))
                {
                    if (xmlStrm == null)
                    {
                        return null;
                    }
                    var xmlSerial = new XmlSerializer(typeof (List<PreDefinedEngine>));
                    return xmlSerial.Deserialize(xmlStrm) as List<PreDefinedEngine>;
                }
            }
            catch (ArgumentException)
            {
            }
            return null;
        }
        #endregion
        #region *** Initialisation ***

        /// <summary>
        /// Starts with no probes allowed. Channel 1 then gets either all test-lead probes plus the
        /// two listed probes, when the feature flag is on, or only the default enum value. Channels
        /// C and D are cleared.
        /// </summary>
        private void SetAllowedProbes()
        {
            this.AllowedIntelligentProbes = new AllowedIntelligentProbes(null, null, null, null);
            if (FeaturesLookup.GetInstance().GetFeatureBool("CompressionTestAllowTestLeadsAndCurrentClamp", false))
            {
                IEnumerable<VelbebexConnectProbe> ch1VelbebexConnectProbs = AllowedIntelligentProbes.AllTestLeadVelbebexConnectProbes
                    .Concat(new[]
                    {
                        VelbebexConnectProbe.CL10INDXL,
                        VelbebexConnectProbe.PV103
                    });
                this.AllowedIntelligentProbes.SetAllowedProbeForChannel(1, ch1VelbebexConnectProbs);
            }
            else
            {
                this.AllowedIntelligentProbes.SetAllowedProbeForChannel(1,
                    new[] {default(VelbebexConnectProbe)});
            }

            this.AllowedIntelligentProbes.SetAllowedProbeForChannelCToNull();
            this.AllowedIntelligentProbes.SetAllowedProbeForChannelDToNull();
        }

        /// <summary>
        /// Designer-style layout. A three-row table holds the raw data button, a horizontal split
        /// with the signal view above the bar graph, and a bottom row of controls and the result
        /// label. Every control event handler in the class is wired here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var grid = new Grid();
            var signalRangeX = new RangeD();
            var barGraphRangeY = new RangeD();
            _timer = new System.Windows.Forms.Timer(components);
            _menuSignal = new ContextMenuStrip(components);
            _menuSignalZoomOut = new ToolStripMenuItem();
            _menuSignalClose = new ToolStripMenuItem();
            _menuSignalView = new ToolStripMenuItem();
            _menuSignalViewRaw = new ToolStripMenuItem();
            _menuSignalViewLPsignal = new ToolStripMenuItem();
            _menuSignalViewNormal = new ToolStripMenuItem();
            _menuBarGraph = new ContextMenuStrip(components);
            _menuBarGraphSignal = new ToolStripMenuItem();
            _tableLayoutPanel1 = new TableLayoutPanel();
            _splitContainer1 = new SplitContainer();
            _tableLayoutPanel2 = new TableLayoutPanel();
            _flowLayoutPanel1 = new FlowLayoutPanel();
            _buttonStartStop = new Button();
            _buttonRefresh = new Button();
            _buttonPressureSensor = new Button();
            _buttonCylCnt3 = new Button();
            _buttonCylCnt4 = new Button();
            _buttonCylCnt5 = new Button();
            _buttonCylCnt6 = new Button();
            _buttonCylCnt8 = new Button();
            _buttonCylCnt10 = new Button();
            _buttonCylCnt12 = new Button();
            _buttonPressureIndex = new ButtonSelector();
            _preDefineEngineComboBox = new ComboBox();
            _buttonFiringOrder = new SelectFiringOrder();
            _rpmMeter = new RpmMeter();
            _labelResult = new Label();
            _rawDataButton = new Button();
            _signalView = new CompressionSignalView();
            _bargraph = new CompressionBarGraphView();
            _menuSignal.SuspendLayout();
            _menuBarGraph.SuspendLayout();
            _tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)_splitContainer1).BeginInit();
            _splitContainer1.Panel1.SuspendLayout();
            _splitContainer1.Panel2.SuspendLayout();
            _splitContainer1.SuspendLayout();
            _tableLayoutPanel2.SuspendLayout();
            _flowLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // _timer
            // 
            _timer.Tick += Timer_Tick;
            // 
            // _menuSignal
            // 
            _menuSignal.Items.AddRange(new ToolStripItem[] {_menuSignalZoomOut, _menuSignalClose, _menuSignalView});
            _menuSignal.Name = "_menuSignal";
            _menuSignal.Size = new Size(130, 48);
            // 
            // _menuSignalClose
            // 
            _menuSignalClose.Enabled = true;
            _menuSignalClose.Name = "_menuSignalClose";
            _menuSignalClose.Size = new Size(129, 22);
            _menuSignalClose.Text = Resources.CaptionClose;
            _menuSignalClose.Click += MenuSignalClose_Click;
            // 
            // _menuSignalZoomOut
            // 
            _menuSignalZoomOut.Enabled = false;
            _menuSignalZoomOut.Name = "_menuSignalZoomOut";
            _menuSignalZoomOut.Size = new Size(129, 22);
            _menuSignalZoomOut.Text = Resources.CaptionZoomOut;
            _menuSignalZoomOut.Click += MenuSignalZoomOut_Click;
            // 
            // _menuSignalView
            // 
            _menuSignalView.DropDownItems.AddRange(new ToolStripItem[] {_menuSignalViewRaw, _menuSignalViewLPsignal, _menuSignalViewNormal});
            _menuSignalView.Name = "_menuSignalView";
            _menuSignalView.Size = new Size(129, 22);
            _menuSignalView.Text = Resources.CaptionView;
            // 
            // _menuSignalViewRaw
            // 
            _menuSignalViewRaw.Name = "_menuSignalViewRaw";
            _menuSignalViewRaw.Size = new Size(195, 22);
            _menuSignalViewRaw.Text = Resources.CaptionRawSignal;
            _menuSignalViewRaw.Click += MenuSignalViewRaw_Click;
            // 
            // _menuSignalViewLPsignal
            // 
            _menuSignalViewLPsignal.Name = "_menuSignalViewLPsignal";
            _menuSignalViewLPsignal.Size = new Size(195, 22);
            _menuSignalViewLPsignal.Text = Resources.CaptionLPFilteredSignal;
            _menuSignalViewLPsignal.Click += MenuSignalViewLPsignal_Click;
            // 
            // _menuSignalViewNormal
            // 
            _menuSignalViewNormal.Name = "_menuSignalViewNormal";
            _menuSignalViewNormal.Size = new Size(195, 22);
            _menuSignalViewNormal.Text = Resources.CaptionChannelBCompression;
            _menuSignalViewNormal.Click += MenuSignalViewNormal_Click;
            // 
            // _menuBarGraph
            // 
            _menuBarGraph.Items.AddRange(new ToolStripItem[] {_menuBarGraphSignal});
            _menuBarGraph.Name = "_menuBarGraph";
            _menuBarGraph.Size = new Size(107, 26);
            // 
            // _menuBarGraphSignal
            // 
            _menuBarGraphSignal.Name = "_menuBarGraphSignal";
            _menuBarGraphSignal.Size = new Size(106, 22);
            _menuBarGraphSignal.Text = Resources.CaptionSignal;
            _menuBarGraphSignal.Click += MenuBarGraphSignal_Click;
            // 
            // _tableLayoutPanel1
            // 
            _tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _tableLayoutPanel1.ColumnCount = 1;
            _tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _tableLayoutPanel1.Controls.Add(_splitContainer1, 0, 1);
            _tableLayoutPanel1.Controls.Add(_tableLayoutPanel2, 0, 2);
            _tableLayoutPanel1.Controls.Add(_rawDataButton, 0, 0);
            _tableLayoutPanel1.Location = new Point(0, 0);
            _tableLayoutPanel1.Name = "_tableLayoutPanel1";
            _tableLayoutPanel1.RowCount = 3;
            _tableLayoutPanel1.RowStyles.Add(new RowStyle());
            _tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            _tableLayoutPanel1.RowStyles.Add(new RowStyle());
            _tableLayoutPanel1.Size = new Size(919, 578);
            _tableLayoutPanel1.TabIndex = 2;
            // 
            // _splitContainer1
            // 
            _splitContainer1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            _splitContainer1.Location = new Point(3, 32);
            _splitContainer1.Name = "_splitContainer1";
            _splitContainer1.Orientation = Orientation.Horizontal;
            _splitContainer1.Panel1.Controls.Add(_signalView);
            _splitContainer1.Panel1MinSize = 0;
            _splitContainer1.Panel2.Controls.Add(_bargraph);
            _splitContainer1.Size = new Size(913, 462);
            _splitContainer1.SplitterDistance = 166;
            _splitContainer1.TabIndex = 6;
            // 
            // _tableLayoutPanel2
            // 
            _tableLayoutPanel2.ColumnCount = 2;
            _tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            _tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 441F));
            _tableLayoutPanel2.Controls.Add(_flowLayoutPanel1, 0, 0);
            _tableLayoutPanel2.Controls.Add(_labelResult, 1, 0);
            _tableLayoutPanel2.Dock = DockStyle.Fill;
            _tableLayoutPanel2.Location = new Point(0, 497);
            _tableLayoutPanel2.Margin = new Padding(0);
            _tableLayoutPanel2.Name = "_tableLayoutPanel2";
            _tableLayoutPanel2.RowCount = 1;
            _tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 132F));
            _tableLayoutPanel2.Size = new Size(919, 81);
            _tableLayoutPanel2.TabIndex = 7;
            // 
            // _flowLayoutPanel1
            // 
            _flowLayoutPanel1.AutoSize = true;
            _flowLayoutPanel1.Controls.Add(_buttonStartStop);
            _flowLayoutPanel1.Controls.Add(_buttonRefresh);
            _flowLayoutPanel1.Controls.Add(_buttonPressureSensor);
            _flowLayoutPanel1.Controls.Add(_buttonCylCnt3);
            _flowLayoutPanel1.Controls.Add(_buttonCylCnt4);
            _flowLayoutPanel1.Controls.Add(_buttonCylCnt5);
            _flowLayoutPanel1.Controls.Add(_buttonCylCnt6);
            _flowLayoutPanel1.Controls.Add(_buttonCylCnt8);
            _flowLayoutPanel1.Controls.Add(_buttonCylCnt10);
            _flowLayoutPanel1.Controls.Add(_buttonCylCnt12);
            _flowLayoutPanel1.Controls.Add(_buttonPressureIndex);
            _flowLayoutPanel1.Controls.Add(_preDefineEngineComboBox);
            _flowLayoutPanel1.Controls.Add(_buttonFiringOrder);
            _flowLayoutPanel1.Controls.Add(_rpmMeter);
            _flowLayoutPanel1.Location = new Point(0, 0);
            _flowLayoutPanel1.Margin = new Padding(0);
            _flowLayoutPanel1.Name = "_flowLayoutPanel1";
            _flowLayoutPanel1.Size = new Size(462, 74);
            _flowLayoutPanel1.TabIndex = 6;
            // 
            // _buttonStartStop
            // 
            _buttonStartStop.ImeMode = ImeMode.NoControl;
            _buttonStartStop.Location = new Point(3, 3);
            _buttonStartStop.Name = "_buttonStartStop";
            _buttonStartStop.Size = new Size(64, 30);
            _buttonStartStop.TabIndex = 0;
            _buttonStartStop.Text = Resources.CaptionStart;
            _buttonStartStop.UseVisualStyleBackColor = true;
            _buttonStartStop.Click += ButtonStartStop_Click;
            // 
            // _buttonRefresh
            // 
            _buttonRefresh.ImeMode = ImeMode.NoControl;
            _buttonRefresh.Location = new Point(73, 3);
            _buttonRefresh.Name = "_buttonRefresh";
            _buttonRefresh.Size = new Size(64, 30);
            _buttonRefresh.TabIndex = 21;
            _buttonRefresh.Text = Resources.CaptionRefresh;
            _buttonRefresh.UseVisualStyleBackColor = true;
            _buttonRefresh.Click += ButtonRefresh_Click;
            // 
            // _buttonPressureSensor
            // 
            _buttonPressureSensor.ImeMode = ImeMode.NoControl;
            _buttonPressureSensor.Location = new Point(143, 3);
            _buttonPressureSensor.Name = "_buttonPressureSensor";
            _buttonPressureSensor.Size = new Size(64, 30);
            _buttonPressureSensor.TabIndex = 20;
            _buttonPressureSensor.Text = Resources.CaptionPressure;
            _buttonPressureSensor.UseVisualStyleBackColor = true;
            _buttonPressureSensor.Click += ButtonPressureSensor_Click;
            // 
            // _buttonCylCnt3
            // 
            _buttonCylCnt3.AutoSize = true;
            _buttonCylCnt3.ImeMode = ImeMode.NoControl;
            _buttonCylCnt3.Location = new Point(213, 3);
            _buttonCylCnt3.Name = "_buttonCylCnt3";
            _buttonCylCnt3.Size = new Size(30, 30);
            _buttonCylCnt3.TabIndex = 19;
            _buttonCylCnt3.Text = "3";
            _buttonCylCnt3.UseVisualStyleBackColor = true;
            _buttonCylCnt3.Click += ButtonCylinderCount_Click;
            // 
            // _buttonCylCnt4
            // 
            _buttonCylCnt4.AutoSize = true;
            _buttonCylCnt4.ImeMode = ImeMode.NoControl;
            _buttonCylCnt4.Location = new Point(249, 3);
            _buttonCylCnt4.Name = "_buttonCylCnt4";
            _buttonCylCnt4.Size = new Size(30, 30);
            _buttonCylCnt4.TabIndex = 13;
            _buttonCylCnt4.Text = "4";
            _buttonCylCnt4.UseVisualStyleBackColor = true;
            _buttonCylCnt4.Click += ButtonCylinderCount_Click;
            // 
            // _buttonCylCnt5
            // 
            _buttonCylCnt5.AutoSize = true;
            _buttonCylCnt5.ImeMode = ImeMode.NoControl;
            _buttonCylCnt5.Location = new Point(285, 3);
            _buttonCylCnt5.Name = "_buttonCylCnt5";
            _buttonCylCnt5.Size = new Size(30, 30);
            _buttonCylCnt5.TabIndex = 14;
            _buttonCylCnt5.Text = "5";
            _buttonCylCnt5.UseVisualStyleBackColor = true;
            _buttonCylCnt5.Click += ButtonCylinderCount_Click;
            // 
            // _buttonCylCnt6
            // 
            _buttonCylCnt6.AutoSize = true;
            _buttonCylCnt6.ImeMode = ImeMode.NoControl;
            _buttonCylCnt6.Location = new Point(321, 3);
            _buttonCylCnt6.Name = "_buttonCylCnt6";
            _buttonCylCnt6.Size = new Size(30, 30);
            _buttonCylCnt6.TabIndex = 15;
            _buttonCylCnt6.Text = "6";
            _buttonCylCnt6.UseVisualStyleBackColor = true;
            _buttonCylCnt6.Click += ButtonCylinderCount_Click;
            // 
            // _buttonCylCnt8
            // 
            _buttonCylCnt8.AutoSize = true;
            _buttonCylCnt8.ImeMode = ImeMode.NoControl;
            _buttonCylCnt8.Location = new Point(357, 3);
            _buttonCylCnt8.Name = "_buttonCylCnt8";
            _buttonCylCnt8.Size = new Size(30, 30);
            _buttonCylCnt8.TabIndex = 16;
            _buttonCylCnt8.Text = "8";
            _buttonCylCnt8.UseVisualStyleBackColor = true;
            _buttonCylCnt8.Click += ButtonCylinderCount_Click;
            // 
            // _buttonCylCnt10
            // 
            _buttonCylCnt10.AutoSize = true;
            _buttonCylCnt10.ImeMode = ImeMode.NoControl;
            _buttonCylCnt10.Location = new Point(393, 3);
            _buttonCylCnt10.Name = "_buttonCylCnt10";
            _buttonCylCnt10.Size = new Size(30, 30);
            _buttonCylCnt10.TabIndex = 17;
            _buttonCylCnt10.Text = "10";
            _buttonCylCnt10.UseVisualStyleBackColor = true;
            _buttonCylCnt10.Click += ButtonCylinderCount_Click;
            // 
            // _buttonCylCnt12
            // 
            _buttonCylCnt12.AutoSize = true;
            _buttonCylCnt12.ImeMode = ImeMode.NoControl;
            _buttonCylCnt12.Location = new Point(429, 3);
            _buttonCylCnt12.Name = "_buttonCylCnt12";
            _buttonCylCnt12.Size = new Size(30, 30);
            _buttonCylCnt12.TabIndex = 18;
            _buttonCylCnt12.Text = "12";
            _buttonCylCnt12.UseVisualStyleBackColor = true;
            _buttonCylCnt12.Click += ButtonCylinderCount_Click;
            // 
            // _buttonPressureIndex
            // 
            _buttonPressureIndex.ImeMode = ImeMode.NoControl;
            _buttonPressureIndex.Location = new Point(3, 39);
            _buttonPressureIndex.Name = "_buttonPressureIndex";
            _buttonPressureIndex.SelectedIndex = -1;
            _buttonPressureIndex.Size = new Size(64, 30);
            _buttonPressureIndex.TabIndex = 25;
            _buttonPressureIndex.Text = "Relative";
            _buttonPressureIndex.UseVisualStyleBackColor = true;
            _buttonPressureIndex.Visible = false;
            _buttonPressureIndex.SelectedIndexChanged += ButtonPressureIndex_SelectedIndexChanged;
            // 
            // _preDefineEngineComboBox
            // 
            _preDefineEngineComboBox.Anchor = AnchorStyles.Left;
            _preDefineEngineComboBox.FormattingEnabled = true;
            _preDefineEngineComboBox.Location = new Point(73, 44);
            _preDefineEngineComboBox.Name = "_preDefineEngineComboBox";
            _preDefineEngineComboBox.Size = new Size(141, 21);
            _preDefineEngineComboBox.TabIndex = 29;
            _preDefineEngineComboBox.Visible = false;
            _preDefineEngineComboBox.SelectedIndexChanged += PreDefineEngineComboBox_SelectedIndexChanged;
            // 
            // _buttonFiringOrder
            // 
            _buttonFiringOrder.CylinderCount = 0;
            _buttonFiringOrder.ImeMode = ImeMode.NoControl;
            _buttonFiringOrder.Location = new Point(220, 39);
            _buttonFiringOrder.Name = "_buttonFiringOrder";
            _buttonFiringOrder.Size = new Size(75, 30);
            _buttonFiringOrder.TabIndex = 24;
            _buttonFiringOrder.Text = "1-3-4-2";
            _buttonFiringOrder.UseVisualStyleBackColor = true;
            _buttonFiringOrder.Visible = false;
            // 
            // _rpmMeter
            // 
            _rpmMeter.BackColor = Color.Gray;
            _rpmMeter.BorderStyle = BorderStyle.FixedSingle;
            _rpmMeter.DisplayUnit = Resources.CompressionTestRpm;
            _rpmMeter.ErrorMessage = Resources.CompressionTestNotDetected;
            _rpmMeter.Font = new Font("Arial", 24F);
            _rpmMeter.ForeColor = Color.Black;
            _rpmMeter.Location = new Point(301, 39);
            _rpmMeter.Name = "_rpmMeter";
            _rpmMeter.Size = new Size(138, 32);
            _rpmMeter.TabIndex = 26;
            // 
            // _labelResult
            // 
            _labelResult.BackColor = SystemColors.Window;
            _labelResult.BorderStyle = BorderStyle.FixedSingle;
            _labelResult.Font = new Font("Microsoft Sans Serif", 9.75F);
            _labelResult.ImeMode = ImeMode.NoControl;
            _labelResult.Location = new Point(481, 3);
            _labelResult.Margin = new Padding(3);
            _labelResult.Name = "_labelResult";
            _labelResult.Size = new Size(435, 71);
            _labelResult.TabIndex = 8;
            _labelResult.Click += LabelResult_Click;
            // 
            // _rawDataButton
            // 
            _rawDataButton.AutoSize = true;
            _rawDataButton.Location = new Point(3, 3);
            _rawDataButton.Name = "_rawDataButton";
            _rawDataButton.Size = new Size(109, 23);
            _rawDataButton.TabIndex = 8;
            _rawDataButton.Text = "Display Raw Data";
            _rawDataButton.UseVisualStyleBackColor = true;
            _rawDataButton.Click += RawDataButton_Click;
            // 
            // _signalView
            // 
            _signalView.AutoScale = false;
            _signalView.AutoScaleX = false;
            _signalView.AutoScaleY = false;
            _signalView.BackColor = Color.White;
            _signalView.BorderStyle = BorderStyle.FixedSingle;
            _signalView.ChannelBackColor = Color.White;
            _signalView.ChannelCount = 1;
            _signalView.ChannelLayout = default(ChannelLayouts);
            _signalView.ContextMenuStrip = _menuSignal;
            _signalView.CurrentView = SignalViews.RawSignal;
            _signalView.Dock = DockStyle.Fill;
            _signalView.ForeColor = Color.Black;
            grid.Color = Color.LightGray;
            grid.DashStyle = DashStyle.Solid;
            grid.Visible = true;
            _signalView.Grid = grid;
            _signalView.GridVisible = true;
            _signalView.Location = new Point(0, 0);
            _signalView.MasterYAxis = 1;
            _signalView.MouseMode = default(MouseModes);
            _signalView.MouseZooming = ScrollBars.None;
            _signalView.Name = "_signalView";
            _signalView.Padding = new Padding(5);
            signalRangeX.High = 1D;
            signalRangeX.Length = 1D;
            signalRangeX.Low = 0D;
            _signalView.RangeX = signalRangeX;
            _signalView.ShowXAxis = true;
            _signalView.ShowYAxis = true;
            _signalView.Signal = null;
            _signalView.Size = new Size(913, 166);
            _signalView.TabIndex = 1;
            _signalView.XAxisColor = SystemColors.ControlText;
            _signalView.MouseInteractable = true;
            _signalView.MouseZoomed += SignalView_MouseZoomed;
            // 
            // _bargraph
            // 
            _bargraph.BackColor = SystemColors.Window;
            _bargraph.ContextMenuStrip = _menuBarGraph;
            _bargraph.Dock = DockStyle.Fill;
            _bargraph.ErrorMessage = "Error Cannot Process Data";
            _bargraph.ErrorOccurred = false;
            _bargraph.Location = new Point(0, 0);
            _bargraph.Name = "_bargraph";
            _bargraph.Padding = new Padding(5);
            barGraphRangeY.High = 1D;
            barGraphRangeY.Length = 1D;
            barGraphRangeY.Low = 0D;
            _bargraph.AccelRangeY = barGraphRangeY;
            _bargraph.ShowStats = false;
            _bargraph.Size = new Size(913, 292);
            _bargraph.TabIndex = 3;
            _bargraph.AccelUnit = null;
            _bargraph.ShrinkTextToFit = true;
            // 
            // CompressionTest
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_tableLayoutPanel1);
            Name = "CompressionTest";
            Size = new Size(919, 578);
            _menuSignal.ResumeLayout(false);
            _menuBarGraph.ResumeLayout(false);
            _tableLayoutPanel1.ResumeLayout(false);
            _tableLayoutPanel1.PerformLayout();
            _splitContainer1.Panel1.ResumeLayout(false);
            _splitContainer1.Panel2.ResumeLayout(false);
            ((ISupportInitialize)_splitContainer1).EndInit();
            _splitContainer1.ResumeLayout(false);
            _tableLayoutPanel2.ResumeLayout(false);
            _tableLayoutPanel2.PerformLayout();
            _flowLayoutPanel1.ResumeLayout(false);
            _flowLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Adds the engine objects themselves, so the combobox shows each one's `ToString`. Callers
        /// must only call this when `_preDefinedEngines` is not null.
        /// </summary>
        private void FillPreDefinedEngines()
        {
            _preDefineEngineComboBox.Items.Clear();
            foreach (var pe in _preDefinedEngines)
            {
                _preDefineEngineComboBox.Items.Add(pe);
            }
        }

        /// <summary>
        /// Changes nothing if an engine is already selected or the list is empty. This keeps a
        /// selection made earlier, for example by `SetArguments`.
        /// </summary>
        private void SelectFirstPreDefinedEngine()
        {
            if (_preDefineEngineComboBox.SelectedIndex < 0)
            {
                if (_preDefineEngineComboBox.Items.Count > 0)
                {
                    _preDefineEngineComboBox.SelectedIndex = 0;
                }
            }
        }
        
        #region *** Interface ***
        #region Engine Stats
        /// <summary>
        /// The timer is disabled on entry so ticks never overlap while a block is processed. It is
        /// re-armed only when the monitor is not yet ready. Any exception stops the capture.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            try
            {
                _timer.Enabled = false;
                Signal[] data = _converter.GetData();

                if (_signalView.CurrentView == SignalViews.RawSignal)
                {
                    if (_rawSignal == null)
                    {
                        // Room for Rate × 100 samples; for example, a rate of 20000 gives a
                        // capacity of 2000000. The length is set to 0 so that writes start from
                        // empty.
                        int capacity = (int) (_converter.TimeBase.Rate*100);
                        _rawSignal = (Signal1) data[0].CloneEmpty(capacity);
                        _rawSignal.Length = 0;
                        _signalView.Channel[0].Signal = _rawSignal;
                    }

                    // Appends the new block to the raw buffer.
                    _rawSignal.WriteC(data[0].Data);

                    // Scrolls the view: if the newest sample is at 14.2, the visible range is 8.2
                    // to 14.2.
                    _signalView.RangeX = new RangeD(_rawSignal.RangeX.High - SignalWindowSeconds, _rawSignal.RangeX.High);
                }

                _monitor.Load(data); // Process

                if (_indicatorForm != null)
                {
                    // Shows the monitor's current stage and duration in the progress window.
                    _indicatorForm.Message = _monitor.Name;
                    _indicatorForm.Progress = _monitor.Duration;
                }

                // Not enough data yet, so the timer is re-armed to wait for the next block.
                if (!_monitor.IsReady)
                {
                    _timer.Enabled = true;
                    return;
                }

                if (_useSound)
                {
                    SystemSounds.Exclamation.Play();
                }
                OnMessage(this, new MessageEventArgs(Resources.MessageAnalysingData));
                if (_indicatorForm != null)
                {
                    _indicatorForm.Message = Resources.MessageAnalysingData;
                    _indicatorForm.Progress = 100;
                }
                // Once ready, the first two monitor signals become channels A and B. The casts
                // throw if they are not `SignalS`, which the outer catch turns into `StopCapture`.
                _arguments.TimeOfCapture = DateTime.Now;
                _arguments.ChannelA = (SignalS) _monitor.Signals[0];
                _arguments.ChannelB = (SignalS) _monitor.Signals[1];
                // The converter is stopped before analysis so no more data arrives.
                _converter.Stop();

                // `Analyse` only starts the worker; the result is shown later by
                // `AnalysisWorker_RunWorkerCompleted`. The `finally` closes the progress window
                // even if starting the worker throws.
                try
                {
                    Analyse();
                }
                finally
                {
                    _indicatorForm.Close();
                    _indicatorForm.Dispose();
                    _indicatorForm = null;
                }
                _stopped = true;
                UpdateStartStopButton();
            }
            catch (Exception ex)
            {
                // Any failure during a tick is traced and the capture stopped, so the timer stays
                // off.
                Tracer.WriteException(TraceLevel.Error, "Error:", ex);
                StopCapture();
            }
        }

        /// <summary>
        /// Replaces the whole arguments object. If a stored engine number matches a definition and
        /// this changes the combobox selection, the selection handler runs and copies that engine's
        /// parameters into the new arguments.
        /// </summary>
        private void SetArguments(CompressionTestArguments compressionTestArguments)
        {
            _arguments = compressionTestArguments;
            if (_preDefinedEngines != null)
            {
                PreDefinedEngine result = _preDefinedEngines.FirstOrDefault(a => a.Number == _arguments.OemSelectionNumber);
                if (result != null)
                {
                    _preDefineEngineComboBox.SelectedItem = result;
                }
            }
            // The handler is detached from the old popup before a new popup is built around the
            // new arguments object.
            _compensationPopup.UpdateReady -= CompensationPopup_UpdateReady;
            _compensationPopup = new CompensationPopupControls(_arguments);
            _compensationPopup.UpdateReady += CompensationPopup_UpdateReady;
        }

        /// <summary>
        /// Stores the base unit of the chosen pressure unit and re-runs settings and analysis. It
        /// assumes the option value is a `Unit`.
        /// </summary>
        private void PressureUnit_Changed(object sender, EventArgs e)
        {
            var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
            _pressureUnit = ((Unit) commonOptions.Option("unit.pressure").Value).Base;
            UpdateSettings();
        }

        /// <summary>
        /// Mirror of `OnOptionsChange`: writes the current values into the shared options,
        /// refreshes button states, announces the analysis and re-runs `Analyse`. `Analyse` returns
        /// immediately while no `ChannelA` is captured. Almost every settings change goes through
        /// here.
        /// </summary>
        private void UpdateSettings()
        {
            var options = SimpleIoC.Current.Resolve<ICommonOptions>();
            if (options != null)
            {
                if (options.Contains("unit.pressure"))
                {
                    options.Option("unit.pressure").Value = _pressureUnit;
                }
                if (options.Contains("vehicle.engine.cylindercount"))
                {
                    options.Option("vehicle.engine.cylindercount").Value = _arguments.CylinderCount;
                }

                if (options.Contains("vehicle.engine.cylinderdisplacement"))
                {
                    options.Option("vehicle.engine.cylinderdisplacement").Value = _arguments.CylinderDisplacement;
                }

                if (options.Contains("vehicle.engine.compressionratio"))
                {
                    options.Option("vehicle.engine.compressionratio").Value = _arguments.CompressionRatio;
                }
            }
            UpdateCylinderCountButtons();
            UpdatePressureSensorButton();
            UpdatePressureIndexButton();
            OnMessage(this, new MessageEventArgs(Resources.MessageAnalysingData));
            Analyse();
        }

        /// <summary>
        /// Highlights the button matching the cylinder count. A count outside 3, 4, 5, 6, 8, 10 and
        /// 12 leaves all buttons plain.
        /// </summary>
        private void UpdateCylinderCountButtons()
        {
            // Cylinder Count
            _buttonCylCnt3.FlatStyle = _arguments.CylinderCount == 3 ? FlatStyle.Flat : FlatStyle.Standard;
            _buttonCylCnt3.BackColor = _arguments.CylinderCount == 3 ? _selectedButtonColor : _defaultButtonColor;
            _buttonCylCnt4.FlatStyle = _arguments.CylinderCount == 4 ? FlatStyle.Flat : FlatStyle.Standard;
            _buttonCylCnt4.BackColor = _arguments.CylinderCount == 4 ? _selectedButtonColor : _defaultButtonColor;
            _buttonCylCnt5.FlatStyle = _arguments.CylinderCount == 5 ? FlatStyle.Flat : FlatStyle.Standard;
            _buttonCylCnt5.BackColor = _arguments.CylinderCount == 5 ? _selectedButtonColor : _defaultButtonColor;
            _buttonCylCnt6.FlatStyle = _arguments.CylinderCount == 6 ? FlatStyle.Flat : FlatStyle.Standard;
            _buttonCylCnt6.BackColor = _arguments.CylinderCount == 6 ? _selectedButtonColor : _defaultButtonColor;
            _buttonCylCnt8.FlatStyle = _arguments.CylinderCount == 8 ? FlatStyle.Flat : FlatStyle.Standard;
            _buttonCylCnt8.BackColor = _arguments.CylinderCount == 8 ? _selectedButtonColor : _defaultButtonColor;
            _buttonCylCnt10.FlatStyle = _arguments.CylinderCount == 10 ? FlatStyle.Flat : FlatStyle.Standard;
            _buttonCylCnt10.BackColor = _arguments.CylinderCount == 10 ? _selectedButtonColor : _defaultButtonColor;
            _buttonCylCnt12.FlatStyle = _arguments.CylinderCount == 12 ? FlatStyle.Flat : FlatStyle.Standard;
            _buttonCylCnt12.BackColor = _arguments.CylinderCount == 12 ? _selectedButtonColor : _defaultButtonColor;
        }
        #endregion
        #region Data & Clear

        /// <summary>
        /// Resets the result and all displays. It keeps the captured channels in `_arguments`;
        /// `StartCapture` clears those. The repaint is posted with `BeginInvoke` so it runs after
        /// the current message is handled.
        /// </summary>
        private void ClearData()
        {
            _result = null;
            _bargraph.Data.Clear();
            _bargraph.AccelRangeY = new RangeD(0, 1);
            _labelResult.Text = string.Empty;
            _rpmMeter.Rpm = 0;
            _signalView.Clear();
            Control.BeginInvoke(new MethodInvoker(Refresh));
        }
        
        /// <summary>
        ///   Provides a customized print document for printing out the results.
        /// </summary>
        /// <remarks>
        ///   Requires <c>PrintingSupported</c> to be true.
        /// </remarks>
        /// <seealso cref="PrintingSupported" />
        private CompressionTestPrintDocument CreatePrintDocument()
        {
            return _arguments.ChannelA != null ? new CompressionTestPrintDocument(_result, _bargraph) : null;
        }

        #endregion
        #region Bar Graph

        /// <summary>
        /// Returns green for values at or above 0.94 or at or above `_lowThreshold`, yellow from
        /// `_veryLowThreshold` up, and red below that. With 0.8 and 0.4: 0.85 is green, 0.6 yellow
        /// and 0.3 red.
        /// </summary>
        private Color GetBarColor(double val)
        {
            if (val >= 0.94)
            {
                return Color.FromArgb(255, 0, 180, 0);
            }
            if (val >= _lowThreshold)
            {
                return Color.FromArgb(255, 0, 180, 0);
            }
            if (val >= _veryLowThreshold)
            {
                return Color.Yellow;
            }
            return Color.Red;
        }

        /// <summary>
        /// Checks exactly the view menu item that matches the current view.
        /// </summary>
        private void UpdateViewMenu()
        {
            _menuSignalViewRaw.Checked = _signalView.CurrentView == SignalViews.RawSignal;
            _menuSignalViewLPsignal.Checked = _signalView.CurrentView == SignalViews.LpSignal;
            _menuSignalViewNormal.Checked = _signalView.CurrentView == SignalViews.Normal;
        }

        /// <summary>
        /// Marshals itself onto the UI thread and ignores null. Pressure mode is used when the
        /// sensor flag is set and absolute values exist; otherwise relative values are used. It
        /// fills the bar graph and the result text, and sets `Passed` when no cylinder falls below
        /// the limits.
        /// </summary>
        private void ShowResult(CompressionTestResult result)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<CompressionTestResult>(ShowResult), result);
                return;
            }

            if (result == null)
            {
                return;
            }

            _result = result;

            string engineInfo = string.Empty;

            _bargraph.Data.Clear();

            _signalView.Update(_result); // Signal
            _signalView.AutoScale = true;

            _rpmMeter.Rpm = (int) Math.Round(result.Rpm);

            if ((result.AbsoluteCylinderValues != null) || (result.RelativeCylinderValues != null))
            {
                // The title combines the plugin title with the cylinder count from the analysed
                // arguments.
                _bargraph.Title.Text = string.Format(Resources.CompressionTestCylinders, Descriptor.Title, result.Arguments.CylinderCount);

                // These start as fractions and stay fractions in relative mode. For psi or bar
                // they are replaced by absolute limits in that unit.
                double passThreshold = _lowThreshold;
                double warnThreshold = _veryLowThreshold;

                if (result.Arguments.UsePressureSensor && (result.AbsoluteCylinderValues != null))
                {
                    _bargraph.AccelUnit = _pressureUnit;

                    // `maxIdx` is the index of the strongest reading. Without a sensor, the bar
                    // order starts from it.
                    Unit max = new Pressure(ArrayTools.Max(result.AbsoluteCylinderValues, out int maxIdx));
                    if (_bargraph.AccelUnit == StaticUnits.PressurePsi)
                    {
                        max = (PressurePsi) (Pressure) max;
                        passThreshold = ((PressurePsi) new Pressure(_absoluteBaseThreshold*_lowThreshold)).Value;
                        warnThreshold = ((PressurePsi) new Pressure(_absoluteBaseThreshold*_veryLowThreshold)).Value;
                    }
                    else if (_bargraph.AccelUnit == StaticUnits.PressureBar)
                    {
                        max = (PressureBar) (Pressure) max;
                        passThreshold = ((PressureBar) new Pressure(_absoluteBaseThreshold*_lowThreshold)).Value;
                        warnThreshold = ((PressureBar) new Pressure(_absoluteBaseThreshold*_veryLowThreshold)).Value;
                    }

                    // With a known sensor cylinder, the bars are labelled with real cylinder
                    // numbers instead of letters.
                    bool hasPressureSensor = result.Arguments.UsePressureSensor && (result.Arguments.SensorCylinder >= 0);
                    int[] indexCylinders = new int[result.Arguments.CylinderCount];
                    ArrayTools.SetValue(indexCylinders, -1);

                    if (hasPressureSensor)
                    {
                        Tracer.WriteLine(TraceLevel.Info,
                            $"Pressure sensor is on cylinder {result.Arguments.SensorCylinder + 1}");
                        Tracer.WriteLine(TraceLevel.Info,
                            $"Pressure event index is {result.PressureEventIndex + 1}");

                        // Maps each pressure-event index to a cylinder by walking the firing order
                        // from the sensor cylinder's position. Adding `CylinderCount` keeps the
                        // modulo non-negative. For order 1-3-4-2 stored 0-based as [0,2,3,1],
                        // sensor cylinder 0 and `PressureEventIndex` 2: i=0 gives (0−2+4)%4=2,
                        // which is cylinder index 3, and i=2 gives 0, which is cylinder index 0.
                        for (int i = 0; i < indexCylinders.Length; i++)
                        {
                            int index = result.Arguments.SensorCylinder;
                            FiringOrder firingOrder = result.Arguments.FiringOrder;
                            int position =
                                (firingOrder.GetPositionInFiringOrderForCylinder(index) + (i - result.PressureEventIndex) + result.Arguments.CylinderCount) %
                                result.Arguments.CylinderCount;
                            indexCylinders[i] = firingOrder[position];
                        }

                        Tracer.WriteLine(TraceLevel.Info,
                            "Index    {0}",
                            ArrayTools.ToString(new[] {1, 2, 3, 4, 5, 6, 7, 8}, string.Empty, " ",
                                string.Empty));

                        // The entries are shifted to 1-based numbers only for the trace line and
                        // restored right after, because the lookup below uses 0-based cylinders.
                        for (int i = 0; i < indexCylinders.Length; i++)
                        {
                            indexCylinders[i]++;
                        }
                        Tracer.WriteLine(TraceLevel.Info,
                            "Cylinder {0}",
                            ArrayTools.ToString(indexCylinders, string.Empty, " ", string.Empty));

                        for (int i = 0; i < indexCylinders.Length; i++)
                        {
                            indexCylinders[i]--;
                        }

                        maxIdx = result.PressureEventIndex - result.Arguments.FiringOrder.GetPositionInFiringOrderForCylinder(result.Arguments.SensorCylinder);
                    }

                    // Leaves 10% headroom above the highest bar: a maximum of 150 gives an axis of
                    // 0 to 165.
                    _bargraph.AccelRangeY = new RangeD(0, max.Value * 1.1);

                    var dsensors = new List<string>();
                    var lsensors = new List<string>();

                    // Letter labels for runs without a sensor, one per cylinder up to twelve.
                    string[] cylinder = new[] {"A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L"};

                    // The base threshold is converted to the display unit. Bars at or above it are
                    // green, below `warnThreshold` red, and yellow in between.
                    Unit threshold = new Pressure(_absoluteBaseThreshold);

                    if (_bargraph.AccelUnit == StaticUnits.PressurePsi)
                    {
                        threshold = (PressurePsi) (Pressure) threshold;
                    }
                    else if (_bargraph.AccelUnit == StaticUnits.PressureBar)
                    {
                        threshold = (PressureBar) (Pressure) threshold;
                    }

                    // Without a sensor, bars start at the strongest reading and wrap: 4 values
                    // with `maxIdx` 2 give the order 2,3,0,1, labelled A to D. With a sensor,
                    // cylinder i uses the event index mapped to it, is labelled i+1, and the
                    // sensor cylinder gets "(P)".
                    for (int i = 0; i < result.AbsoluteCylinderValues.Length; i++)
                    {
                        int dsensor = (maxIdx + i) % result.AbsoluteCylinderValues.Length;
                        string cyld = cylinder[i];
                        if (hasPressureSensor)
                        {
                            dsensor = Array.IndexOf(indexCylinders, i);
                            cyld = (i + 1).ToString();
                            if (i == result.Arguments.SensorCylinder)
                            {
                                cyld += " (P)";
                            }

                            Tracer.WriteLine(TraceLevel.Info,
                                string.Format(Resources.CompressionTestCylinderIsAtIndex, i + 1, dsensor + 1));
                        }
                        Unit absval = new Pressure(result.AbsoluteCylinderValues[dsensor]);
                        if (_bargraph.AccelUnit == StaticUnits.PressurePsi)
                        {
                            absval = (PressurePsi) (Pressure) absval;
                        }
                        else if (_bargraph.AccelUnit == StaticUnits.PressureBar)
                        {
                            absval = (PressureBar) (Pressure) absval;
                        }
                        _labelResult.Text = string.Format(Resources.MessagePartAllCylindersAbove, _pressureUnit.ToString(threshold.Value, "0"));

                        var data = new BarGraphData(absval.Value, cyld, absval.Value >= threshold.Value
                            ? Color.FromArgb(255, 0, 180, 0)
                            : absval.Value < warnThreshold ? Color.Red : Color.Yellow);
                        _bargraph.Data.Add(data);
                        if (absval.Value < warnThreshold)
                        {
                            lsensors.Add(cyld);
                        }
                        else if (absval.Value < threshold.Value)
                        {
                            dsensors.Add(cyld);
                        }
                    }

                    // Very-low cylinders take precedence in the summary over low ones. Only when
                    // neither list has entries is the result marked passed.
                    if (lsensors.Count > 0)
                    {
                        string test = string.Format(lsensors.Count == 1 ? Resources.MessageCylinderZeroIsOne : Resources.MessageCylindersZeroAreOne,ArrayTools.ToString(lsensors.ToArray(), string.Empty, ",", string.Empty),Resources.MessageVeryLow);
                        _labelResult.Text = test + "\n" + Resources.MessagePartApprox;
                    }
                    else if (dsensors.Count > 0)
                    {
                        _labelResult.Text = string.Format(dsensors.Count == 1 ? Resources.MessageCylinderZeroIsOne : Resources.MessageCylindersZeroAreOne, ArrayTools.ToString(dsensors.ToArray(), string.Empty, ",", string.Empty), Resources.MessagePartLow) + "\n" + Resources.MessagePartApprox;
                    }
                    else
                    {
                        _labelResult.Text = string.Format(Resources.MessagePartAllCylindersAbove, _pressureUnit.ToString(threshold.Value, "0"));
                        result.Passed = true;
                    }
                }
                else if (result.RelativeCylinderValues != null)
                {
                    // Relative mode plots fractions on a 0 to 1 percentage axis, coloured by
                    // `GetBarColor`.
                    _bargraph.AccelUnit = StaticUnits.Percentage;

                    int maxIdx;
                    ArrayTools.Max(result.RelativeCylinderValues, out maxIdx);
                    _bargraph.AccelRangeY = new RangeD(0, 1);

                    var dsensors = new List<char>();
                    var lsensors = new List<char>();

                    for (int i = 0; i < result.RelativeCylinderValues.Length; i++)
                    {
                        // Same rotation as pressure mode: the letter A always goes to the highest
                        // relative value.
                        int dsensor = (maxIdx + i) % result.RelativeCylinderValues.Length;
                        char cyld = (char) ('A' + i);
                        var data = new BarGraphData(result.RelativeCylinderValues[dsensor], cyld.ToString(),
                            GetBarColor(result.RelativeCylinderValues[dsensor]));
                        _bargraph.Data.Add(data);
                        if (result.RelativeCylinderValues[dsensor] < warnThreshold)
                        {
                            lsensors.Add(cyld);
                        }
                        else if (result.RelativeCylinderValues[dsensor] < passThreshold)
                        {
                            dsensors.Add(cyld);
                        }
                    }

                    // Same precedence as pressure mode: very low first, then low, otherwise pass
                    // with the low fraction shown as a percentage.
                    if (lsensors.Count > 0)
                    {
                        string test = string.Format(lsensors.Count == 1 ? Resources.MessageCylinderZeroIsOne : Resources.MessageCylindersZeroAreOne,
                            ArrayTools.ToString(lsensors.ToArray(), string.Empty, ",", string.Empty), Resources.MessageVeryLow);
                        _labelResult.Text = test + "\n" + Resources.MessagePartApprox;
                    }
                    else if (dsensors.Count > 0)
                    {
                        string test = string.Format(dsensors.Count == 1 ? Resources.MessageCylinderZeroIsOne : Resources.MessageCylindersZeroAreOne,
                            ArrayTools.ToString(dsensors.ToArray(), string.Empty, ",", string.Empty), Resources.MessagePartLow);
                        _labelResult.Text = test + "\n" + Resources.MessagePartApprox;
                    }
                    else
                    {
                        _labelResult.Text = string.Format(Resources.MessagePartAllCylindersAbove, StaticUnits.Percentage.ToString(passThreshold, "0"));
                        result.Passed = true;
                    }
                }
            }
            // Appends cylinder count, rounded RPM and cycle count to the label, and also raises
            // the same text as a message.
            engineInfo +=
                string.Format(Resources.CompressionTestAllStats, result.Arguments.CylinderCount,
                    Math.Round(result.Rpm), result.CycleCount);
            _labelResult.Text += Environment.NewLine + engineInfo;

            Control.BeginInvoke(new MethodInvoker(Refresh));

            OnMessage(this, new MessageEventArgs(engineInfo));
        }
        #endregion
        #endregion
        #region Events

        #region Start/Stop/Refresh/Clear

        /// <summary>
        /// Does nothing without a converter. It builds a new monitor, starts the converter and
        /// prepares the raw view. On failure it reports the error and returns with `_stopped` still
        /// true. On success `ShowDialog` blocks here while timer ticks run on its message loop,
        /// until `Timer_Tick` or `StopCapture` closes the window.
        /// </summary>
        private void StartCapture()
        {
            if (_converter != null)
            {
                try
                {
                    _monitor = new CompressionMonitor(SignalWindowSeconds)
                             {
                                 BeepEnabled = _useSound
                             };

                    _converter.Start();
                    switch (_signalView.CurrentView)
                    {
                        case SignalViews.RawSignal:
                            // Clearing the buffer makes the first tick build a new one sized from
                            // the converter's time base.
                            _rawSignal = null;
                            _signalView.Title.Text = Resources.CaptionRawVoltage;
                            _signalView.LabelX.Text = Resources.CaptionTime;
                            _signalView.AxesY.Clear();
                            _signalView.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black,
                                         ContentAlignment.MiddleRight);
                            _signalView.ChannelCount = 1;
                            _signalView.Channel[0].AxisYIndex = 0;
                            _signalView.Channel[0].Pen = Pens.Black;
                            _signalView.Channel[0].Signal = null;
                            _signalView.Marker.Clear();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(TraceLevel.Error, "Error:" + Resources.MessageCouldNotCaptureSignal, ex);
                    MessageBox.Show(this, Resources.MessageCouldNotCaptureSignal, Descriptor.Name, MessageBoxButtons.OK,
                                    MessageBoxIcon.Error);
                    _arguments.ChannelA = null;
                    return;
                }

                // Old channels are cleared so `Analyse` and `HasData` do not use a previous
                // capture while the new one runs.
                _arguments.ChannelA = null;
                _arguments.ChannelB = null;

                _stopped = false;
                _indicatorForm = new IndicatorForm();
                _indicatorForm.Cancel += IndicatorForm_Cancel;
                // Centres the progress window over the parent form.
                _indicatorForm.Left = ParentForm.Left + (ParentForm.Width - _indicatorForm.Width)/2;
                _indicatorForm.Top = ParentForm.Top + (ParentForm.Height - _indicatorForm.Height)/2;
                _timer.Enabled = true;
                _indicatorForm.ShowDialog(ParentForm);
            }
            UpdateStartStopButton();
        }

        /// <summary>
        /// Closing through Cancel stops the capture and reports the interruption to the host.
        /// </summary>
        private void IndicatorForm_Cancel(object sender, EventArgs e)
        {
            StopCapture();
            OnMessage(this, new MessageEventArgs(Resources.MessageUserInterrupted));
        }

        /// <summary>
        /// Safe to call when already stopped. Closing the progress window ends the modal loop in
        /// `StartCapture`, and `DoEvents` lets that close be processed before the converter is
        /// stopped.
        /// </summary>
        private void StopCapture()
        {
            _timer.Enabled = false;
            if (_indicatorForm != null)
            {
                _indicatorForm.Close();
                _indicatorForm.Dispose();
                _indicatorForm = null;
                Application.DoEvents();
            }
            _converter?.Stop();
            _stopped = true;
            UpdateStartStopButton();
        }

        #endregion

        /// <summary>
        /// Requires a captured `ChannelA`. A request made while a run is busy is dropped, not
        /// queued. Each run uses a new worker, with the shared arguments object passed as its
        /// argument.
        /// </summary>
        private void Analyse()
        {
            if (_arguments.ChannelA == null)
            {
                return;
            }

            if (_analysisWorker != null && _analysisWorker.IsBusy)
            {
                return;
            }

            if (_analysisWorker != null)
            {
                _analysisWorker.RunWorkerCompleted -= AnalysisWorker_RunWorkerCompleted;
            }
            _analysisWorker = new CompressionAnalysisBackgroundWorker();
            _analysisWorker.RunWorkerCompleted += AnalysisWorker_RunWorkerCompleted;
            _analysisWorker.RunWorkerAsync(_arguments);
        }

        /// <summary>
        /// Expects `e.Result` to be the worker itself, carrying `Errors` and `Result`; anything
        /// else is ignored. `UserException`s add "incomplete" lines, plus an RPM line for
        /// `RPMTooHighException`. Any other error replaces the text and ends the loop. The result
        /// is still shown afterwards unless the run was cancelled.
        /// </summary>
        private void AnalysisWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            string err = string.Empty;

            if (!(e.Result is CompressionAnalysisBackgroundWorker backgroundWorker))
                return;

            if (backgroundWorker.Errors.Count > 0)
            {
                Tracer.WriteLine(TraceLevel.Info,
                    $"Error:StartTest.Analyze(): {e.Error}");
                OnMessage(this, new MessageEventArgs(Resources.MessageCouldNotAnalyseData));
                foreach (Exception ex in backgroundWorker.Errors)
                {
                    if (ex is UserException)
                    {
                        err += Resources.CompressionTestAnalysisIncomplete + Environment.NewLine;
                        if (ex is RPMTooHighException)
                        {
                            err += Resources.CompressionTestRpmTooHigh + Environment.NewLine;
                        }
                    }
                    else
                    {
                        err = Resources.CompressionTestUnknownProcessingError;
                        break;
                    }
                }
                MessageBox.Show(this, err, Resources.MessageCouldNotAnalyseData);
            }

            if (e.Cancelled)
            {
                return;
            }

            ShowResult(backgroundWorker.Result);
        }

        /// <summary>
        /// Ignores clicks on the already selected count. A new count is stored and `UpdateSettings`
        /// re-analyses the existing capture.
        /// </summary>
        private void ButtonCylinderCount_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button))
                return;

            if (_arguments.CylinderCount == (int)button.Tag)
                return;

            _arguments.CylinderCount = (int)button.Tag;
            UpdateSettings();
        }

        #endregion
        #region Checkbox/Menu Items

        /// <summary>
        /// The caption follows `_stopped`. The button is enabled only when a converter with a
        /// device exists.
        /// </summary>
        private void UpdateStartStopButton()
        {
            _buttonStartStop.Text = _stopped ? Resources.CaptionStart : Resources.CaptionStop;
            _buttonStartStop.Enabled = _converter != null && _converter.HasDevice;
        }

        /// <summary>
        /// Shows the throttle reminder unless the selected engine turns it off. The data is cleared
        /// before `StartCapture`, which then blocks in the modal progress window.
        /// </summary>
        private void ButtonStartStop_Click(object sender, EventArgs e)
        {
            if (_stopped)
            {
                if (_selectedEngine == null || !_selectedEngine.DontPromptForThrottle)
                {
                    string msg = Resources.PleaseEnsureThrottleHeldOpen;
                    string caption = Resources.CompressionTestButtonStartStopInformation;
                    MessageBox.Show(this, msg, caption,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                ClearData();
                StartCapture();
            }
            else
            {
                StopCapture();
                OnMessage(this, new MessageEventArgs(Resources.MessageInterruptedByUser));
            }
        }

        #endregion

        #region Menu & Popup Menus

        /// <summary>
        /// A single Options menu item; its click opens the compensation popup.
        /// </summary>
        private ToolStripMenuItem CreateMenu()
        {
            Tracer.WriteLine(TraceLevel.Info, "CompressionTest.CreateMenu()");

            var menuItem = new ToolStripMenuItem(Resources.CaptionOptions, null, MenuOptions_Click);

            return menuItem;
        }

        /// <summary>
        /// Stops a running capture first, then opens the same popup as the pressure sensor button,
        /// anchored to that button.
        /// </summary>
        private void MenuOptions_Click(object sender, EventArgs e)
        {
            if (!_stopped)
            {
                StopCapture();
                OnMessage(this, new MessageEventArgs(Resources.MessageInterruptedByUser));
            }

            ButtonPressureSensor_Click(_buttonPressureSensor, e);
        }

        /// <summary>
        /// Zoom out becomes available only after the user has zoomed.
        /// </summary>
        private void SignalView_MouseZoomed(object sender, EventArgs e)
        {
            _menuSignalZoomOut.Enabled = true;
        }

        #region Signal

        /// <summary>
        /// Returns to automatic scaling and disables the item until the next zoom.
        /// </summary>
        private void MenuSignalZoomOut_Click(object sender, EventArgs e)
        {
            _signalView.AutoScale = true;
            _menuSignalZoomOut.Enabled = false;
        }

        /// <summary>
        /// No-op if already raw. Otherwise it switches the view and redraws from the last result.
        /// </summary>
        private void MenuSignalViewRaw_Click(object sender, EventArgs e)
        {
            if (_signalView.CurrentView != SignalViews.RawSignal)
            {
                _signalView.CurrentView = SignalViews.RawSignal;
                UpdateViewMenu();
                _signalView.Update(_result);
            }
        }

        /// <summary>
        /// Same pattern for the low-pass view.
        /// </summary>
        private void MenuSignalViewLPsignal_Click(object sender, EventArgs e)
        {
            if (_signalView.CurrentView != SignalViews.LpSignal)
            {
                _signalView.CurrentView = SignalViews.LpSignal;
                UpdateViewMenu();
                _signalView.Update(_result);
            }
        }

        /// <summary>
        /// Same pattern for the normal view.
        /// </summary>
        private void MenuSignalViewNormal_Click(object sender, EventArgs e)
        {
            if (_signalView.CurrentView != SignalViews.Normal)
            {
                _signalView.CurrentView = SignalViews.Normal;
                UpdateViewMenu();
                _signalView.Update(_result);
            }
        }

        /// <summary>
        /// Only opens the signal pane; a click while it is open does nothing.
        /// </summary>
        private void LabelResult_Click(object sender, EventArgs e)
        {
            if (!_showSignal)
            {
                MenuBarGraphSignal_Click(null, null);
            }
        }

        /// <summary>
        /// Switches to the raw view and toggles the pane, so a click while the pane is open closes
        /// it.
        /// </summary>
        private void RawDataButton_Click(object sender, EventArgs e)
        {
            MenuSignalViewRaw_Click(null, EventArgs.Empty);
            MenuBarGraphSignal_Click(null, EventArgs.Empty);
        }

        /// <summary>
        /// Opening makes the splitter movable at half the height, for example 462 gives 231, and
        /// collapses the raw data button row to 0. Closing fixes the splitter at 0 and auto-sizes
        /// the row again.
        /// </summary>
        private void MenuBarGraphSignal_Click(object sender, EventArgs e)
        {
            _showSignal = !_showSignal;
            _menuBarGraphSignal.Checked = _showSignal;
            _splitContainer1.IsSplitterFixed = !_showSignal;
            _splitContainer1.SplitterDistance = _showSignal ? _splitContainer1.Height / 2 : 0;
            _tableLayoutPanel1.RowStyles[0] = _showSignal
                                     ? new RowStyle(SizeType.Absolute, 0)
                                     : new RowStyle(SizeType.AutoSize);
        }
        #endregion
        #endregion

        #region In Settings

        /// <summary>
        /// Ignores senders that are not buttons. The popup is shown for the current cylinder count.
        /// </summary>
        private void ButtonPressureSensor_Click(object sender, EventArgs e)
        {
            if (!(sender is Button button))
                return;

            _compensationPopup.Show(button, _arguments.CylinderCount);
        }

        /// <summary>
        /// Any change confirmed in the popup goes through `UpdateSettings`, which re-analyses.
        /// </summary>
        private void CompensationPopup_UpdateReady(object sender, EventArgs e)
        {
            UpdateSettings();
        }

        private void UpdatePressureSensorButton()
        {
            // Highlights the pressure button while a pressure sensor is in use.
            _buttonPressureSensor.FlatStyle = _arguments.UsePressureSensor ? FlatStyle.Flat : FlatStyle.Standard;
            _buttonPressureSensor.BackColor = _arguments.UsePressureSensor ? _selectedButtonColor : _defaultButtonColor;
        }

        /// <summary>
        /// Index 0 is "Relative" and index k is "Cyl k". Selection is `SensorCylinder + 1`, so −1
        /// selects Relative; with 4 cylinders and `SensorCylinder` 2 it selects index 3, "Cyl 3".
        /// </summary>
        private void UpdatePressureIndexButton()
        {
            _buttonPressureIndex.Items.Clear();
            _buttonPressureIndex.Items.Add("Relative");
            for (int i = 0; i < _arguments.CylinderCount; i++)
            {
                _buttonPressureIndex.Items.Add(String.Format("Cyl {0}", i + 1));
            }

            _buttonPressureIndex.SelectedIndex = _arguments.SensorCylinder + 1;
        }

        /// <summary>
        /// Re-runs analysis on the current capture. The button is hidden in the constructor.
        /// </summary>
        private void ButtonRefresh_Click(object sender, EventArgs e)
        {
            Analyse();
        }

        /// <summary>
        /// A null selection only clears `IsOem`. Otherwise it writes a fixed make and the engine
        /// name into the options and copies every differing engine parameter. `UpdateSettings` runs
        /// only if something changed.
        /// </summary>
        private void PreDefineEngineComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _selectedEngine = _preDefineEngineComboBox.SelectedItem as PreDefinedEngine;

            _arguments.IsOem = _selectedEngine != null;
            
            if (_selectedEngine == null)
            {
                return;
            }
            _arguments.OemSelectionNumber = _selectedEngine.Number;
            _arguments.FudgeFactor = _selectedEngine.FudgeFactor;
            Tracer.WriteLine(TraceLevel.Info, @"Selected: " + _selectedEngine.Name);
            bool update = false;

            var options = SimpleIoC.Current.Resolve<ICommonOptions>();
            options.Option("vehicle.engine.make").Value = "Bratatra";
            options.Option("vehicle.engine.name").Value = _selectedEngine.Name;

            if (_arguments.CylinderCount != _selectedEngine.CylinderCount)
            {
                _arguments.CylinderCount = _selectedEngine.CylinderCount;
                // Clamps the sensor cylinder when the count shrinks: going from 6 to 4 cylinders
                // with the sensor on index 5 moves it to 3.
                int lastCylinder = _arguments.CylinderCount - 1;
                if (_arguments.SensorCylinder > lastCylinder)
                {
                    _arguments.SensorCylinder = lastCylinder;
                }
                update = true;
            }
            if (_arguments.CompressionRatio != _selectedEngine.CompressionRatio)
            {
                _arguments.CompressionRatio = _selectedEngine.CompressionRatio;
                update = true;
            }
            if (_arguments.CylinderDisplacement != _selectedEngine.Displacement)
            {
                _arguments.CylinderDisplacement = _selectedEngine.Displacement;
                update = true;
            }
            if (_absoluteBaseThreshold != _selectedEngine.AbsoluteBaseThreshold)
            {
                _absoluteBaseThreshold = _selectedEngine.AbsoluteBaseThreshold;
                update = true;
            }
            if (_arguments.SensorVolume != _selectedEngine.SensorVolume)
            {
                _arguments.SensorVolume = _selectedEngine.SensorVolume;
                update = true;
            }
            if (_lowThreshold != _selectedEngine.LowThreshold)
            {
                _lowThreshold = _selectedEngine.LowThreshold;
                update = true;
            }
            if (_veryLowThreshold != _selectedEngine.VeryLowThreshold)
            {
                _veryLowThreshold = _selectedEngine.VeryLowThreshold;
                update = true;
            }
            if (_arguments.FiringOrder != _selectedEngine.FireOrder)
            {
                _arguments.FiringOrder = _selectedEngine.FireOrder;
                update = true;
            }

            if (update) UpdateSettings();
        }

        /// <summary>
        /// Ignored while the selector is hidden, as it is outside OEM mode. Index 0 means no sensor
        /// (−1); index k means sensor cylinder k−1.
        /// </summary>
        private void ButtonPressureIndex_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_buttonPressureIndex.Visible) return;
            _arguments.SensorCylinder = _buttonPressureIndex.SelectedIndex - 1;
            _arguments.UsePressureSensor = _arguments.SensorCylinder >= 0;
            UpdateSettings();
        }

        /// <summary>
        /// Toggles the signal pane, which closes it when it is open.
        /// </summary>
        private void MenuSignalClose_Click(object sender, EventArgs e)
        {
            MenuBarGraphSignal_Click(null, EventArgs.Empty);
        }

        #endregion

    }
}
