/*
 * Builds the NvhData payload for ATFX export from a vehicle's recorded signal history and
 * vibration settings. GetNvhData first derives one shared sample timeline from the vibration
 * channels. It then gathers datasets in a fixed order: the time axis, sensor channels, captured
 * OBD-II PIDs, RPM, road speed and gear. Sensor channels are scaled sample by sample into sensor
 * units. The sparse timestamped series are expanded onto the shared timeline by
 * ConvertSparseValuesToContinuousValues. State passes only through arguments and return values,
 * apart from the road speed unit label, which is read from the common options service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtfxTools;
using AtfxTools.AtfxEnums;
using AtfxTools.RepeatingValues;
using AtfxTools.WriterInput;
using MelnoZa.Common;
using NoiseVibrationHarshness.SignalHistory;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using Velbebex;
using Velbebex.Automotive.DSP;
using TorleLia.BrivaVik.Core.Units;
using Unit = BrivaVik.Units.Unit;
using UnitType = AtfxTools.AtfxEnums.UnitType;
using QuavoRix;

namespace NoiseVibrationHarshness.AtfxExport
{
    public static class AtfxNvhDataConsolidator
    {
        public static NvhData GetNvhData(Vehicle vehicle, ISignalHistory signalHistory, IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings, string tachControllerName)
        {
            var customConversionUnit = GetCustomConversionUnit();
            var customerDetails = new CustomerDetails(String.Empty, String.Empty, String.Empty);

            // The timeline must exist before any sparse series is expanded, because each series is
            // indexed by its sample spacing and padded to its buffer length.
            var sampleTimeInformation = GetSampleTimeInformation(interfaceManager, vibrationSettings);

            var timeDataSet = GetTimeRecordedDataSet(sampleTimeInformation);

            // Time comes first as the independent X axis. The RPM, road speed and gear sets are
            // always added; when a signal has no points, its set is filled entirely with the
            // initial value of 0.
            var recordedDataSets = timeDataSet.AsSingleItemEnumerable()
                .Concat(GetAmalgamatedMicrophoneDataSets(interfaceManager, vibrationSettings))
                .Concat(GetObdiiRecordedDataSets(interfaceManager, vibrationSettings, sampleTimeInformation))
                .Concat(GetRpmRecordedDataSets(interfaceManager, sampleTimeInformation).AsSingleItemEnumerable())
                .Concat(GetRoadSpeedRecordedDataSets(interfaceManager, sampleTimeInformation).AsSingleItemEnumerable())
                .Concat(GetGearChangeRecordedDataSets(interfaceManager, sampleTimeInformation).AsSingleItemEnumerable())
                .ToList();

            // The tach controller name is passed only for tach input types that use the vehicle
            // communication interface. The remaining unit infos are fixed labels.
            var result = new NvhData(customerDetails, string.Empty, vehicle, string.Empty, recordedDataSets, GetTachInputType(vibrationSettings.TachInputType),
                vibrationSettings.TachInputType.UsesVehicleCommunicationInterface() ? tachControllerName : string.Empty,
                speedUnitInfo: customConversionUnit,
                soundPressureUnitInfo: new UnitInfo("Pa", 1.0, 0.0),
                accelerationUnitInfo: new UnitInfo("g", 1.0, 0.0),
                rpmUnitInfo: new UnitInfo("RPM", 1.0, 0.0),
                timeUnitInfo: new UnitInfo("s", 1.0, 0.0),
                gearUnitInfo: new UnitInfo("gear", 1.0, 0.0));
            return result;

        }
        
        /// <summary>
        /// Expands timestamped change points into one value per sample by repeating each value
        /// until the next change. For example, take a timeline starting at 0 with buffer length 5,
        /// and points (-0.05, 7) and (0.2, 9). If 0.2 rounds to index 2, the first point only seeds
        /// the fill value, the loop writes 7,7,7 and replaces the last entry with 9, and padding
        /// yields 7,7,9,9,9. OrderBy is stable, so points with equal timestamps keep their input
        /// order.
        /// </summary>
        public static RepeatingValuesEnumerable<T> ConvertSparseValuesToContinuousValues<T>(IEnumerable<TimestampedValue<T>> sparseValues, SampleTimeInformation sampleTimeInformation, T initialValue)
        {
            var continuousValues = new RepeatingValuesEnumerable<T>();
            var orderedSparseValues = sparseValues.OrderBy<TimestampedValue<T>, double>(v => v.TimeInSeconds);

            var lastValue = initialValue;
            foreach (var sparseValue in orderedSparseValues)
            {
                // Points before the first sample add no entry but carry their value forward, so
                // the last such point becomes the leading fill value.
                if (sparseValue.TimeInSeconds < sampleTimeInformation.TimeOfFirstSampleInSeconds)
                {
                    lastValue = sparseValue.Value;
                    continue;
                }
                var intendedIndex = sampleTimeInformation.GetRoundedSampleIndexForTime(sparseValue.TimeInSeconds);
                // The previous value is repeated until the target index exists. When two points
                // round to the same index, this loop adds nothing and the later point overwrites
                // the earlier one. An index past the buffer length grows the list beyond it, and
                // nothing trims it afterwards.
                while (intendedIndex >= continuousValues.Count)
                {
                    continuousValues.Add(lastValue);
                }
                continuousValues.ReplaceLastValue(sparseValue.Value);
                lastValue = sparseValue.Value;
            }
            // Pads the tail with the last value. With no points at all, the whole buffer holds
            // initialValue.
            while (continuousValues.Count < sampleTimeInformation.LargestSampleBufferLength)
            {
                continuousValues.Add(lastValue);
            }
            return continuousValues;
        }

        private static UnitInfo GetCustomConversionUnit()
        {
            // Only the base of the configured road speed unit decides the label: an Mph base gives
            // MPH and any other base gives km/h.
            var unit = (Unit)Velbebex.SimpleIoC.Current.Resolve<MelnoZa.Common.Interfaces.ICommonOptions>().Option("unit.roadspeed").Value;

            if (unit.Base == RoadSpeedUnits.Mph)
            {
                return new UnitInfo("MPH", 1.0, 0.0);
            }
            return new UnitInfo("km/h", 1.0, 0.0);
        }

        private static TachInputType GetTachInputType(TachInputTypes vibrationSettingsTachInputType)
        {
            switch (vibrationSettingsTachInputType)
            {
                case TachInputTypes.OBDScan:
                    return TachInputType.ScanTool;
                case TachInputTypes.ElectricVehicleViaObd:
                    return TachInputType.ElectricVehicle;
                case TachInputTypes.Square:
                    return TachInputType.SquareWave;
                case TachInputTypes.Static:
                    return TachInputType.Static;
                default:
                    // Any other tach input type has no mapping here and throws.
                    throw new ArgumentOutOfRangeException("vibrationSettingsTachInputType", vibrationSettingsTachInputType, null);
            }
        }
        
        private static SampleTimeInformation GetSampleTimeInformation(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings)
        {
            var channelIndexes = vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetVibrationChannels(new NoValidation());
            // Each vibration channel identifier is reduced to its first character, which
            // GetChannelIndex turns into an index into the signal history.
            var signalChannelIndexes = channelIndexes.Select(v => vibrationSettings.ChannelConfig.GetChannelIndex(v.ToString()[0])).ToArray();

            var signalHistory = interfaceManager.SignalHistory;
            // Start time and spacing come from the first configured channel only, so at least one
            // vibration channel is required or this array access throws.
            var firstSignal = (BrivaVik.Signals.SignalS)signalHistory.Signal[signalChannelIndexes[0]];
            var timeOfFirstSampleInSeconds = firstSignal.Data.Length > 0 ? firstSignal.ConvertX(0) : 0.0;
            // With two or more samples, the X value of sample 1 is used. With fewer samples, it
            // falls back to the start time plus one period at the history's sample rate; for
            // example, start 0 at 1000 Hz gives 0.001.
            var timeBetweenSamplesInSeconds = firstSignal.Data.Length > 1 ? firstSignal.ConvertX(1) : timeOfFirstSampleInSeconds + (1.0 / signalHistory.SampleRate);
            var largestSampleBufferLength = 0;
            // The buffer length is the longest data array across all vibration channels, and every
            // sparse series is later padded to this length.
            for (var i = 0; i < channelIndexes.Count; i++)
            {
                var signal = (BrivaVik.Signals.SignalS)signalHistory.Signal[signalChannelIndexes[i]];
                largestSampleBufferLength = Math.Max(largestSampleBufferLength, signal.Data.Length);
            }
            return new SampleTimeInformation(timeOfFirstSampleInSeconds, timeBetweenSamplesInSeconds, largestSampleBufferLength);
        }

        private static RecordedDataSet GetTimeRecordedDataSet(SampleTimeInformation sampleTimeInformation)
        {
            // No values are stored. The time axis is described only by its start value and its
            // spacing.
            var componentData = ComponentData.Create("Time", (IEnumerable<double>)null, true,
                startValue: sampleTimeInformation.TimeOfFirstSampleInSeconds,
                difference: sampleTimeInformation.TimeBetweenSamplesInSeconds);

            return new RecordedDataSet(
                componentData: componentData.AsSingleItemEnumerable<IComponentData>().ToList(),
                quantityName: "Time",
                quantityDescription: "The time intervals of the data collection",
                unitType: UnitType.Time,
                nvhBoxName: null,
                interfaceName: null,
                sensorName: null,
                nvhNotes: null,
                nvhLocation: null,
                orientation: null,
                independentFlag: true,
                axisType: AxisType.XAxis);
        }

        private static RecordedDataSet[] GetAmalgamatedMicrophoneDataSets(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings)
        {
            var result = new List<RecordedDataSet>();
            var ungroupedChannelDatas = GetUnGroupedChannelDatas(interfaceManager, vibrationSettings);

            // The three filters split channels by box mode and by SensorIsAMicrophone. They select
            // non-microphone sensors on three-axis boxes, non-microphone sensors on single boxes,
            // and microphone sensors on single boxes. Microphone sensors on three-axis boxes match
            // none of the filters and are not exported.
            var microphones = GetMicrophonesWhereNvhBoxIsInThreeAxisMode(ungroupedChannelDatas);
            var nonMicrophones = GetMicrophonesWhereNvhBoxIsInUngroupedMode(ungroupedChannelDatas);
            var microphonesInUngroupedBoxes = GetMicrophonesWhereNvhBoxIsInUngroupedModeWhichAreConnectedToMicrophones(ungroupedChannelDatas);

            var allAccelerations = nonMicrophones.Concat(microphonesInUngroupedBoxes).ToArray();
            // All three-axis channels are merged into one dataset, whose names, box and location
            // metadata are taken from the first of them.
            if (microphones.Length != 0)
            {
                var firstMicrophone = microphones[0];
                var microphoneDataSet = GetCollatedRecordedDataSet(microphones.Select(v => (IComponentData)v.ComponentData).ToList(), firstMicrophone);
                result.Add(microphoneDataSet);
            }

            // Single-mode channels each get their own dataset, with non-microphone sensors placed
            // before microphone sensors.
            foreach (var unGroupedChannelData in allAccelerations)
            {
                var recordedDataSet = GetRecordedDataSet(unGroupedChannelData.ComponentData, unGroupedChannelData);
                result.Add(recordedDataSet);
            }

            return result.ToArray();
        }
        
        private static RecordedDataSet GetRecordedDataSet(IComponentData componentData, UngroupedChannelData ungroupedChannelData)
        {
            return GetCollatedRecordedDataSet(componentData.AsSingleItemEnumerable<IComponentData>().ToList(), ungroupedChannelData);
        }

        /// <summary>
        /// Copies every descriptive field from one channel and marks the set as a dependent Y-axis
        /// quantity. The component list is used exactly as given.
        /// </summary>
        private static RecordedDataSet GetCollatedRecordedDataSet(List<IComponentData> componentDataEnumerable, UngroupedChannelData ungroupedChannelData)
        {
            return new RecordedDataSet(
                componentData: componentDataEnumerable,
                quantityName: ungroupedChannelData.QuantityName,
                quantityDescription: ungroupedChannelData.QuantityDescription,
                unitType: ungroupedChannelData.UnitType,
                nvhBoxName: ungroupedChannelData.NvhBoxName,
                interfaceName: ungroupedChannelData.InterfaceName,
                sensorName: ungroupedChannelData.SensorName,
                nvhNotes: ungroupedChannelData.NvhBoxNotes,
                nvhLocation: ungroupedChannelData.Location,
                orientation: ungroupedChannelData.Orientation,
                independentFlag: false,
                axisType: AxisType.YAxis);
        }

        private static UngroupedChannelData[] GetMicrophonesWhereNvhBoxIsInThreeAxisMode(UngroupedChannelData[] ungroupedChannelDatas)
        {
            return ungroupedChannelDatas
                .Where(v => v.NvhBoxNvhBoxMode == NvhBoxMode.ThreeAxis && !v.SensorIsAMicrophone)
                .ToArray();
        }

        private static UngroupedChannelData[] GetMicrophonesWhereNvhBoxIsInUngroupedMode(UngroupedChannelData[] ungroupedChannelDatas)
        {
            return ungroupedChannelDatas
                .Where(v => v.NvhBoxNvhBoxMode == NvhBoxMode.Single && !v.SensorIsAMicrophone)
                .ToArray();
        }

        private static UngroupedChannelData[] GetMicrophonesWhereNvhBoxIsInUngroupedModeWhichAreConnectedToMicrophones(UngroupedChannelData[] ungroupedChannelDatas)
        {
            return ungroupedChannelDatas
                .Where(v => v.NvhBoxNvhBoxMode == NvhBoxMode.Single && v.SensorIsAMicrophone)
                .ToArray();
        }

        /// <summary>
        /// Produces one entry per configured vibration channel, in configuration order, with every
        /// raw sample converted to sensor units.
        /// </summary>
        private static UngroupedChannelData[] GetUnGroupedChannelDatas(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings)
        {
            var result = new List<UngroupedChannelData>();

            var channelConfiguration = vibrationSettings.ChannelConfig;
            var channelIndexes = channelConfiguration.ConfigurationBehaviour.GetVibrationChannels(new NoValidation());
            var signalChannelIndexes = channelIndexes.Select(v => channelConfiguration.GetChannelIndex(v.ToString()[0])).ToArray();
            var signalHistory = interfaceManager.SignalHistory;
            
            for (var channelConfigurationIndex = 0; channelConfigurationIndex < channelIndexes.Count; channelConfigurationIndex++)
            {
                var signalChannelIndex = signalChannelIndexes[channelConfigurationIndex];
                var signal = (BrivaVik.Signals.SignalS)signalHistory.Signal[signalChannelIndex];
                var channelIndex = channelIndexes[channelConfigurationIndex];
                // The letter comes from the signal index: 65 is 'A', so index 0 gives "Channel A"
                // and index 2 gives "Channel C".
                var channelName = $"Channel {(char)(65 + signalChannelIndex)}";
                // The box configuration is found through the interface index of the configured
                // channel, while the conversion units are looked up by signal index.
                var nvhBoxConfigurationIndex = channelConfiguration.ConfigurationBehaviour.GetInterfaceIndex(channelIndex);
                var nvhBoxConfiguration = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[nvhBoxConfigurationIndex];
                var conversionUnits = vibrationSettings.GetConversionUnits(signalChannelIndexes[channelConfigurationIndex], forTimeDomain: true);
                var voltageValues = signal.Data.Length;
                var channelDataAsVoltages = new List<double>(voltageValues);
                for (var index = 0; index < voltageValues; index++)
                {
                    var singleVoltageValue = signal.Data[index] * signal.ScaleY; // convert ADC volatege to real volatege
                    // The conversion depends on whether the box's sensor is a microphone and on
                    // that box's calibration value. The list therefore holds converted sensor
                    // values rather than voltages.
                    var channelValueAsUnits = UnitsConverter.ConvertVoltageToTimeDomainSensorValue(nvhBoxConfiguration.Sensor.IsMicrophone, conversionUnits, singleVoltageValue, nvhBoxConfiguration.CalibrationValue);
                    channelDataAsVoltages.Add(channelValueAsUnits);
                }

                var quantityName = $"{channelName}";
                var ungroupedChannelData = new UngroupedChannelData(channelDataAsVoltages, quantityName, nvhBoxConfiguration);
                result.Add(ungroupedChannelData);
            }

            return result.ToArray();
        }

        /// <summary>
        /// Emits one dataset per captured PID, in capture-list order. Each is expanded onto the
        /// shared timeline with 0.0 as the fill value until its first reading.
        /// </summary>
        private static RecordedDataSet[] GetObdiiRecordedDataSets(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings, SampleTimeInformation sampleTimeInformation)
        {
            var result = new List<RecordedDataSet>();
            var signalHistory = interfaceManager.SignalHistory;
            var pidCaptureList = signalHistory.CapturingPidList;
            foreach (var obdiiCustomPidArray in pidCaptureList)
            {
                var channelValues = ConvertSparseValuesToContinuousValues(obdiiCustomPidArray.RecordedPidData.Select(v => new TimestampedValue<double>(v.X, v.Y)).ToArray(),
                    sampleTimeInformation, 0.0);
                var obdiiCustom = obdiiCustomPidArray.ObdiiCustom;
                // The description joins name and PID; for example, a PID named Load with PID 4
                // becomes "Load (OBD-II PID: 4)".
                var pidName = $"{obdiiCustom.Name} (OBD-II PID: {obdiiCustom.Pid})";
                var componentData = ComponentData.Create(obdiiCustom.Name, channelValues, isTimeData: false,
                    obdiiPid: obdiiCustom.Pid, pidDescription: pidName, pidFormula: obdiiCustom.Formula, unitsSymbol: obdiiCustom.Units.Symbol);

                var recordedDataSet = new RecordedDataSet(
                    componentData: componentData.AsSingleItemEnumerable<IComponentData>().ToList(),
                    quantityName: obdiiCustom.Name,
                    quantityDescription: obdiiCustom.Name,
                    unitType: UnitType.ObdiiPid,
                    nvhBoxName: null,
                    interfaceName: null,
                    sensorName: null,
                    nvhNotes: null,
                    nvhLocation: null,
                    orientation: null,
                    independentFlag: false,
                    axisType: AxisType.YAxis);
                result.Add(recordedDataSet);
            }
            return result.ToArray();
        }
        
        private static RecordedDataSet GetRpmRecordedDataSets(IInterfaceManager interfaceManager, SampleTimeInformation sampleTimeInformation)
        {
            // Empty points are dropped before expansion. X serves as the timestamp in seconds and
            // Y as the value.
            var converted = ConvertSparseValuesToContinuousValues(interfaceManager.SignalHistory.RpmSignal.Data.Where(v => v.IsNotEmpty).Select(v => new TimestampedValue<double>(v.X, v.Y)).ToArray(),
                sampleTimeInformation, 0.0);
            // PID 12 and its formula are stored as metadata only. The values come from the RPM
            // signal and are not decoded here.
            var componentData = ComponentData.Create("RPM", converted, isTimeData: false,
                obdiiPid: 12, pidDescription: "Acquire RPM", pidFormula: "((A*256)+B)/4");

            return new RecordedDataSet(
                componentData: componentData.AsSingleItemEnumerable<IComponentData>().ToList(),
                quantityName: "RPM",
                quantityDescription: "Revolutions per minute",
                unitType: UnitType.Rpm,
                nvhBoxName: null,
                interfaceName: null,
                sensorName: null,
                nvhNotes: null,
                nvhLocation: null,
                orientation: null,
                independentFlag: false,
                axisType: AxisType.YAxis);
        }

        private static RecordedDataSet GetRoadSpeedRecordedDataSets(IInterfaceManager interfaceManager, SampleTimeInformation sampleTimeInformation)
        {
            var converted = ConvertSparseValuesToContinuousValues(
                interfaceManager.SignalHistory.RoadSpeedSignal.Data.Where(v => v.IsNotEmpty).Select(v => new TimestampedValue<double>(v.X, v.Y))
                    .ToArray(),
                sampleTimeInformation, 0.0);
            // Follows the same pattern as RPM, with PID 13 and formula "A" stored as metadata.
            var componentData = ComponentData.Create("Road speed", converted, isTimeData: false,
                obdiiPid: 13, pidDescription: "Acquire road speed", pidFormula: "A");

            return new RecordedDataSet(
                componentData: componentData.AsSingleItemEnumerable<IComponentData>().ToList(),
                quantityName: "Road speed",
                quantityDescription: "Speed of vehicle",
                unitType: UnitType.Speed,
                nvhBoxName: null,
                interfaceName: null,
                sensorName: null,
                nvhNotes: null,
                nvhLocation: null,
                orientation: null,
                independentFlag: false,
                axisType: AxisType.YAxis);
        }

        private static RecordedDataSet GetGearChangeRecordedDataSets(IInterfaceManager interfaceManager, SampleTimeInformation sampleTimeInformation)
        {
            // Gear values are truncated toward zero before expansion; for example, 2.9 becomes 2
            // and -1.5 becomes -1. The value 0 is the fill until the first change.
            var converted = ConvertSparseValuesToContinuousValues(
                interfaceManager.SignalHistory.GearSignal.Data.Where(v => v.IsNotEmpty)
                    .Select(v => new TimestampedValue<int>(v.X, (int)Math.Truncate(v.Y))).ToArray(), sampleTimeInformation, 0);
            // Unlike RPM and road speed, this set carries no PID metadata.
            var componentData = ComponentData.Create("Gear changes", converted, isTimeData: false);

            return new RecordedDataSet(
                componentData: componentData.AsSingleItemEnumerable<IComponentData>().ToList(),
                quantityName: "Gear",
                quantityDescription: "Gear",
                unitType: UnitType.Gear,
                nvhBoxName: null,
                interfaceName: null,
                sensorName: null,
                nvhNotes: null,
                nvhLocation: null,
                orientation: null,
                independentFlag: false,
                axisType: AxisType.YAxis);
        }
    }
}
