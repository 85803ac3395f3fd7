/*
 * Hosts the channel setup panel, a tach selector and a signal history size box, and turns their
 * events into the ResetDevice, ClearData and SignalHistoryOptionsEvent notifications its owner
 * listens to. ApplyVibrationSettings must run before saving, loading or any configuration or
 * sensor event, because those paths all dereference the stored settings object. SaveXml and
 * LoadXml round-trip one ChannelOptions element holding the settings, the history size and the
 * tach configuration. Setters that can be called from worker threads repost themselves to the UI
 * thread with BeginInvoke.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using MelnoZa.Common;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex.Common.Controls;
using Velbebex.Devices;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    public class ChannelOptions : UserControl, IChannelOptions
    {
        /// <summary>
        /// Null until ApplyVibrationSettings runs; SaveXml, LoadXml and the configuration and
        /// sensor handlers use it without a null check.
        /// </summary>
        private IVibrationSettings vibrationSettings;

        public ChannelOptions()
        {
            InitializeComponent();
            AutoScaleMode = AutoScaleMode.Font;
            _channelSetupControl.ConfigurationChanged += ChannelSetupControlOnConfigurationChanged;
            _channelSetupControl.TachChannelChangeRequested += ChannelSetupControlOnPermissionLost;
            _channelSetupControl.SensorChanged += ChannelSetupControlOnEnumerationComplete;
            _channelSetupControl.ChannelSetupChanged += ChannelSetupControlOnResetChannels;
            // Must follow InitializeComponent, because the selector is added to
            // _rpmSignalsGroupBox, which the designer code creates.
            InitializeTachControl();
        }

        public event Action ResetDevice;

        public event Action ClearData;

        public event Action<int> SignalHistoryOptionsEvent;

        public TachSelector TachSelector { get; private set; }

        public int MaximumSignalHistory
        {
            set
            {
                // Off the UI thread with a live handle, the assignment is posted back and rerun on
                // the UI thread; if InvokeRequired is still true but no handle exists, the value
                // is dropped.
                if (this.IsHandleCreated && this.InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => MaximumSignalHistory = value));
                    return;
                }

                if (this.InvokeRequired)
                {
                    return;
                }

                _numericUpDownMaxSignalHistorySize.SetValue(value);
            }
        }

        public bool AdvOptionsVisible
        {
            set
            {
                if (this.IsHandleCreated && this.InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => AdvOptionsVisible = value));
                    return;
                }
                if (this.InvokeRequired)
                {
                    return;
                }

                _groupBoxSignalOptions.Visible = value;
            }
        }

        public void EnableGui(bool state)
        {
            TachSelector.Enabled = state;
            _channelSetupControl.SetEnabled(state);
            _groupBoxSignalOptions.Enabled = state;
        }

        /// <summary>
        /// The settings object writes its own children first, then the history size and the tach
        /// configuration follow, so LoadXml finds all three under the same node.
        /// </summary>
        public void SaveXml(XmlWriter writer, FileSavingDestination savingDestination)
        {
            writer.WriteStartElement("ChannelOptions");

            vibrationSettings.SaveXml(writer, savingDestination);
            XmlHelper.WriteNode(writer, "MaxSignalHistorySize", _numericUpDownMaxSignalHistorySize.Value);
            TachSelector.WriteConfiguration(writer);
            writer.WriteEndElement();
        }

        public void LoadXml(XmlNode rootNode, IConverter converter, bool isLoadedFromPdDataFile)
        {
            var node = rootNode.SelectSingleNode("ChannelOptions");
            TachSelector.ReadConfiguration(node);
            // Only the presence of a converter decides whether vibration settings are loaded; with
            // null they keep their current values, and only the tach configuration and history
            // size are restored.
            if (converter != null)
            {
                vibrationSettings.LoadXml(node, isLoadedFromPdDataFile);
            }

            // 200 is the fallback passed to ReadNode, the same as the box's designer default
            // inside its 50 to 500 range.
            int maxSignalHistorySize = XmlHelper.ReadNode(node, "MaxSignalHistorySize", 200);
            UiMaxSignalHistory = maxSignalHistorySize;
        }

        public void SetVibrationSignalQuality(double maxAmplitude, int boxIndex)
        {
            if (this.IsHandleCreated && this.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => SetVibrationSignalQuality(maxAmplitude, boxIndex)));
                return;
            }

            if (this.InvokeRequired)
            {
                return;
            }

            _channelSetupControl.SetSignalQuality(maxAmplitude, boxIndex);
        }

        public void UpdateRanges()
        {
            _channelSetupControl.UpdateRanges();
        }

        public void ResetSignalQuality()
        {
            TachSelector.ResetSignalQuality();
            _channelSetupControl.ResetHistory();
        }

        public void ResetIsLessThanThreeChannels()
        {
            _channelSetupControl.ResetLessThanThreeChannels();
        }

        public void ResetSensorModeList()
        {
            _channelSetupControl.RefreshSensorSetups();
        }

        public void SensorListUpdate()
        {
            _channelSetupControl.UpdateSensorLists();
        }

        /// <summary>
        /// Each call subscribes ResetSensorModeList to the given settings' hardware configuration;
        /// nothing here unsubscribes from a settings object applied earlier.
        /// </summary>
        internal void ApplyVibrationSettings(IVibrationSettings vibrationSettings)
        {
            this.vibrationSettings = vibrationSettings;
            this.vibrationSettings.NvhHardwareConfiguration.CheckSensorModeList += ResetSensorModeList;
            _channelSetupControl.BindSettings(this.vibrationSettings);
        }

        /// <summary>
        /// Goes through TachController, which InitializeTachControl sets to null, so a controller
        /// must be on the selector before this is called.
        /// </summary>
        internal void SetRoadSpeedUnits(UnitBase rateStandard)
        {
            TachSelector.TachController.SetRoadSpeedUnits(rateStandard);
        }

        /// <summary>
        /// Runs on ChannelSetupChanged; owners get ClearData only, with no device reset.
        /// </summary>
        private void ChannelSetupControlOnResetChannels()
        {
            ClearData?.Invoke();
        }

        /// <summary>
        /// Runs on SensorChanged; the horizontal range is reset before owners are told to reset the
        /// device.
        /// </summary>
        private void ChannelSetupControlOnEnumerationComplete()
        {
            vibrationSettings.ResetHorizontalRange();
            ResetDevice?.Invoke();
        }

        /// <summary>
        /// Runs on TachChannelChangeRequested; the request is answered here by forcing the RPM
        /// source to OBD scan instead of being passed on.
        /// </summary>
        private void ChannelSetupControlOnPermissionLost()
        {
            TachSelector.SetSelectedRpmSource(TachInputTypes.OBDScan);
        }

        private void InitializeTachControl()
        {
            // The selector is built in code; ApplyResources with the key _tachSelector takes its
            // layout from this control's resource file, and its TachController starts out null.
            TachSelector = new TachSelector();
            _rpmSignalsGroupBox.Controls.Add(TachSelector);
            var resource = new ComponentResourceManager(typeof(ChannelOptions));
            resource.ApplyResources(TachSelector, "_tachSelector");
            TachSelector.Name = "_tachSelector";
            TachSelector.TachController = null;
        }

        private void MaximumSignalHistoryValueChanged()
        {
            // Convert.ToInt32 turns the box's decimal Value into the int subscribers receive,
            // rounding any fraction to the nearest even integer.
            SignalHistoryOptionsEvent?.Invoke(Convert.ToInt32(_numericUpDownMaxSignalHistorySize.Value));
        }

        private int UiMaxSignalHistory
        {
            set
            {
                if (this.IsHandleCreated && this.InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => UiMaxSignalHistory = value));
                    return;
                }

                if (this.InvokeRequired)
                {
                    return;
                }

                _numericUpDownMaxSignalHistorySize.SetValue(value);
            }
        }

        private void ChannelSetupControlOnConfigurationChanged()
        {
            vibrationSettings.ResetDisplayChannels();
            ResetDevice?.Invoke();
        }

        private void _numericUpDownMaxSignalHistorySize_ValueChanged(object sender, EventArgs e)
        {
            MaximumSignalHistoryValueChanged();
        }

        private void _numericUpDownMaxSignalHistorySize_UserValueChangeConfirmation(object sender,
                                                                                    ChangeConfirmingNumericUpDownCancelEventArgs e)
        {
            // Setting Cancel rejects the edit when the user declines the warning that changing
            // this setting clears data.
            bool proceed = VibrationAnalyser.WarnUserThatChangingASettingWillClearData(this);
            e.Cancel = !proceed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The components container also owns the tooltip, which was created with it.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private IContainer components;
        private GroupBox _rpmSignalsGroupBox;
        private GroupBox _noiseAndVibrationSignalsGroupBox;
        private Label label1;
        private ChangeConfirmingNumericUpDown _numericUpDownMaxSignalHistorySize;
        private Label label2;
        private GroupBox _groupBoxSignalOptions;
        private ToolTip _toolTip;
        private TableLayoutPanel tableLayoutPanel1;
        private ChannelSetupControl _channelSetupControl;

        /// <summary>
        /// Lays out a one-column table with the RPM group in row 0, the channel setup group in row
        /// 1 and the signal options in row 2; the history size box is limited to 50 to 500, starts
        /// at 200, and has its confirmation and change handlers wired here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(ChannelOptions));
            _rpmSignalsGroupBox = new GroupBox();
            _noiseAndVibrationSignalsGroupBox = new GroupBox();
            label1 = new Label();
            _numericUpDownMaxSignalHistorySize = new ChangeConfirmingNumericUpDown();
            label2 = new Label();
            _groupBoxSignalOptions = new GroupBox();
            _toolTip = new ToolTip(components);
            tableLayoutPanel1 = new TableLayoutPanel();
            _channelSetupControl = new ChannelSetupControl();
            _noiseAndVibrationSignalsGroupBox.SuspendLayout();
            ((ISupportInitialize) _numericUpDownMaxSignalHistorySize).BeginInit();
            _groupBoxSignalOptions.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // _rpmSignalsGroupBox
            // 
            resources.ApplyResources(_rpmSignalsGroupBox, "_rpmSignalsGroupBox");
            _rpmSignalsGroupBox.Name = "_rpmSignalsGroupBox";
            _rpmSignalsGroupBox.TabStop = false;
            // 
            // _noiseAndVibrationSignalsGroupBox
            // 
            resources.ApplyResources(_noiseAndVibrationSignalsGroupBox, "_noiseAndVibrationSignalsGroupBox");
            _noiseAndVibrationSignalsGroupBox.Controls.Add(_channelSetupControl);
            _noiseAndVibrationSignalsGroupBox.Name = "_noiseAndVibrationSignalsGroupBox";
            _noiseAndVibrationSignalsGroupBox.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // _numericUpDownMaxSignalHistorySize
            // 
            resources.ApplyResources(_numericUpDownMaxSignalHistorySize, "_numericUpDownMaxSignalHistorySize");
            _numericUpDownMaxSignalHistorySize.Maximum = new decimal(new int[] { 500, 0, 0, 0 });
            _numericUpDownMaxSignalHistorySize.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
            _numericUpDownMaxSignalHistorySize.Name = "_numericUpDownMaxSignalHistorySize";
            _numericUpDownMaxSignalHistorySize.Value = new decimal(new int[] { 200, 0, 0, 0 });
            _numericUpDownMaxSignalHistorySize.UserValueChangeConfirmation += _numericUpDownMaxSignalHistorySize_UserValueChangeConfirmation;
            _numericUpDownMaxSignalHistorySize.ValueChanged += _numericUpDownMaxSignalHistorySize_ValueChanged;
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // _groupBoxSignalOptions
            // 
            resources.ApplyResources(_groupBoxSignalOptions, "_groupBoxSignalOptions");
            _groupBoxSignalOptions.Controls.Add(label1);
            _groupBoxSignalOptions.Controls.Add(_numericUpDownMaxSignalHistorySize);
            _groupBoxSignalOptions.Controls.Add(label2);
            _groupBoxSignalOptions.Name = "_groupBoxSignalOptions";
            _groupBoxSignalOptions.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_groupBoxSignalOptions, 0, 2);
            tableLayoutPanel1.Controls.Add(_noiseAndVibrationSignalsGroupBox, 0, 1);
            tableLayoutPanel1.Controls.Add(_rpmSignalsGroupBox, 0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // _channelSetupControl
            // 
            resources.ApplyResources(_channelSetupControl, "_channelSetupControl");
            _channelSetupControl.Name = "_channelSetupControl";
            // 
            // ChannelOptions
            // 
            resources.ApplyResources(this, "$this");
            Controls.Add(tableLayoutPanel1);
            Name = "ChannelOptions";
            _noiseAndVibrationSignalsGroupBox.ResumeLayout(false);
            _noiseAndVibrationSignalsGroupBox.PerformLayout();
            ((ISupportInitialize) _numericUpDownMaxSignalHistorySize).EndInit();
            _groupBoxSignalOptions.ResumeLayout(false);
            _groupBoxSignalOptions.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
