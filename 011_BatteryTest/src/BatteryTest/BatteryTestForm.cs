/*
 * Runs a battery test as a plugin view. It captures battery voltage and current from a connected
 * converter, analyses them on a background worker, and shows the signals, marker lines and
 * pass/warn/fail rows. Assigning Converter checks the licence, builds a RealtimeCaptureController
 * and starts capture; the controller reports back through RunningChanged, SetRealtimeValues,
 * UpdateSignalView and CaptureComplete. CaptureComplete copies the captured signals into
 * _batteryTestArgs, and StartAnalyse hands that same object to a new BatteryTestAnalyser, whose
 * completion handler draws the result and may upload the saved test once per capture.
 * _batteryTestArgs is the shared state bound to the input controls through
 * bindingSourceBatteryTestArgs; loading a file replaces it and rebinds.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using BatteryTest.Analyser;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Licence;
using MelnoZa.Common.Options;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using Velbebex.Common;
using Velbebex.Common.Controls;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Devices;
using NorleFen.DalDefinitions;
using Velbebex;
using Velbebex.UsageStats;
using BrivaVik.Controls;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BatteryTest
{
    /// <summary>
    /// Acts as the host plugin, the analyser view handed to the capture controller, and a dialog
    /// owner window.
    /// </summary>
    public sealed class BatteryTestForm : MelnoZaPlugin, IAnalyserView, IWin32Window, IBatteryTestPlugin
    {
        #region Fields

        /// <summary>
        /// A ListView item with image index -1 draws no icon; used for reports that carry no
        /// pass/warn/fail result.
        /// </summary>
        private const int NoImageIndex = -1;
        /// <summary>
        /// Index into imageListResult, whose key 3 is set to "Warn.gif" in InitializeComponent;
        /// used for rows whose report has Error set.
        /// </summary>
        private const int ErrorImageIndex = 3;

        /// <summary>
        /// Resolved once per instance from the container; later used to write the system voltage
        /// option and to hook the temperature unit option.
        /// </summary>
        private readonly ICommonOptions _commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
        /// <summary>
        /// Created only when Testing.exe sits beside the executable; otherwise it stays null and is
        /// passed as null to every BatteryDataUploader.
        /// </summary>
        private readonly AzureUploadFeedbackForm _analyticsFeedbackForm;
        private OptionsForm _optionsForm;
        /// <summary>
        /// Null whenever no licensed converter is attached; every Converter assignment drops the
        /// old controller before creating a new one.
        /// </summary>
        private RealtimeCaptureController _device;
        /// <summary>
        /// The analyser last shown by ViewResult; ZoomFull reads its filtered signals to rebuild Y
        /// ranges after ClearResult.
        /// </summary>
        private BatteryTestAnalyser _result;
        /// <summary>
        /// Set by a Start press or a file load and cleared just before UploadBatteryData, so one
        /// capture leads to at most one upload.
        /// </summary>
        private bool _batteryDataHasBeenCapturedAndNotUploaded;
        /// <summary>
        /// Only changed through Interlocked.Increment in GetNextUniqueUploadId, so the first id
        /// handed out is 1.
        /// </summary>
        private int _uploadCounter;
        /// <summary>
        /// The analyser of the most recent StartAnalyse; its IsBusy blocks overlapping runs, and
        /// HasData and CreatePrintDocument read its Args and DisplayOrder.
        /// </summary>
        private BatteryTestAnalyser _analyser;
        private BatteryTestArgs _batteryTestArgs;
        private IConverter _converter;
        /// <summary>
        /// AlwaysOff lets uploads happen; OpenBatteryData switches to AlwaysOn so data imported
        /// from a .batterydata.gz file is not uploaded, and a Start press or a host load resets it.
        /// </summary>
        private IEnableable _skipUpload = new AlwaysOff();

        /// <summary>
        /// Static, so one file check serves every instance in the process; null means
        /// CheckTestingAppInstalled has not yet run.
        /// </summary>
        private static bool? _isTestingAppInstalled;
        /// <summary>
        /// Static cache for DefaultReferenceCca; null until the first read, after which the
        /// resource is not read again.
        /// </summary>
        private static int? _defaultStartingCCAValueFromReturn;

        /// <summary>
        /// Set by the host; UploadBatteryData does nothing while it is null, because it needs this
        /// to produce the saved bytes.
        /// </summary>
        private IFileSavable _fileSavable;
        private IContainer components;

        private TableLayoutPanel _mainTable;

        private FlowLayoutPanel flowLayoutPanel1;
        private SignalView signalView;
        private Button buttonStart;
        private ContextMenuStrip menuSignalView;
        private ToolStripMenuItem menuSignalViewZoomFull;
        private Label labelChannelBRealtime;
        private Label labelChannelARealtime;
        private Button buttonAnalyse;
        private ListView listViewResult;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ImageList imageListResult;
        private ContextMenuStrip contextMenuCopyToClipboard;
        private ToolStripMenuItem copyToClipboardToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label label2;
        private AffixNumericUpDown _ambientTempNum;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.ComboBox _batteryChemComboBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox _systemVoltageComboBox;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.NumericUpDown _expectedCCANum;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox _ccaUnitComboBox;
        private BindingSource bindingSourceBatteryTestArgs;

        #endregion

        #region CTor

        internal BatteryTestForm(BatteryTestPluginDescriptor descriptor)
            : base(descriptor)
        {
            // Must run first: every following step touches controls or the binding source that
            // this creates.
            this.InitializeComponent();

            // The options form must exist before the ExtendedDrop default is read from Options[0]
            // further down.
            this.Menu = this.InitializeMenu();
            this.InitializeOptionsForm();
            this.SubscribeCommonOptions();
            // Starts with Stop/Start showing Start and disabled, because no device is open until
            // Converter is assigned.
            this.RunningChanged(false, false);

            // Axes get indices 0, 1 and 2 in the order they are added; each channel's AxisYIndex
            // refers to them, so the order matters.
            this.signalView.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleRight);
            this.signalView.AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleLeft);
            this.signalView.AxesY.Add(
                false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Green, ContentAlignment.MiddleLeft);

            // Replaces the single designer channel with indices 0–14: 0 and 1 are hidden and carry
            // the marker lines, 2 and 3 the raw voltage and current, 4 and 5 the filtered ones,
            // and 6–9 the extra voltages.
            this.signalView.ChannelCount = 15;

            // Hidden, but AddMarkers puts the voltage marker lines on this channel, so they share
            // axis 0 with the voltage traces.
            this.signalView.Channel[0].Pen.Color = Color.LightBlue;
            this.signalView.Channel[0].AxisYIndex = 0;
            this.signalView.Channel[0].Visible = false;

            this.signalView.Channel[2].Pen.Color = Color.DarkBlue;
            this.signalView.Channel[2].AxisYIndex = 0;

            this.signalView.Channel[4].Pen.Color = Color.Blue;
            this.signalView.Channel[4].AxisYIndex = 0;

            // Hidden as well; AddMarkers puts the current marker lines, including the zero line,
            // on this channel on axis 1.
            this.signalView.Channel[1].Pen.Color = Color.Yellow;
            this.signalView.Channel[1].AxisYIndex = 1;
            this.signalView.Channel[1].Visible = false;

            this.signalView.Channel[3].Pen.Color = Color.DarkRed;
            this.signalView.Channel[3].AxisYIndex = 1;

            this.signalView.Channel[5].Pen.Color = Color.Red;
            this.signalView.Channel[5].AxisYIndex = 1;
            
            // channels 6 and 7, extra voltage 
            this.signalView.Channel[6].Pen.Color = Color.Green;
            this.signalView.Channel[6].AxisYIndex = 0;

            this.signalView.Channel[7].Pen.Color = Color.DarkGreen;
            this.signalView.Channel[7].AxisYIndex = 0;

            // channels 8 and 9, extra voltage 
            this.signalView.Channel[8].Pen.Color = Color.Yellow;
            this.signalView.Channel[8].AxisYIndex = 0;

            this.signalView.Channel[9].Pen.Color = Color.DarkOrange;
            this.signalView.Channel[9].AxisYIndex = 0;

            // Channels 10–12 sit on the third axis and start hidden; nothing in this class assigns
            // them a signal.
            this.signalView.Channel[10].Pen.Color = Color.Blue;
            this.signalView.Channel[10].AxisYIndex = 2;
            this.signalView.Channel[10].Visible = false;
            this.signalView.Channel[10].AutoScaleY = true;

            this.signalView.Channel[11].Pen.Color = Color.Red;
            this.signalView.Channel[11].AxisYIndex = 2;
            this.signalView.Channel[11].Visible = false;
            this.signalView.Channel[11].AutoScaleY = true;

            this.signalView.Channel[12].Pen.Color = Color.Green;
            this.signalView.Channel[12].AxisYIndex = 2;
            this.signalView.Channel[12].Visible = false;
            this.signalView.Channel[12].AutoScaleY = true;

            // Channels 13 and 14 get no AxisYIndex here and receive no signal anywhere in this
            // class.
            this.signalView.Channel[13].Pen.Color = Color.Green;
            this.signalView.Channel[13].Visible = true;
            this.signalView.Channel[13].AutoScaleY = true;

            this.signalView.Channel[14].Pen.Color = Color.DarkGreen;
            this.signalView.Channel[14].Visible = true;
            this.signalView.Channel[14].AutoScaleY = true;

            // Overrides the designer's MouseModes.None and ScrollBars.None so that dragging zooms;
            // SignalViewMouseZoomed then enables Zoom Full.
            this.signalView.MouseMode = MouseModes.ZoomVertical;
            this.signalView.MouseZooming = ScrollBars.Both;

            // _result is still null here, so ZoomFull only turns X autoscaling back on and
            // disables the Zoom Full item.
            this.ClearResult();

            // Set default vehicle information
            this._batteryTestArgs = BatteryTestArgs.Default;

            // The first option is the extended-drop BoolOption created with false, so a new form
            // starts with ExtendedDrop off unless the options form already holds another value.
            this._batteryTestArgs.ExtendedDrop = (bool)this._optionsForm.Options[0].Value;

            // The combo items are filled before the DataSource is set, so the SelectedItem
            // bindings find matching entries when they first read the args.
            this._batteryChemComboBox.Items.AddRange(BatteryPresets.Batteries.ToArray());
            this._ccaUnitComboBox.Items.AddRange(BatteryPresets.RatingUnits.ToArray());
            this._systemVoltageComboBox.Items.Add(SystemVoltage.Volts12);
            this._systemVoltageComboBox.Items.Add(SystemVoltage.Volts24);

            // Converts the stored temperature to the user's preferred unit before the numeric
            // control reads it.
            this.SetAmbientTempFromBatteryTestArgs();

            this.bindingSourceBatteryTestArgs.DataSource = this._batteryTestArgs;
            this.UpdateAmbientTempNumControlFromBatteryTestArgs();

            // Subscribed only after the initial binding, so events raised while the DataSource is
            // set up do not reach SignalViewRealtimeJobsChangedHandler.
            this.bindingSourceBatteryTestArgs.CurrentItemChanged += this.bindingSourceBatteryTestArgs_CurrentItemChanged;

            // Fills the static cache that also controls ImportRawFileData.
            CheckTestingAppInstalled();

            if (_isTestingAppInstalled != null && _isTestingAppInstalled.Value)
            {
                this._analyticsFeedbackForm = new AzureUploadFeedbackForm();
                this._analyticsFeedbackForm.Show();
            }

            // Paired with UnsubscribeSelectedUnit in BatteryTestForm_Disposed, so the option does
            // not keep calling a disposed form.
            this.SubscribeSelectedUnit();
            this.Disposed += this.BatteryTestForm_Disposed;
        }

        #endregion

        #region Properties

        public override Control Control
        {
            get { return this; }
        }

        public override bool ImportSupported
        {
            get { return true; }
        }

        public override bool ConverterSupported
        {
            get { return true; }
        }

        public override IConverter Converter
        {
            // The order is: unhook the old converter, stop and drop the old controller, check the
            // licence, store the value, then hook Disconnected and start a new capture. Assigning
            // null only tears down.
            set
            {
                if (this._converter != null)
                {
                    this._converter.Disconnected -= this.DeviceDisconnected;
                }

                if (this._device != null)
                {
                    if (this._device.IsRunning)
                    {
                        this._device.StopIfRunning();
                    }

                    this._device = null;
                }

                if (value != null)
                {
                    // A failed licence check goes on as if null had been assigned, so the form
                    // ends up with no controller and Start stays disabled.
                    if (!Licensing.CheckLicence(this, value, "battery test", FeaturesLookup.GetInstance()))
                    {
                        value = null;
                    }
                }

                this._converter = value;

                if (this._converter != null)
                {
                    this._converter.Disconnected += this.DeviceDisconnected;
                    // The controller gets this form as its view, which is how CaptureComplete,
                    // UpdateSignalView and the other callbacks are reached.
                    this._device = new RealtimeCaptureController(this, this._converter);
                    this._device.StartCapture();
                }
            }
        }

        public override bool PrintingSupported
        {
            get { return true; }
        }

        public override bool HasData
        {
            // True only once an analysis has been started on args that hold a voltage signal; this
            // is the analyser's copy of the args, not _batteryTestArgs.
            get
            {
                if (this._batteryTestArgs != null)
                {
                    if (this._analyser != null)
                    {
                        return this._analyser.Args.BatteryVoltage != null;
                    }
                }

                return false;
            }
        }

        public override MelnoZaPrintDocument PrintDocument
        {
            get { return this.CreatePrintDocument(); }
        }

        public override bool HasCopyData
        {
            get { return false; }
        }

        public override bool LoadSaveSupported
        {
            get { return true; }
        }

        public override bool CopyToClipboardSupported
        {
            get { return true; }
        }

        public IFileSavable FileSavable
        {
            set { this._fileSavable = value; }
            get { return this._fileSavable; }
        }

        internal static int DefaultReferenceCca
        {
            get
            {
                // Reads the resource once. For example, " 650 " is trimmed and parsed to 650,
                // while a missing or unparsable value such as "abc" gives 500; the result then
                // holds for every instance.
                if (_defaultStartingCCAValueFromReturn == null)
                {
                    string val = AppResources.GetString("BatteryTestDefaultCcaValue", false, false);

                    if (val != null)
                    {
                        int newValue;

                        _defaultStartingCCAValueFromReturn = int.TryParse(val.Trim(), out newValue)
                                                                     ? newValue
                                                                     : 500;
                    }
                    else
                    {
                        _defaultStartingCCAValueFromReturn = 500;
                    }
                }

                return _defaultStartingCCAValueFromReturn.Value;
            }
        }

        #endregion

        #region Callbacks

        public void ClearResult()
        {
            // _result is kept, so the ZoomFull call below can still apply the previous result's
            // ranges.
            this.signalView.Clear();
            this.listViewResult.Items.Clear();

            this.ZoomFull();
        }

        public void RunningChanged(bool running, bool deviceOpen)
        {
            // The caption doubles as state: OnButtonStartClick compares buttonStart.Text with
            // these captions to decide whether a press starts or stops.
            this.buttonStart.Text = running ? Resources.CaptionStop : Resources.CaptionStart;
            this.buttonStart.Enabled = deviceOpen;
            // Analyse is enabled in both states, so a loaded or partial capture can be analysed at
            // any time.
            this.buttonAnalyse.Enabled = true;
        }

        public void CaptureComplete()
        {
            // Called by the controller when a capture ends; the time stamp later becomes part of
            // the upload serial.
            this._batteryTestArgs.CaptureTime = DateTime.Now;
            this._batteryTestArgs.BatteryVoltage = this._device.VoltageSignal;
            this._batteryTestArgs.BatteryCurrent = this._device.CurrentSignal;

            // Extra voltage channels are copied only for the extended-drop test; otherwise
            // ExtraVoltage keeps whatever it held before.
            if (this._batteryTestArgs.ExtendedDrop)
            {
                this._batteryTestArgs.ExtraVoltage = this._device.ExtraSignals;
            }

            this.StartAnalyse();
        }

        public int GetNextUniqueUploadId()
        {
            // Interlocked gives distinct ids even when uploads are requested from different
            // threads.
            return Interlocked.Increment(ref this._uploadCounter);
        }

        public new void OnMessage(object sender, MessageEventArgs args)
        {
            // Hides the inherited member with a public one that forwards unchanged, so the form
            // can be called as the view's message sink.
            base.OnMessage(sender, args);
        }

        public void SetRealtimeValues(string captionChannelA, string captionChannelB)
        {
            // A null or empty caption leaves the label's previous text in place instead of
            // blanking it.
            if (!string.IsNullOrEmpty(captionChannelA))
            {
                this.labelChannelARealtime.Text = captionChannelA;
            }

            if (!string.IsNullOrEmpty(captionChannelB))
            {
                this.labelChannelBRealtime.Text = captionChannelB;
            }
        }

        public void UpdateSignalView(Signal1 batteryVoltage, Signal1 batteryCurrent, Signal1[] extraVoltage)
        {
            // Headroom in amps added above the highest current value when the current range is
            // fixed.
            const double ipadding = 50;

            if (batteryVoltage != null)
            {
                this.signalView.Channel[2].Signal = (Signal)batteryVoltage;
                // A voltage span under 10 gets a fixed range from -1 to high+1; for example a high
                // of 12.6 gives -1 to 13.6. A wider span goes back to autoscaling.
                if (((Signal)batteryVoltage).RangeY.Length < 10)
                {
                    this.signalView.Channel[2].AutoScaleY = false;

                    this.signalView.Channel[2].RangeY = new RangeD(
                        -1.0,
                        ((Signal)batteryVoltage).RangeY.High + 1);
                }
                else
                {
                    this.signalView.Channel[2].AutoScaleY = true;
                    this.signalView.Channel[2].AutoScale = true;
                }

                // Turns X autoscaling on once the signal's Length equals its Data length; it is
                // not switched off again here.
                if (!this.signalView.AutoScaleX && ((Signal)batteryVoltage).Length == ((Signal)batteryVoltage).Data.Length)
                {
                    this.signalView.AutoScaleX = true;
                }
            }

            if (batteryCurrent != null)
            {
                this.signalView.Channel[3].Signal = (Signal)batteryCurrent;
                // A current span under 300 gets a range from -50 to max(high+50, 300); for example
                // a high of 120 gives -50 to 300, and a high of 280 gives -50 to 330.
                if (((Signal)batteryCurrent).RangeY.Length < 300)
                {
                    this.signalView.Channel[3].AutoScaleY = false;

                    this.signalView.Channel[3].RangeY = new RangeD(
                        -50.0,
                        Math.Max(
                            ((Signal)batteryCurrent).RangeY.High + ipadding,
                            300));
                }
                else
                {
                    this.signalView.Channel[3].AutoScaleY = true;
                    this.signalView.Channel[3].AutoScale = true;
                }
            }

            // Extra voltages are drawn only when exactly two arrays are passed; the raw ones go to
            // channels 7 and 9, matching ViewExtraVoltages.
            if (extraVoltage != null && extraVoltage.Length == 2)
            {
                if (extraVoltage[0] != null)
                {
                    this.signalView.Channel[7].Signal = (Signal)extraVoltage[0];
                }

                if (extraVoltage[1] != null)
                {
                    this.signalView.Channel[9].Signal = (Signal)extraVoltage[1];
                }
            }
        }

        public void ClearSignalView()
        {
            // Only the raw channels are cleared; the filtered channels 4, 5, 6 and 8 keep their
            // signals until ClearResult.
            this.signalView.Channel[2].Signal = null;
            this.signalView.Channel[3].Signal = null;
            this.signalView.Channel[7].Signal = null;
            this.signalView.Channel[9].Signal = null;
        }

        public override void LoadFromBinaryReader(
            BinaryReader br,
            Version fileVersion,
            AppendedFileDataReader appendedFileDataReader,
            string filename,
            LoadingProgressWindowsRequirements loadingProgressWindowsRequirements)
        {
            // The host's load path re-enables upload, unlike OpenBatteryData, which sets AlwaysOn
            // before calling the one-argument overload.
            this._skipUpload = new AlwaysOff();
            LoadFromBinaryReader(br);
        }

        /// <summary>
        /// Update Ambient Temp Num Control from Battery Args . UI Update
        /// </summary>
        public void UpdateAmbientTempNumControlFromBatteryTestArgs()
        {
            // Chooses which of the args' two temperature properties to show. Setting Value raises
            // ValueChanged, and _ambientTempNumValueChangedHandler writes back only when the value
            // differs from CurrentTemperature.
            bool isFahrenheitModeSelected = TemperatureUnitUserPreference.GetFahrenheitSelectedAsPreferredUnitInPreferences();

            // Widen the range so that the new value is always accepted
            this._ambientTempNum.Minimum = decimal.MinValue;
            this._ambientTempNum.Maximum = decimal.MaxValue;
            
            if (isFahrenheitModeSelected)
            {
                this._ambientTempNum.Suffix = StaticUnits.TemperatureF.Symbol;

                // Fahrenheit
                this._ambientTempNum.Value = (decimal)this._batteryTestArgs.CurrentTemperatureInDegreesFahrenheit;
                // -20 °C to 100 °C becomes -4 °F to 212 °F with the standard conversion.
                this._ambientTempNum.Minimum = (decimal)UnitConversion.ConvertCelsiusToFahrenheit(-20);
                this._ambientTempNum.Maximum = (decimal)UnitConversion.ConvertCelsiusToFahrenheit(100);
            }
            else
            {
                this._ambientTempNum.Suffix = StaticUnits.Temperature.Symbol;

                // Celsius
                this._ambientTempNum.Value = (decimal)this._batteryTestArgs.CurrentTemperatureInDegreesCelsius;
                this._ambientTempNum.Minimum = (decimal)-20;
                this._ambientTempNum.Maximum = (decimal)100;
            }
        }

        public void LoadFromBinaryReader(BinaryReader reader)
        {
            // Stops a running capture first so the controller does not overwrite the loaded
            // signals.
            this._device?.StopIfRunning();

            // The loaded object replaces the args reference; the old object stays with any
            // analyser that was already given it.
            this._batteryTestArgs = FileSavingAndLoading.Load(reader);
            // Set even for imports; whether an upload follows depends on _skipUpload when the
            // analysis completes.
            this._batteryDataHasBeenCapturedAndNotUploaded = true;

            // Runs before rebinding, so the numeric control shows the loaded temperature in the
            // preferred unit.
            this.SetAmbientTempFromBatteryTestArgs();

            this.bindingSourceBatteryTestArgs.DataSource = this._batteryTestArgs;
            this.UpdateAmbientTempNumControlFromBatteryTestArgs();
            // Clears the old rows and traces; a new analysis needs the Analyse button or the
            // binding's change notifications.
            this.ClearResult();

            this.buttonAnalyse.Enabled = true;
        }

        public override SavePdDataFileResult SaveToBinaryWriter(BinaryWriter writer, Dictionary<string, byte[]> filesToEmbed)
        {
            // Stops capture so the signals cannot change while they are written; the result is
            // reported as Saved whenever Save returns.
            this._device?.StopIfRunning();

            FileSavingAndLoading.Save(writer, this._batteryTestArgs);
            return SavePdDataFileResult.Saved;
        }

        public override void CopyToClipboard()
        {
            // Each group header is surrounded by blank lines, and each row becomes its cells
            // joined by tabs with a trailing tab. For example, a row "Voltage, 12.4 V, OK" becomes
            // "Voltage\t12.4 V\tOK\t".
            StringBuilder stringBuilder = new StringBuilder();

            foreach (ListViewGroup items in this.listViewResult.Groups)
            {
                stringBuilder.AppendLine(Environment.NewLine + items.Header + Environment.NewLine);

                foreach (ListViewItem item in items.Items)
                {
                    foreach (ListViewItem.ListViewSubItem subItem in item.SubItems)
                    {
                        stringBuilder.Append(subItem.Text + "\t");
                    }

                    stringBuilder.Append(Environment.NewLine);
                }
            }

            // Clipboard calls need the UI thread; CopyToClipboard is reached from the context menu
            // or the host.
            Clipboard.Clear();
            Clipboard.SetText(stringBuilder.ToString());
        }

        public override void LoadingComplete(CommandLineParser commandLineParser, AppendedFileDataReader appendedFileDataReader)
        {
            // Required due to inheritance. Left blank.
        }

        public override RawFileSupport ImportRawFileData(string filename)
        {
            // Only a definite false blocks the import; a null cache, meaning the file was never
            // checked, lets it through.
            if (_isTestingAppInstalled == false)
            {
                return RawFileSupport.NotSupported;
            }

            // The extension test is case-insensitive; both outcomes report Unknown, and only a
            // matching name is opened.
            if (filename.ToLowerInvariant().EndsWith(".batterydata.gz"))
            {
                this.OpenBatteryDataFile(filename);
                return RawFileSupport.Unknown;
            }

            return RawFileSupport.Unknown;
        }

        public override string GetIntelligentProbeErrorMessage(
            IDeviceProbeStatus[] channelProbeStatuses,
            string descriptorTitle,
            IConverter converter)
        {
            string message = base.GetIntelligentProbeErrorMessage(channelProbeStatuses, descriptorTitle, converter);

            // An empty or whitespace message means the probe state is acceptable, so capture is
            // stopped and restarted to pick up the new probe setup.
            if (string.IsNullOrWhiteSpace(message))
            {
                // StopCollecting flags IntelligentProbeStatusChangedDuringDataCollection only when
                // a capture was actually running.
                this.StopCollecting();

                this._device?.StartCapture();

                this.ShowIntelligentProbeStateChangeIfRequired(message, descriptorTitle);
            }

            return message;
        }

        #endregion

        #region Methods
        private static void CheckTestingAppInstalled()
        {
            // Checked once per process; later calls return at once because the static already has
            // a value.
            if (!_isTestingAppInstalled.HasValue)
            {
                // Is the testing app installed? This is used to show the upload feedback and to allow importing battery data files.
                var executablePath = System.IO.Path.GetDirectoryName(Application.ExecutablePath);

                if (executablePath is null)
                {
                    _isTestingAppInstalled = false;
                    return;
                }

                // Only the presence of the file is tested; it is not run.
                var testingApp = System.IO.Path.Combine(executablePath, "Testing.exe");
                _isTestingAppInstalled = File.Exists(testingApp);
            }
        }

        private static int ResultSectionToImageIndex(ResultSection section)
        {
            // The returned number is used as the listViewResult group index; the four groups are
            // added in this order in InitializeComponent. Sections not listed give -1.
            switch (section)
            {
                case ResultSection.Battery:
                    return 0;
                case ResultSection.Motor:
                    return 1;
                case ResultSection.Charging:
                    return 2;
                case ResultSection.ExtendedDrop:
                    return 3;
            }

            return -1;
        }

        private void SetAmbientTempFromBatteryTestArgs()
        {
            // Converts the temperature held in the args to the unit chosen in preferences;
            // TemperatureUnitChanged runs this before refreshing the control.
            bool isFahrenheitModeSelected = TemperatureUnitUserPreference.GetFahrenheitSelectedAsPreferredUnitInPreferences();
            this._batteryTestArgs.ChangeUnitsOfCurrentTemperature(isFahrenheitModeSelected);
        }
        
        private static int ResultToImageIndex(TestResult result)
        {
            // Pass, Fail and Warn map to image keys 0, 1 and 2 ("Green.gif", "Red.gif",
            // "Yellow.gif"); any other value is shown like Fail.
            switch (result)
            {
                case TestResult.Pass:
                    return 0;
                case TestResult.Warn:
                    return 2;
                case TestResult.Fail:
                    return 1;
                default:
                    return 1;
            }
        }

        private void DeviceDisconnected(object sender, EventArgs e)
        {
            // Going through the setter unhooks this handler, stops the controller and leaves the
            // form with no device.
            this.Converter = null;
        }

        private void SubscribeSelectedUnit()
        {
            // The "unit.temperature" key must match the one used in UnsubscribeSelectedUnit, or
            // the handler is never removed.
            var unitSelectionOption = this._commonOptions as ICommonOptions;

            if (unitSelectionOption != null)
            {
                UnitOption option;
                if (unitSelectionOption.TryGetOption("unit.temperature", out option))
                {
                    option.Changed += this.TemperatureUnitChanged;
                }
            }
        }

        private void UnsubscribeSelectedUnit()
        {
            var unitSelectionOption = this._commonOptions as ICommonOptions;

            if (unitSelectionOption != null)
            {
                MelnoZa.Common.Options.UnitOption option;
                if (unitSelectionOption.TryGetOption("unit.temperature", out option))
                {
                    option.Changed -= this.TemperatureUnitChanged;
                }
            }
        }

        private void BatteryTestForm_Disposed(object sender, EventArgs e)
        {
            // Runs once: it unhooks itself and then the temperature option handler.
            this.Disposed -= this.BatteryTestForm_Disposed;
            this.UnsubscribeSelectedUnit();
        }

        private void TemperatureUnitChanged(object sender, EventArgs e)
        {
            // Converts the stored value first, so the control below shows it in the newly chosen
            // unit.
            this.SetAmbientTempFromBatteryTestArgs();
            this.UpdateAmbientTempNumControlFromBatteryTestArgs();
        }

        private void SubscribeCommonOptions()
        {
            // we allow a current probe to be optionally connected with this test
            this.AllowedIntelligentProbes = new AllowedIntelligentProbes(null, new[] { VelbebexConnectProbe.GenericCurrentProbeTA189 }, null, null);
        }

        private void SignalViewRealtimeJobsChangedHandler()
        {
            // Analysis is started only when both voltage and current are present in the bound
            // args.
            BatteryTestArgs batteryTestArgs = this.bindingSourceBatteryTestArgs.Current as BatteryTestArgs;

            if (batteryTestArgs != null)
            {
                if (batteryTestArgs.BatteryVoltage != null)
                {
                    if (batteryTestArgs.BatteryCurrent != null)
                    {
                        this.StartAnalyse();
                    }
                }
            }
        }

        private void bindingSourceBatteryTestArgs_CurrentItemChanged(object sender, EventArgs e)
        {
            this.SignalViewRealtimeJobsChangedHandler();
        }
        
        private void _ambientTempNumValueChangedHandler(object sender, EventArgs e)
        {
            // If the numeric updown control has a different value to the baettery test args, then update that value
            if (this._batteryTestArgs != null)
            {
                // Writes back only when the control differs from CurrentTemperature. This stops a
                // loop when UpdateAmbientTempNumControlFromBatteryTestArgs sets the same value
                // programmatically.
                if (this._ambientTempNum.Value != new decimal(this._batteryTestArgs.CurrentTemperature))
                {
                    this._batteryTestArgs.CurrentTemperature = (double)this._ambientTempNum.Value;

                    // Updates the chart UI if required
                    this.SignalViewRealtimeJobsChangedHandler();
                }
            }
        }

        private void BeginOptionChange()
        {
            // BeginInvoke queues the work after the current message; before the handle exists the
            // change is dropped.
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new MethodInvoker(this.BatteryTestForm_OptionChange));
            }
        }

        private void BatteryTestForm_OptionChange()
        {
            Tracer.WriteLine(TraceLevel.Info, "StartTest.OnOptionChange()", true);
            // Restarts capture after options change, for example a new capture window length set
            // in OnMenuOptionsClick.
            this._device?.StartCapture();

            // gives the graph hopefully enough time to repaint
            Application.DoEvents();

            BatteryTestArgs batteryTestArgs = this.bindingSourceBatteryTestArgs.Current as BatteryTestArgs;

            if (batteryTestArgs != null)
            {
                // Unlike SignalViewRealtimeJobsChangedHandler, either signal alone is enough to
                // re-analyse here.
                if (batteryTestArgs.BatteryVoltage != null
                    || batteryTestArgs.BatteryCurrent != null)
                {
                    this.StartAnalyse();
                }
            }
        }

        protected override void OnOptionsChange(EventArgs args)
        {
            var optionsForm = this._commonOptions;
            if (optionsForm != null)
            {
                if (optionsForm.Contains("vehicle.systemvoltage"))
                {
                    // Copies the selected system voltage into the shared option; a missing or
                    // non-SystemVoltage selection writes Volts12.
                    optionsForm.Option("vehicle.systemvoltage").Value =
                                ((SystemVoltage)(this._systemVoltageComboBox.SelectedItem is SystemVoltage
                                    ? ((SystemVoltage)this._systemVoltageComboBox.SelectedItem)
                                    : SystemVoltage.Volts12));
                }
            }

            this.BeginOptionChange();
        }

        protected override void StopCollecting()
        {
            if (this._device?.IsRunning ?? false)
            {
                this._device.StopIfRunning();
                this.IntelligentProbeStatusChangedDuringDataCollection = true;
            }
        }

        /// <summary>
        /// Invokes starting the analysis on a background worker
        /// </summary>
        private void StartAnalyse()
        {
            Tracer.WriteLine(TraceLevel.Info, "StartTest.Analyze()", true);
            // The form is disabled before the busy check, so when a run is already going it stays
            // disabled until that run's completion handler re-enables it.
            this.Enabled = false;

            if (this._analyser != null)
            {
                if (this._analyser.IsBusy)
                {
                    return;
                }
            }

            this.OnMessage(this, new MessageEventArgs(Resources.MessageAnalysing));
            // A new analyser is built for each run, each with its own completion subscription.
            this._analyser = new BatteryTestAnalyser();
            this._analyser.RunWorkerCompleted += this.BatteryTestAnalyse_RunWorkerCompleted;
            // The worker receives the same args object the bound controls edit, not a copy.
            this._analyser.RunWorkerAsync(this._batteryTestArgs);
        }

        /// <summary>
        /// Triggered after the worker thread has completed
        /// </summary>
        private void BatteryTestAnalyse_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker may complete off the UI thread, so the handler re-enters itself on the UI
            // thread before touching controls.
            if (base.InvokeRequired)
            {
                base.Invoke(new MethodInvoker(() => this.BatteryTestAnalyse_RunWorkerCompleted(sender, e)));
                return;
            }

            base.Invoke(
                new MethodInvoker(
                    () =>
                        {
                            this.Enabled = true;
                        }));

            // A cancelled run leaves the view as it was, apart from being re-enabled.
            if (e.Cancelled)
            {
                return;
            }

            string errorMessages = string.Empty;
            // An exception from the worker shows only the raw voltage and current, with no
            // filtered traces, markers or rows.
            if (e.Error != null)
            {
                Tracer.WriteLine(TraceLevel.Info, $"Error:StartTest.Analyze(): {e.Error}", true);

                this.OnMessage(this, new MessageEventArgs(Resources.MessageCouldNotAnalyseData));

                errorMessages = Resources.FormUnknownError;

                this.ViewBatteryDataOnly(
                    this._batteryTestArgs.BatterySystemVoltage,
                    this._batteryTestArgs.BatteryVoltage,
                    null,
                    this._batteryTestArgs.BatteryCurrent,
                    null);
                MessageBox.Show(this, errorMessages, Resources.MessageCouldNotAnalyseData);

                return;
            }

            BatteryTestAnalyser result = e.Result as BatteryTestAnalyser;
            // Each UserException adds an "analysis may not be complete" line followed by its own
            // message. For example, NotEnoughDataException then NoCrankingTimesException gives two
            // such pairs. Any other exception type replaces all text with the unknown-error
            // message and stops the loop.
            if (result != null && result.Errors.Count > 0)
            {
                Tracer.WriteLine(TraceLevel.Info, $"Error:StartTest.Analyze(): {e.Error}", true);

                this.OnMessage(this, new MessageEventArgs(Resources.MessageCouldNotAnalyseData));

                foreach (Exception args in result.Errors)
                {
                    if (args is UserException)
                    {
                        errorMessages += Resources.AnalysisMayNotBeComplete + Environment.NewLine;
                        if (args is VoltageNullException)
                        {
                            errorMessages += Resources.AnalysisFailNoVoltageSignal;
                        }

                        if (args is CurrentNullException)
                        {
                            errorMessages += Resources.AnalysisFailNoCurrentSignal;
                        }

                        if (args is CheckConnectionsException)
                        {
                            errorMessages += Resources.AnalysisFailPossibleBadConnections + Environment.NewLine;
                        }

                        if (args is NotEnoughDataException)
                        {
                            errorMessages += Resources.AnalysisFailNotEnoughData + Environment.NewLine;
                        }

                        if (args is NoCrankingTimesException)
                        {
                            errorMessages += Resources.AnalysisFailCrankingNotDetected + Environment.NewLine;
                        }
                    }
                    else
                    {
                        errorMessages = Resources.FormUnknownError;
                        break;
                    }
                }

                MessageBox.Show(this, errorMessages, Resources.MessageCouldNotAnalyseData);
            }

            Tracer.WriteLine(TraceLevel.Info, "StartTest.Analyze(): Complete.", true);

            this.OnMessage(this, new MessageEventArgs(Resources.MessageDone));

            // A null result ends here after the "done" message; results that carried errors still
            // go on to be displayed.
            if (result == null)
            {
                return;
            }

            this.ViewResult(result);

            // Uploads only when this capture is still unsent, upload is not switched off, and the
            // analysis did not report too little data.
            if (this._batteryDataHasBeenCapturedAndNotUploaded
                    && !this._skipUpload.Enabled
                    && !result.Errors.Any(a => a is NotEnoughDataException))
            {
                this._batteryDataHasBeenCapturedAndNotUploaded = false;
                this.UploadBatteryData();
            }
        }

        /// <summary>
        /// Uploads the test as the host saves it (the .pddata bytes, which the uploader gzips into a
        /// .batterydata.gz blob) on a worker thread, reporting to the feedback form when it is open.
        /// The server is the preference user.batteryuploadapiurl.
        /// </summary>
        private void UploadBatteryData()
        {
            // Reached only from the completion handler on the UI thread.
            if (this._fileSavable == null)
            {
                return;
            }

            using (MemoryStream stream = new MemoryStream())
            {
                // A save that does not report Saved ends the upload quietly; the unsent flag has
                // already been cleared by the caller.
                if (this._fileSavable.SavePdDataFile(stream) != SavePdDataFileResult.Saved)
                {
                    return;
                }

                // ToArray copies the bytes, so the uploader keeps its data after the stream is
                // disposed at the end of the using block.
                BatteryDataUploader uploader = new BatteryDataUploader(this._analyticsFeedbackForm, this.GetNextUniqueUploadId())
                {
                    Data = stream.ToArray()
                };
                // The serial is the converter serial, or "file" with no converter, joined by an
                // underscore to the capture time as 14 digits running from year to seconds.
                string serial = (this._converter?.Information.Serial ?? "file") + "_" + this._batteryTestArgs.CaptureTime.ToString("yyyyMMddHHmmss");
                // A background thread does not keep the process alive at exit and keeps the UI
                // responsive during the upload.
                new Thread(() => uploader.UploadData(serial)) { IsBackground = true }.Start();
            }
        }

        private void ViewResult(BatteryTestAnalyser newResult)
        {
            if (newResult == null)
            {
                throw new ArgumentNullException(nameof(newResult));
            }

            // Re-enters on the UI thread when called from elsewhere.
            if (base.InvokeRequired)
            {
                base.Invoke(new MethodInvoker(() => this.ViewResult(newResult)));
                return;
            }

            // Clears before storing the new result, so ZoomFull inside ClearResult still sees the
            // previous result's ranges.
            this.ClearResult();
            this._result = newResult;

            // Raw and filtered signals are drawn first, then the extra voltages, marker lines and
            // one list row per step in DisplayOrder.
            this.ViewBatteryDataOnly(
                this._result.Args.BatterySystemVoltage,
                this._result.Signals.BatteryVoltage,
                this._result.Signals.BatteryVoltageLP,
                this._result.Signals.BatteryCurrent,
                this._result.Signals.BatteryCurrentLP);
            this.ViewExtraVoltages();
            this.AddMarkers();

            foreach (IProcessingStep step in this._result.DisplayOrder)
            {
                this.AddResultItem(step);
            }
        }

        private void AddResultItem(IProcessingStep step)
        {
            // Steps that are not reports add no row.
            IStepReport report = step as IStepReport;
            if (report == null)
            {
                return;
            }

            // Reports flagged Error keep the error icon and show an empty value and comment.
            int imageIndex = ErrorImageIndex;
            int groupIndex = ResultSectionToImageIndex(report.Section);
            string description = report.Description;
            string value = string.Empty;
            string comment = string.Empty;

            if (!report.Error)
            {
                // A non-error report has no icon unless it also carries a pass/warn/fail result.
                imageIndex = NoImageIndex;

                IResultStep resultStep = step as IResultStep;
                if (resultStep != null)
                {
                    imageIndex = ResultToImageIndex(resultStep.Result);
                }

                IStepWithComment commentStep = step as IStepWithComment;
                if (commentStep != null)
                {
                    comment = commentStep.Comment;
                }

                value = report.StringValue;
            }

            this.listViewResult.Items.Add(
                new ListViewItem(new[] { description, value, comment }, imageIndex, this.listViewResult.Groups[groupIndex]));
        }

        private void ViewExtraVoltages()
        {
            // Both lists must be present and non-empty; the filtered first entry goes to channel 6
            // and the raw one to channel 7.
            if (this._result.ExtraVoltages.ExtraVoltageLP == null
                || this._result.ExtraVoltages.ExtraVoltage == null
                || this._result.ExtraVoltages.ExtraVoltage.Length == 0
                || this._result.ExtraVoltages.ExtraVoltageLP.Length == 0)
            {
                return;
            }

            this.signalView.Channel[6].Signal = this._result.ExtraVoltages.ExtraVoltageLP[0];
            this.signalView.Channel[7].Signal = this._result.ExtraVoltages.ExtraVoltage[0];

            // The second pair goes to channels 8 and 9 when either list has more than one entry.
            if (this._result.ExtraVoltages.ExtraVoltage.Length <= 1 && this._result.ExtraVoltages.ExtraVoltageLP.Length <= 1)
            {
                return;
            }

            this.signalView.Channel[8].Signal = this._result.ExtraVoltages.ExtraVoltageLP[1];
            this.signalView.Channel[9].Signal = this._result.ExtraVoltages.ExtraVoltage[1];
        }

        private void AddMarkers()
        {
            // Voltage levels become horizontal lines on the hidden channel 0, so they are scaled
            // on the voltage axis.
            if (!this._result.InitialVoltage.Error)
            {
                this.signalView.Channel[0].Marker.Add(new HorizontalLine(this._result.InitialVoltage.Value));
            }

            if (!this._result.LowestVoltage.Error)
            {
                this.signalView.Channel[0].Marker.Add(new HorizontalLine(this._result.LowestVoltage.Value));
            }

            if (!this._result.ChargingVoltage.Error)
            {
                this.signalView.Channel[0].Marker.Add(new HorizontalLine(this._result.ChargingVoltage.Value));
            }

            if (!this._result.ChargingCurrent.Error)
            {
                // Charging current is drawn negated, so a positive charging value appears below
                // the zero line.
                this.signalView.Channel[1].Marker.Add(new HorizontalLine(-1.0 * this._result.ChargingCurrent.Value));
            }

            if (!this._result.MaximumCurrent.Error)
            {
                this.signalView.Channel[1].Marker.Add(new HorizontalLine(this._result.MaximumCurrent.Value));
            }

            // The zero-current line is added for every result, whatever the errors.
            this.signalView.Channel[1].Marker.Add(new HorizontalLine(0.0));

            // Cranking start and stop become vertical lines across the whole view when present.
            if ((Unit)this._result.CrankingTimes.Start != null)
            {
                this.signalView.Marker.Add(new VerticalLine(((Unit)this._result.CrankingTimes.Start).Value));
            }

            if ((Unit)this._result.CrankingTimes.Stop != null)
            {
                this.signalView.Marker.Add(new VerticalLine(((Unit)this._result.CrankingTimes.Stop).Value));
            }

            if (this._result.CapacityPete.TDC != null)
            {
                // One vertical line for each value in CapacityPete.TDC.
                foreach (double tdc in this._result.CapacityPete.TDC)
                {
                    this.signalView.Marker.Add(new VerticalLine(tdc));
                }
            }
        }

        private void ViewBatteryDataOnly(
            SystemVoltage systemVoltage,
            Signal batteryVoltage,
            Signal batteryVoltageLP,
            Signal batteryCurrent,
            Signal batteryCurrentLP)
        {
            // The error path of the completion handler and ViewResult can both call this; it
            // re-enters on the UI thread.
            if (base.InvokeRequired)
            {
                base.Invoke(
                    new MethodInvoker(
                        () => this.ViewBatteryDataOnly(systemVoltage, batteryVoltage, batteryVoltageLP, batteryCurrent, batteryCurrentLP)));
                return;
            }

            if (batteryVoltage != null)
            {
                this.signalView.Channel[2].Signal = batteryVoltage;
            }

            if (batteryVoltageLP != null)
            {
                this.signalView.Channel[4].Signal = batteryVoltageLP;
                // The top is max(1.2 × system voltage value, 1.1 × filtered high). For example,
                // with an enum value of 12 and a high of 14, max(14.4, 15.4) gives 15.4.
                this.signalView.Channel[2].RangeY = new RangeD(
                    batteryVoltageLP.RangeY.Low,
                    Math.Max(1.2 * (int)systemVoltage, batteryVoltageLP.RangeY.High * 1.1));
            }

            if (batteryCurrent != null)
            {
                this.signalView.Channel[3].Signal = batteryCurrent;
            }

            if (batteryCurrentLP != null)
            {
                this.signalView.Channel[5].Signal = batteryCurrentLP;
                // For example, a filtered low of -30 gives min(-53, -60) = -60, and a high of 400
                // gives max(600, 840) = 840.
                this.signalView.Channel[3].RangeY = new RangeD(
                    Math.Min(batteryCurrentLP.RangeY.Low * 1.1 - 20, -60),
                    Math.Max(600, batteryCurrentLP.RangeY.High * 2.1));
            }
        }

        private void InitializeOptionsForm()
        {
            // Index 0 is the extended-drop flag and index 1 the capture time in the range 1 to 60;
            // OnMenuOptionsClick and the constructor rely on this order.
            Option[] options = new Option[]
            {
                new BoolOption(Resources.CaptionExtendedDropTest, false, true),
                new UnitOption(Resources.CaptionCaptureTime, new Time(), 1, 60)
            };

            this._optionsForm = new OptionsForm(string.Format(Resources.StartTestOptions, this.Descriptor.Title), options);
        }

        private BatteryTestPrintDocument CreatePrintDocument()
        {
            // Returns null when nothing has been analysed with a voltage signal.
            if (this.HasData)
            {
                return new BatteryTestPrintDocument(this._analyser.DisplayOrder, this._analyser.Args.ExtendedDrop, this.signalView);
            }

            return null;
        }

        private void SignalViewMouseZoomed(object sender, EventArgs e)
        {
            this.menuSignalViewZoomFull.Enabled = true;
        }

        private void ZoomFull()
        {
            // Re-enables X autoscaling, disables the Zoom Full item until the next mouse zoom, and
            // reapplies the same Y range formulas as ViewBatteryDataOnly.
            this.signalView.AutoScaleX = true;
            this.menuSignalViewZoomFull.Enabled = false;

            if (this._result != null)
            {
                if (this._result.Signals.BatteryVoltageLP != null)
                {
                    this.signalView.Channel[2].RangeY = new RangeD(
                        ((Signal)this._result.Signals.BatteryVoltageLP).RangeY.Low,
                        Math.Max(
                            1.2 * (int)this._result.Args.BatterySystemVoltage,
                            ((Signal)this._result.Signals.BatteryVoltageLP).RangeY.High * 1.1));
                }
            }

            if (this._result != null && this._result.Signals.BatteryCurrentLP != null)
            {
                this.signalView.Channel[3].RangeY = new RangeD(
                    Math.Min(((Signal)this._result.Signals.BatteryCurrentLP).RangeY.Low * 1.1 - 20, -60),
                    Math.Max(600, ((Signal)this._result.Signals.BatteryCurrentLP).RangeY.High * 2.1));
            }
        }

        private void SignalViewRealtimeJobsChanged(object sender, EventArgs e)
        {
            // Used by the Analyse button; unlike the binding handler, it needs only the voltage
            // signal.
            if (this._batteryTestArgs.BatteryVoltage != null)
            {
                this.StartAnalyse();
            }
        }

        private void ListViewResultResize(object sender, EventArgs e)
        {
            if (this.listViewResult.View == View.Details)
            {
                if (this.listViewResult.Columns.Count > 0)
                {
                    // A width of -2 makes the last column fill the remaining width of the list.
                    this.listViewResult.Columns[this.listViewResult.Columns.Count - 1].Width = -2;
                }
            }
        }

        private ToolStripMenuItem InitializeMenu()
        {
            return new ToolStripMenuItem(Resources.CaptionOptions, null, this.OnMenuOptionsClick);
        }

        private void OnMenuOptionsClick(object sender, EventArgs e)
        {
            // Capture is stopped while the dialog is open; BeginOptionChange restarts it only when
            // the dialog returns OK.
            if (this._device != null && this._device.IsRunning)
            {
                this._device.StopIfRunning();
            }

            int index = 0;
            this._optionsForm.Options[index++].Value = this._batteryTestArgs.ExtendedDrop;

            if (this._device != null)
            {
                // The capture-time entry is loaded and saved only when a controller exists;
                // otherwise the dialog shows its previous value.
                this._optionsForm.Options[index++].Value = this._device.WindowLength;
            }

            if (this._optionsForm.ShowDialog(this) == DialogResult.OK)
            {
                // Lets the dialog finish closing and the form repaint before the new values are
                // applied.
                Application.DoEvents();

                index = 0;
                this._batteryTestArgs.ExtendedDrop = (bool)this._optionsForm.Options[index++].Value;

                if (this._device != null)
                {
                    this._device.WindowLength = ((Time)this._optionsForm.Options[index++].Value).Value;
                }

                this.BeginOptionChange();
            }
        }

        private void OnMenuSignalViewZoomFullClick(object sender, EventArgs e)
        {
            this.ZoomFull();
        }

        private void OnButtonStartClick(object sender, EventArgs e)
        {
            if (this._device != null)
            {
                // start button has been pressed
                if (this.buttonStart.Text == Resources.CaptionStart)
                {
                    this._batteryDataHasBeenCapturedAndNotUploaded = true;

                    // Clears the old voltage so the next analysis waits for the new capture.
                    this._batteryTestArgs.BatteryVoltage = null;

                    this._skipUpload = new AlwaysOff();

                    // The level is the system voltage value times 1.084; for example, a value of
                    // 12 gives 13.008.
                    this._device.SetMinimumLevel(((int)this._batteryTestArgs.BatterySystemVoltage) * 1.084);
                }
                else if (this.buttonStart.Text == Resources.CaptionStop)
                {
                    // stop button has been pressed
                    this._device.ResetCapture();
                }

                // Reads IsRunning right after the press, so it reflects whatever the controller
                // state is at that moment.
                this.buttonAnalyse.Enabled = this._device.IsRunning;
            }
        }

        private void OnCopyToClipboardSignalViewClick(object sender, EventArgs e)
        {
            this.CopyToClipboard();
        }

        private void OpenBatteryDataFile(string filename)
        {
            // The whole gzip content is decompressed into memory and rewound, so the reader starts
            // at the first byte.
            using (var fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            using (var gzip = new GZipInputStream(fileStream))
            {
                using (var stream = new System.IO.MemoryStream())
                {
                    gzip.CopyTo(stream);
                    stream.Position = 0;

                    this.OpenBatteryData(stream);
                }
            }
        }

        private void OpenBatteryData(Stream inputStream)
        {
            using (var reader = new BinaryReader(inputStream))
            {
                try
                {
                    // Set before loading and left on even when loading fails, so a failed import
                    // also keeps uploads off until the next Start or host load.
                    this._skipUpload = new AlwaysOn();

                    this.LoadFromBinaryReader(reader);
                }
                catch (Exception ex)
                {
                    // Load errors are reported to the user and not passed on, so ImportRawFileData
                    // still returns normally.
                    MessageBox.Show("Unable to load battery test data:" + Environment.NewLine + ex.Message);
                }
            }
        }

        #endregion

        #region Designer

        /// <summary>
        /// Releads all managed resources held by this instance.
        /// </summary>
        /// <param name="disposing">For internal use only.</param>
        protected override void Dispose(bool disposing)
        {
            // Only components created with the container are released here; the base handles the
            // controls.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The type, system voltage, rating unit and expected CCA controls are bound to the args
        /// properties with OnPropertyChanged, so edits reach _batteryTestArgs at once. The Analyse
        /// button is wired to SignalViewRealtimeJobsChanged. The image keys 0–3 are in the order
        /// ResultToImageIndex and ErrorImageIndex expect.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BatteryTestForm));
            BrivaVik.Ranges.RangeD signalViewRangeX = new BrivaVik.Ranges.RangeD();
            BrivaVik.Controls.Grid signalViewGrid = new BrivaVik.Controls.Grid();
            this._mainTable = new TableLayoutPanel();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.buttonStart = new Button();
            this.buttonAnalyse = new Button();
            this._ambientTempNum = new AffixNumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this._batteryChemComboBox = new System.Windows.Forms.ComboBox();
            this.bindingSourceBatteryTestArgs = new BindingSource(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this._systemVoltageComboBox = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this._expectedCCANum = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this._ccaUnitComboBox = new System.Windows.Forms.ComboBox();
            this.labelChannelBRealtime = new System.Windows.Forms.Label();
            this.labelChannelARealtime = new System.Windows.Forms.Label();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.signalView = new BrivaVik.Controls.SignalView();
            this.menuSignalView = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuSignalViewZoomFull = new System.Windows.Forms.ToolStripMenuItem();
            this.listViewResult = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuCopyToClipboard = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListResult = new System.Windows.Forms.ImageList(this.components);
            this._mainTable.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ambientTempNum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceBatteryTestArgs)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._expectedCCANum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.menuSignalView.SuspendLayout();
            this.contextMenuCopyToClipboard.SuspendLayout();
            this.SuspendLayout();
            // 
            // _mainTable
            // 
            resources.ApplyResources(this._mainTable, "_mainTable");
            this._mainTable.Controls.Add(this.flowLayoutPanel1, 0, 3);
            this._mainTable.Controls.Add(this.labelChannelBRealtime, 1, 0);
            this._mainTable.Controls.Add(this.labelChannelARealtime, 0, 0);
            this._mainTable.Controls.Add(this.splitContainer1, 0, 1);
            this._mainTable.Name = "_mainTable";
            this._mainTable.TabStop = true;
            // 
            // flowLayoutPanel1
            // 
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this._mainTable.SetColumnSpan(this.flowLayoutPanel1, 2);
            this.flowLayoutPanel1.Controls.Add(this.tableLayoutPanel2);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.buttonStart, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonAnalyse, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this._ambientTempNum, 4, 1);
            this.tableLayoutPanel2.Controls.Add(this.label3, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this._batteryChemComboBox, 3, 1);
            this.tableLayoutPanel2.Controls.Add(this.label1, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this._systemVoltageComboBox, 2, 1);
            this.tableLayoutPanel2.Controls.Add(this.label2, 4, 0);
            this.tableLayoutPanel2.Controls.Add(this.label4, 5, 0);
            this.tableLayoutPanel2.Controls.Add(this._expectedCCANum, 5, 1);
            this.tableLayoutPanel2.Controls.Add(this.label5, 6, 0);
            this.tableLayoutPanel2.Controls.Add(this._ccaUnitComboBox, 6, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // buttonStart
            // 
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.Name = "buttonStart";
            this.tableLayoutPanel2.SetRowSpan(this.buttonStart, 2);
            this.buttonStart.Text = Resources.CaptionStart;
            this.buttonStart.UseVisualStyleBackColor = true;
            this.buttonStart.Click += this.OnButtonStartClick;
            // 
            // buttonAnalyse
            // 
            resources.ApplyResources(this.buttonAnalyse, "buttonAnalyse");
            this.buttonAnalyse.Name = "buttonAnalyse";
            this.tableLayoutPanel2.SetRowSpan(this.buttonAnalyse, 2);
            this.buttonAnalyse.Text = Resources.CaptionAnalyse;
            this.buttonAnalyse.UseVisualStyleBackColor = true;
            this.buttonAnalyse.Click += this.SignalViewRealtimeJobsChanged;
            // 
            // _ambientTempNum
            // 
            resources.ApplyResources(this._ambientTempNum, "_ambientTempNum");
            this._ambientTempNum.Minimum = new decimal(new int[] {
            20,
            0,
            0,
            -2147483648});
            this._ambientTempNum.Name = "_ambientTempNum";
            this._ambientTempNum.Suffix = "°C";
            this._ambientTempNum.Prefix = null;
            this._ambientTempNum.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this._ambientTempNum.ValueChanged += this._ambientTempNumValueChangedHandler;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // _batteryChemComboBox
            // 
            this._batteryChemComboBox.DataBindings.Add(new Binding("SelectedItem", this.bindingSourceBatteryTestArgs, "BatteryType", true, DataSourceUpdateMode.OnPropertyChanged));
            this._batteryChemComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._batteryChemComboBox, "_batteryChemComboBox");
            this._batteryChemComboBox.Name = "_batteryChemComboBox";
            // 
            // bindingSourceBatteryTestArgs
            // 
            this.bindingSourceBatteryTestArgs.DataSource = typeof(BatteryTest.Analyser.BatteryTestArgs);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // _systemVoltageComboBox
            // 
            this._systemVoltageComboBox.DataBindings.Add(new Binding("SelectedItem", this.bindingSourceBatteryTestArgs, "BatterySystemVoltage", true, DataSourceUpdateMode.OnPropertyChanged));
            this._systemVoltageComboBox.DataBindings.Add(new Binding("Text", this.bindingSourceBatteryTestArgs, "BatterySystemVoltage", true));
            this._systemVoltageComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._systemVoltageComboBox, "_systemVoltageComboBox");
            this._systemVoltageComboBox.Name = "_systemVoltageComboBox";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // _expectedCCANum
            // 
            resources.ApplyResources(this._expectedCCANum, "_expectedCCANum");
            this._expectedCCANum.DataBindings.Add(new Binding("Value", this.bindingSourceBatteryTestArgs, "ReferenceCCA", true, DataSourceUpdateMode.OnPropertyChanged));
            this._expectedCCANum.Increment = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this._expectedCCANum.Maximum = new decimal(new int[] {
            2000,
            0,
            0,
            0});
            this._expectedCCANum.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this._expectedCCANum.Name = "_expectedCCANum";
            this._expectedCCANum.Value = new decimal(new int[] {
            500,
            0,
            0,
            0});
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // _ccaUnitComboBox
            // 
            this._ccaUnitComboBox.DataBindings.Add(new Binding("SelectedItem", this.bindingSourceBatteryTestArgs, "BatteryRatingUnit", true, DataSourceUpdateMode.OnPropertyChanged));
            this._ccaUnitComboBox.FormattingEnabled = true;
            resources.ApplyResources(this._ccaUnitComboBox, "_ccaUnitComboBox");
            this._ccaUnitComboBox.Name = "_ccaUnitComboBox";
            // 
            // labelChannelBRealtime
            // 
            resources.ApplyResources(this.labelChannelBRealtime, "labelChannelBRealtime");
            this.labelChannelBRealtime.Name = "labelChannelBRealtime";
            // 
            // labelChannelARealtime
            // 
            resources.ApplyResources(this.labelChannelARealtime, "labelChannelARealtime");
            this.labelChannelARealtime.Name = "labelChannelARealtime";
            // 
            // splitContainer1
            // 
            this._mainTable.SetColumnSpan(this.splitContainer1, 2);
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.signalView);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.listViewResult);
            this._mainTable.SetRowSpan(this.splitContainer1, 2);
            // 
            // signalView
            // 
            this.signalView.AutoScale = false;
            this.signalView.AutoScaleX = false;
            this.signalView.AutoScaleY = false;
            this.signalView.BackColor = System.Drawing.SystemColors.Window;
            this.signalView.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.signalView.ChannelBackColor = System.Drawing.Color.White;
            this.signalView.ChannelCount = 1;
            this.signalView.ChannelLayout = BrivaVik.Controls.ChannelLayouts.Single;
            this.signalView.ContextMenuStrip = this.menuSignalView;
            resources.ApplyResources(this.signalView, "signalView");
            this.signalView.Grid = signalViewGrid;
            this.signalView.Grid.Color = System.Drawing.Color.LightGray;
            this.signalView.Grid.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            this.signalView.Grid.Visible = true;
            this.signalView.GridVisible = true;
            this.signalView.MasterYAxis = 0;
            this.signalView.MouseDownPos = new System.Drawing.Point(0, 0);
            this.signalView.MouseInteractable = true;
            this.signalView.MouseMode = BrivaVik.Controls.MouseModes.None;
            this.signalView.MouseUpPos = new System.Drawing.Point(0, 0);
            this.signalView.MouseZooming = System.Windows.Forms.ScrollBars.None;
            this.signalView.Name = "signalView";
            signalViewRangeX.High = 1;
            signalViewRangeX.Length = 1D;
            signalViewRangeX.Low = 0;
            this.signalView.RangeX = signalViewRangeX;
            this.signalView.ShowXAxis = true;
            this.signalView.ShowYAxis = false;
            this.signalView.Signal = null;
            this.signalView.XAxisColor = System.Drawing.SystemColors.ControlText;
            this.signalView.XRangeOffset = 0D;
            this.signalView.MouseZoomed += this.SignalViewMouseZoomed;
            // 
            // menuSignalView
            // 
            this.menuSignalView.ImageScalingSize = new System.Drawing.Size(40, 40);
            this.menuSignalView.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuSignalViewZoomFull});
            this.menuSignalView.Name = "menuSignalView";
            resources.ApplyResources(this.menuSignalView, "menuSignalView");
            // 
            // menuSignalViewZoomFull
            // 
            this.menuSignalViewZoomFull.Name = "menuSignalViewZoomFull";
            resources.ApplyResources(this.menuSignalViewZoomFull, "menuSignalViewZoomFull");
            this.menuSignalViewZoomFull.Text = Resources.CaptionZoomFull;
            this.menuSignalViewZoomFull.Click += this.OnMenuSignalViewZoomFullClick;
            // 
            // listViewResult
            // 
            this.listViewResult.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.listViewResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.listViewResult.ContextMenuStrip = this.contextMenuCopyToClipboard;
            resources.ApplyResources(this.listViewResult, "listViewResult");
            this.listViewResult.FullRowSelect = true;
            this.listViewResult.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("listViewResult.Groups"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("listViewResult.Groups1"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("listViewResult.Groups2"))),
            ((System.Windows.Forms.ListViewGroup)(resources.GetObject("listViewResult.Groups3")))});
            this.listViewResult.HideSelection = false;
            this.listViewResult.MultiSelect = false;
            this.listViewResult.Name = "listViewResult";
            this.listViewResult.SmallImageList = this.imageListResult;
            this.listViewResult.UseCompatibleStateImageBehavior = false;
            this.listViewResult.View = System.Windows.Forms.View.Details;
            this.listViewResult.Resize += this.ListViewResultResize;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = Resources.CaptionParameter;
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = Resources.CaptionValue;
            resources.ApplyResources(this.columnHeader2, "columnHeader2");
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = Resources.CaptionComment;
            resources.ApplyResources(this.columnHeader3, "columnHeader3");
            // 
            // contextMenuCopyToClipboard
            // 
            this.contextMenuCopyToClipboard.ImageScalingSize = new System.Drawing.Size(40, 40);
            this.contextMenuCopyToClipboard.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToClipboardToolStripMenuItem});
            this.contextMenuCopyToClipboard.Name = "contextMenuCopyToClipboard";
            resources.ApplyResources(this.contextMenuCopyToClipboard, "contextMenuCopyToClipboard");
            // 
            // copyToClipboardToolStripMenuItem
            // 
            this.copyToClipboardToolStripMenuItem.Name = "copyToClipboardToolStripMenuItem";
            resources.ApplyResources(this.copyToClipboardToolStripMenuItem, "copyToClipboardToolStripMenuItem");
            this.copyToClipboardToolStripMenuItem.Text = Resources.FormCopyToClipboard;
            this.copyToClipboardToolStripMenuItem.Click += this.OnCopyToClipboardSignalViewClick;
            // 
            // imageListResult
            // 
            this.imageListResult.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListResult.ImageStream")));
            this.imageListResult.TransparentColor = System.Drawing.Color.Magenta;
            this.imageListResult.Images.SetKeyName(0, "Green.gif");
            this.imageListResult.Images.SetKeyName(1, "Red.gif");
            this.imageListResult.Images.SetKeyName(2, "Yellow.gif");
            this.imageListResult.Images.SetKeyName(3, "Warn.gif");
            // 
            // BatteryTestForm
            // 
            this.Controls.Add(this._mainTable);
            this.Name = "BatteryTestForm";
            resources.ApplyResources(this, "$this");
            this._mainTable.ResumeLayout(false);
            this._mainTable.PerformLayout();
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._ambientTempNum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSourceBatteryTestArgs)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._expectedCCANum)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.menuSignalView.ResumeLayout(false);
            this.contextMenuCopyToClipboard.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Reports the control's Left position as the start index.
        /// </summary>
        int IAnalyserView.StartIndex
        {
            get { return this.Left; }
        }

        /// <summary>
        /// Reports the control's Top position as the end index.
        /// </summary>
        int IAnalyserView.EndIndex
        {
            get { return this.Top; }
        }

        /// <summary>
        /// Reports the control's Width as the minimum index.
        /// </summary>
        int IAnalyserView.MinIndex
        {
            get { return this.Width; }
        }

        /// <summary>
        /// Reports the control's Height as the maximum index.
        /// </summary>
        int IAnalyserView.MaxIndex
        {
            get { return this.Height; }
        }

        #endregion
    }
}
