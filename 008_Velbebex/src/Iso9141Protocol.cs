/*
 * Opens and configures a J2534 channel for ISO 9141, and builds and decodes OBD-II mode/PID
 * messages for it. Connect opens the channel, wraps it, then runs StartFilters. StartFilters first
 * performs a five-baud initialisation and checks the returned keyword, then installs three pass
 * filters and drains the receive queue. After that the base class sends requests built by
 * GetObdiiPidRequestMessageForTransmission. It uses ResponseMatchesServiceNumberAndPid and
 * GetObdiiPidResponse to recognise and unpack each reply; all three read the same layout, with
 * mode at index 3 and PID at index 4.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;
using Velbebex.Common;

class Iso9141Protocol : J2534Protocol
{
    private const uint ISO9141_ID = 3;

    private Iso9141Protocol(IPassThruApi api, uint channelId, J2534MessageSendingThrottle messageSendingThrottle)
        : base(api, channelId, messageSendingThrottle)
    {

    }

    public override ObdiiProtocol ObdiiProtocol
    {
        get
        {
            return ObdiiProtocol.ISO9141;
        }
    }

    protected override uint ProtocolId
    {
        get
        {
            return ISO9141_ID;
        }
    }

    /// <summary>
    /// If the channel cannot be opened, returns a connection with a null protocol and the error. A
    /// ConnectionException during setup is traced, the protocol is disposed and null is returned;
    /// any other exception disposes it and is rethrown. A failing StartFilters error comes back
    /// inside the connection alongside the live protocol, so callers must check Error.
    /// </summary>
    public static J2534VciProtocolConnection Connect(IPassThruApi api, uint deviceId,
        bool electricVehicleTachInputSelected, Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration advancedConfiguration,
        J2534MessageSendingThrottle messageSendingThrottle,
        VciAndProtocol vciAndProtocol, Velbebex.Automotive.VehicleTypeDefinitions.General.Connection vehicleTypeConnection)
    {
        PassThruError error = api.Connect(deviceId, ISO9141_ID, 0, 10400, out uint channelId);
        if (error != PassThruError.NoError)
        {
            return new J2534VciProtocolConnection(null, error);
        }
        var connection = new Iso9141Protocol(api, channelId, messageSendingThrottle);
        try
        {
            error = connection.StartFilters();
            return new J2534VciProtocolConnection(connection, error);
        }
        catch (ConnectionException exception)
        {
            VciCommunicationHandler.TraceException("Connecting protocol", exception);
        }
        catch (Exception exception)
        {
            VciCommunicationHandler.TraceException("Connecting protocol", exception);
            connection.Dispose();
            throw;
        }
        connection.Dispose();
        return null;
    }

    internal override PassThruMessage? GetObdiiPidRequestMessageForTransmission(byte mode, byte pid, bool allowPidRedirection)
    {
        // Three header bytes are followed by mode and PID; for example mode 0x01 with PID 0x0C
        // gives 68 6A F1 01 0C.
        var rxMsg = new PassThruMessage(ProtocolId) { Data = new byte[5] { 0x68, 0x6A, 0xF1, mode, pid } };
        rxMsg.Data[0] = 0x68;
        rxMsg.Data[1] = 0x6A;
        rxMsg.Data[2] = 0xF1;
        rxMsg.Data[3] = mode;
        rxMsg.Data[4] = pid;
        return rxMsg;
    }

    internal override bool ResponseMatchesServiceNumberAndPid(ObdiiMode mode, byte pid, PassThruMessage receivedMessage)
    {
        if (receivedMessage.ExtraDataIndex != 0)
        {
            // Clearing bit 0x40 maps a reply service back to its request mode, so a reply byte
            // 0x41 matches mode 0x01. Messages whose ExtraDataIndex is 0 never match.
            if ((receivedMessage.Data[3] & ~0x40) == (byte)mode)
            {
                return receivedMessage.Data[4] == pid;
            }
        }
        return false;
    }

    internal override byte[] GetObdiiPidResponse(PassThruMessage rxMsg)
    {
        var data = new List<byte>();
        // Copies from index 3 up to ExtraDataIndex, dropping the three header bytes. With
        // ExtraDataIndex 7 the result is bytes 3 to 6: service, PID and two data bytes. An
        // ExtraDataIndex of 3 or less yields an empty array.
        for (int index = 3; index < rxMsg.ExtraDataIndex; index++)
        {
            data.Add(rxMsg.Data[index]);
        }
        return data.ToArray();
    }

    private PassThruError StartFilters()
    {
        ushort keyword = PerformFiveBaudInit();
        // Only these two keyword values are accepted. Any other value stops setup before any
        // filter is installed, including 0 when the ioctl leaves keyBytes untouched.
        if (keyword != 0x0808 && keyword != 0x9494)
        {
            return PassThruError.InvalidKeyword;
        }

        // Mask 0xFE on byte 1 ignores its low bit, so this filter passes messages whose second
        // byte is 0x6A or 0x6B; bytes 0 and 2 are not compared.
        PassThruMessage maskMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0xFE, 0x00 } };
        PassThruMessage patternMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0x6A, 0x00 } };
        PassThruError error =  Api.StartMsgFilter2(ChannelId, FilterType.PassFilter, ref maskMessage, ref patternMessage,
            IntPtr.Zero, out uint filterId);
        if (error != PassThruError.NoError)
        {
            return error;
        }
        ActiveMessageFilters.Add(new ActiveJ2534MessageFilter(filterId, filterParameters: null));

        // Second filter requires byte 1 to equal 0xF1 exactly.
        maskMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0xFF, 0x00 } };
        patternMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0xF1, 0x00 } };
		error = Api.StartMsgFilter2(ChannelId, FilterType.PassFilter, ref maskMessage, ref patternMessage,
            IntPtr.Zero, out filterId);
        if (error != PassThruError.NoError)
        {
            return error;
        }
        ActiveMessageFilters.Add(new ActiveJ2534MessageFilter(filterId, filterParameters: null));

        // Third filter requires byte 2 to equal 0xF1. Each started filter is recorded so
        // ClearFilters and Dispose can stop it, and a failure part way leaves the earlier filters
        // active and recorded.
        maskMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0x00, 0xFF } };
        patternMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0x00, 0xF1 } };
		error = Api.StartMsgFilter2(ChannelId, FilterType.PassFilter, ref maskMessage, ref patternMessage,
            IntPtr.Zero, out filterId);
        if (error != PassThruError.NoError)
        {
            return error;
        }
        ActiveMessageFilters.Add(new ActiveJ2534MessageFilter(filterId, filterParameters: null));

        // Discards anything received during initialisation so the first request's reader sees only
        // later traffic.
        ClearIncomingMessageQueue();
        return error;
    }

    /// <summary>
    /// Both ioctl failures are only traced, not returned, so the five-baud init is attempted even
    /// if the configuration step fails. The keyword is read from the two bytes in the host's byte
    /// order by BitConverter.
    /// </summary>
    private ushort PerformFiveBaudInit()
    {
        byte[] input = new byte[] { 0x33 };
        byte[] keyBytes = new byte[2];
        if (Api.IoctlSCfg(ChannelId, IoCtlId.SetConfig, new SConfig[] { new SConfig(0x21, 0) }, null) != PassThruError.NoError)
        {
            Trace.WriteLine(Api.GetLastError());
        }
        if (Api.Ioctl(ChannelId, IoCtlId.FiveBaudInit, input, keyBytes) != PassThruError.NoError)
        {
            Trace.WriteLine(Api.GetLastError());
        }
        return BitConverter.ToUInt16(keyBytes, 0);
    }
}
