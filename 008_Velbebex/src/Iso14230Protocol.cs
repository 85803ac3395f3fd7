/*
 * Opens a J2534 channel for ISO 14230 at 10400 baud, builds an OBD-II PID request frame, and
 * recognises and unpacks the matching responses. Connect opens the channel and creates the
 * instance. It then installs a pass filter and wakes the bus, trying fast initialisation first and
 * five-baud initialisation second. The key word returned by either step decides whether the link
 * counts as up. The result is wrapped in a J2534VciProtocolConnection that carries the protocol,
 * or null, together with the PassThru error.
 */
using QuavoRix;
using Velbebex.Automotive.OBD.J2534.Protocols;
using System;

class Iso14230Protocol : J2534Protocol
{
    /// <summary>
    /// Protocol id passed to PassThruConnect and stamped on every message this class creates.
    /// </summary>
    private const uint Iso14230Id = 0x00000004;

    private Iso14230Protocol(Velbebex.Automotive.OBD.J2534.IPassThruApi passThruApi, uint channelId, Velbebex.Automotive.OBD.J2534.J2534MessageSendingThrottle messageSendingThrottle) : base(passThruApi, channelId, messageSendingThrottle)
    {

    }

    public override Velbebex.Automotive.OBD.ObdiiProtocol ObdiiProtocol => Velbebex.Automotive.OBD.ObdiiProtocol.ISO14230;

    protected override uint ProtocolId => Iso14230Id;

    /// <summary>
    /// If PassThruConnect fails, this returns a connection with no protocol and that error. If
    /// initialisation only reports an error, the protocol is still returned with that error and is
    /// not disposed. A ConnectionException is traced and the instance disposed, and the method
    /// returns null. Any other exception disposes the instance and is rethrown.
    /// </summary>
    public static Velbebex.Automotive.OBD.J2534.Protocols.J2534VciProtocolConnection Connect(Velbebex.Automotive.OBD.J2534.IPassThruApi api, uint deviceId, bool electricVehicleTachInputSelected, Velbebex.Automotive.AdvancedConfiguration.AdvancedConfiguration advancedConfiguration, Velbebex.Automotive.OBD.J2534.J2534MessageSendingThrottle messageSendingThrottle, Velbebex.Automotive.OBD.VciAndProtocol vciAndProtocol, Velbebex.Automotive.VehicleTypeDefinitions.General.Connection vehicleTypeConnection)
    {
        // Flags are 0 and the baud rate is fixed at 10400.
        Velbebex.Automotive.OBD.J2534.PassThruError passThruError = api.Connect(deviceId, Iso14230Protocol.Iso14230Id, 0, 10400, out var channelId);
        if (passThruError != Velbebex.Automotive.OBD.J2534.PassThruError.NoError)
        {
            return new Velbebex.Automotive.OBD.J2534.Protocols.J2534VciProtocolConnection(null, passThruError);
        }
        Iso14230Protocol iso = new Iso14230Protocol(api, channelId, messageSendingThrottle);
        try
        {
            Velbebex.Automotive.OBD.J2534.PassThruError initializationError = iso.StartPassFilterAndInitialize();
            return new J2534VciProtocolConnection(iso, initializationError);
        }
        catch (ConnectionException ex)
        {
            Velbebex.Automotive.OBD.VciCommunicationHandler.TraceException("Connecting protocol", ex);
        }
        catch (Exception ex)
        {
            Velbebex.Automotive.OBD.VciCommunicationHandler.TraceException("Connecting protocol", ex);
            iso.Dispose();
            throw;
        }
        iso.Dispose();
        return null;
    }

    /// <summary>
    /// The frame is five bytes: three fixed header bytes, then the service number and the PID. For
    /// example, service 1 with PID 0x0C gives the bytes 194, 51, 241, 1, 0x0C.
    /// </summary>
    internal override Velbebex.Automotive.OBD.J2534.PassThruMessage? GetObdiiPidRequestMessageForTransmission(byte serviceNumber, byte pid, bool waitForMillisecondsBetweenMessages)
    {
        Velbebex.Automotive.OBD.J2534.PassThruMessage passThruMessage = new(ProtocolId);
        passThruMessage.Data = new byte[5];
        byte[] data = passThruMessage.Data;
        data[0] = 194;
        data[1] = 51;
        data[2] = 241;
        data[3] = serviceNumber;
        data[4] = pid;
        return new Velbebex.Automotive.OBD.J2534.PassThruMessage?(passThruMessage);
    }

    internal override bool ResponseMatchesServiceNumberAndPid(Velbebex.Automotive.OBD.ObdiiMode serviceNumber, byte pid, Velbebex.Automotive.OBD.J2534.PassThruMessage message)
    {
        // Masking with 0xBF clears bit 0x40 of the service byte, so a reply carrying the service
        // number plus 0x40 still matches. For example, 0x41 & 0xBF = 0x01 matches service 1.
        // Messages with ExtraDataIndex 0 are always rejected.
        if (message.ExtraDataIndex != 0 && (message.Data[3] & 0xBF) == (byte)serviceNumber)
        {
            return message.Data[4] == pid;
        }
        return false;
    }

    /// <summary>
    /// Returns the bytes from index 3 up to, but not including, ExtraDataIndex, which skips the
    /// three header bytes. If ExtraDataIndex is 3 or less, the result is an empty array.
    /// </summary>
    internal override byte[] GetObdiiPidResponse(Velbebex.Automotive.OBD.J2534.PassThruMessage responseMessage)
    {
        System.Collections.Generic.List<byte> list = new System.Collections.Generic.List<byte>();
        for (int i = 3; i < responseMessage.ExtraDataIndex; i++)
        {
            list.Add(responseMessage.Data[i]);
        }
        return list.ToArray();
    }

    private Velbebex.Automotive.OBD.J2534.PassThruError StartPassFilterAndInitialize()
    {
        // Pattern and mask are both the single byte 0x80, so under J2534 mask/pattern matching
        // only messages whose first byte has that bit set get through.
        Velbebex.Automotive.OBD.J2534.PassThruMessage passThruMessage = new(ProtocolId);
        passThruMessage.Data = new byte[1] { 128 };
        Velbebex.Automotive.OBD.J2534.PassThruMessage maskMessage = new(ProtocolId);
        maskMessage.Data = new byte[1] { 128 };
        Velbebex.Automotive.OBD.J2534.PassThruError passThruError = base.Api.StartMsgFilter2(base.ChannelId, Velbebex.Automotive.OBD.J2534.FilterType.PassFilter, ref passThruMessage, ref maskMessage, IntPtr.Zero, out var filterId);
        if (passThruError != Velbebex.Automotive.OBD.J2534.PassThruError.NoError)
        {
            return passThruError;
        }
        // The filter is recorded with no parameters so that it is tracked among the channel's
        // active filters.
        base.ActiveMessageFilters.Add(new Velbebex.Automotive.OBD.J2534.Protocols.ActiveJ2534MessageFilter(filterId, null));
        ushort keyword = this.FastInitialize();
        // A key word of 0 means fast init failed, so five-baud init is tried next. If that also
        // gives 0, the link is reported as InvalidKeyword.
        if (keyword == 0)
        {
            keyword = this.FiveBaudInitialize();
        }
        if (keyword == 0)
        {
            return Velbebex.Automotive.OBD.J2534.PassThruError.InvalidKeyword;
        }
        // Drops whatever arrived during initialisation so that later PID requests start on an
        // empty queue. At this point passThruError is NoError.
        ClearIncomingMessageQueue();
        return passThruError;
    }

    private ushort FastInitialize()
    {
        var passThruMessage = new Velbebex.Automotive.OBD.J2534.PassThruMessage(ProtocolId);
        var responseMessage = new Velbebex.Automotive.OBD.J2534.PassThruMessage(ProtocolId);
        passThruMessage.Data = new byte[4];
        byte[] data = passThruMessage.Data;
        data[0] = 193;
        data[1] = 51;
        data[2] = 241;
        data[3] = 129;
        // Any non-zero IoctlMsg result is treated as failure and reported as key word 0.
        if (base.Api.IoctlMsg(base.ChannelId, Velbebex.Automotive.OBD.J2534.IoCtlId.FastInit, ref passThruMessage, ref responseMessage) != 0)
        {
            return 0;
        }
        // The key word is read from response bytes 4 and 5 in the machine's byte order. A response
        // shorter than six bytes makes BitConverter throw, and Connect turns that into dispose and
        // rethrow.
        return BitConverter.ToUInt16(responseMessage.Data, 4);
    }

    private ushort FiveBaudInitialize()
    {
        // The input is the one-byte UTF-8 encoding of the literal.
        byte[] inputData = "3"u8.ToArray();
        byte[] outputData = new byte[2];
        // A failed ioctl is only traced. The method still converts outputData, which gives 0 if
        // the call left the zeroed buffer untouched, and the caller treats 0 as failure.
        if (base.Api.Ioctl(base.ChannelId, Velbebex.Automotive.OBD.J2534.IoCtlId.FiveBaudInit, inputData, outputData) != 0)
        {
            System.Diagnostics.Trace.WriteLine(base.Api.GetLastError());
        }
        return BitConverter.ToUInt16(outputData, 0);
    }
}
