/*
 * Opens and configures a J2534 channel for SAE J1850 PWM, and builds and decodes OBD-II mode/PID
 * messages for it. Connect opens the channel and calls StartFilters. StartFilters applies one
 * configuration value, adds one entry to the functional lookup table, installs two pass filters
 * and drains the receive queue, stopping at the first error. Requests and replies use three header
 * bytes, then mode at index 3 and PID at index 4.
 */
using System;
using System.Collections.Generic;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.J2534;
using Velbebex.Automotive.OBD.J2534.Protocols;

class J1850PwmProtocol : J2534Protocol
{
    private const uint J1850PWM_ID = 2;

    private J1850PwmProtocol(IPassThruApi api, uint channelId, J2534MessageSendingThrottle messageSendingThrottle)
        : base(api, channelId, messageSendingThrottle)
    {

    }

    public override ObdiiProtocol ObdiiProtocol
    {
        get
        {
            return ObdiiProtocol.SAEJ1850PWM;
        }
    }

    protected override uint ProtocolId
    {
        get
        {
            return J1850PWM_ID;
        }
    }

    /// <summary>
    /// Channel-open errors come back in a connection with a null protocol. A ConnectionException
    /// during setup disposes the protocol and returns null, while other exceptions dispose it and
    /// are rethrown.
    /// </summary>
    public static J2534VciProtocolConnection Connect(IPassThruApi api, uint deviceId,
        bool electricVehicleTachInputSelected, Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration advancedConfiguration,
        J2534MessageSendingThrottle messageSendingThrottle,
        VciAndProtocol vciAndProtocol, Velbebex.Automotive.VehicleTypeDefinitions.General.Connection vehicleTypeConnection)
    {
        PassThruError error = api.Connect(deviceId, J1850PWM_ID, 0, 41666, out uint channelId);
        if (error != PassThruError.NoError)
        {
            return new J2534VciProtocolConnection(null, error);
        }
        var connection = new J1850PwmProtocol(api, channelId, messageSendingThrottle);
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
        // Unlike the ISO 9141 and VPW builders, this one also sets ExtraDataIndex to 10 on the
        // outgoing message. For example mode 0x01 with PID 0x0D yields 61 6A F1 01 0D.
        return new PassThruMessage(ProtocolId) { ExtraDataIndex = 10, Data = new byte[] { 0x61, 0x6A, 0xF1, mode, pid } };
    }

    internal override bool ResponseMatchesServiceNumberAndPid(ObdiiMode mode, byte pid, PassThruMessage receivedMessage)
    {
        if (receivedMessage.ExtraDataIndex != 0)
        {
            // Masking 0x40 turns a reply service such as 0x41 back into mode 0x01.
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
        // Takes the bytes from index 3 up to ExtraDataIndex, so the three header bytes are
        // dropped.
        for (int index = 3; index < rxMsg.ExtraDataIndex; index++)
        {
            data.Add(rxMsg.Data[index]);
        }
        return data.ToArray();
    }

    private PassThruError StartFilters()
    {
        // Each step returns its error at once, skipping the rest, and Connect passes that error to
        // the caller inside the connection.
        PassThruError error = Api.IoctlSCfg(ChannelId, IoCtlId.SetConfig, new SConfig[] { new SConfig(0x04, 0xF1) }, null);
        if (error != PassThruError.NoError)
        {
            return error;
        }

        // Adds 0x6B to the functional lookup table before any filter is started.
        error = Api.Ioctl(ChannelId, IoCtlId.AddToFunctMsgLookupTable, new byte[] { 0x6B }, null);
        if (error != PassThruError.NoError)
        {
            return error;
        }

        // Mask 0xFE on byte 1 lets both 0x6A and 0x6B through.
        PassThruMessage maskMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0xFE, 0x00 } };
        PassThruMessage patternMessage = new PassThruMessage(ProtocolId) { Data = new byte[] { 0x00, 0x6A, 0x00 } };
        error = Api.StartMsgFilter2(ChannelId, FilterType.PassFilter, ref maskMessage, ref patternMessage,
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

        // Drains anything received during setup before the first request is sent.
        ClearIncomingMessageQueue();
        return error;
    }
}
