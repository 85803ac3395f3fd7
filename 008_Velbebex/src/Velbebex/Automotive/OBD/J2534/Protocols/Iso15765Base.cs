/*
 * Base for ISO 15765 J2534 protocols: it chooses a configuration to connect with, installs
 * flow-control filters, and builds and parses UDS ReadDataByIdentifier messages. Connect walks a
 * list of configurations, one per baud rate, starting at a static cursor shared by every caller.
 * It opens the channel and hands off to CreateProtocolConnection, which picks the concrete
 * protocol class from the configuration's runtime type and starts its filters. The cursor persists
 * between calls, so a caller can use LastConfigurationFailed to make the next Connect resume at
 * the following entry. The instance-level helpers read the Configuration property, which a derived
 * class must set before using them.
 */
using QuavoRix;
using Velbebex.Automotive.AdvancedConfiguration;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Automotive.OBD.J2534.UnifiedDiagnosticServices;
using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using AcceptedMessagesFilter = Velbebex.Automotive.AdvancedConfiguration.Iso15765.AcceptedMessagesFilter;

namespace Velbebex.Automotive.OBD.J2534.Protocols;

public abstract class Iso15765Base : J2534Protocol
{
    internal const uint Iso15765Id = 0x00000006;

    /// <summary>
    /// Mask with all 32 bits set, so a flow-control filter accepts only the exact CAN address.
    /// </summary>
    private const uint CanMaskAddress = 0xFFFFFFFF;
    /// <summary>
    /// Static cursor into the configuration list, shared by all instances and by every call to
    /// Connect and LastConfigurationFailed.
    /// </summary>
    private static int _configurationIndex = 0;

    public Iso15765Base(IPassThruApi api, uint channelId, J2534MessageSendingThrottle messageSendingThrottle) : base(api: api, channelId: channelId, messageSendingThrottle: messageSendingThrottle)
    {
    }

    public override ObdiiProtocol ObdiiProtocol => ObdiiProtocol.ISO15765;

    protected override uint ProtocolId => Iso15765Id;
    protected Iso15765ConfigurationBase Configuration { get; set; }

    /// <summary>
    /// The finally block disposes the protocol whenever no connection object was built. That covers
    /// the swallowed ConnectionException, which makes this return null, and rethrown exceptions. A
    /// filter error that comes back as a value still yields a connection carrying that error.
    /// </summary>
    public static Iso15765ProtocolConnection CreateIso15765ProtocolConnectionInstanceAndStartFilters(IPassThruApi passThruApi, uint channelId, Iso15765AdvancedConfiguration iso15765AdvancedConfiguration, bool electricVehicleTachInputSelected, J2534MessageSendingThrottle messageSendingThrottle)
    {
        Iso15765ProtocolConnection protocolConnection = null;

        GeneralIso15765 protocol = new GeneralIso15765(passThruApi, channelId, iso15765AdvancedConfiguration, electricVehicleTachInputSelected, messageSendingThrottle);
        try
        {
            PassThruError passThruError = protocol.StartAcceptedMessageFilters();
            protocolConnection = new Iso15765ProtocolConnection(protocol: protocol, error: passThruError, configurationUsedToEstablishConnection: iso15765AdvancedConfiguration);
        }
        catch (ConnectionException ex)
        {
            VciCommunicationHandler.TraceException("Connecting protocol", ex);
        }
        catch (Exception ex)
        {
            VciCommunicationHandler.TraceException("Connecting protocol", ex);
            throw;
        }
        finally
        {
            if (protocolConnection == null)
            {
                protocol.Dispose();
            }
        }

        return protocolConnection;
    }

    public static J2534VciProtocolConnection Connect(IPassThruApi passThruApi, uint deviceId, bool electricVehicleTachInputSelected, AdvancedConfiguration.AdvancedConfiguration advancedConfiguration, J2534MessageSendingThrottle messageSendingThrottle, VciAndProtocol vciAndProtocol, VehicleTypeDefinitions.General.Connection vehicleTypeConnection)
    {
        List<Iso15765ConfigurationWithSingleBaudRate> configurations = PrepareConfigurationsForIteration(advancedConfiguration, vciAndProtocol, vehicleTypeConnection);

        // The loop starts at the remembered index rather than at 0, so repeated calls resume where
        // the last attempt stopped.
        while (_configurationIndex < configurations.Count)
        {
            Iso15765ConfigurationWithSingleBaudRate configurationAndBaudRate = configurations[_configurationIndex];
            
            var configuration = configurationAndBaudRate.Configuration;

            uint baudRate = configurationAndBaudRate.BaudRate;

            // Disabled configurations, and those unsuitable for the tach input choice, are skipped
            // by advancing the cursor.
            if (configuration.Enabled && configuration.IsSuitableForVehicleType(electricVehicleTachInputSelected))
            {
                Velbebex.Automotive.AdvancedConfiguration.Iso15765.CanIdSize firstCanIdSizeToTry = configuration.CanIdSizeForConnection;

                string message = $"ISO15765 attempting to connect using {baudRate} baud rate and ISO15765 configuration \"{configuration.Name ?? string.Empty}\" ({CanIdSizeExtensions.ToDisplayString(firstCanIdSizeToTry)} CAN identifier size).";

                Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, message);

                Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, $"DeviceID:{deviceId}  protocolId:{Iso15765Id}  flags:{(uint)firstCanIdSizeToTry}  BaudRate:{baudRate}");

                // The CAN id size enum value is passed straight through as the PassThruConnect
                // flags.
                var result = passThruApi.Connect(deviceID: deviceId, protocolId: Iso15765Id, flags: (uint)firstCanIdSizeToTry, baudRate: baudRate, out uint channelId);

                if (result == PassThruError.NoError)
                {
                    Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, "PASSTHRUCONNECT successful.");

                    J2534VciProtocolConnection connection = CreateProtocolConnection(passThruApi, electricVehicleTachInputSelected, messageSendingThrottle, configuration, channelId);

                    // A null connection means the configuration type was not recognised, or filter
                    // start-up threw a ConnectionException, so the loop moves on to the next
                    // entry.
                    if (connection != null)
                    {
                        return connection;
                    }
                }
                else
                {
                    // A failed PassThruConnect returns at once without advancing the cursor, so
                    // the next call retries the same configuration unless LastConfigurationFailed
                    // is called first.
                    return new Iso15765ProtocolConnectionWithAssociatedConfiguration(null, result, configuration);
                }
            }

            _configurationIndex++;
        }

        // Reached when the list is exhausted, with the cursor equal to Count. The modulo in
        // PrepareConfigurationsForIteration then wraps it to 0 on the next call.
        return null;
    }

    /// <summary>
    /// Advances the shared cursor so that the next Connect starts with the following configuration.
    /// </summary>
    public static void LastConfigurationFailed()
    {
        _configurationIndex++;
    }

    /// <summary>
    /// Returns the id of the first active filter whose parameters are equivalent to the given
    /// filter, or null if there is none.
    /// </summary>
    public uint? GetActiveFilterId(AcceptedMessagesFilter filter)
    {
        foreach (var activeMessageFilter in base.ActiveMessageFilters)
        {
            if (activeMessageFilter.FilterParameters.IsEquivalentTo(filter))
            {
                return activeMessageFilter.FilterId;
            }
        }

        return null;
    }

    public bool EquivalentFilterAlreadyActive(AcceptedMessagesFilter filter) => GetActiveFilterId(filter) != null;

    /// <summary>
    /// A null result means no filter was attempted, because the filter's id size was invalid or not
    /// allowed by the configuration. Otherwise the PassThru error is returned. Only on success is
    /// the incoming queue cleared and the filter recorded.
    /// </summary>
    public PassThruError? StartFilter(AcceptedMessagesFilter filter)
    {
        PassThruError? result = null;

        CanIdSize configurationIdSize = Configuration.CanIdSizeForConnection;

        // 11-bit filters are allowed when the configured size is the zero value or has the Both
        // flag. 29-bit filters are allowed when the size is exactly TwentyNineBit or has the Both
        // flag.
        bool allow11bitFilters = (configurationIdSize == (CanIdSize)0) || configurationIdSize.HasFlag(CanIdSize.Both);
        bool allow29bitFilters = (configurationIdSize == CanIdSize.TwentyNineBit) || configurationIdSize.HasFlag(CanIdSize.Both);

        if (filter.IdSizeValid)
        {
            CanIdSize filterIdSize = filter.IdSize;

            if ((filterIdSize == CanIdSize.ElevenBit && allow11bitFilters) || (filterIdSize == CanIdSize.TwentyNineBit && allow29bitFilters))
            {
                var maskMessage = CreatePassThruMessage(filterIdSize);
                maskMessage.Data = AddressToByteArray(CanMaskAddress);

                var obdMessage = CreatePassThruMessage(filterIdSize);
                obdMessage.Data = AddressToByteArray((uint)filter.AcceptedResponseAddress);

                var flowControlMessage = CreatePassThruMessage(filterIdSize);
                flowControlMessage.Data = AddressToByteArray((uint)filter.FlowControlAddress);

                // The mask, the pattern (the accepted response address) and the flow-control
                // address are each four big-endian bytes.
                PassThruError passThruError = base.Api.StartMsgFilter(base.ChannelId, FilterType.FlowControlFilter, ref maskMessage, ref obdMessage, ref flowControlMessage, out uint filterId);

                if (passThruError == PassThruError.NoError)
                {
                    ClearIncomingMessageQueue();
                    ActiveMessageFilters.Add(new ActiveJ2534MessageFilter(filterId, filter));
                }

                result = passThruError;
            }
        }

        return result;
    }

    /// <summary>
    /// Same as CreateUdsReadDataByIdentifierRequest, addressed to the configuration's default
    /// broadcast address.
    /// </summary>
    public PassThruMessage CreateUdsReadDataByIdentifierBroadcastRequest(int dataIdentifier, byte[] bytesToAppendToRequestMessage = null)
    {
        CanAddress broadcastAddress = Configuration.DefaultBroadcastAddress;

        return CreateUdsReadDataByIdentifierRequest(broadcastAddress, dataIdentifier, bytesToAppendToRequestMessage);
    }

    public PassThruMessage CreateUdsReadDataByIdentifierRequest(CanAddress destinationCanId, int dataIdentifier, byte[] bytesToAppendToRequestMessage = null)
    {
        // The identifier must fit in 16 bits, because it is split into a high and a low byte
        // below.
        Argument.CheckIsWithinUInt16Range(dataIdentifier, nameof(dataIdentifier));

        byte[] diagnosticServiceAndIdentifier = new byte[3] { (byte)UdsServiceId.ReadDataByIdentifier, UInt16Tools.HighByte((ushort)dataIdentifier), UInt16Tools.LowByte((ushort)dataIdentifier) };

        // The layout is the 4-byte big-endian CAN address, then the service id, the identifier's
        // high and low bytes, and any extra bytes. For example, identifier 0x1234 puts 0x12 and
        // then 0x34 after the service id.
        byte[] data = ArrayTools.Append(AddressToByteArray((uint)destinationCanId.Address), diagnosticServiceAndIdentifier, bytesToAppendToRequestMessage);

        PassThruMessage result = CreatePassThruMessage(destinationCanId.IdSize);

        result.Data = data;

        return result;
    }

    protected static byte[] AddressToByteArray(uint address)
    {
        return BigEndianBitConverter.GetBytes(address);
    }

    protected static string GetVinOrPinFromResponseMessage(PassThruMessage responseMessage, string acquisitionMethod, int expectedDid, int maxVinBytesToRead)
    {
        return GetVinOrPinFromResponseMessages(new PassThruMessage[] { responseMessage }, acquisitionMethod, expectedDid, maxVinBytesToRead);
    }

    /// <summary>
    /// Uses the first message whose bytes 4 to 6 are the response service id and the identifier's
    /// high and low bytes. For example, identifier 0x1234 expects 0x12 at index 5 and 0x34 at index
    /// 6. Returns null if no message matches, and an empty string if a match has no payload or
    /// maxVinBytesToRead is 0 or less.
    /// </summary>
    protected static string GetVinOrPinFromResponseMessages(PassThruMessage[] responseMessages, string acquisitionMethod, int expectedDid, int maxVinBytesToRead)
    {
        string result = null;

        byte lsb = (byte)(expectedDid & ((1 << 8) - 1));
        byte msb = (byte)((expectedDid >> 8) & ((1 << 8) - 1));

        byte[] expectedBytes = new byte[3] { (byte)UdsResponseServiceId.ReadDataByIdentifier, msb, lsb };

        // Payload reading starts at index 7, after the address and the three expected bytes.
        int index = expectedBytes.Length + 4; // Where "4" is due to the CAN address being 4 bytes.

        Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, $"Checking responses following sending of VIN/PIN request ({acquisitionMethod}).");

        foreach (var responseMessage in responseMessages)
        {
            byte[] data = responseMessage.GetDataWithoutPadding();

            if (data.Length >= index && data[index - 3] == expectedBytes[0] && data[index - 2] == expectedBytes[1] && data[index - 1] == expectedBytes[2])
            {
                StringBuilder builder = new StringBuilder(data.Length - index);

                bool readingValidCharacters = true;

                for (int i = index, end = System.Math.Min(index + maxVinBytesToRead, data.Length); i < end; i++)
                {
                    int dataByte = data[i];

                    // Bytes outside 0x20 to 0x7F are dropped from the text but still count toward
                    // maxVinBytesToRead, and they cause the warning below.
                    bool validCharacter = (dataByte >= ' ' && dataByte <= '\x7F');

                    if (validCharacter)
                    {
                        builder.Append((char)dataByte);
                    }

                    readingValidCharacters &= validCharacter;
                }

                if (!readingValidCharacters)
                {
                    Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, "Unexpected character values were present in VIN/PIN response.");
                }

                result = builder.ToString();

                Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, $"VIN/PIN acquired via {acquisitionMethod} : {result}");

                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Every message gets frame padding. The 0x100 TxFlags bit is added whenever the given size, or
    /// the configured size if none is given, is anything other than ElevenBit.
    /// </summary>
    protected PassThruMessage CreatePassThruMessage(CanIdSize? canIdSize = null)
    {
        PassThruMessage result = new PassThruMessage(protocolId: ProtocolId) {
            TxFlags = TxFlags.ISO15765FramePad
        };
        result.TxFlags = (TxFlags)((uint)result.TxFlags | (((canIdSize ?? Configuration.CanIdSizeForConnection) != CanIdSize.ElevenBit) ? 0x100u : 0u));
        return result;
    }

    /// <summary>
    /// Only a PassThruConnection is converted. Any other connection type, or a failed conversion,
    /// leaves the empty configuration in place.
    /// </summary>
    private static AdvancedConfiguration.AdvancedConfiguration CreateAdvancedConfigurationBasedOnVehicleTypeDefinitionsConnection(VehicleTypeDefinitions.General.Connection vehicleTypeConnection)
    {
        Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, $"Attempting connection using \"{vehicleTypeConnection.Name}\" connection from vehicle type definition.");

        AdvancedConfiguration.AdvancedConfiguration result = AdvancedConfiguration.AdvancedConfiguration.GetEmptyConfiguration();

        if (vehicleTypeConnection is PassThruConnection passThruConnection)
        {
            AdvancedConfiguration.AdvancedConfiguration convertedConfiguration = passThruConnection.ConvertToAdvancedConfiguration();

            if (convertedConfiguration != null)
            {
                result = convertedConfiguration;
            }
            else
            {
                Velbebex.Common.Tracer.WriteLine(TraceLevel.Info, $"Creating advanced configuration from vehicle type definition failed - empty configuration in use.");
            }
        }

        return result;
    }

    /// <summary>
    /// The type checks run in order and the first match wins. The WWH-OBD branch starts no filters
    /// here and always reports NoError. The UDS branch disposes its protocol and rethrows on any
    /// exception. An unrecognised type returns null.
    /// </summary>
    private static J2534VciProtocolConnection CreateProtocolConnection(IPassThruApi passThruApi, bool electricVehicleTachInputSelected, J2534MessageSendingThrottle messageSendingThrottle, Iso15765ConfigurationBase configuration, uint passThruChannelId)
    {
        if (configuration is Iso15765AdvancedConfiguration generalIso15765AdvancedConfiguration)
        {
            return CreateIso15765ProtocolConnectionInstanceAndStartFilters(passThruApi: passThruApi, channelId: passThruChannelId, iso15765AdvancedConfiguration: generalIso15765AdvancedConfiguration, electricVehicleTachInputSelected: electricVehicleTachInputSelected, messageSendingThrottle: messageSendingThrottle);
        }

        if (configuration is WwhObdIso15765AdvancedConfiguration wwhObdIso15765AdvancedConfiguration)
        {
            WwhObdProtocol protocol = new WwhObdProtocol(passThruApi, passThruChannelId, wwhObdIso15765AdvancedConfiguration, electricVehicleTachInputSelected, messageSendingThrottle);

            PassThruError result = PassThruError.NoError;

            return new WwhObdProtocolConnection(protocol, result, wwhObdIso15765AdvancedConfiguration);
        }

        if (configuration is UdsIso15765AdvancedConfiguration udsIso15765AdvancedConfiguration)
        {
            UdsIso15765 protocol = null;

            try
            {
                protocol = new UdsIso15765(passThruApi, passThruChannelId, udsIso15765AdvancedConfiguration, electricVehicleTachInputSelected, messageSendingThrottle);

                PassThruError passThruError = protocol.StartFilters();

                return new UdsIso15765Connection(protocol, passThruError, udsIso15765AdvancedConfiguration);
            }
            catch (Exception ex)
            {
                VciCommunicationHandler.TraceException("Connecting UDS protocol", ex);
                protocol?.Dispose();
                throw;
            }
        }

        return null;
    }

    private static List<Iso15765ConfigurationWithSingleBaudRate> PrepareConfigurationsForIteration(AdvancedConfiguration.AdvancedConfiguration advancedConfiguration, VciAndProtocol vciAndProtocol, VehicleTypeDefinitions.General.Connection vehicleTypeConnection)
    {
        // A vehicle type connection replaces the supplied advanced configuration and also turns
        // off protocol-name filtering.
        bool overridden = vehicleTypeConnection != null;

        if (overridden)
        {
            advancedConfiguration = CreateAdvancedConfigurationBasedOnVehicleTypeDefinitionsConnection(vehicleTypeConnection);
        }

        var configurations = advancedConfiguration.GetIndividualIso15765ConfigurationsForEachSupportedBaudRate();

        if (vciAndProtocol != null && !overridden)
        {
            configurations = RetainOnlyConfigurationsMatchingUserSelectedProtocol(configurations, vciAndProtocol.Protocol);
        }

        // Support the configuration iteration that occurs when data is not present.
        if (configurations.Count == 0)
        {
            _configurationIndex = 0;
        }
        else
        {
            // Wraps a stale cursor into range. For example, with 3 configurations, an index of 3
            // becomes 0 and an index of 4 becomes 1.
            _configurationIndex %= configurations.Count;
        }

        return configurations;
    }

    private static List<Iso15765ConfigurationWithSingleBaudRate> RetainOnlyConfigurationsMatchingUserSelectedProtocol(List<Iso15765ConfigurationWithSingleBaudRate> configurations, string vciProtocolString)
    {
        // Keeps entries whose ProtocolName equals the selected string exactly, using ordinal,
        // case-sensitive comparison.
        return configurations.Where(c => c.Configuration.ProtocolName == vciProtocolString).ToList();
    }
}
