/*
 * Maps the NVH hardware setup (its boxes, their modes and enabled axes) onto the converter's input
 * slots, then derives channel lists, interface lookups, chart titles, orientations and notes from
 * that mapping. Many queries start from GetInterfaceAxisCombinationString. It encodes each slot as
 * a one-based channel digit, as '-' for no input or as 'S' for the square-wave tach, with the tach
 * slot chosen by GetSquareWaveTachChannelIndex from the converter's channel count.
 * GetInterfaceIndex turns a one-based vibration channel number back into an index into
 * NvhBoxConfigurations, and the naming methods combine both with a display channel list. Small
 * helpers follow: value-compared per-channel flags, file-version feature checks, the tach input
 * range per converter and the list of display modes with their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Properties;
using Newtonsoft.Json.Linq;
using Velbebex.Devices;
using NoiseVibrationHarshness.Oem;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
using BrivaVik.Ranges;

namespace NoiseVibrationHarshness.VibrationSettings
{
    /// <summary>
    /// Answers channel-layout questions for one hardware configuration and converter; nothing is
    /// cached, so each call recomputes from the current configuration, converter and file-loading
    /// settings.
    /// </summary>
    public class NvhChannelConfigurationBehaviour : IChannelConfigurationBehaviour
    {
        /// <summary>
        /// Also serves as the zero-based square-wave tach slot index, the fourth input, on
        /// converters not handled as having fewer than three channels.
        /// </summary>
        private const int MaximumNumberOfFourChannelNvhInterfaces = 3;
        private const string RpmInputTitle = "{0} {1}";
        private const string SingleInputTitle = "Ch{0}";
        private const int SquareWaveChannelIndex = 0;
        private const char SquareWaveTachChannelValue = 'S';
        /// <summary>
        /// Per-axis titles for a three-axis box, picked in GetResultsName by zero-based channel
        /// index, so only indexes 0 to 2 are in range.
        /// </summary>
        private static readonly string[] ThreeAxisNoMathsResultNames = new[]
        {
            $"ChA(X) {Resources.NvhChannelConfigBehaviour_ThreeAxisNoMathsResult_Fore_Aft}",
            $"ChB(Y) {Resources.NvhChannelConfigBehaviour_ThreeAxisNoMathsResult_Vertical}",
            $"ChC(Z) {Resources.NvhChannelConfigBehaviour_ThreeAxisNoMathsResult_Lateral}"
        };
        /// <summary>
        /// Entries carry one-based ChannelNum values; the list reference is kept, so entries its
        /// owner changes after construction show up in later calls.
        /// </summary>
        private readonly List<DisplayChannel> _displayChannels;
        private readonly IFileLoadingBehaviour _fileLoadingBehaviour;
        private readonly IFeaturesLookupBehaviour _featuresLookupBehaviour;
        private readonly TachInputTypes _tachInputType;
        private NvhHardwareConfiguration _nvhHardwareConfiguration;

        /// <summary>
        /// Only stores its arguments; a null converter is read by GetSquareWaveTachChannelIndex as
        /// having no tach slot.
        /// </summary>
        public NvhChannelConfigurationBehaviour(NvhHardwareConfiguration aConfiguration, IConverter converter, TachInputTypes rpmInputType, IFileLoadingBehaviour fileLoadingBehaviour, IFeaturesLookupBehaviour featuresLookupBehaviour, List<DisplayChannel> displayChannels)
        {
            NvhHardwareConfiguration = aConfiguration;
            Converter = converter;
            _tachInputType = rpmInputType;
            _fileLoadingBehaviour = fileLoadingBehaviour;
            _featuresLookupBehaviour = featuresLookupBehaviour;
            _displayChannels = displayChannels;
        }

        /// <summary>
        /// Exposes the shared static array itself rather than a copy.
        /// </summary>
        public static string[] ThreeAxisNoMathsResult => ThreeAxisNoMathsResultNames;

        private NvhHardwareConfiguration NvhHardwareConfiguration
        {
            get { return _nvhHardwareConfiguration; }
            set { _nvhHardwareConfiguration = value; }
        }

        public TachInputTypes TachInputType => _tachInputType;

        public IConverter Converter { get; private set; }

        /// <summary>
        /// Built afresh by the factory on each read from the current converter and tach input type.
        /// </summary>
        public IMaxChannelBehavior MaxChannelBehaviour => MaxChannelBehaviourFactory.CreateDevice(Converter, TachInputType);

        public SensorInterfaceManager SensorInterfaceManager
        {
            // A new manager is built on each read from the converter, the configured sensor setup
            // and the features lookup.
            get
            {
                return new SensorInterfaceManager(Converter, NvhHardwareConfiguration.SensorSetup, _featuresLookupBehaviour);
            }
        }

        // Check that a channel (not the tach square wave ch) is available which is assigned to the tach
        public bool AScopeChannelIsAvailableForSquareWaveTachInput
        {
            // Reads the tach slot from the axis-combination string. When that slot holds 'S' or
            // '-', the tach can be shown if the converter has three or more channels or the setup
            // is Single. Example: a four-channel converter with one full three-axis box gives
            // "123-" or "123S", slot 3 qualifies and the converter test returns true.
            get
            {
                string interfaceAxisCombinationString = GetInterfaceAxisCombinationString();

                int tacInputTypeIndex = GetSquareWaveTachChannelIndex();
                bool squareWaveTachChannelExists = tacInputTypeIndex >= 0;
                // char.MaxValue matches neither 'S' nor '-'; it is only used when no tach slot
                // exists, where the result is false anyway.
                char squareWaveChannelIdentifier = squareWaveTachChannelExists ? interfaceAxisCombinationString[tacInputTypeIndex] : char.MaxValue;

                // Can we actually show the tach as AScope
                bool tempDeviceBased = Converter != null && !Converter.IsLessThanThreeChannels;
                bool noiseVibratationSingleConfig = NvhHardwareConfiguration.SensorSetup == SensorSetup.Single;

                if (squareWaveTachChannelExists && (IsSquareWaveTachChannel(squareWaveChannelIdentifier) || IsNoInterfaceOnInput(squareWaveChannelIdentifier)))
                {
                    // Non-short-circuit OR over two booleans already computed, so it yields the
                    // same value as ||.
                    return tempDeviceBased | noiseVibratationSingleConfig;
                }

                return false;
            }
        }

        /// <summary>
        /// Zero-based tach slot: -1 without a converter, 0 for a converter reporting fewer than
        /// three channels unless the file-loading setting reverts to a four-channel device,
        /// otherwise 3.
        /// </summary>
        public int GetSquareWaveTachChannelIndex()
        {
            int squareWaveTachChannelIndex = -1;
            if (Converter != null)
            {
                squareWaveTachChannelIndex = Converter.IsLessThanThreeChannels && _fileLoadingBehaviour.LessThan3ChannelBehaviour.RevertToFourChannelDevice == false ? SquareWaveChannelIndex : MaximumNumberOfFourChannelNvhInterfaces;
            }

            return squareWaveTachChannelIndex;
        }

        /// <summary>
        /// Passes the slot encoding built by GetInterfaceAxisCombinationString to the helper that
        /// turns it into Channel objects.
        /// </summary>
        public IEnumerable<Channel> GetCurrentConfiguration()
        {
            return ChannelConfigurationHelper.CreateChannelConfiguration(GetInterfaceAxisCombinationString());
        }

        /// <summary>
        /// Returns one-based vibration channel numbers, skipping 'S' and '-' slots and any the
        /// validator rejects; with "1-3S" and a validator that accepts all, the result is [1, 3].
        /// </summary>
        public List<int> GetVibrationChannels(IValidation channelValidator)
        {
            List<int> displayChannelIndexes = new List<int>();
            string interfaceAxisCombinationString = GetInterfaceAxisCombinationString();

            for (int channelIndex = 0; channelIndex < interfaceAxisCombinationString.Length; channelIndex++)
            {
                char axisCombination = interfaceAxisCombinationString[channelIndex];
                if (IsVibrationChannel(axisCombination) && channelValidator.IsValidChannel(axisCombination))
                {
                    // Each slot is one digit character, parsed back to its channel number.
                    displayChannelIndexes.Add(int.Parse(axisCombination.ToString()));
                }
            }

            return displayChannelIndexes;
        }

        /// <summary>
        /// For each enabled display channel, finds its box via GetInterfaceIndex and records the
        /// microphone and three-axis flags; a channel number outside every box makes
        /// GetInterfaceIndex throw.
        /// </summary>
        public List<NvhChannelInfo> GetEnabledVibrationChannels()
        {
            List<NvhChannelInfo> channelInfos = new List<NvhChannelInfo>();
            foreach (DisplayChannel someChannel in _displayChannels.Where(d => d.Enabled))
            {
                int interfaceIndex = GetInterfaceIndex(someChannel.ChannelNum);
                NvhBoxConfiguration nvhBoxConfiguration = NvhHardwareConfiguration.NvhBoxConfigurations[interfaceIndex];
                bool isMic = nvhBoxConfiguration.Sensor.IsMicrophone;
                bool isThreeAxis = nvhBoxConfiguration.NvhBoxMode == NvhBoxMode.ThreeAxis;
                NvhChannelInfo channelInfo = new NvhChannelInfo {ChannelNo = someChannel.ChannelNum, IsMic = isMic, IsThreeAxis = isThreeAxis};
                channelInfos.Add(channelInfo);
            }
            return channelInfos;
        }

        /// <summary>
        /// Same lookup as GetEnabledVibrationChannels but over every display channel, whatever its
        /// Enabled flag.
        /// </summary>
        public List<NvhChannelInfo> GetEnabledAndDisabledVibrationChannels()
        {
            List<NvhChannelInfo> channelInfos = new List<NvhChannelInfo>();
            foreach (DisplayChannel someChannel in _displayChannels)
            {
                int interfaceIndex = GetInterfaceIndex(someChannel.ChannelNum);
                NvhBoxConfiguration nvhBoxConfiguration = NvhHardwareConfiguration.NvhBoxConfigurations[interfaceIndex];
                bool isMic = nvhBoxConfiguration.Sensor.IsMicrophone;
                bool isThreeAxis = nvhBoxConfiguration.NvhBoxMode == NvhBoxMode.ThreeAxis;
                channelInfos.Add(new NvhChannelInfo { ChannelNo = someChannel.ChannelNum, IsMic = isMic, IsThreeAxis = isThreeAxis });
            }
            return channelInfos;
        }

        /// <summary>
        /// Walks the boxes in order, giving each a consecutive block of one-based channel numbers:
        /// a three-axis box takes its interface's HardwareOutputCount, any other mode takes one.
        /// Example: a three-axis box with three outputs followed by a single box gives blocks 1 to
        /// 3 and 4 to 4, so channel 4 maps to index 1. A channel below 1 or past the last block
        /// throws, as does any channel when there are no boxes.
        /// </summary>
        public int GetInterfaceIndex(int vibrationChannel)
        {
            int interfaceIndex = 0;
            int channelIndex = 1;
            foreach (NvhBoxConfiguration boxConfiguration in NvhHardwareConfiguration.NvhBoxConfigurations)
            {
                int numberOfChannelsInInterface = boxConfiguration.NvhBoxMode == NvhBoxMode.ThreeAxis ? boxConfiguration.Interface.HardwareOutputCount : 1;
                RangeI range = new RangeI(channelIndex, channelIndex + numberOfChannelsInInterface - 1); // -1 due to hardware counting output of zero as output 1
                if (range.Includes(vibrationChannel))
                {
                    return interfaceIndex;
                }
                interfaceIndex++;
                channelIndex += numberOfChannelsInInterface;
            }
            throw new Exception($"No matching interface for channel {vibrationChannel}");
        }

        /// <summary>
        /// Builds the title for zero-based channelIndex by sensor setup and display mode; it stays
        /// empty when the chosen channel is not shown and throws for a setup without a case.
        /// </summary>
        public string GetResultsName(int channelIndex, DisplayMode currentDisplayMode, List<DisplayChannel> channelList, bool displayOrientation = false)
        {
            string returnValue = string.Empty;
            var vibrationChannels = GetVibrationChannels(new NoValidation());
            int displayChannelNum = channelIndex + 1;

            switch (NvhHardwareConfiguration.SensorSetup)
            {
                case SensorSetup.Single:
                    {
                        // Single() throws unless channelList holds exactly one entry.
                        if (channelList.Single().Enabled)
                        {
                            returnValue = GetSingleResultsName(channelIndex, displayOrientation);
                        }

                        break;
                    }
                case SensorSetup.ThreeAxis:
                    {
                        if (currentDisplayMode == DisplayMode.Single)
                        {
                            if (vibrationChannels.Contains(displayChannelNum))
                            {
                                // The title is set only when displayChannelNum is both a vibration
                                // slot and enabled in channelList.
                                if (channelList.Where(d => d.Enabled).Select(d => d.ChannelNum).Contains(displayChannelNum))
                                {
                                    // channelIndex indexes the three axis titles directly, so it
                                    // must be 0 to 2 here.
                                    returnValue = ThreeAxisNoMathsResult[channelIndex];
                                }
                            }
                        }
                        else
                        {
                            // Combined modes list the axis letters of all enabled vibration
                            // channels across the whole list.
                            returnValue = GetMultipleChartName(currentDisplayMode, channelList, vibrationChannels, channelList.Count);
                        }

                        break;
                    }
                case SensorSetup.ThreeAxisPlusSingle:
                    {
                        if (currentDisplayMode == DisplayMode.Single)
                        {
                            // The box owning displayChannelNum decides the style: an axis title
                            // for a three-axis box, a channel name otherwise.
                            returnValue = NvhHardwareConfiguration.NvhBoxConfigurations[GetInterfaceIndex(displayChannelNum)].NvhBoxMode == NvhBoxMode.ThreeAxis
                                ? ThreeAxisNoMathsResult[channelIndex]
                                : GetSingleResultsName(channelIndex, displayOrientation);
                        }
                        else
                        {
                            if (NvhHardwareConfiguration.NvhBoxConfigurations[GetInterfaceIndex(displayChannelNum)].NvhBoxMode == NvhBoxMode.ThreeAxis)
                            {
                                // When an entry numbered 4 exists, the count drops by one, so
                                // GetMultipleChartName stops before the list's last entry.
                                int channelCount = channelList.Exists(d => d.ChannelNum == 4) ? channelList.Count - 1 : channelList.Count; // Take out the tach channel
                                returnValue = GetMultipleChartName(currentDisplayMode, channelList, vibrationChannels, channelCount);
                            }
                            else
                            {
                                returnValue = GetSingleResultsName(channelIndex, displayOrientation);
                            }
                        }

                        break;
                    }
                case SensorSetup.Multiple:
                    {
                        if (currentDisplayMode == DisplayMode.Single)
                        {
                            if (vibrationChannels.Contains(displayChannelNum))
                            {
                                // Single with a predicate throws unless exactly one entry has this
                                // channel number.
                                if (channelList.Single(d => d.ChannelNum == displayChannelNum).Enabled)
                                {
                                    returnValue = GetSingleResultsName(channelIndex, displayOrientation);
                                }
                            }
                        }
                        else
                        {
                            string chartNames = string.Empty;

                            // ChannelNum is one-based, hence the -1 when it is passed on as a
                            // zero-based index.
                            var channels = channelList.FindAll(d => d.Enabled && vibrationChannels.Contains(d.ChannelNum));
                            for (int index = 0; index < channels.Count; index++)
                            {
                                string singleResultsName = GetSingleResultsName(channels[index].ChannelNum - 1, displayOrientation);
                                chartNames += singleResultsName;
                                if (index < channels.Count - 1)
                                {
                                    chartNames += ", ";
                                }
                            }

                            // A lone channel keeps its plain name; with two or more, or none, the
                            // display mode name goes in front, e.g. channels 1 and 2 give the mode
                            // name, then both names separated by ", ".
                            if (channels.Count == 1)
                            {
                                returnValue = chartNames;
                            }
                            else
                            {
                                returnValue = $"{UIDisplayMode.GetUIDisplayMode(currentDisplayMode).Name} {chartNames}";
                            }
                        }
                        break;
                    }

                default:
                    throw new Exception("Mode not defined yet");
            }

            return returnValue;
        }

        /// <summary>
        /// Starts from "Ch" plus the helper's letter for channelIndex. With displayOrientation it
        /// reads the digit in that slot and appends the sensor orientation in parentheses when one
        /// is set. int.Parse throws FormatException for a '-' or 'S' slot, so orientation works
        /// only for vibration slots.
        /// </summary>
        public string GetSingleResultsName(int channelIndex, bool displayOrientation)
        {
            string returnValue = $"Ch{ChannelConfigurationHelper.GetChannelLetter(channelIndex)}";
            if (displayOrientation)
            {
                int vibrationChannel = int.Parse(GetInterfaceAxisCombinationString()[channelIndex].ToString());
                string orientation = GetOrientation(vibrationChannel);
                if (!string.IsNullOrEmpty(orientation))
                {
                    returnValue = $"{returnValue}{($" ({orientation})")}";
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the orientation text of the sensor on the box owning the one-based channel, or
        /// an empty string when it is Unspecified.
        /// </summary>
        public string GetOrientation(int channelNo)
        {
            int interfaceIndex = GetInterfaceIndex(channelNo);
            SensorOrientation orientationType = NvhHardwareConfiguration.NvhBoxConfigurations[interfaceIndex].Sensor.SensorOrientation;
            return orientationType != SensorOrientation.Unspecified ? SensorOrientationItem.CreateItem(orientationType).Text : string.Empty;
        }

        /// <summary>
        /// In a Multiple setup with a combined display mode, gathers every box's sensor notes one
        /// per line and trims the outer whitespace. Otherwise it parses the slot digit for
        /// channelIndex and returns that box's notes, throwing for a '-' or 'S' slot.
        /// </summary>
        public string GetNotes(int channelIndex, DisplayMode displayMode)
        {
            if (NvhHardwareConfiguration.SensorSetup == SensorSetup.Multiple && (displayMode != DisplayMode.Single))
            {
                string notes = string.Empty;
                foreach (NvhBoxConfiguration boxConfiguration in NvhHardwareConfiguration.NvhBoxConfigurations)
                {
                    notes += $"{boxConfiguration.Sensor.Notes}{Environment.NewLine}";
                }

                return notes.Trim();
            }
            int vibrationChannel = int.Parse(GetInterfaceAxisCombinationString()[channelIndex].ToString());
            int interfaceIndex = GetInterfaceIndex(vibrationChannel);
            return NvhHardwareConfiguration.NvhBoxConfigurations[interfaceIndex].Sensor.Notes;
        }

        /// <summary>
        /// Adds one letter per enabled vibration channel among the first channelCount entries,
        /// offsetting from 'X': channel 1 gives 'X', 2 'Y', 3 'Z'. So channels 1 and 3 give "XZ",
        /// prefixed by the display mode name and a space.
        /// </summary>
        private static string GetMultipleChartName(DisplayMode displayMode, IList<DisplayChannel> displayChannelList, List<int> vibrationChannels, int channelCount)
        {
            string returnValue = string.Empty;
            // We don't want to include the tach channel when generating the name
            for (int channelIndex = 0; channelIndex < channelCount; channelIndex++)
            {
                if (displayChannelList[channelIndex].Enabled && vibrationChannels.Contains(displayChannelList[channelIndex].ChannelNum))
                {
                    returnValue += $"{(char)('X' + displayChannelList[channelIndex].ChannelNum - 1)}";
                }
            }

            return $"{UIDisplayMode.GetUIDisplayMode(displayMode).Name} {returnValue}";
        }

        /// <summary>
        /// Any slot character other than 'S' or '-' counts as a vibration channel digit.
        /// </summary>
        private static bool IsVibrationChannel(char axisCombination)
        {
            return axisCombination != SquareWaveTachChannelValue && axisCombination != '-';
        }

        private static bool IsSquareWaveTachChannel(char axisCombination)
        {
            return axisCombination == SquareWaveTachChannelValue;
        }

        private static bool IsNoInterfaceOnInput(char axisCombination)
        {
            return axisCombination == '-';
        }

        /// <summary>
        /// Builds one character per converter input slot. A Single setup gives the fixed "-1".
        /// Otherwise each three-axis box adds one character per Axes entry and any other box only
        /// its entry at index 1, as a digit when the axis is on and '-' when off. The result is
        /// padded with '-' up to the tach slot, which becomes 'S' for a Square tach. Example: one
        /// full three-axis box, a four-channel converter and a square tach give "123S".
        /// </summary>
        private string GetInterfaceAxisCombinationString()
        {
            string returnValue = string.Empty;
            int squareWaveTachChannelIndex = GetSquareWaveTachChannelIndex();
            bool isFixedSquareWaveTachConnected = false;

            if (NvhHardwareConfiguration.NvhBoxConfigurations.Count != 0)
            {
                if (NvhHardwareConfiguration.SensorSetup == SensorSetup.Single)
                {
                    // Slot 0 is empty and slot 1 is vibration channel 1; with a square tach on a
                    // sub-three-channel converter the tach takes slot 0, giving "S1".
                    returnValue = "-1";
                }
                else
                {
                    int axesCount = 0;

                    foreach (NvhBoxConfiguration interfaceConfig in NvhHardwareConfiguration.NvhBoxConfigurations)
                    {
                        Interface currentInterface = interfaceConfig.Interface;
                        bool currentBoxIsThreeAxis = interfaceConfig.NvhBoxMode == NvhBoxMode.ThreeAxis;
                        bool isSingleChannelBox = !currentBoxIsThreeAxis;

                        for (int axisIndex = 0; axisIndex < currentInterface.Axes.Length; axisIndex++)
                        {
                            // The count advances for every axis considered, on or off, so each
                            // channel number stays tied to its slot position.
                            if (currentBoxIsThreeAxis || isSingleChannelBox && axisIndex == 1)
                            {
                                if (currentInterface.Axes[axisIndex])
                                {
                                    // Only the first character of the one-based count is kept,
                                    // since each slot is one character.
                                    returnValue += ((axesCount + 1).ToString())[0];
                                }
                                else
                                {
                                    returnValue += "-";
                                }

                                axesCount++;
                            }
                        }
                    }
                }

                // Set only when at least one box exists, so an empty configuration never gets an
                // 'S'.
                isFixedSquareWaveTachConnected = _tachInputType == TachInputTypes.Square;
            }

            bool containsSquareWaveTachChannel = squareWaveTachChannelIndex >= 0;

            if (containsSquareWaveTachChannel)
            {
                // Pads so the tach index is inside the string; with no boxes and index 3 the
                // result is "----".
                while (returnValue.Length < squareWaveTachChannelIndex + 1)
                {
                    returnValue += '-';
                }
            }

            // The Converter.Channel bound keeps 'S' off a slot the converter lacks; Converter is
            // non-null here because a non-negative index requires it.
            if (isFixedSquareWaveTachConnected && containsSquareWaveTachChannel && (squareWaveTachChannelIndex < Converter.Channel.Count))
            {
                returnValue = StringTools.Replace(returnValue, squareWaveTachChannelIndex, SquareWaveTachChannelValue);
            }

            return returnValue;
        }
    }

    /// <summary>
    /// Equal when channel number, microphone flag and three-axis flag all match; GetHashCode
    /// combines the same three fields, so equal instances hash alike.
    /// </summary>
    public class NvhChannelInfo
    {
        public int ChannelNo { get; set; }
        public bool IsMic { get; set; }
        public bool IsThreeAxis { get; set; }

        public override bool Equals(object obj)
        {
            if (!(obj is NvhChannelInfo someInfo))
            {
                return false;
            }
            if (IsMic == someInfo.IsMic)
            {
                if (IsThreeAxis == someInfo.IsThreeAxis)
                {
                    return ChannelNo == someInfo.ChannelNo;
                }
            }
            return false;                
        }

        public override int GetHashCode()
        {
            // Multiply-and-add combining; the products overflow and wrap under unchecked
            // arithmetic, the C# default.
            const int hashingBase = -1211841695;
            const int hashingMultiplier = -1521134295;

            int hash = hashingBase;
            hash = (hash * hashingMultiplier) + ChannelNo.GetHashCode();
            hash = (hash * hashingMultiplier) + IsMic.GetHashCode();
            hash = (hash * hashingMultiplier) + IsThreeAxis.GetHashCode();
            return hash;
        }
    }

    /// <summary>
    /// Tells which features a saved file of a given version carries by comparing against fixed
    /// thresholds. Some checks use &gt;= and others a strict &gt;, so a file exactly at 1.8.3.1251
    /// counts as lacking display ranges.
    /// </summary>
    public class NvhFileVersion
    {
        private const string EllipseFileVersion = "1.7.19.7";
        private const string FirstFileVersionWithCustomPulleysRatios = "1.8.3.1225";
        private const string FirstFileVersionWithDisplayRangesAdded = "1.8.3.1251";
        private const string FirstFileVersionReadingAccelBinaryRange = "1.9.0.1528";
        private const string FirstFileVersionWithOrientations = "1.8.3.1275";
        private const string FirstFileVersionWithSupportOfFractionalWheelSizes = "1.12.1.3934";
        private Version _fileVersion;
        private bool _readUserDatabaseControls;

        public NvhFileVersion(Version fileVersion, IFeaturesLookupBehaviour featuresLookupBehavior)
        {
            FileVersion = fileVersion;
            // Initial value from the feature lookup; SetReadCvtData overwrites it from the file's
            // XML, so the later call wins.
            ReadUserDatabaseControls = !featuresLookupBehavior.IsUsingBasicDatabaseUserControl;
        }

        public bool SupportsFractionalWheelSizes => FileVersion >= new Version(FirstFileVersionWithSupportOfFractionalWheelSizes);
        public bool SupportsCustomPulleysRatios => FileVersion >= new Version(FirstFileVersionWithCustomPulleysRatios);
        /// <summary>
        /// Uses the threshold stored as the orientations version.
        /// </summary>
        public bool SupportsPulleySpeedValuesAsWellAsDiameterValues => FileVersion >= new Version(FirstFileVersionWithOrientations);
        /// <summary>
        /// True for files without display ranges (up to 1.8.3.1251) or newer than 1.9.0.1528:
        /// 1.8.3.1300 gives false, 1.8.3.1251 gives true.
        /// </summary>
        public bool CanReadAccelBinaryRange => !DisplayRangesAddedToXML || FileVersion > new Version(FirstFileVersionReadingAccelBinaryRange);
        public bool DisplayRangesAddedToXML => FileVersion > new Version(FirstFileVersionWithDisplayRangesAdded);

        private Version FileVersion
        {
            get { return _fileVersion; }
            set { _fileVersion = value; }
        }

        private bool ReadUserDatabaseControls
        {
            get { return _readUserDatabaseControls; }
            set { _readUserDatabaseControls = value; }
        }

        /// <summary>
        /// Reads and drops two doubles, moving the reader 16 bytes past CVT values that are not
        /// kept.
        /// </summary>
        public static void ReadCvtData(System.IO.BinaryReader br)
        {
            br.ReadDouble();
            br.ReadDouble();
        }

        /// <summary>
        /// True only for a CVT gear type when user database controls are read and the file is older
        /// than 1.7.19.7.
        /// </summary>
        public bool CanReadCvtData(TransmissionGearType gearType)
        {
            if (gearType == TransmissionGearType.CVT)
            {
                if (ReadUserDatabaseControls)
                {
                    return FileVersion < new Version(EllipseFileVersion);
                }
            }

            return false;
        }

        public void SetReadCvtData(System.Xml.XmlNode rootNode)
        {
            // Relative XPath, so only a direct UserDatabaseControls child of rootNode counts; its
            // presence alone sets the flag CanReadCvtData reads.
            var userDataBaseControlsNode = rootNode.SelectSingleNode("UserDatabaseControls");
            ReadUserDatabaseControls = userDataBaseControlsNode != null;
        }
    }

    /// <summary>
    /// Gives the tach input range: -5 to 5 when the converter is a PS4000, -20 to 20 for any other
    /// converter, null included.
    /// </summary>
    public class TachInputChannel
    {
        private IConverter _converter;

        public TachInputChannel(IConverter converter)
        {
            Converter = converter;
        }

        public RangeD InputRange => Converter is PS4000 ? new RangeD(-5, 5) : new RangeD(-20, 20);

        private IConverter Converter
        {
            get { return _converter; }
            set { _converter = value; }
        }
    }

    public class UIDisplayMode
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }
        public DisplayMode EDisplayMode { get; set; }

        /// <summary>
        /// Searches a freshly built list and returns null for a mode not among the four listed.
        /// </summary>
        public static UIDisplayMode GetUIDisplayMode(DisplayMode displayMode)
        {
            return GetDisplayModes().SingleOrDefault(d => d.EDisplayMode == displayMode);
        }

        /// <summary>
        /// Builds a new list on each call, so changing an entry's Name or Enabled does not affect
        /// later calls.
        /// </summary>
        public static List<UIDisplayMode> GetDisplayModes()
        {
            return new List<UIDisplayMode>
            {
                new UIDisplayMode {Name = Resources.VibrationSettings_FreqTrackUI_GetDisplayModes_VectorSum, EDisplayMode = DisplayMode.VectorSum},
                new UIDisplayMode {Name = Resources.VibrationSettings_FreqTrackUI_GetDisplayModes_Single, EDisplayMode = DisplayMode.Single},
                new UIDisplayMode {Name = Resources.VibrationSettings_FreqTrackUI_GetDisplayModes_Peak, EDisplayMode = DisplayMode.Peak},
                new UIDisplayMode {Name = Resources.VibrationSettings_FreqTrackUI_GetDisplayModes_Average, EDisplayMode = DisplayMode.Average}
            };
        }
    }
}
