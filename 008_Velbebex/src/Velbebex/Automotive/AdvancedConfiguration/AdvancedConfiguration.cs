/*
 * Builds, clones and saves a vehicle-connection configuration held as three lists of ISO 15765
 * settings: plain ISO 15765, WWH-OBD and UDS. The preset factories all start from
 * GetStandardConfiguration, which creates new objects on every call, and then change or extend
 * that fresh instance. Saving copies the public object into a
 * JsonSerializableAdvancedConfiguration, which Newtonsoft writes out. Loading runs the same path
 * in reverse through SetPropertiesFromSerializableObject.
 * GetIndividualIso15765ConfigurationsForEachSupportedBaudRate expands every configuration into one
 * entry per baud rate.
 */
using Newtonsoft.Json;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765.Services;
using Velbebex.Automotive.OBD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velbebex.Automotive.AdvancedConfiguration
{
    /// <summary>
    /// Holds the configuration lists, and the static factories and JSON helpers that fill them.
    /// Each list starts empty rather than null, so a new instance can be enumerated or added to at
    /// once.
    /// </summary>
    public class AdvancedConfiguration
    {
        /// <summary>
        /// Default broadcast address shared by the standard ISO 15765 and WWH-OBD 29-bit entries
        /// and by the 29-bit electric-vehicle copies.
        /// </summary>
        private const int BroadcastAddress_29Bit = 0x18DB33F1;    // 417018865
        private List<Iso15765AdvancedConfiguration> _iso15765Configurations = new List<Iso15765AdvancedConfiguration>();
        public List<Iso15765AdvancedConfiguration> Iso15765Configurations
        {
            get { return _iso15765Configurations; }
            // Stores the given list as is, so an assigned list and this property are the same
            // object from then on.
            set { _iso15765Configurations = value; }
        }

        private List<WwhObdIso15765AdvancedConfiguration> _wwhObdIso15765Configurations = new List<WwhObdIso15765AdvancedConfiguration>();
        public List<WwhObdIso15765AdvancedConfiguration> WwhObdIso15765Configurations
        {
            get { return _wwhObdIso15765Configurations; }
            set { _wwhObdIso15765Configurations = value; }
        }

        private List<UdsIso15765AdvancedConfiguration> _udsIso15765Configurations = new List<UdsIso15765AdvancedConfiguration>();
        public List<UdsIso15765AdvancedConfiguration> UdsIso15765AdvancedConfigurations
        {
            get { return _udsIso15765Configurations; }
            set { _udsIso15765Configurations = value; }
        }

        public static AdvancedConfiguration GetEmptyConfiguration()
        {
            return new AdvancedConfiguration();
        }

        /// <summary>
        /// Expands each configuration into one single-rate entry per baud rate, keeping input order
        /// first and then baud-rate order. For example, a config with rates {500000, 250000} and a
        /// config with no rates give four entries: A@500000, A@250000, B@500000, B@250000. A null
        /// configurations list throws when the loop starts.
        /// </summary>
        public static List<Iso15765ConfigurationWithSingleBaudRate> GetOneConfigurationPerBaudRate<T>(List<T> configurations)
            where T : Iso15765ConfigurationBase
        {
            var result = new List<Iso15765ConfigurationWithSingleBaudRate>();
            // Fallback rates, in this order, for any config that lists none. The same list
            // instance is reused for every such config, and it is only read.
            List<uint> defaultToTwoSupportedBaudRates = new List<uint> { 500000, 250000 };
            foreach (T config in configurations)
            {
                List<uint> baudRates = config.BaudRates;
                // Null and empty are treated alike, so a config with no rates still produces two
                // entries instead of being dropped.
                if (baudRates == null || baudRates.Count == 0)
                    baudRates = defaultToTwoSupportedBaudRates;

                foreach (uint baudRate in baudRates)
                {
                    var newConfig = new Iso15765ConfigurationWithSingleBaudRate(config, baudRate);
                    result.Add(newConfig);
                }
            }
            return result;
        }


        /// <summary>
        /// Deserialization utility method, used to convert from the serializable type used by Newtonsoft to the exposed type used publically. This acts as the reverse of <see cref="CopyPropertyValuesTo"/>.
        /// </summary>
        public static void SetPropertiesFromSerializableObject(JsonSerializableAdvancedConfiguration source, AdvancedConfiguration destination)
        {
            // Replaces the destination lists instead of appending, so entries already in the
            // destination are discarded. The capacity is preset from the source count, and a null
            // source list throws here.
            destination.Iso15765Configurations = new List<Iso15765AdvancedConfiguration>(source.Iso15765Configurations.Count);
            foreach (var jsonConfig in source.Iso15765Configurations)
            {
                var config = new Iso15765AdvancedConfiguration();
                Iso15765AdvancedConfiguration.SetPropertiesFromSerializableObject(jsonConfig, config);
                destination.Iso15765Configurations.Add(config);
            }
            // Same conversion for the WWH-OBD list. Each element is rebuilt through its own type's
            // SetPropertiesFromSerializableObject.
            destination.WwhObdIso15765Configurations = new List<WwhObdIso15765AdvancedConfiguration>();
            foreach (var jsonConfig in source.WwhObdIso15765Configurations)
            {
                var config = new WwhObdIso15765AdvancedConfiguration();
                WwhObdIso15765AdvancedConfiguration.SetPropertiesFromSerializableObject(jsonConfig, config);
                destination.WwhObdIso15765Configurations.Add(config);
            }
        }

        /// <summary>
        /// Builds the baseline preset: one 11-bit and one 29-bit entry for each of ISO 15765 and
        /// WWH-OBD, all enabled, for combustion engines only, and trying 500000 then 250000 baud.
        /// </summary>
        public static AdvancedConfiguration GetStandardConfiguration()
        {
            var result = new AdvancedConfiguration();

            // The eight filters pair response addresses 0x7E8 to 0x7EF with flow-control addresses
            // 0x7E0 to 0x7E7. Each response address is 8 above its flow-control address.
            var iso15765_11bitConfig = new Iso15765AdvancedConfiguration
            {
                Enabled = true,
                Name = "Standard ISO-15765 11-bit",
                CanIdSizeForConnection = CanIdSize.ElevenBit,
                UseForInternalCombustionEngines = true,
                UseForElectricVehicles = false,
                DefaultBroadcastAddress = new CanAddress(idSize: CanIdSize.ElevenBit, address: 2015),
                BaudRates = new List<uint> { 500000, 250000 },
                ConfirmVehicleConnectionByCheckingService01PidSupport = true,
                MaximumEcuDetectionCount = 0,
                OtherRequestsToConfirmVehicleConnection = new List<CustomConnectionConfirmationPidRequest>(),
                Comments = string.Empty,
                AcceptedMessages = new List<AcceptedMessagesFilter>
                {
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x7E8, flowControlAddress: 0x7E0, idSize: CanIdSize.ElevenBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x7E9, flowControlAddress: 0x7E1, idSize: CanIdSize.ElevenBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x7EA, flowControlAddress: 0x7E2, idSize: CanIdSize.ElevenBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x7EB, flowControlAddress: 0x7E3, idSize: CanIdSize.ElevenBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x7EC, flowControlAddress: 0x7E4, idSize: CanIdSize.ElevenBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x7ED, flowControlAddress: 0x7E5, idSize: CanIdSize.ElevenBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x7EE, flowControlAddress: 0x7E6, idSize: CanIdSize.ElevenBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x7EF, flowControlAddress: 0x7E7, idSize: CanIdSize.ElevenBit)
                }
            };

            // In each 29-bit filter, the flow-control address swaps the two low bytes of the
            // response address. For example, 0x18DAF110 pairs with 0x18DA10F1, and the pattern
            // runs for low bytes 10 through 17.
            var iso15765_29bitConfig = new Iso15765AdvancedConfiguration
            {
                Enabled = true,
                Name = "Standard ISO-15765 29-bit (extended)",
                CanIdSizeForConnection = CanIdSize.TwentyNineBit,
                UseForInternalCombustionEngines = true,
                UseForElectricVehicles = false,
                DefaultBroadcastAddress = new CanAddress(idSize: CanIdSize.TwentyNineBit, address: BroadcastAddress_29Bit),
                BaudRates = new List<uint> { 500000, 250000 },
                ConfirmVehicleConnectionByCheckingService01PidSupport = true,
                MaximumEcuDetectionCount = 0,
                OtherRequestsToConfirmVehicleConnection = new List<CustomConnectionConfirmationPidRequest>(),
                Comments = string.Empty,
                AcceptedMessages = new List<AcceptedMessagesFilter>
                {
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF110, flowControlAddress: 0x18DA10F1, idSize: CanIdSize.TwentyNineBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF111, flowControlAddress: 0x18DA11F1, idSize: CanIdSize.TwentyNineBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF112, flowControlAddress: 0x18DA12F1, idSize: CanIdSize.TwentyNineBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF113, flowControlAddress: 0x18DA13F1, idSize: CanIdSize.TwentyNineBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF114, flowControlAddress: 0x18DA14F1, idSize: CanIdSize.TwentyNineBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF115, flowControlAddress: 0x18DA15F1, idSize: CanIdSize.TwentyNineBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF116, flowControlAddress: 0x18DA16F1, idSize: CanIdSize.TwentyNineBit),
                    new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF117, flowControlAddress: 0x18DA17F1, idSize: CanIdSize.TwentyNineBit)
                }
            };

            // Instead of fixed filters, WWH-OBD entries describe ECU detection as ranges written
            // as strings. Each listed data identifier goes only to the first ECU that supports it,
            // not to all of them.
            var wwhObd11bitConfig = new WwhObdIso15765AdvancedConfiguration
            {
                Enabled = true,
                Name = "Standard WWH-OBD 11-bit",
                CanIdSizeForConnection = CanIdSize.ElevenBit,
                UseForInternalCombustionEngines = true,
                UseForElectricVehicles = false,
                DefaultBroadcastAddress = new CanAddress(idSize: CanIdSize.ElevenBit, address: 2015),
                MaximumEcuDetectionCount = 1,
                BaudRates = new List<uint> { 500000, 250000 },
                EcuDetectionRanges = new List<FlowControlFilterRange> { new FlowControlFilterRange("0x7E(8 to F)", "0x7E(0 to 7)", CanIdSize.ElevenBit) },
                DataIdentifiers = new List<WwhObdDataIdentifier>
                {
                    new WwhObdDataIdentifier
                    {
                        DataIdentifier = 0xF802,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type= WwhObdDidType.Vin
                    },
                    new WwhObdDataIdentifier
                    {
                        DataIdentifier = 0xF40C,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type= WwhObdDidType.EngineSpeed
                    },
                    new WwhObdDataIdentifier
                    {
                        DataIdentifier = 0xF40D,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type= WwhObdDidType.RoadSpeed
                    }
                },
                Comments = string.Empty
            };

            // The three ranges together cover low bytes 00 to FF. The 10 to 17 block is listed
            // first, then 00 to 0F, then 18 to FF.
            var wwhObd29bitConfig = new WwhObdIso15765AdvancedConfiguration
            {
                Enabled = true,
                Name = "Standard WWH-OBD 29-bit (extended)",
                CanIdSizeForConnection = CanIdSize.TwentyNineBit,
                UseForInternalCombustionEngines = true,
                UseForElectricVehicles = false,
                DefaultBroadcastAddress = new CanAddress(idSize: CanIdSize.TwentyNineBit, address: BroadcastAddress_29Bit),
                MaximumEcuDetectionCount = 1,
                BaudRates = new List<uint> { 500000, 250000 },
                EcuDetectionRanges = new List<FlowControlFilterRange>
                {
                    new FlowControlFilterRange("0x18DAF1(10 to 17)", "0x18DA(10 to 17)F1", CanIdSize.TwentyNineBit),
                    new FlowControlFilterRange("0x18DAF1(00 to 0F)", "0x18DA(00 to 0F)F1", CanIdSize.TwentyNineBit),
                    new FlowControlFilterRange("0x18DAF1(18 to FF)", "0x18DA(18 to FF)F1", CanIdSize.TwentyNineBit)
                },
                DataIdentifiers = new List<WwhObdDataIdentifier>
                {
                    new WwhObdDataIdentifier
                    {
                        DataIdentifier = 0xF802,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type= WwhObdDidType.Vin
                    },
                    new WwhObdDataIdentifier
                    {
                        DataIdentifier = 0xF40C,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type= WwhObdDidType.EngineSpeed
                    },
                    new WwhObdDataIdentifier
                    {
                        DataIdentifier = 0xF40D,
                        SendToFirstDidSupportingEcu = true,
                        SendToAllDidSupportingEcus = false,
                        Type= WwhObdDidType.RoadSpeed
                    }
                },
                Comments = string.Empty
            };

            // The order added here is the order the lists keep and the order the baud-rate
            // expansion emits. Note that WWH-OBD gets its 29-bit entry before its 11-bit entry.
            result.Iso15765Configurations.Add(iso15765_11bitConfig);
            result.Iso15765Configurations.Add(iso15765_29bitConfig);
            result.WwhObdIso15765Configurations.Add(wwhObd29bitConfig);
            result.WwhObdIso15765Configurations.Add(wwhObd11bitConfig);

            return result;
        }

        /// <summary>
        /// Shows PID redirection and custom connection checks on the standard preset's 11-bit ISO
        /// 15765 entry. The other three entries are left as standard.
        /// </summary>
        public static AdvancedConfiguration GetExampleConfiguration()
        {
            var result = GetStandardConfiguration();
            // First throws InvalidOperationException if no 11-bit entry exists. That cannot happen
            // here, because the standard preset always contains one.
            var foundConfig = result.Iso15765Configurations.First((config) => config.CanIdSizeForConnection == CanIdSize.ElevenBit);

            // Together with the redirection below, this swaps two PIDs. A standard engine-RPM
            // request is sent as a mass-air-flow request, and a mass-air-flow request is sent as
            // engine RPM.
            var cb = new PidRequestRedirection
            {
                StandardPidRequest = new PidRequest
                {
                    Pid = (byte)ObdiiPid.EngineRpm,
                    ServiceNumber = (byte)ServiceNumber.CurrentData,
                },
                ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress
                {
                    BroadcastAddress = foundConfig.DefaultBroadcastAddress.DeepClone(),
                    Pid = (byte)ObdiiPid.MassAirFlowSensor,
                    ServiceNumber = (byte)ServiceNumber.CurrentData
                }
            };

            var cd = new PidRequestRedirection
            {
                StandardPidRequest = new PidRequest
                {
                    Pid = (byte)ObdiiPid.MassAirFlowSensor,
                    ServiceNumber = (byte)ServiceNumber.CurrentData,
                },
                ActualTransmittedPidRequest = new PidRequestWithBroadcastAddress
                {
                    BroadcastAddress = foundConfig.DefaultBroadcastAddress.DeepClone(),
                    Pid = (byte)ObdiiPid.EngineRpm,
                    ServiceNumber = (byte)ServiceNumber.CurrentData
                }
            };
            // Replaces any existing redirections on this entry with exactly these two.
            foundConfig.PidRedirections = new List<PidRequestRedirection> { cb, cd };


            // Turns off the service 01 PID-support check and puts in its place one enabled
            // vehicle-speed request on the entry's own default broadcast address.
            foundConfig.ConfirmVehicleConnectionByCheckingService01PidSupport = false;
            foundConfig.OtherRequestsToConfirmVehicleConnection = new List<CustomConnectionConfirmationPidRequest>
            {
                new CustomConnectionConfirmationPidRequest
                {
                    BroadcastAddress = foundConfig.DefaultBroadcastAddress.DeepClone(),
                    Enabled = true,
                    Pid = (byte)ObdiiPid.VehicleSpeed,
                    ServiceNumber = (byte)ServiceNumber.CurrentData
                }
            };
            return result;
        }

        /// <summary>
        /// Starts from the standard preset, shortens the names of both ISO 15765 entries, and gives
        /// the 29-bit entry two extra response filters.
        /// </summary>
        public static AdvancedConfiguration GetMercedesConfiguration()
        {
            var result = GetStandardConfiguration();

            var foundConfig = result.Iso15765Configurations.First((config) => config.CanIdSizeForConnection == CanIdSize.ElevenBit);
            foundConfig.Name = "11-bit";

            // foundConfig is reused for the 29-bit entry, so the filters added below change only
            // that entry.
            foundConfig = result.Iso15765Configurations.First((config) => config.CanIdSizeForConnection == CanIdSize.TwentyNineBit);
            foundConfig.Name = "29-bit (extended)";

            var acceptedMessage1 = new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF15A, flowControlAddress: 0x18DA5AF1, idSize: CanIdSize.TwentyNineBit);
            var acceptedMessage2 = new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF158, flowControlAddress: 0x18DA58F1, idSize: CanIdSize.TwentyNineBit);

            // These are appended after the eight standard filters, giving the 29-bit entry ten
            // filters in all.
            foundConfig.AcceptedMessages.Add(acceptedMessage1);
            foundConfig.AcceptedMessages.Add(acceptedMessage2);

            return result;
        }


        /// <summary>
        /// Returns the preset above plus electric-vehicle copies of its ISO 15765 entries. The
        /// result is a clone, so it shares no list with mercedesConfig. It ends with four ISO 15765
        /// entries (two originals, then two EV copies) and the two standard WWH-OBD entries.
        /// </summary>
        public static AdvancedConfiguration GetDefaultNvhPlugInConfiguration()
        {
            var mercedesConfig = GetMercedesConfiguration();
            var result = mercedesConfig.DeepClone();
            AddElectricVehicleConfigurationsFrom(mercedesConfig, result);
            return result;
        }

        /// <summary>
        /// Appends to the destination one electric-vehicle variant of each ISO 15765 entry in the
        /// source. WWH-OBD and UDS entries get no EV copies.
        /// </summary>
        private static void AddElectricVehicleConfigurationsFrom(AdvancedConfiguration source, AdvancedConfiguration destination)
        {
            const int electricVehicle11bitBroadcastAddress = 0x700;
            // The loop enumerates a clone of the source. If the source and destination are the
            // same object, adding to destination.Iso15765Configurations therefore does not change
            // the list being enumerated.
            var cloned = source.DeepClone();
            foreach (var config in cloned.Iso15765Configurations)
            {
                var evConfig = config.DeepClone();
                // The name, the broadcast address and the extra filters are all chosen by ID size:
                // 11-bit takes the first branch, and any other size takes the 29-bit branch.
                evConfig.Name = (evConfig.CanIdSizeForConnection == CanIdSize.ElevenBit) ? "Electric Vehicle 11-bit" : "Electric vehicle 29-bit";
                evConfig.UseForElectricVehicles = true;
                evConfig.UseForInternalCombustionEngines = false;
                // The 11-bit copy moves to 0x700, while the 29-bit copy keeps the shared 29-bit
                // broadcast address. config and evConfig have the same ID size, because one is
                // cloned from the other.
                evConfig.DefaultBroadcastAddress = new CanAddress(
                    idSize: config.CanIdSizeForConnection,
                    address: (evConfig.CanIdSizeForConnection == CanIdSize.ElevenBit) ? electricVehicle11bitBroadcastAddress : BroadcastAddress_29Bit);
                // Only the 29-bit copy gets three more filters, appended after the ones it
                // inherited. From the preset above, that makes thirteen filters: eight standard,
                // two preset-specific and three EV.
                if (config.CanIdSizeForConnection == CanIdSize.TwentyNineBit)
                {
                    var newFilter1 = new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF105, flowControlAddress: 0x18DA05F1, idSize: CanIdSize.TwentyNineBit);
                    var newFilter2 = new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF106, flowControlAddress: 0x18DA06F1, idSize: CanIdSize.TwentyNineBit);
                    var newFilter3 = new AcceptedMessagesFilter(acceptedResponseAddress: 0x18DAF101, flowControlAddress: 0x18DA01F1, idSize: CanIdSize.TwentyNineBit);
                    evConfig.AcceptedMessages.Add(newFilter1);
                    evConfig.AcceptedMessages.Add(newFilter2);
                    evConfig.AcceptedMessages.Add(newFilter3);
                }
                // Electric-vehicle copies try 500000 baud only, whatever rates the source entry
                // had.
                evConfig.BaudRates = new List<uint> { 500000 };
                destination.Iso15765Configurations.Add(evConfig);
            }
        }

        /// <summary>
        /// Parses into the serializable type first, then copies into a new public instance. Invalid
        /// JSON makes Newtonsoft throw before any copying happens.
        /// </summary>
        public static AdvancedConfiguration FromJson(string value)
        {
            var json = JsonConvert.DeserializeObject<JsonSerializableAdvancedConfiguration>(value);
            var result = new AdvancedConfiguration();
            SetPropertiesFromSerializableObject(json, result);
            return result;
        }

        /// <summary>
        /// Reads the whole file as UTF-8. Missing-file and I/O exceptions from File.ReadAllText
        /// pass through to the caller.
        /// </summary>
        public static AdvancedConfiguration Load(string filename)
        {
            string json = System.IO.File.ReadAllText(filename, Encoding.UTF8);
            return FromJson(json);
        }

        /// <summary>
        /// Expands all three lists. The UDS entries come first, then ISO 15765, then WWH-OBD, each
        /// group in its own list order. For the standard preset this gives eight entries: four ISO
        /// 15765 (two configs × two rates), then four WWH-OBD.
        /// </summary>
        public List<Iso15765ConfigurationWithSingleBaudRate> GetIndividualIso15765ConfigurationsForEachSupportedBaudRate()
        {
            var wwhObdConfigs = GetOneConfigurationPerBaudRate(WwhObdIso15765Configurations);
            var iso15765Configs = GetOneConfigurationPerBaudRate(Iso15765Configurations);
            return GetOneConfigurationPerBaudRate(UdsIso15765AdvancedConfigurations).Concat(iso15765Configs).Concat(wwhObdConfigs).ToList();
        }
        
        /// <summary>
        /// Builds new lists, each holding the result of calling DeepClone on every element. Adding
        /// to or removing from the clone's lists therefore leaves this instance's lists unchanged.
        /// </summary>
        public AdvancedConfiguration DeepClone()
        {
            return new AdvancedConfiguration
            {
                Iso15765Configurations = Iso15765Configurations.Select((x) => x.DeepClone()).ToList(),
                WwhObdIso15765Configurations = WwhObdIso15765Configurations.Select((x) => x.DeepClone()).ToList(),
                UdsIso15765AdvancedConfigurations = UdsIso15765AdvancedConfigurations.Select((x) => x.DeepClone()).ToList()
            };
        }
        /// <summary>
        /// Returns a new serializable object filled by CopyPropertyValuesTo. Nothing is cached
        /// between calls.
        /// </summary>
        public JsonSerializableAdvancedConfiguration GetSerializableConfiguration()
        {
            var result = new JsonSerializableAdvancedConfiguration();
            CopyPropertyValuesTo(result);
            return result;
        }

        public string ToJson()
        {
            // Formatting.Indented produces multi-line, human-readable JSON. FromJson reads it
            // back.
            return JsonConvert.SerializeObject(GetSerializableConfiguration(), Formatting.Indented);
        }

        /// <summary>
        /// File.WriteAllText creates the file or overwrites an existing one, writing the JSON as
        /// UTF-8. That matches the encoding Load reads with.
        /// </summary>
        public void Save(string filename)
        {
            string json = ToJson();
            System.IO.File.WriteAllText(filename, json, Encoding.UTF8);
        }

        
        /// <summary>
        /// Serialization utility method, used to convert the public type into one that can be utilized by Newtonsoft. This acts as the reverse of <see cref="SetPropertiesFromSerializableObject"/>.
        /// </summary>
        public void CopyPropertyValuesTo(JsonSerializableAdvancedConfiguration destination)
        {
            // Replaces the destination's list with a new one and fills it with converted copies.
            // Each element converts itself through its own CopyPropertyValuesTo.
            destination.Iso15765Configurations = new List<Iso15765.JsonSerializable.Iso15765AdvancedConfiguration>();
            foreach (var config in Iso15765Configurations)
            {
                var newConfig = new Iso15765.JsonSerializable.Iso15765AdvancedConfiguration();
                config.CopyPropertyValuesTo(newConfig);
                destination.Iso15765Configurations.Add(newConfig);
            }
            // The WWH-OBD list is converted the same way, element by element, into the matching
            // serializable type.
            destination.WwhObdIso15765Configurations = new List<Iso15765.JsonSerializable.WwhObdIso15765AdvancedConfiguration>();
            foreach (var config in WwhObdIso15765Configurations)
            {
                var newConfig = new Iso15765.JsonSerializable.WwhObdIso15765AdvancedConfiguration();
                config.CopyPropertyValuesTo(newConfig);
                destination.WwhObdIso15765Configurations.Add(newConfig);
            }
        }
    }
}
