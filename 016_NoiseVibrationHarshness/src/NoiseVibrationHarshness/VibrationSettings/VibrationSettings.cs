/*
 * Holds the live NVH test state (display mode, advanced mode, wizard, OBD logging, road-speed and
 * function-generator flags, tach input type and the hardware configuration) and tells subscribers
 * when each one changes. Each flag has a private delegate or public event with Add/Remove listener
 * methods, and all Add methods except AddHorizontalRangeListener call the new listener at once
 * with the current value. The hardware configuration gets callbacks into this class, so its
 * changes run through OnHardwareConfigurationChanged, which picks a display mode, rebuilds the
 * display channels, resets the horizontal range and then raises NotifyConfigurationChanged.
 * ChannelConfig builds a fresh channel configuration from the current state on every read, and
 * that object drives display-mode availability, unit lookup, XML loading and the device setup
 * request. SaveXml and LoadXml persist display mode, hardware configuration, display channels and
 * custom OBD data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.DeviceConfig;
using NoiseVibrationHarshness.Gui.ChannelSetup;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NvhHardwareConfiguration = NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.NvhHardwareConfiguration;
using Velbebex;
using Velbebex.Automotive.DSP;
using static Velbebex.Automotive.DSP.Decibel;
using Velbebex.Automotive.OBD;
using Velbebex.Devices;
using BrivaVik.Ranges;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.VibrationSettings
{
    /// <summary>
    /// Class representing the instantaneous state of the program.  This data can change during a test.
    /// </summary>
    public class VibrationSettings : IVibrationSettings, ITachInputChangedListener
    {
        /// <summary>
        /// Raised by the CurrentDisplayMode setter before NotifyDisplayModeChanged, so its handlers
        /// run ahead of the display-mode listeners.
        /// </summary>
        public event Action PerformCancellationRequest;

        /// <summary>
        /// Raised with no arguments at the end of OnHardwareConfigurationChanged, after the display
        /// mode, display channels and horizontal range have been updated.
        /// </summary>
        public event Action NotifyConfigurationChanged;

        public event Action<DisplayMode> NotifyDisplayModeChanged;

        public event Action<bool> NotifyAdvancedModeChanged;

        /// <summary>
        /// Carries the frequency span computed by ResetHorizontalRange; new subscribers are not
        /// called at once, unlike most other listeners.
        /// </summary>
        public event Action<BrivaVik.Ranges.RangeD> NotifyHorizontalRangeChanged;

        public event EventHandler CalculateRoadSpeedChanged;

        /// <summary>
        /// Element name shared by LoadDisplayModeXml and SaveDisplayModeXml, so a saved mode is
        /// read back from the same node.
        /// </summary>
        private const string DisplayModeName = "DisplayMode";

        #region Observer Interface

        /// <summary>
        /// Multicast delegates behind the Add/Remove listener pairs; each is invoked only when its
        /// property value actually changes.
        /// </summary>
        private Action<bool> mAdvancedModeChanged;

        private Action<bool> mEnableNvhWizard;
        private Action<bool> mEnableObdLogging;

        /// <summary>
        /// Private event for function-generator listeners; unlike the flags above, it fires on
        /// every assignment of FunctionGeneratorState, even when the value is the same.
        /// </summary>
        private event Action<FunctionGeneratorState> mFunctionGeneratorStateChanged;

        #endregion

        #region properties

        /// <summary>
        /// Replaced as a whole by ResetDisplayChannels, and by LoadXml when the file holds
        /// channels; SaveXml iterates it directly.
        /// </summary>
        private List<DisplayChannel> displayChannels;

        #region shared settings

        public List<DisplayChannel> DisplayChannels
        {
            get
            {
                return displayChannels;
            }

            private set
            {
                displayChannels = value;
            }
        }

        #endregion

        #region instantaneous settings

        private bool advancedMode;

        private DisplayMode currentDisplayMode = DisplayMode.Single;
        private FunctionGeneratorState mFunctionGeneratorState;
        private bool enableNvhWizard;
        private bool calculateRoadSpeed;
        private bool obdLoggingEnabled;
        private NvhHardwareConfiguration nvhHardwareConfiguration;
        private IConverter converter;
        private CustomObdiiStoringClass customObdiiStoringClass;
        private readonly TireCorrectionFactorsLookup tireCorrectionFactorsLookup;
        private TachInputTypes tachInputType;
        private IFileLoadingBehaviour mFileLoadingBehaviour;
        private readonly IFeaturesLookupBehaviour mFeaturesLookupBehaviour;
        private VibrationAnalyserAllChannelResults currentResultsSet;
        private readonly AdvancedOptions advancedOptions;

        /// <summary>
        /// The order of steps matters: the hardware configuration is built with callbacks to
        /// OnHardwareConfigurationChanged and GetChannelConfig, and it is then registered as an
        /// advanced-mode listener, which calls UpdateAdvancedMode at once with the current value
        /// (false at this point). Wizard and road-speed defaults come from the features lookup and
        /// go through their setters, which notify only when the value differs from the field
        /// default of false.
        /// </summary>
        public VibrationSettings(IFeaturesLookupBehaviour aFeaturesLookupBehavior)
        {
            mFeaturesLookupBehaviour = aFeaturesLookupBehavior;
            tireCorrectionFactorsLookup = new TireCorrectionFactorsLookup(FeaturesLookupBehavior.DefaultTyreCorrection);
            FileLoadingBehavior = new NoFileLoadingBehaviour();
            // Goes through the property setter, so any function-generator listeners already
            // registered would be notified; the generator starts inactive and muted.
            FunctionGeneratorState = new FunctionGeneratorState { Active = false, Muted = true };
            NvhHardwareConfiguration = new NvhHardwareConfiguration(OnHardwareConfigurationChanged, GetChannelConfig, aFeaturesLookupBehavior);
            AddAdvancedModeListener(NvhHardwareConfiguration.UpdateAdvancedMode);
            advancedOptions = new AdvancedOptions(aFeaturesLookupBehavior);
            EnableNvhWizard = aFeaturesLookupBehavior.EnableNvhWizard;
            CalculateRoadSpeed = aFeaturesLookupBehavior.CalculateRoadSpeed;
            CustomObdiiStoringClass = new CustomObdiiStoringClass();
        }

        /// <summary>
        /// Gets or sets the current display mode.
        /// </summary>
        /// <value>The current display mode.</value>
        public DisplayMode CurrentDisplayMode
        {
            get { return currentDisplayMode; }
            set
            {
                // An equal value returns early, so neither the cancellation request nor the
                // display-mode event fires for a no-op assignment.
                if (value == currentDisplayMode) return;
                currentDisplayMode = value;
                PerformCancellationRequest?.Invoke();
                NotifyDisplayModeChanged?.Invoke(value);
            }
        }


        public FunctionGeneratorState FunctionGeneratorState
        {
            get { return mFunctionGeneratorState; }
            set
            {
                // No equality check: every assignment is passed on to
                // OnNotifyFunctionGeneratorEnabledChanged and reaches all listeners.
                mFunctionGeneratorState = value;
                OnNotifyFunctionGeneratorEnabledChanged(mFunctionGeneratorState);
            }
        }

        /// <summary>
        /// Gets or sets the nvhhardware configuration.  This includes information about each channel. 
        /// </summary>
        /// <value>The nvhhardware configuration.</value>
        public NvhHardwareConfiguration NvhHardwareConfiguration
        {
            get { return nvhHardwareConfiguration; }
            private set { nvhHardwareConfiguration = value; }
        }


        /// <summary>
        ///  Gets or sets the converter.
        /// </summary>
        public IConverter Converter
        {
            get { return converter; }
            set { converter = value; }
        }

        public CustomObdiiStoringClass CustomObdiiStoringClass
        {
            get
            {
                return customObdiiStoringClass;
            }

            private set
            {
                customObdiiStoringClass = value;
            }
        }

        public TireCorrectionFactorsLookup TireCorrectionFactorLookup { get { return tireCorrectionFactorsLookup; } }

        /// <summary>
        /// Type of the TACH input
        /// </summary>
        public TachInputTypes TachInputType
        {
            get { return tachInputType; }
            private set { tachInputType = value; }
        }

        public IFileLoadingBehaviour FileLoadingBehavior
        {
            get { return mFileLoadingBehaviour; }
            set
            {
                mFileLoadingBehaviour = value;
            }
        }

        public IFeaturesLookupBehaviour FeaturesLookupBehavior
        {
            get { return mFeaturesLookupBehaviour; }
        }

        public VibrationAnalyserAllChannelResults CurrentResultsSet
        {
            get
            {
                return this.currentResultsSet;
            }

            set
            {
                this.currentResultsSet = value;
            }
        }

        /// <summary>
        /// The capture rate is ten times the highest sensor frequency response, capped at 62500;
        /// for example a 5000 Hz response gives 50000, and a 10000 Hz response gives 100000, which
        /// is clamped to 62500.
        /// </summary>
        public int SampleRate
        {
            get
            {
                return Math.Min(62500, this.NvhHardwareConfiguration.MaxSensorFrequencyResponse * 10);
            }
        }
        #endregion


        /// <summary>
        /// Gets or sets a value indicating whether Advanced Mode is enabled.  This controls additional settings and functionality throughout the program.
        /// </summary>
        /// <value><c>true</c> if [advanced mode]; otherwise, <c>false</c>.</value>
        public bool AdvancedMode 
        {
            get { return advancedMode; }
            set
            {
                if (value == advancedMode) return;
                advancedMode = value;
                mAdvancedModeChanged?.Invoke(value);
            }
        }

        /// <summary>
        /// When <c>true</c> the NvhWizard is displayed to help guide users through the sub-setup sequence, sensor selection process and device connection.
        /// </summary>
        public bool EnableNvhWizard
        {
            get { return enableNvhWizard; }
            set
            {
                // The check reads the property rather than the field, which gives the same value,
                // so listeners are called only on a real change.
                if (value == EnableNvhWizard) return;
                enableNvhWizard = value;
                mEnableNvhWizard?.Invoke(value);
            }
        }

        public bool CalculateRoadSpeed
        {
            get { return calculateRoadSpeed; }

            set
            {
                if (value == calculateRoadSpeed) return;
                calculateRoadSpeed = value;
                // Unlike the other flags, this one uses a standard EventHandler with this class as
                // sender and empty arguments.
                CalculateRoadSpeedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool ObdLoggingEnabled
        {
            get
            {
                return this.obdLoggingEnabled;
            }

            set
            {
                if (value == this.obdLoggingEnabled)
                {
                    return;
                }

                this.obdLoggingEnabled = value;
                mEnableObdLogging?.Invoke(value);
            }
        }

        public AdvancedOptions AdvancedOptions
        {
            get { return advancedOptions; }
        }

        public bool IsIepe
        {
            get
            {
                // Delegates to the hardware configuration, so the value follows whichever boxes
                // and sensors it currently holds.
                return NvhHardwareConfiguration.IsIepe;
            }
        }

        /// <summary>
        /// A new ChannelConfiguration is built on every read from the current hardware
        /// configuration, converter, tach input type, file-loading behaviour, features lookup and
        /// display channels. Callers that read it several times get separate instances, each
        /// showing the state at the moment of that read.
        /// </summary>
        public ChannelConfiguration<NvhChannelConfigurationBehaviour> ChannelConfig
        {
            get
            {
                return new ChannelConfiguration<NvhChannelConfigurationBehaviour>(new NvhChannelConfigurationBehaviour(this.NvhHardwareConfiguration,
                                                                                                                       this.Converter,
                                                                                                                       this.TachInputType,
                                                                                                                       this.FileLoadingBehavior,
                                                                                                                       this.FeaturesLookupBehavior,
                                                                                                                       this.DisplayChannels));
            }
        }

        #endregion

        #region helpers

        /// <summary>
        /// A missing node leaves the default of 0, and the integer is cast to DisplayMode without a
        /// range check, so the result is whatever enum member has that value.
        /// </summary>
        public static DisplayMode LoadDisplayModeXml(XmlNode node)
        {
            int displayMode = 0;

            displayMode = XmlHelper.ReadNode<int>(node, DisplayModeName, displayMode);

            return (DisplayMode)displayMode;
        }

        /// <summary>
        /// Saves the display mode to an XML node.
        /// </summary>
        /// <returns></returns>
        public static void SaveDisplayModeXml(XmlWriter xmlWriter, DisplayMode displayMode)
        {
            // The mode is written as its integer value, which matches the integer read in
            // LoadDisplayModeXml.
            XmlHelper.WriteNode(xmlWriter,
                                DisplayModeName,
                                (int)displayMode);
        }

        /// <summary>
        /// Reset horizontal range.
        /// </summary>
        public void ResetHorizontalRange()
        {
            // Nothing is computed when no one is subscribed. The limit is the smaller of the max
            // frequency of interest and the sensor's frequency response, scaled by 60 when the
            // units are RPM or CPM. For example, 200 against a 1000 response gives 200, which
            // becomes a range of 0 to 12000 in RPM.
            if (NotifyHorizontalRangeChanged != null)
            {
                UnitBase frequencyOfInterestUnits = this.AdvancedOptions.MaxFrequencyOfInterest.Units;
                int orderLimit = Math.Min(this.AdvancedOptions.MaxFrequencyOfInterest.Frequency,
                                          this.NvhHardwareConfiguration.MaxSensorFrequencyResponse);
                int maxFrequencyOfInterest = ((frequencyOfInterestUnits is FrequencyRpm) || (frequencyOfInterestUnits is FrequencyCpm))
                                             ? orderLimit * 60
                                             : orderLimit;
                NotifyHorizontalRangeChanged(new RangeD(0, maxFrequencyOfInterest));
            }
        }

        public VoltageRangeCollection GetAvailableVoltageRanges(NvhBoxConfiguration nvhBoxConfiguration)
        {
            // The box builds the collection from the hardware's available ranges, and AdvancedMode
            // is passed along so the result can depend on it.
            return nvhBoxConfiguration.GetVoltageRangeCollection(NvhHardwareConfiguration.AvailableVoltageRanges, this.AdvancedMode);
        }


        /// <summary>
        /// Returns a list of UIDisplayMode objects which contain information for changing the display mode selection.
        /// This is used in multiple places so it is moved for consistency and ease of use.
        /// </summary>
        /// <returns></returns>
        public List<UIDisplayMode> GetAvailableDisplayModes()
        {
            // Each entry is enabled from the sensor setup and the enabled vibration channels.
            // Single always stays enabled. For Multiple, every mode except VectorSum is enabled
            // when more than one non-mic channel or more than one mic channel is enabled. For
            // ThreeAxis and ThreeAxisPlusSingle, every mode is enabled when any non-mic three-axis
            // channel exists. For example, two accelerometers plus one mic under Multiple enable
            // all modes but VectorSum.
            List<UIDisplayMode> displayModes = UIDisplayMode.GetDisplayModes();

            foreach (UIDisplayMode inp in displayModes)
            {
                // The channel list and the three counts do not depend on the entry, so every pass
                // through the loop produces the same values.
                List<NvhChannelInfo> nvhChannelInfoList = this.ChannelConfig.ConfigurationBehaviour.GetEnabledVibrationChannels();
                bool enableNormalDisplayModes = nvhChannelInfoList.Count(a => a.IsMic == false) > 1;
                bool enableMicDisplayModes = nvhChannelInfoList.Count(a => a.IsMic) > 1;
                bool enableVectorSum = nvhChannelInfoList.Any(a => a.IsThreeAxis && a.IsMic == false);
                bool enable = false;

                switch (this.NvhHardwareConfiguration.SensorSetup)
                {
                    case SensorSetup.Single:
                        enable = inp.EDisplayMode == DisplayMode.Single;
                        break;
                    case SensorSetup.Multiple:
                        enable = (inp.EDisplayMode != DisplayMode.VectorSum) && (enableNormalDisplayModes || enableMicDisplayModes);
                        break;
                    case SensorSetup.ThreeAxis:
                        enable = enableVectorSum;
                        break;
                    case SensorSetup.ThreeAxisPlusSingle:
                        enable = enableVectorSum;
                        break;
                    // Any other sensor setup leaves only Single enabled, because of the line after
                    // the switch.
                    default:
                        break;
                }
                enable = enable || inp.EDisplayMode == DisplayMode.Single;
                inp.Enabled = enable;
            }

            return displayModes;
        }

        /// <summary>
        /// Resets the display channels.
        /// </summary>
        public void ResetDisplayChannels()
        {
            // Rebuilds the list from a fresh ChannelConfig and this instance, so it reflects the
            // hardware configuration as it stands right now.
            DisplayChannels = DisplayChannel.CreateDisplayChannelList(ChannelConfig, this);
        }

        /// <summary>
        /// Writes the display mode, the hardware configuration, each display channel and then the
        /// custom OBD data. LoadXml reads these back in a different order.
        /// </summary>
        public void SaveXml(XmlWriter writer, FileSavingDestination savingDestination)
        {
            SaveDisplayModeXml(writer, CurrentDisplayMode);
            NvhHardwareConfiguration.SaveXml(writer, savingDestination);
            DisplayChannels.ForEach(a => a.WriteXml(writer));

            // The OBD data is told whether the target is a data file rather than a settings file.
            bool isSavingToPdDataFile = (savingDestination == FileSavingDestination.SavingToPddataFile);
            CustomObdiiStoringClass.SaveXml(writer, isSavingToPdDataFile);
        }

        /// <summary>
        /// Loads the specified node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="isLoadedFromPdDataFile">true - reading part of a VelbebexDiag Data file. Display the Sensor MenuBand otherwise</param>
        public void LoadXml(XmlNode node, bool isLoadedFromPdDataFile)
        {
            // Files that still carry a PrimaryVoltageRange element have its value, defaulting to
            // 1, wrapped so the hardware configuration can apply it; newer files get the variant
            // that does nothing.
            LegacyVoltageRangeSupportBase legacyVoltageRangeSupport;
            XmlNode voltageRangeNode = XmlHelper.GrabNode(node, "PrimaryVoltageRange");

            if (voltageRangeNode != null)
            {
                // Supports older files that store a primary voltage range.
                legacyVoltageRangeSupport = new LegacyVoltageRangeSupport(XmlHelper.ReadNode(node, "PrimaryVoltageRange", 1));
            }
            else
            {
                legacyVoltageRangeSupport = new NoLegacyVoltageRangeSupport();
            }

            // The hardware configuration is loaded first, because the sensor setup check below and
            // the channel loading both read it.
            NvhHardwareConfiguration.LoadXml(node, isLoadedFromPdDataFile, legacyVoltageRangeSupport);

            // This goes through the setter, so a change fires both the cancellation request and
            // the display-mode listeners during loading.
            CurrentDisplayMode = LoadDisplayModeXml(node);

            // Ensure the Display Mode matches the Sensor Mode.
            bool setToSingle = ((CurrentDisplayMode != DisplayMode.Single) &&
                                (NvhHardwareConfiguration.SensorSetup == SensorSetup.Single));
            if (setToSingle)
            {
                CurrentDisplayMode = DisplayMode.Single;
            }

            // If the file holds no channels, the existing DisplayChannels list is kept unchanged.
            List<DisplayChannel> newDisplayChannels = DisplayChannel.LoadXml(node, ChannelConfig);

            if (newDisplayChannels.Count > 0)
            {
                // And finally the channels.
                DisplayChannels = new List<DisplayChannel>();
                DisplayChannels.AddRange(newDisplayChannels);
            }

            // Custom OBD data is read only when a features lookup instance exists and its
            // UsingCustomObdii flag is true, with true passed as the default for that flag.
            FeaturesLookup featuresLookup = FeaturesLookup.GetInstance();
            bool usingCustomObdii = ((featuresLookup != null) &&
                                     featuresLookup.GetFeatureBool("UsingCustomObdii",
                                                                   true));

            if (usingCustomObdii)
            {
                CustomObdiiStoringClass.LoadXml(node,
                                                isLoadedFromPdDataFile);
            }
        }

        #endregion


        /// <summary>
        /// The channel argument is a position in the current configuration list. That entry's Tag
        /// is turned into text and parsed as an integer, which throws if the text is not numeric,
        /// and the result is mapped to a box index. A microphone on that box gives Pascal-style
        /// pressure for the time domain, or otherwise the unit for the SPL weighting; any other
        /// sensor gives the acceleration unit.
        /// </summary>
        public SIUnitBase GetConversionUnits(int channel,
                                             bool forTimeDomain = false)
        {
            NvhChannelConfigurationBehaviour channelConfigurationBehaviour = ChannelConfig.ConfigurationBehaviour;
            int tag = int.Parse(channelConfigurationBehaviour.GetCurrentConfiguration().ToArray()[channel].Tag.ToString());
            int interfaceId = channelConfigurationBehaviour.GetInterfaceIndex(tag);
            if (NvhHardwareConfiguration.NvhBoxConfigurations[interfaceId].Sensor.IsMicrophone)
            {
                if (forTimeDomain)
                {
                    return StaticUnits.Pressure;
                }
                else
                {
                    return GetSoundPressureUnit(AdvancedOptions.SplWeighting);
                }
            }
            else
            {
                // forTimeDomain is passed on, so a dB g setting gives linear g for the time domain.
                return GetAccelerationUnit(AdvancedOptions.AccelerationUnitType, forTimeDomain);
            }
        }

        /// <summary>
        /// Gets the acceleration unit based upon the passed in value.
        /// </summary>
        /// <param name="gScale">The g scale.</param>
        /// <param name="forTimeDomain"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentOutOfRangeException"></exception>
        public SIUnitBase GetAccelerationUnit(AccelerationUnitType gScale,
                                              bool forTimeDomain = false)
        {
            SIUnitBase resultingUnits;

            switch (gScale)
            {
                case AccelerationUnitType.G:
                    resultingUnits = GForceBase.Instance;
                    break;
                case AccelerationUnitType.DbG:
                    resultingUnits = forTimeDomain ? GForceBase.Instance : GForceDecibelBase.Instance;
                    break;
                case AccelerationUnitType.Ms2:
                    resultingUnits = SiAccelerationBase.Instance;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("gScale",
                                                          gScale,
                                                          null);
            }

            return resultingUnits;
        }

        /// <summary>
        /// Gets the sound pressure unit based upon the passed in value.
        /// </summary>
        /// <param name="splWeighting">The SPL weighting.</param>
        /// <returns></returns>
        public SIUnitBase GetSoundPressureUnit(SPLWeighting splWeighting)
        {
            SIUnitBase resultingUnits;

            switch (splWeighting)
            {
                case SPLWeighting.DbA:
                    resultingUnits = DecibelABase.Instance;
                    break;
                case SPLWeighting.DbB:
                    resultingUnits = DecibelBBase.Instance;
                    break;
                case SPLWeighting.DbC:
                    resultingUnits = DecibelCBase.Instance;
                    break;
                default:
                    resultingUnits = Velbebex.Automotive.DSP.Decibel.DecibelSplBase.Instance;
                    break;
            }

            return resultingUnits;
        }

        /// <summary>
        /// Creates a DeviceSetupRequest object based upon the current hardware configuration.
        /// </summary>
        /// <param name="converter"></param>
        /// <returns></returns>
        public DeviceSetupRequest GetDeviceSetupRequest(IConverter converter)
        {
            if (converter == null)
            {
                return null;
            }

            DeviceSetupRequest deviceSetupRequest = new DeviceSetupRequest(SampleRate, CaptureModes.ContinuousCapture);

            // A negative index means the current configuration has no 'S' channel, so no tach
            // input is requested.
            int pwmChannelIndex = ChannelConfig.GetChannelIndex('S');

            if (pwmChannelIndex >= 0)
            {
                deviceSetupRequest.AddChannel(new TachInputChannel(converter).InputRange, pwmChannelIndex, false, true);
            }

            ChannelPresentValidation chanVal = new ChannelPresentValidation(this);
            foreach (int enabledNvhChannel in ChannelConfig.ConfigurationBehaviour.GetVibrationChannels(chanVal))
            {
                int nvhBoxIndex = ChannelConfig.ConfigurationBehaviour.GetInterfaceIndex(enabledNvhChannel);
                NvhBoxConfiguration nvhBoxConfiguration = NvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxIndex];
                RangeD inputRange = nvhBoxConfiguration.VoltageRange.Range;

                // Only the first character of the channel number's invariant text is used for the
                // lookup, so channel 3 looks up '3'; a negative index skips that channel.
                int channelIndex = ChannelConfig.GetChannelIndex(enabledNvhChannel.ToString(CultureInfo.InvariantCulture)[0]);
                if (channelIndex >= 0)
                {
                    deviceSetupRequest.AddChannel(inputRange, channelIndex, nvhBoxConfiguration.Sensor.IsIepe, false);
                }
            }
            return deviceSetupRequest;
        }

        /// <summary>
        /// A new array is produced on every read from the current converter, file-loading behaviour
        /// and channel configuration.
        /// </summary>
        public SensorSetupItem[] AvailableSensorSetups => GetSupportedModes(converter, mFileLoadingBehaviour, ChannelConfig).ToArray();

        /// <summary>
        /// Supported sensor setups for this configuration.
        /// </summary>
        private static IEnumerable<SensorSetupItem> GetSupportedModes(IConverter converter, IFileLoadingBehaviour fileLoadingBehaviour, ChannelConfiguration<NvhChannelConfigurationBehaviour> channelConfig) 
        {
            SensorSetupItem sensorSetupItem;

            sensorSetupItem = new SensorSetupItem(SensorSetup.Single, MelnoZa.Common.Properties.Resources.VibrationSettings_GetSupportedModes_Single);
            yield return sensorSetupItem;

            sensorSetupItem = new SensorSetupItem(SensorSetup.ThreeAxis, MelnoZa.Common.Properties.Resources.VibrationSettings_GetSupportedModes_TriAxis);
            yield return sensorSetupItem;

            if ((converter == null) || fileLoadingBehaviour.LessThan3ChannelBehaviour.RevertToFourChannelDevice || channelConfig.ConfigurationBehaviour.MaxChannelBehaviour.SupportThreePlusOne)
            {
                sensorSetupItem = new SensorSetupItem(SensorSetup.ThreeAxisPlusSingle, MelnoZa.Common.Properties.Resources.VibrationSettings_GetSupportedModes_Three_Axis_plus_Single_Channel);
                yield return sensorSetupItem;
            }

            sensorSetupItem = new SensorSetupItem(SensorSetup.Multiple, MelnoZa.Common.Properties.Resources.VibrationSettings_GetSupportedModes_Multiple);
            yield return sensorSetupItem;
        }

        /// <summary>
        /// Subscribes the listener and then calls it at once with the current value, so a new
        /// listener starts in step with the state. The constructor relies on this for the hardware
        /// configuration.
        /// </summary>
        public void AddAdvancedModeListener(Action<bool> aAdvancedModeChangedDelegate)
        {
            mAdvancedModeChanged += aAdvancedModeChangedDelegate;
            aAdvancedModeChangedDelegate(AdvancedMode);
        }

        public void RemoveAdvancedModeListener(Action<bool> aAdvancedModeChangedDelegate)
        {
            mAdvancedModeChanged -= aAdvancedModeChangedDelegate;
        }

        public void AddEnableNvhWizardListener(Action<bool> aEnableNvhWizardChangedDelegate)
        {
            mEnableNvhWizard += aEnableNvhWizardChangedDelegate;
            aEnableNvhWizardChangedDelegate(EnableNvhWizard);
        }

        public void RemoveEnableNvhWizardListener(Action<bool> aEnableNvhWizardChangedDelegate)
        {
            mEnableNvhWizard -= aEnableNvhWizardChangedDelegate;
        }

        public void AddEnableObdLoggingListener(Action<bool> aEnableObdLoggingChangedDelegate)
        {
            mEnableObdLogging += aEnableObdLoggingChangedDelegate;
            aEnableObdLoggingChangedDelegate(ObdLoggingEnabled);
        }

        public void RemoveEnableObdLoggingListener(Action<bool> aEnableObdLoggingChangedDelegate)
        {
            mEnableObdLogging -= aEnableObdLoggingChangedDelegate;
        }

        /// <summary>
        /// Subscribes straight to the public event and replays the current mode; removal
        /// unsubscribes from the same event.
        /// </summary>
        public void AddDisplayModeListener(Action<DisplayMode> displayModeChangedDelegate)
        {
            NotifyDisplayModeChanged += displayModeChangedDelegate;
            displayModeChangedDelegate(CurrentDisplayMode);
        }

        public void RemoveDisplayModeListener(Action<DisplayMode> displayModeChangedDelegate)
        {
            NotifyDisplayModeChanged -= displayModeChangedDelegate;
        }

        public void AddFunctionGeneratorListener(Action<FunctionGeneratorState> functionGeneratorAction)
        {
            mFunctionGeneratorStateChanged += functionGeneratorAction;
            functionGeneratorAction(mFunctionGeneratorState);
        }

        public void RemoveFunctionGeneratorListener(Action<FunctionGeneratorState> functionGeneratorAction)
        {
            mFunctionGeneratorStateChanged -= functionGeneratorAction;
        }

        public NvhFileVersion CreateNvhFileVersion(Version version)
        {
            return new NvhFileVersion(version, FeaturesLookupBehavior);
        }

        /// <summary>
        /// Does nothing unless the features behaviour is the concrete FeaturesLookupBehaviour. Even
        /// then, it acts only once a converter is set and no box configurations exist; there it
        /// takes DefaultSensorSetup from the features lookup, and if parsing fails, including a
        /// missing value, it falls back to Single.
        /// </summary>
        public void SetDefaultConfiguration()
        {
            if (!(FeaturesLookupBehavior is FeaturesLookupBehaviour))
            {
                return;
            }


            // Only update the setup for loaded devices.
            // First time around the converter is null
            if (this.Converter != null)
            {
                // First time around - we want 1 or more sensors
                if (NvhHardwareConfiguration.NvhBoxConfigurations.Count == 0)
                {
                    SensorSetup sensorSetup;
                    bool parsedOk = Enum.TryParse(FeaturesLookup.GetInstance().GetFeature("DefaultSensorSetup"),
                                                  out sensorSetup);

                    NvhHardwareConfiguration.SensorSetup = parsedOk ? sensorSetup : SensorSetup.Single;
                }
            }
        }

        /// <summary>
        /// Unlike the other Add methods, this one does not replay a value; listeners first hear of
        /// the range on the next ResetHorizontalRange.
        /// </summary>
        public void AddHorizontalRangeListener(Action<RangeD> aHorizontalRangeDelegate)
        {
            NotifyHorizontalRangeChanged += aHorizontalRangeDelegate;
        }

        public void RemoveHorizontalRangeListener(Action<RangeD> aHorizontalRangeDelegate)
        {
            NotifyHorizontalRangeChanged -= aHorizontalRangeDelegate;
        }

        /// <summary>
        /// The new listener is called once at once with no arguments, in the same way as the
        /// value-carrying listeners.
        /// </summary>
        public void AddConfigurationListener(Action aConfigurationDelegate)
        {
            NotifyConfigurationChanged += aConfigurationDelegate;
            aConfigurationDelegate();
        }

        public void RemoveConfigurationListener(Action aConfigurationDelegate)
        {
            NotifyConfigurationChanged -= aConfigurationDelegate;
        }

        /// <summary>
        /// Only stores the type; nothing is notified, but every ChannelConfig built afterwards
        /// carries it.
        /// </summary>
        public void OnTachInputChanged(TachInputTypes tachInputType)
        {
            TachInputType = tachInputType;
        }

        protected virtual void OnNotifyFunctionGeneratorEnabledChanged(FunctionGeneratorState state)
        {
            mFunctionGeneratorStateChanged?.Invoke(state);
        }

        /// <summary>
        /// Called by the hardware configuration through the callback passed in the constructor. Any
        /// box in ThreeAxis mode selects VectorSum, and otherwise the mode is Single. Display
        /// channels are rebuilt before the range is reset, and configuration listeners are notified
        /// last, so they see the updated state.
        /// </summary>
        private void OnHardwareConfigurationChanged()
        {
            CurrentDisplayMode = NvhHardwareConfiguration.NvhBoxConfigurations.Exists(box => box.NvhBoxMode == NvhBoxMode.ThreeAxis)
                                 ? DisplayMode.VectorSum
                                 : DisplayMode.Single;
            ResetDisplayChannels();
            ResetHorizontalRange();
            OnConfigurationChanged();
        }

        private void OnConfigurationChanged()
        {
            NotifyConfigurationChanged?.Invoke();
        }

        /// <summary>
        /// Handed to the hardware configuration as a delegate, so each call returns a fresh
        /// ChannelConfig built from the current state.
        /// </summary>
        private ChannelConfiguration<NvhChannelConfigurationBehaviour> GetChannelConfig()
        {
            return ChannelConfig;
        }
    }
}
