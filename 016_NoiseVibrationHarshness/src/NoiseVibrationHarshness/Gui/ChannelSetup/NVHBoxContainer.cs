/*
 * Keeps a single-column stack of NVHBox controls in step with a list of NvhBoxConfiguration items,
 * one box per item in the same order. SetBoxes adds or removes boxes at the end of the list. It
 * then loads each box's interfaces, sensors, channel index, mode and voltage range from the
 * settings given to SetVibrationSettings, which must be called first. User edits in a box pass
 * through private forwarders to the delegates added by HookupChangedEvents. Public methods that
 * touch the boxes take _lockObject, but the forwarders and HookupChangedEvents do not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velbebex;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using Axes = NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;

// ReSharper disable once CheckNamespace
namespace NoiseVibrationHarshness.Gui.ChannelSetup
{
    public class NVHBoxContainer : UserControl
    {
        private readonly object _lockObject = new object();
        /// <summary>
        /// Holds the boxes in the same order as the rows of tableContainer, so SetBoxes can trim
        /// both lists from the end.
        /// </summary>
        private readonly List<NVHBox> _boxes;
        private IVibrationSettings _vibrationSettings;
        /// <summary>
        /// Each of these delegates stays null until HookupChangedEvents adds a handler, which is
        /// why the forwarders call it with ?.Invoke.
        /// </summary>
        private Action<Axis, bool, int> _axisChanged;
        private Action<Axes.Interface, int> _interfaceChanged;
        private Action<SensorInput, int> _sensorChanged;
        private Action<IVoltageRange, int> _voltageRangeChanged;
        private Action<string, int> _sensorNotesChanged;
        private Action<SensorOrientation, int> _sensorOrientationChanged;
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableContainer;

        public NVHBoxContainer()
        {
            InitializeComponent();
            _boxes = new List<NVHBox>();
        }

        /// <summary>
        /// Compares the two sequences item by item, in order, on mode, interface, sensor and
        /// voltage range only; notes and orientation are ignored, and sequences of different
        /// lengths are never equal.
        /// </summary>
        public static bool IsEqual(IEnumerable<NvhBoxConfiguration> configurations, IEnumerable<NVHBox> nvhBoxes)
        {
            var configs = configurations.Select(c => new { c.NvhBoxMode, c.Interface, c.Sensor, c.VoltageRange });
            var configsFromGui = nvhBoxes.Select(n => new { NvhBoxMode = n.NvhMode, n.Interface, n.Sensor, n.VoltageRange });
            return configs.SequenceEqual(configsFromGui);
        }

        public void Enable(bool enable)
        {
            lock (_lockObject)
            {
                _boxes.ForEach(b => b.Enabled = enable);
            }
        }

        public void ResetHistory()
        {
            lock (_lockObject)
            {
                _boxes.ForEach(b => b.ResetHistory());
            }
        }

        public void SetVibrationSignalQuality(double maxAmplitude, int boxIndex)
        {
            lock (_lockObject)
            {
                // An index past the end is ignored, while a negative index still throws from the
                // list indexer.
                if (_boxes.Count <= boxIndex) return;
                _boxes[boxIndex].SetVibrationSignalQuality(maxAmplitude);
            }
        }

        /// <summary>
        /// Handlers are added with +=, so calling this twice makes each change reach both sets of
        /// handlers.
        /// </summary>
        public void HookupChangedEvents(Action<Axis, bool, int> axisChanged, Action<Axes.Interface, int> interfaceChanged, Action<SensorInput, int> sensorChanged, Action<string, int> sensorNotesChanged, Action<SensorOrientation, int> sensorOrientationChanged, Action<IVoltageRange, int> voltageRangeChanged)
        {
            _axisChanged += axisChanged;
            _interfaceChanged += interfaceChanged;
            _sensorChanged += sensorChanged;
            _voltageRangeChanged += voltageRangeChanged;
            _sensorNotesChanged += sensorNotesChanged;
            _sensorOrientationChanged += sensorOrientationChanged;
        }

        public void SetBoxes(List<NvhBoxConfiguration> configurations)
        {
            lock (_lockObject)
            {
                // If the configurations are unchanged, the boxes are left as they are and no
                // hardware refresh runs.
                if (IsEqual(configurations, _boxes))
                    return;

                // For example, 4 configurations and 2 boxes give 2 boxes to create; 1
                // configuration and 3 boxes give -2, so the loop runs for i = 0 and i = -1 and
                // removes the last two boxes.
                var boxCount = configurations.Count - _boxes.Count;

                if (boxCount > 0)
                    CreateBoxes(boxCount);
                else
                {
                    // When the counts match but the contents differ, boxCount is 0, nothing is
                    // added or removed, and only the refresh below runs.
                    for (int i = 0; i > boxCount; i--)
                    {
                        _boxes.RemoveAt(_boxes.Count - 1);
                        tableContainer.Controls.RemoveAt(tableContainer.Controls.Count - 1);
                    }
                }

                UpdateHardwareInfo(configurations);
            }
        }

        public void UpdateSensorLists(List<NvhBoxConfiguration> configurations)
        {
            lock (_lockObject)
            {
                // This returns when the counts differ, because UpdateHardwareInfo reads
                // configurations by box position.
                if (configurations == null || _boxes == null || configurations.Count != _boxes.Count)
                    return;

                UpdateHardwareInfo(configurations);
            }
        }

        public void UpdateRanges(List<NvhBoxConfiguration> configurations)
        {
            lock (_lockObject)
            {
                int boxIndex = 0;
                foreach (var nvhBoxControl in _boxes)
                {
                    // The list must hold at least as many configurations as there are boxes, or
                    // indexing throws.
                    var configuration = configurations[boxIndex++];
                    UpdateRange(configuration, nvhBoxControl);
                }
            }
        }

        internal void UpdateBox(NvhBoxConfiguration configuration, int box)
        {
            lock (_lockObject)
            {
                UpdateRange(configuration, _boxes[box]);
            }
        }

        private void CreateBoxes(int noOfBoxes)
        {
            for (int i = 0; i < noOfBoxes; i++)
            {
                // Each new box gets the container's forwarders, so its edits reach whatever
                // HookupChangedEvents registered.
                var nvhBox = new NVHBox(AxisChanged, InterfaceChanged, SensorChanged, VoltageRangeChanged, SensorNoteChanged, SensorOrientationChanged);
                _boxes.Add(nvhBox);
                // The row index equals the current control count, so the new box is placed at the
                // bottom of the table.
                tableContainer.Controls.Add(nvhBox, 0, tableContainer.Controls.Count);
            }
        }

        private void SensorOrientationChanged(SensorOrientation orientation, int box)
        {
            _sensorOrientationChanged?.Invoke(orientation, box);
        }

        private void SensorNoteChanged(string note, int box)
        {
            _sensorNotesChanged?.Invoke(note, box);
        }

        private void AxisChanged(Axis axis, bool isSelected, int channel)
        {
            _axisChanged?.Invoke(axis, isSelected, channel);
        }

        private void InterfaceChanged(Axes.Interface @interface, int channel)
        {
            _interfaceChanged?.Invoke(@interface, channel);
        }

        private void SensorChanged(SensorInput sensor, int channel)
        {
            _sensorChanged?.Invoke(sensor, channel);
        }

        private void VoltageRangeChanged(IVoltageRange voltageRange, int channel)
        {
            _voltageRangeChanged?.Invoke(voltageRange, channel);
        }

        /// <summary>
        /// Walks the boxes in order. For each one, it works out the box's first hardware channel,
        /// chooses the interface and sensor lists for its mode, then sets the box's indexes,
        /// selections and voltage range.
        /// </summary>
        private void UpdateHardwareInfo(List<NvhBoxConfiguration> configurations)
        {
            var sensorInterfaceManager = _vibrationSettings.ChannelConfig.ConfigurationBehaviour.SensorInterfaceManager;
            int configurationIndex = 0;
            int channel = 0;

            foreach (var nvhBoxControl in _boxes)
            {
                // channel counts the hardware channels used by earlier boxes, and the first
                // character of the 1-based number is looked up. For example, with modes ThreeAxis,
                // single, ThreeAxis, channel is 0, 3 and 4, so the characters are '1', '4' and
                // '5'.
                var index = _vibrationSettings.ChannelConfig.GetChannelIndex((channel + 1).ToString()[0]);
                var configuration = configurations[configurationIndex];

                bool isIepe = false;
                // A channel counts as IEPE only when the converter implements the IEPE device
                // interface and lists this channel index.
                if (_vibrationSettings.Converter is Velbebex.Devices.IDeviceSeriesSupportsIEPE IEPEDevice)
                {
                    isIepe = IEPEDevice.IEPEChannelIndexes.Contains(index);
                }
                var interfaces = sensorInterfaceManager.GetAvailableInterfaces(configuration.NvhBoxMode);
                var sensors = sensorInterfaceManager.GetAvailableSensors(configuration.NvhBoxMode, isIepe);

                // If the configured sensor is an IEPE sensor that is missing from the list for
                // this channel, the list that includes IEPE sensors is loaded, so the configured
                // sensor can still be offered.
                if (!sensors.Select(s=> s.Number).ToArray().Contains(configuration.Sensor.Number) && configuration.Sensor.IsIepe)
                {
                    sensors = sensorInterfaceManager.GetAvailableSensors(configuration.NvhBoxMode, true);
                }

                nvhBoxControl.SetAvailableSensorsAndInterfaces(interfaces, sensors);
                nvhBoxControl.BoxIndex = configurationIndex;
                nvhBoxControl.ChannelIndex = index;

                nvhBoxControl.NvhMode = configuration.NvhBoxMode;
                nvhBoxControl.Interface = configuration.Interface;
                nvhBoxControl.Sensor = configuration.Sensor;
                nvhBoxControl.SetIsLessThan3Channels(_vibrationSettings.Converter.IsLessThanThreeChannels, _vibrationSettings.FileLoadingBehavior.LessThan3ChannelBehaviour);

                UpdateRange(configuration, nvhBoxControl);
                 
                // A three-axis box uses three channels and any other mode uses one, which moves
                // the next box's channel on by that amount.
                channel += configurations[configurationIndex].NvhBoxMode == NvhBoxMode.ThreeAxis ? 3 : 1;
                configurationIndex++;
            }
        }

        /// <summary>
        /// Finds the configured range by its Text among the ranges allowed for this configuration,
        /// or falls back to the default when none matches. The chosen range is written back into
        /// the configuration object itself, so the caller's configuration changes too.
        /// </summary>
        private void UpdateRange(NvhBoxConfiguration configuration, NVHBox nvhBoxControl)
        {
            var availableRanges = _vibrationSettings.GetAvailableVoltageRanges(configuration);
            nvhBoxControl.SetAvailableRanges(availableRanges);
            // SingleOrDefault throws if two available ranges share the same Text.
            var range = availableRanges.VoltageRanges.SingleOrDefault(vr => vr.Text == configuration.VoltageRange.Text);

            if (range == null)
            {
                range = VibrationSettings.VoltageRange.GetDefaultVoltageRange(availableRanges.VoltageRanges);
            }

            configuration.VoltageRange = range;
            nvhBoxControl.VoltageRange = configuration.VoltageRange;
        }

        /// <summary>
        /// This must be called before any method that reads _vibrationSettings, because those
        /// methods dereference it without a null check.
        /// </summary>
        public void SetVibrationSettings(IVibrationSettings vibrationSettings)
        {
            _vibrationSettings = vibrationSettings;
        }

        /// <summary>
        /// Shows one box's changed interface or sensor and the voltage ranges these allow.
        /// </summary>
        public void UpdateNoiseVibrationBox(NvhBoxConfiguration configuration, int boxIndex)
        {
            lock (_lockObject)
            {
                var nvhBoxControl = _boxes[boxIndex];
                nvhBoxControl.Interface = configuration.Interface;
                nvhBoxControl.Sensor = configuration.Sensor;
                UpdateRange(configuration, nvhBoxControl);
            }
        }

        /// <summary>
        /// Only the sensor selection changes here; unlike UpdateNoiseVibrationBox, the available
        /// voltage ranges are not refreshed.
        /// </summary>
        public void UpdateSensor(int boxIndex, SensorInput sensor)
        {
            lock (_lockObject)
            {
                _boxes[boxIndex].Sensor = sensor;
            }
        }

        public void ResetIsLessThanThreeChannels()
        {
            lock (_lockObject)
            {
                // Boxes keep their current state when there is no converter; otherwise each box
                // gets a new ThreeChannelBehaviour in place of the file-loading behaviour.
                if (_vibrationSettings.Converter != null)
                    foreach (var box in _boxes)
                        box.SetIsLessThan3Channels(_vibrationSettings.Converter.IsLessThanThreeChannels, new ThreeChannelBehaviour());
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableContainer = new System.Windows.Forms.TableLayoutPanel();
            this.SuspendLayout();
            // 
            // tableContainer
            // 
            this.tableContainer.AutoSize = true;
            this.tableContainer.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableContainer.ColumnCount = 1;
            this.tableContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableContainer.Location = new System.Drawing.Point(0, 0);
            this.tableContainer.Name = "tableContainer";
            this.tableContainer.RowCount = 1;
            this.tableContainer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableContainer.Size = new System.Drawing.Size(0, 0);
            this.tableContainer.TabIndex = 8;
            // 
            // NVHBoxContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableContainer);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "NVHBoxContainer";
            this.Size = new System.Drawing.Size(3, 3);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
