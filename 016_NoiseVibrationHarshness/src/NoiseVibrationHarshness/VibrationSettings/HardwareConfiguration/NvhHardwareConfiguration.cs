/*
 * Holds the per-channel list of NVH box configurations, each pairing an interface, a sensor and a
 * default voltage range, and rebuilds that list when the sensor setup, the box count or loaded XML
 * changes. The channel configuration is fetched through a delegate on each use, so the converter,
 * sensor manager and channel limits are always read fresh. Every full replacement goes through
 * SetConfigurations, which raises ConfigurationChanged. A sensor change inside any box is relayed
 * outward as NotifySensorChanged with that box's index. LoadXml suppresses the change notification
 * while it applies the stored sensor setup, then restores it before the loaded boxes are
 * installed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using Velbebex.Devices;
using BrivaVik.Ranges;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
    public class NvhHardwareConfiguration
    {
        #region private fields

        /// <summary>
        /// Invoked on every access rather than cached, so each member sees the current converter,
        /// sensor manager and channel limits.
        /// </summary>
        private readonly Func<ChannelConfiguration<NvhChannelConfigurationBehaviour>> getChannelConfig;
        /// <summary>
        /// Its runtime type is tested against FeaturesLookupBehaviour in several places: only that
        /// type lets a sensor-setup change rebuild the boxes and lets the default setup come from
        /// the feature lookup.
        /// </summary>
        private readonly IFeaturesLookupBehaviour featuresLookupBehavior;

        private SensorSetup sensorSetup;
        /// <summary>
        /// Passed into voltage-range filtering when boxes are created or loaded, so
        /// UpdateAdvancedMode affects only boxes built afterwards.
        /// </summary>
        private bool advancedMode;
                
        #endregion private fields

        #region event fields

        private Action notifyConfigurationChanged;
        /// <summary>
        /// Raised only from LoadXml, for a three-axis-plus-single setup read from a data file, and
        /// before that setup is assigned.
        /// </summary>
        private Action checkSensorModeList;
                
        #endregion event fields
                
        #region public events

        public event Action ConfigurationChanged
        {
            add => notifyConfigurationChanged += value;
            remove => notifyConfigurationChanged -= value;
        }

        public event Action CheckSensorModeList
        {
            add => checkSensorModeList += value;
            remove => checkSensorModeList -= value;
        }

        /// <summary>
        /// The index is the sender's position in NvhBoxConfigurations at the moment of the change,
        /// or -1 when FindIndex finds no equal box.
        /// </summary>
        public event Action<int, SensorInput> NotifySensorChanged;
                
        #endregion public events
        
        #region constructor

        /// <summary>
        /// The callback becomes the first ConfigurationChanged handler. No boxes exist until a
        /// setup is assigned, Configure is called or XML is loaded.
        /// </summary>
        public NvhHardwareConfiguration(Action notifyConfigurationChanged, Func<ChannelConfiguration<NvhChannelConfigurationBehaviour>> getChannelConfig, IFeaturesLookupBehaviour aFeaturesLookupBehavior)
        {
            this.getChannelConfig = getChannelConfig;
            this.featuresLookupBehavior = aFeaturesLookupBehavior;
            this.notifyConfigurationChanged = notifyConfigurationChanged;
        }

        #endregion constructor

        #region public properties

        public List<NvhBoxConfiguration> NvhBoxConfigurations { get; } = new List<NvhBoxConfiguration>();

        public int MaxSensorFrequencyResponse
        {
            get
            {
                // With boxes, this is the highest response among their sensors. With none, it
                // falls back to the first supported sensor that is not a microphone.
                return NvhBoxConfigurations.Count != 0
                           ? NvhBoxConfigurations.Select(a => a.Sensor.SensorFrequencyResponse).Max()
                           : SensorInterface.GetSupportedSensors().FirstOrDefault(a => !a.IsMicrophone).SensorFrequencyResponse;
            }
        }

        public RangeD[] AvailableVoltageRanges
        {
            get
            {
                var availableRanges = new List<RangeD>();
                // Ranges come from the converter's first channel only; without a converter the
                // returned array is empty.
                ChannelConfiguration<NvhChannelConfigurationBehaviour> channelConfiguration = getChannelConfig();
                if (channelConfiguration.ConfigurationBehaviour.Converter is not null)
                {
                    IChannel channel = channelConfiguration.ConfigurationBehaviour.Converter.Channel[0];
                    availableRanges.AddRange(channel.AvailableRanges);
                }
                return availableRanges.ToArray();
            }
        }

        public SensorSetup SensorSetup
        {
            get => sensorSetup;
            set
            {
                // Having a converter marks the top-level version. The setter then runs even for an
                // unchanged value when there are no boxes yet, or when the single-channel flag is
                // set. For example, assigning Single twice on a top-level version with an empty
                // list still rebuilds.
                bool isTopLevelVersion = getChannelConfig().ConfigurationBehaviour.Converter is not null;
                bool configUpdateRequiredForTopLevelVersion = NvhBoxConfigurations.Count == 0 && isTopLevelVersion;
                bool isConfigurationUpdateNeeded = IsSingleChannelVersion && isTopLevelVersion;

                if (Equals(sensorSetup, value) && !configUpdateRequiredForTopLevelVersion && !isConfigurationUpdateNeeded)
                {
                    return;
                }

                sensorSetup = value;

                if (featuresLookupBehavior is FeaturesLookupBehaviour)
                {
                    Configure();
                }

                // The flag is cleared by the first assignment that gets past the early return, so
                // it forces at most one extra rebuild.
                if (IsSingleChannelVersion)
                {
                    IsSingleChannelVersion = false;
                }
            }
        }

        /// <summary>
        /// Compares the box count with the total axis count. For example, two one-axis boxes give 2
        /// == 2, but one three-axis box gives 1 != 3.
        /// </summary>
        public bool IsValidSingleMultiple => (NvhBoxConfigurations.Count == OutputCount);

        public bool IsIepe => NvhBoxConfigurations.Any(a => a.Sensor.IsIepe);
        public int OutputCount => NvhBoxConfigurations.Sum(a => a.Interface.AxesCount);

        public bool UsesMicrophone
        {
            get => (NvhBoxConfigurations.Count == 1) && NvhBoxConfigurations[0].Sensor.IsMicrophone;
            set
            {
                // Setting false never changes anything, and setting true is a no-op when exactly
                // one microphone box already exists.
                if (!value || UsesMicrophone)
                {
                    return;
                }

                // Assigning Single may already rebuild the boxes through Configure. The call below
                // then replaces them with one Single box, built from the interface name and sensor
                // name given as the second and third tuple items.
                SensorSetup = SensorSetup.Single;
                UpdateConfiguration(new List<Tuple<NvhBoxMode, string, string>> { new Tuple<NvhBoxMode, string, string>(NvhBoxMode.Single, "TA148", "TA144") });
            }
        }

        #endregion public properties

        #region internal properties

        public bool IsSingleChannelVersion { get; set; }

        #endregion internal properties

        #region public methods

        /// <summary>
        /// Equal when the setups match and both lists hold equal boxes in the same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is NvhHardwareConfiguration otherNvhHardwareConfiguration)
            {
                if (otherNvhHardwareConfiguration.SensorSetup == SensorSetup)
                {
                    return otherNvhHardwareConfiguration.NvhBoxConfigurations.SequenceEqual(NvhBoxConfigurations);
                }
            }
            return false;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = -730333409;
                hashCode = (hashCode * -1521134295) + EqualityComparer<List<NvhBoxConfiguration>>.Default.GetHashCode(NvhBoxConfigurations);
                hashCode = (hashCode * -1521134295) + sensorSetup.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Asks the sensor manager for its default interface-and-sensor list, passing 0, and
        /// replaces the boxes with it. An empty list leaves the current boxes untouched.
        /// </summary>
        public void Configure()
        {
            List<Tuple<NvhBoxMode, string, string>> nvhBoxes = getChannelConfig().ConfigurationBehaviour.SensorInterfaceManager.GetDefaultInterfaceAndSensorList(0);
            UpdateConfiguration(nvhBoxes);
        }

        public void SetDefaultConfiguration()
        {
            // A differing default is applied through the setter, which rebuilds only for a
            // FeaturesLookupBehaviour. An unchanged setup is rebuilt directly through Configure.
            SensorSetup defaultSetup = GetDefaultSensorSetup();
            if (SensorSetup != defaultSetup)
            {
                SensorSetup = defaultSetup;
                return;
            }

            Configure();
        }

        /// <summary>
        /// Each tuple is (mode, interface name, sensor name). The method builds new, subscribed
        /// boxes but does not touch NvhBoxConfigurations; callers decide whether to replace or
        /// append.
        /// </summary>
        public List<NvhBoxConfiguration> CreateNvhBoxes(List<Tuple<NvhBoxMode, string, string>> nvhBoxes)
        {
            NvhChannelConfigurationBehaviour channelConfigurationBehaviour = getChannelConfig().ConfigurationBehaviour;
            IConverter converter = channelConfigurationBehaviour.Converter;

            var newNvhBoxes = new List<NvhBoxConfiguration>();

            // Get available Sensors
            SensorInterfaceManager sensorManager = channelConfigurationBehaviour.SensorInterfaceManager;
            foreach (Tuple<NvhBoxMode, string, string> nvhBox in nvhBoxes)
            {
                // The sensor is resolved first because creating the interface needs it.
                SensorInput sensor = SensorInput.CreateSensorInput(sensorManager.GetAvailableSensors(nvhBox.Item1, false), nvhBox.Item3);
                Interface @interface = Interface.CreateInterface(sensorManager.GetAvailableInterfaces(nvhBox.Item1), nvhBox.Item2, sensor, new AxesCreator(nvhBox.Item1, converter));
                ICalibrationCalculation calibrationCalculation = featuresLookupBehavior.CalibrationCalculation;
                // The valid ranges depend on the calibration value of this interface and sensor
                // pair, as well as on advanced mode.
                var validVoltageRanges = VoltageRangeCollection.Create(AvailableVoltageRanges, advancedMode, sensor, calibrationCalculation.GetCalibrationValue(@interface, sensor), featuresLookupBehavior).VoltageRanges;

                IVoltageRange defaultVoltageRange = VoltageRange.GetDefaultVoltageRange(validVoltageRanges);
                NvhBoxConfiguration newNvhBox = NvhBoxConfiguration.CreateNvhBoxConfiguration(calibrationCalculation, nvhBox.Item1, @interface,
                    sensor, defaultVoltageRange, featuresLookupBehavior, converter);
                // This subscription lets a sensor change inside the box surface as
                // NotifySensorChanged.
                newNvhBox.NotifySensorChanged += SensorChanged;

                newNvhBoxes.Add(newNvhBox);
            }

            return newNvhBoxes;
        }

        public NvhBoxConfiguration GetFirstConfiguration()
        {
            return NvhBoxConfigurations.FirstOrDefault();
        }

        public SensorInput GetFirstSensor()
        {
            return NvhBoxConfigurations.FirstOrDefault()?.Sensor;
        }

        /// <summary>
        /// Accepted counts run from 1 to the maximum number of channels. Only an in-range change
        /// alters the list and raises ConfigurationChanged. With 4 boxes, requesting 2 removes the
        /// last two; with a maximum of 8, requesting 6 appends two default boxes and keeps the
        /// existing four.
        /// </summary>
        public bool SetConfiguration(int noOfBoxes)
        {
            NvhChannelConfigurationBehaviour channelConfigurationBehaviour = getChannelConfig().ConfigurationBehaviour;
            var range = new RangeI(1, channelConfigurationBehaviour.MaxChannelBehaviour.GetMaxNoOfChannels());
            if (noOfBoxes != NvhBoxConfigurations.Count)
            {
                if (range.Includes(noOfBoxes))
                {
                    int difference = noOfBoxes - NvhBoxConfigurations.Count;
                    if (difference <= 0)
                    {
                        // The counter runs from 0 down to difference + 1, so it executes
                        // -difference times, removing one box from the end each time.
                        for (var i = 0; i > difference; i--)
                        {
                            NvhBoxConfigurations.RemoveAt(NvhBoxConfigurations.Count - 1);
                        }
                    }
                    else
                    {
                        List<Tuple<NvhBoxMode, string, string>> nvhBoxes = channelConfigurationBehaviour.SensorInterfaceManager.GetDefaultInterfaceAndSensorList(difference);
                        NvhBoxConfigurations.AddRange(CreateNvhBoxes(nvhBoxes));
                    }

                    NotifyConfigurationChanged();
                    return true;
                }
            }

            // Reached when the count is unchanged or out of range. An unchanged, in-range count
            // returns true without a notification.
            return range.Includes(noOfBoxes);
        }
        
        public int GetNumberOfAvailableChannels()
        {
            NvhChannelConfigurationBehaviour channelConfigurationBehaviour = getChannelConfig().ConfigurationBehaviour;
            return channelConfigurationBehaviour.MaxChannelBehaviour.GetMaxNoOfChannels();
        }

        public void UpdateConfiguration(List<Tuple<NvhBoxMode, string, string>> nvhBoxes)
        {
            // An empty list is ignored, so the current boxes are kept.
            if (nvhBoxes.Count > 0)
            {
                SetConfigurations(CreateNvhBoxes(nvhBoxes));
            }
        }

        public void SaveXml(XmlWriter writer, FileSavingDestination savingDestination)
        {
            // With no boxes nothing is written, not even the setup. Otherwise the setup is written
            // as an integer node, followed by each box's own XML.
            if (NvhBoxConfigurations.Count == 0)
            {
                return;
            }

            XmlHelper.WriteNode(writer, "SensorSetup", (int)SensorSetup);
            foreach (NvhBoxConfiguration nvhBoxConfiguration in NvhBoxConfigurations)
            {
                nvhBoxConfiguration.SaveXml(writer);
            }
        }

        public void LoadXml(XmlNode node, bool isLoadedFromPdDataFile, LegacyVoltageRangeSupportBase legacyVoltageRangeSupport)
        {
            // Sensortype
            SensorSetup defaultSensorSetup = GetDefaultSensorSetup();

            int sensorSetupValue = (int)defaultSensorSetup;
            // The default setup is kept when the node is absent.
            sensorSetupValue = XmlHelper.ReadNode(node, "SensorSetup", sensorSetupValue);
            if (Enum.GetValues(typeof(SensorSetup)).Length >= sensorSetupValue)
            {
                defaultSensorSetup = (SensorSetup)sensorSetupValue;
            }

            // The handler is removed so that assigning SensorSetup, which may rebuild the boxes,
            // raises no ConfigurationChanged during loading. It is restored before the boxes are
            // installed, so the final replacement below does notify.
            Action temp = notifyConfigurationChanged;
            notifyConfigurationChanged = null;

            // If the setup is 3+1, verify if it's a legacy setup from a data file
            if (checkSensorModeList is not null &&
                (defaultSensorSetup == SensorSetup.ThreeAxisPlusSingle) && isLoadedFromPdDataFile && featuresLookupBehavior is FeaturesLookupBehaviour)
            {
                checkSensorModeList.Invoke();
            }

            SensorSetup = defaultSensorSetup;
            notifyConfigurationChanged = temp;

            NvhChannelConfigurationBehaviour channelConfigurationBehaviour = getChannelConfig().ConfigurationBehaviour;
            SensorInterfaceManager sensorManager = channelConfigurationBehaviour.SensorInterfaceManager;
            // The loader receives the Single-mode interface and sensor lists, with the sensor list
            // requested using the true flag.
            List<Interface> availableInterfaces = sensorManager.GetAvailableInterfaces(NvhBoxMode.Single);
            List<SensorInput> availableSensors = sensorManager.GetAvailableSensors(NvhBoxMode.Single, true);

            List<NvhBoxConfiguration> nvhBoxConfigurations =
                NvhBoxConfiguration.LoadNvhBoxConfigurations(channelConfigurationBehaviour, defaultSensorSetup, node, availableInterfaces, availableSensors,
                    AvailableVoltageRanges, advancedMode, isLoadedFromPdDataFile, featuresLookupBehavior, legacyVoltageRangeSupport, channelConfigurationBehaviour.Converter);
            // Loaded boxes were not built by CreateNvhBoxes, so they are subscribed here. If none
            // were read, the default configuration is applied instead.
            if (nvhBoxConfigurations.Count > 0)
            {
                nvhBoxConfigurations.ForEach(AddListenerToSensorChanged);
                SetConfigurations(nvhBoxConfigurations);
            }
            else
            {
                SetDefaultConfiguration();
            }
        }

        /// <summary>
        /// Only a square tach input can require a change. It does when more channels are in use
        /// than the scope offers and the tach does not have its own channel. For example, 5 in use
        /// against a maximum of 4, with a shared tach, returns true.
        /// </summary>
        public bool TachChangeRequired(int numberOfChannelsInUse)
        {
            if (getChannelConfig().ConfigurationBehaviour.TachInputType == NoiseVibrationHarshness.Tach.TachInputTypes.Square)
            {
                int maxNoOfScopeChannels = GetNumberOfAvailableChannels();
                if (numberOfChannelsInUse > maxNoOfScopeChannels)
                {
                    bool isTachSeparate = IsTachChannelSeparate();
                    return !isTachSeparate;
                }

            }

            return false;
        }

        public void SetDefaultCalibrationValues()
        {
            NvhBoxConfigurations.ForEach(a => a.SetDefaultCalibrationValues());
        }

        public void ClearCalibrationValues()
        {
            NvhBoxConfigurations.ForEach(a => a.ClearCalibratedValue());
        }

        public void ClearFileCalibrationValues()
        {
            NvhBoxConfigurations.ForEach(a => a.ClearLoadedFileValue());
        }

        public void SetCalibratedValue(double calibratedValue)
        {
            // The same calibrated value is applied to every box.
            NvhBoxConfigurations.ForEach(a => a.SetCalibratedValue(calibratedValue));
        }

        public void UpdateAdvancedMode(bool advancedMode)
        {
            this.advancedMode = advancedMode;
        }
        #endregion public methods
        #region private methods

        private void SensorChanged(NvhBoxConfiguration sender, SensorInput sensor)
        {
            // The lookup uses Equals, so among equal boxes the first index is reported.
            int index = NvhBoxConfigurations.FindIndex(a => a.Equals(sender));
            NotifySensorChanged?.Invoke(index, sensor);
        }

        private void NotifyConfigurationChanged()
        {
            notifyConfigurationChanged?.Invoke();
        }

        private void SetConfigurations(IEnumerable<NvhBoxConfiguration> list)
        {
            // Clearing, refilling and then notifying means each replacement raises
            // ConfigurationChanged exactly once.
            NvhBoxConfigurations.Clear();
            NvhBoxConfigurations.AddRange(list);
            NotifyConfigurationChanged();
        }

        private SensorSetup GetDefaultSensorSetup()
        {
            // Single is kept unless the feature lookup type applies. If parsing the
            // DefaultSensorSetup feature fails, TryParse leaves the enum's zero value rather than
            // Single.
            var tmpSensorSetup = SensorSetup.Single;
            if (featuresLookupBehavior is FeaturesLookupBehaviour)
            {
                Enum.TryParse(FeaturesLookup.GetInstance().GetFeature("DefaultSensorSetup"),
                    out tmpSensorSetup);
            }

            return tmpSensorSetup;
        }

        private bool IsTachChannelSeparate()
        {
            // Read from the channel limits each time, through the current channel configuration.
            return getChannelConfig().ConfigurationBehaviour.MaxChannelBehaviour.IsTachChannelSeparate;
        }
        
        private void AddListenerToSensorChanged(NvhBoxConfiguration nvhBoxConfiguration)
        {
            nvhBoxConfiguration.NotifySensorChanged += SensorChanged;
        }

        #endregion private methods
    }
}
